/*
 * Runs the server side of a round-based party game on Unity's networking: players join and sign
 * in, take turns choosing a minigame, play it under a countdown, get ranked, and return to the
 * selection scene. Scene changes drive the loop. OnServerSceneChanged starts
 * ServerChangedSceneRoutine, which waits for clients to load, spawns avatars and applies the last
 * rewards. It then starts either the selection countdown (CountdownAndEnterMiniGameRoutine) or the
 * minigame itself (EnteredMiniGameRoutine), and each of those ends by calling ServerChangeScene
 * again. The routines share _players, _lastGameScores, _requestedMiniGame and the single
 * _remainingCountdownTime. Every routine started through StartNewServerRoutine stops all the
 * routines tracked before it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Text;
using UnityEngine.Events;
using UnityEngine.Networking.Match;

public class GameManager : NetworkManager
{
	/// <summary>
	/// Scene names starting with this prefix count as minigames when spawning avatars, removing
	/// players and handling scene changes.
	/// </summary>
	public const string MINI_GAME_PREFIX = "MiniGame_";
	/// <summary>
	/// Seconds to wait on the selection screen before a minigame is picked at random. It is only
	/// used once at least one minigame has been played.
	/// </summary>
	private static float _selectingGameCountdown = 20F;
	/// <summary>
	/// Seconds between a minigame being chosen, by a player or at random, and the scene change.
	/// </summary>
	private static float _onGameSelectedCountdown = 30F;
	/// <summary>
	/// Upper bound, in seconds, that AwaitClientsSceneLoadings waits for every connection to report
	/// ready.
	/// </summary>
	private static float _waitBeforePlayerTimeout = 10F;
	/// <summary>
	/// Seconds the results screen stays up before the server returns to Scenes.GameSelection.
	/// </summary>
	private static float _resultScreenTimeout = 10F;

	[System.Serializable]
    public class ClientSceneChangedEvent : UnityEvent<NetworkConnection> { }
	/// <summary>
	/// Invoked at the end of OnClientSceneChanged, after the client has been marked ready again.
	/// </summary>
	public ClientSceneChangedEvent clientSceneChangedEvent = new ClientSceneChangedEvent();

	[System.Serializable]
	public class ClientDisconnectEvent : UnityEvent { }
	public ClientDisconnectEvent clientDisconnectEvent = new ClientDisconnectEvent();

	public static float OnGameSelectedCountdown
	{
		get{ return _onGameSelectedCountdown; }
	}

    #region public variables
    /// <summary>
    /// Set to true by StopMatchmakingGame whenever a match in any state past NotStarted is left.
    /// </summary>
    public bool returningFromGameSelection;

    public StoreMenuManager store;

	/// <summary>
	/// Set by the first GameManager to run Start; later copies destroy themselves.
	/// </summary>
	public static GameManager instance;
	#endregion
	
	#region private variables
	/// <summary>
	/// Every spawned Player in the match. It is re-sorted by total score and by game score, so its
	/// order changes over time.
	/// </summary>
	private ConcurrentList<Player> _players = new ConcurrentList<Player> ();
	/// <summary>
	/// The same players kept in join order, because this list is never sorted.
	/// indexOfCurrentGameSelector indexes it to decide whose turn it is to choose.
	/// </summary>
	private ConcurrentList<Player> _gameSelectors = new ConcurrentList<Player> ();
	private int indexOfCurrentGameSelector;
	/// <summary>
	/// Shared by PlayersCountdown, EnteredMiniGameRoutine and StartNextGameIfAllPlayersAreReady.
	/// Setting it to zero ends whichever countdown loop is running at its next frame.
	/// </summary>
	private float _remainingCountdownTime;
	private short _selectedGameButtonIndex = -1;
	private bool _startedMiniGameStartTimer;

	private ServerState _currentServerState;

	private int _miniGamesPlayed;

	/// <summary>
	/// Holds the scene of the chosen minigame. It stays null until a choice is made, and
	/// RequestMiniGame accepts only the first request while it is non-null.
	/// </summary>
	private string _requestedMiniGame;

	private PlayerTotalScoreSort sortPlayersByTotalScore = new PlayerTotalScoreSort();
	private PlayerGameScoreSort sortPlayersByGameScore = new PlayerGameScoreSort();

	/// <summary>
	/// Results of the last minigame. They must survive the scene change back to selection, because
	/// UpdatePlayersTotalScore adds their rewards to totals and clears them there.
	/// </summary>
	private List <ScoreEntry> _lastGameScores = new List<ScoreEntry>();
	private ScoreEntryScoreSort sortScoreEntryByScore = new ScoreEntryScoreSort();

	/// <summary>
	/// Coroutines started through StartNewServerRoutine and StartNewSubRoutine, kept so the next
	/// server routine or StopMatchmakingGame can stop them all.
	/// </summary>
	private List<Coroutine> _serverRoutines = new List<Coroutine>();

	/// <summary>
	/// Name and netId of the player whose turn it is to choose. It is copied to every player by
	/// SendGameSelectorToPlayers.
	/// </summary>
	private GameSelector _gameSelector;
	
	#endregion

	/// <summary>
	/// Routes server state changes through one place so each one is logged.
	/// </summary>
	private void SetServerState(ServerState newState)
	{
		_currentServerState = newState;
		Debug.Log("SERVER STATE: " + newState);
	}
    #region Monobehaviour
    /// <summary>
    /// Keeps one GameManager across scene loads. It registers the Resources prefabs for Player,
    /// Avatar and AvatarFace so clients can spawn the objects the server creates from them.
    /// </summary>
    void Start()
    {
		if(instance == null){

			instance = this;
			DontDestroyOnLoad(instance);
			
			/* Note: ResourcesLoad NetworkIdentity Prefabs */
			GameObject playerPrefab = Resources.Load("Player") as GameObject;
			ClientScene.RegisterPrefab(playerPrefab);
		
			GameObject avatarPrefab = Resources.Load("Avatar") as GameObject;
			ClientScene.RegisterPrefab(avatarPrefab);
		
			GameObject avatarFacePrefab = Resources.Load("AvatarFace") as GameObject;
			ClientScene.RegisterPrefab(avatarFacePrefab);
		
		}else{
			// A second manager, for example one from reloading the scene that holds it, removes
			// itself so instance stays unique.
			Destroy(gameObject);
		}
    }
	
	/// <summary>
	/// Pausing the app while connected leaves the match at once: the disconnect overlay is shown if
	/// present, and StopMatchmakingGame runs with the current state.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus && IsNetworkedGame())
		{
			//We need to disconnect this client
			Debug.Log("lost focus, disconnecting...state: "+_currentServerState);
			
			if(GameSelectionUI.instance != null && GameSelectionUI.instance.disconnectOverlay != null)
	        {
	            GameSelectionUI.instance.disconnectOverlay.SetActive(true);
	        }
			StopMatchmakingGame();
		}
	}
    #endregion
	
	#region NetworkManager overrides
	/// <summary>
	/// Resets the per-match counters each time a server starts; the player lists are not cleared
	/// here.
	/// </summary>
	public override void OnStartServer()
	{
		base.OnStartServer();
		
		//we are starting up the server
		SetServerState(ServerState.StartingUp);
		
		Debug.Log("PLAYERS "+_players.Count);
		
		_miniGamesPlayed = 0;
		
		indexOfCurrentGameSelector = 0;
	}
	
	
	/// <summary>
	/// Creates the server-side Player for a new connection and adds it to both lists. It then binds
	/// the Player to the connection; the avatar comes later, from PlayerSignIn.
	/// </summary>
	public override void OnServerAddPlayer (NetworkConnection conn, short playerControllerId)
	{	
		GameObject newPlayerGO = GameObject.Instantiate (Resources.Load("Player") as GameObject, Vector3.zero, Quaternion.identity);
		Player player = newPlayerGO.GetComponent<Player> ();
		
		_players.Add (player);
		_gameSelectors.Add (player);
		NetworkServer.AddPlayerForConnection(conn, newPlayerGO, playerControllerId);
		
		//Player joined while waiting for players to join, so we're ready to create the timer and select the minigames
		if(_currentServerState == ServerState.StartingUp && _players.Count > 0)
		{		
			// The first player to join moves the server from StartingUp to SelectingGame.
			SetServerState(ServerState.SelectingGame);
		}
	}
	
	public override void OnServerRemovePlayer (NetworkConnection conn, PlayerController player)
	{
		Debug.Log ("Server remove player");
		base.OnServerRemovePlayer(conn, player);
		
		Player leavingPlayer = GetPlayerForConnection (conn);
		if (leavingPlayer != null) 
		{
			// Example with selectors [A, B, C] and B's turn (index 1). If A leaves, the index goes
			// to -1 and after removal [B, C] gives index 0, so B keeps the turn. If B leaves, the
			// index goes to 0 and [A, C] gives index 1, so C takes it.
			int index = _gameSelectors.IndexOf (leavingPlayer);
			// UpdateGameSelector below moves the turn on by one: step back so the selector keeps it,
			// or the next player takes it when the selector left.
			indexOfCurrentGameSelector -= index < indexOfCurrentGameSelector ? 2 : 1;
			// Unity defers destruction to the end of the frame, so leavingPlayer's avatar ids
			// below are still readable.
			Destroy (leavingPlayer);
			
			_players.Remove (leavingPlayer);
			_gameSelectors.Remove (leavingPlayer);
			
			// Destroys the leaving player's avatar and avatar face by their stored netIds, if
			// those objects still exist on the server.
			GameObject tempInstance = NetworkServer.FindLocalObject (leavingPlayer.avatarNetId);
			
			if (tempInstance != null) {
				Destroy (tempInstance);
			}
			tempInstance = null;
			
			GameObject tempFaceInstance = NetworkServer.FindLocalObject (leavingPlayer.avatarFaceNetId);
			
			if (tempFaceInstance != null) {
				Destroy (tempFaceInstance);
			}
			tempFaceInstance = null;

			// A new selector is chosen in every scene, but it is only pushed to clients here
			// during a minigame. Elsewhere the value travels with the next
			// SendGameSelectorToPlayers.
			UpdateGameSelector();
			if(NetworkManager.networkSceneName.StartsWith(MINI_GAME_PREFIX)){
				SendGameSelectorToPlayers ();
			}
		} else {
			Debug.Log("null player");
		}
	}
	
	/// <summary>
	/// Assumes the connection has at least one player controller; index 0 is read without a check.
	/// </summary>
	public static Player GetPlayerForConnection(NetworkConnection conn)
	{
		return conn.playerControllers[0].gameObject.GetComponent<Player>();
	}
	
	/// <summary>
	/// Finds the Player by netId and copies the signed-in profile into its synced fields. It then
	/// spawns the avatar that fits the current scene. signedIn is set last, and
	/// ServerChangedSceneRoutine uses it to decide who gets avatars after later scene changes.
	/// </summary>
	public void PlayerSignIn(NetworkInstanceId id, string playerName, Appearance appearance, IAPPackage ownedPackages, int playerXP, int playerLevel)
	{	
		for (int i = 0; i < _players.Count; i++) 
		{
			if (_players [i] != null && _players [i].netId == id) 
			{
				// Formats the package flags as eight binary digits for the log, for example 5
				// becomes 00000101.
				string stringPackage = System.Convert.ToString((int)ownedPackages,2).PadLeft(8,'0');
				Debug.Log("player signin: " + id + " playerName: " + playerName + " " + appearance.ToString() + "\nowned: "+stringPackage);
				// With only one player in the match, that player becomes the game selector
				// straight away.
				if(_players.Count == 1)
				{
					_gameSelector.selectorId = _players[i].netId;
					_gameSelector.selectorName = playerName;
				}
				
				_players [i].NetworkplayerName = playerName;
				_players [i].NetworkownedIAPPackages = ownedPackages;
				_players [i].NetworkplayerLevel = playerLevel;
				_players[i].NetworkplayerXP = playerXP;
				_players[i].NetworkgameSelector = _gameSelector;
				
				// A player who signs in while a minigame is running is told so through an RPC.
				if(_currentServerState == ServerState.MiniGameInProgress)
				{
					_players [i].CallRpcOnGameInProgress(_players[i].playerName);
				}
				
				// Appearance is applied before the avatar is spawned, so the avatar is created
				// with the new values already on the player.
				SetAppearanceOnSignIn(_players[i], appearance);
				
				SpawnAppropriateAvatar(_players[i]);
				
				_players [i].signedIn = true;
				break;
			}
		}
	}
	
	/// <summary>
	/// Copies each appearance slot that is non-zero and differs from the player's current value. A
	/// zero slot leaves the player's existing item in place, and equal values are not written
	/// again.
	/// </summary>
	public void SetAppearanceOnSignIn(Player player, Appearance appearance)
	{
		//called when a player has signed in
		//Appearance has most items unequipped if player has none
		if(appearance.faceItemLower !=0 && player.faceItemLower != appearance.faceItemLower)
		{
			player.NetworkfaceItemLower = appearance.faceItemLower;
		}
		if(appearance.faceItemUpper !=0 && player.faceItemUpper != appearance.faceItemUpper)
		{
			player.NetworkfaceItemUpper = appearance.faceItemUpper;
		}
		if(appearance.facePaint !=0 && player.facePaint != appearance.facePaint)
		{
			player.NetworkfacePaint = appearance.facePaint;
		}
		if(appearance.hair !=0 && player.hair != appearance.hair)
		{
			player.Networkhair = appearance.hair;
		}
		if(appearance.handItem !=0 && player.handItem != appearance.handItem)
		{
			player.NetworkhandItem = appearance.handItem;
		}
		if(appearance.hat !=0 && player.hat != appearance.hat)
		{
			player.Networkhat = appearance.hat;
		}
		if(appearance.legs !=0 && player.legs != appearance.legs)
		{
			player.Networklegs = appearance.legs;
		}
		if(appearance.neckItem !=0 && player.neckItem != appearance.neckItem)
		{
			player.NetworkneckItem = appearance.neckItem;
		}
		if(appearance.shoes !=0 && player.shoes != appearance.shoes)
		{
			player.Networkshoes = appearance.shoes;
		}
		if(appearance.skin !=0 && player.skin != appearance.skin)
		{
			player.Networkskin = appearance.skin;
		}
		if(appearance.upperBody !=0 && player.upperBody != appearance.upperBody)
		{
			player.NetworkupperBody = appearance.upperBody;
		}
	}
	
	/// <summary>
	/// Linear search over _players by netId. If no player matches, nothing changes and an error is
	/// logged.
	/// </summary>
	public void PlayerEquipAvatarItem (NetworkInstanceId playerId, long storeEntryId, AvatarItem.AvatarItemType type)
	{
		//really should find a better way to find this player, this could be really slow with a lot of players
		Player targetPlayer = null;
		for (int i = 0; i < _players.Count; i++) 
		{
			if (_players [i] != null && _players [i].netId == playerId) 
			{
				targetPlayer = _players [i];
				break;
			}
		}
		if (targetPlayer != null) {
			targetPlayer.SetAvatarItemSyncVar(storeEntryId, type);
		} else {
			Debug.LogError("PlayerChangeAvatarItem failed since no player was found with netId: "+playerId);
		}
	}
	
	/// <summary>
	/// Player remove the equipped avatar item of the given type
	/// </summary>
	/// <param name="playerId">Player identifier.</param>
	/// <param name="type">Type.</param>
	public void PlayerUnequipAvatarItem(NetworkInstanceId playerId, AvatarItem.AvatarItemType type)
	{
		// Reuses the equip path with store entry id 0 for the given slot.
		PlayerEquipAvatarItem(playerId, 0, type);
	}
	
	
	
	/// <summary>
	/// Spawns at most one scene-specific object per player, with client authority given to that
	/// player. In the selection scene it is an Avatar; in a minigame scene it is an AvatarFace, and
	/// only before the minigame is in progress. Other scenes spawn nothing.
	/// </summary>
	public void SpawnAppropriateAvatar(Player player)
	{
		if(player != null)
		{
			if(NetworkManager.networkSceneName == Scenes.GameSelection)
			{
				if(player.Avatar == null)
				{	
					Debug.Log("spawning avatar: "+player.playerName);
					GameObject newAvatarObj = Instantiate(Resources.Load("Avatar")) as GameObject;
					Avatar avatar = newAvatarObj.GetComponent<Avatar>();
					avatar.NetworkplayerId = player.netId;
					avatar.NetworkplayerName = player.playerName;
					avatar.NetworkplayerLevel = player.playerLevel;
					avatar.NetworktotalScore = player.totalScore;

					// The netId is read only after spawning, because the identity gets it when
					// spawned. OnServerRemovePlayer later uses the stored id to find and destroy
					// the object.
					NetworkServer.SpawnWithClientAuthority(newAvatarObj, player.gameObject);
					
					NetworkInstanceId newAvatarID = newAvatarObj.GetComponent<NetworkIdentity>().netId;
					player.NetworkavatarNetId = newAvatarID;
				}
			}
			else if (NetworkManager.networkSceneName.StartsWith(MINI_GAME_PREFIX))
			{
				// Once MiniGameInProgress is set, late joiners get no AvatarFace in this minigame.
				if(_currentServerState != ServerState.MiniGameInProgress)
				{
					if(player.AvatarFace == null)
					{
						GameObject newAvatarFaceObj = Instantiate(Resources.Load("AvatarFace")) as GameObject;
						AvatarFace avatarFace = newAvatarFaceObj.GetComponent<AvatarFace>();
						avatarFace.NetworkplayerId = player.netId;
						avatarFace.NetworkgameScore = player.gameScore;

						NetworkServer.SpawnWithClientAuthority(newAvatarFaceObj, player.gameObject);
						
						NetworkInstanceId newAvatarID = newAvatarFaceObj.GetComponent<NetworkIdentity>().netId;
						player.NetworkavatarFaceNetId = newAvatarID;
					}
				}
			}
		}else{
			Debug.LogError("player null");
		}
	}
	
	#endregion GameManager Signin
	
	#region Coroutine Helpers
	/// <summary>
	/// False when no manager exists yet, so it can be called from anywhere without a null check.
	/// </summary>
	public static bool IsNetworkedGame()
	{
		return instance != null && instance.IsClientConnected();
	}
	
	/// <summary>
	/// Stops every tracked coroutine, including the one calling this, then starts the given one as
	/// the only tracked routine. This is what lets a new phase cancel an unfinished countdown.
	/// </summary>
	private void StartNewServerRoutine(IEnumerator routineEnumerator){
		if(_serverRoutines != null && _serverRoutines.Count > 0)
		{
			for(int i = 0; i < _serverRoutines.Count; i++)
			{
				StopCoroutine(_serverRoutines[i]);
			}
		}
		
		_serverRoutines.Clear();
		StartNewSubRoutine(routineEnumerator);
	}
	
	/// <summary>
	/// Tracks the started coroutine so it is stopped along with the current server routine.
	/// </summary>
	private Coroutine StartNewSubRoutine(IEnumerator routineEnumerator){
		Coroutine startedRoutine = StartCoroutine(routineEnumerator);
		_serverRoutines.Add(startedRoutine);
		return startedRoutine;
	}
	#endregion
	
	#region NetworkClient
	/// <summary>
	/// Readies the connection and asks for local player 0 on connect, which leads to
	/// OnServerAddPlayer on the server.
	/// </summary>
	public override void OnClientConnect(NetworkConnection conn)
    {
		ClientScene.Ready(conn);
		ClientScene.AddPlayer(0);
    }
	
	public override void OnClientDisconnect(NetworkConnection conn)
	{
		base.OnClientDisconnect(conn);
		Debug.Log("XXX OnClientDisconnect! conn: " + conn);
		clientDisconnectEvent.Invoke();
	}
	
	public override void OnClientSceneChanged(NetworkConnection conn)
	{
		// After a scene load the client is marked ready again. A player is added only if this
		// client has none yet, so a player object is not requested twice.
		if(base.IsClientConnected() && !ClientScene.ready){
			ClientScene.Ready(conn);
			if(ClientScene.localPlayers.Count == 0)
			{
				ClientScene.AddPlayer(0);
			}
		}

		clientSceneChangedEvent.Invoke(conn);
	}
	
	/// <summary>
	/// Zeroes each player's per-minigame score.
	/// </summary>
	private void SendResetGameScoreToPlayers()
	{
		for(int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null)
			{
				_players[i].NetworkgameScore = 0;
			}
		}
	}
	#endregion

	#region NetworkServer
	public override void OnServerConnect (NetworkConnection conn)
	{
		Debug.LogFormat("OnServerConnect\nID {0}\nAddress {1}\nHostID {2}", conn.connectionId, conn.address, conn.hostId);
		// Six or more players is only logged; the connection is still handed to the base handler.
		if(_players.Count >= 6)
		{
			Debug.Log("too many players: "+_players.Count);
		}
		base.OnServerConnect (conn);
	}

	public override void OnServerSceneChanged (string sceneName)
	{
		// Game scores are reset only when returning to selection after at least one minigame; the
		// first entry into selection leaves them as they are.
		if(_miniGamesPlayed > 0)
		{
			if(sceneName == Scenes.GameSelection)
			{
				SendResetGameScoreToPlayers();
			}
		}
		
		// Replaces any routine still running from the previous scene.
		StartNewServerRoutine(ServerChangedSceneRoutine(sceneName));

	}

	/// <summary>
	/// Leaves or ends the current match depending on the state and on whether this instance is the
	/// server. It then resets the state, the pending minigame and the last scores, so a new match
	/// starts from NotStarted.
	/// </summary>
	public void StopMatchmakingGame()
	{
		Debug.Log("!! stop matchmaking");
		// Only the server runs the tracked routines, so they are only stopped when a server is
		// active.
		if(NetworkServer.active && _serverRoutines != null && _serverRoutines.Count > 0)
		{
			for(int i = 0; i < _serverRoutines.Count; i++)
			{
				StopCoroutine(_serverRoutines[i]);
			}
		}

		switch(_currentServerState)
		{
			case ServerState.NotStarted:
				// With NotStarted, no active server and a scene other than the Lobby, the client
				// still leaves the match.
				if(!NetworkServer.active && SceneManager.GetActiveScene().name != Scenes.Lobby)
				{
					LeaveMatchAsClient();
				}
				break;
			case ServerState.StartingUp:
			case ServerState.SelectingGame:
			case ServerState.StartingGame:
			case ServerState.InMiniGame:
			case ServerState.MiniGameInProgress:
				// Any state from StartingUp onward means a match exists: the host destroys it and
				// a client drops its connection.
				returningFromGameSelection = true;
				if(NetworkServer.active)
				{
					TerminateMatchAsHost();
				}
				else
				{
					LeaveMatchAsClient();
				}
				break;
		}
		// Set directly rather than through SetServerState, so this reset is not logged.
		_currentServerState = ServerState.NotStarted;
		_requestedMiniGame = null;
		_lastGameScores.Clear();
	}

	private void LeaveMatchAsClient()
	{
		if(matchMaker != null && matchInfo != null)
		{
			// The shutdown runs in the DropConnection callback, and it runs even when the drop
			// reports failure, so the client is always stopped.
			matchMaker.DropConnection(matchInfo.networkId, matchInfo.nodeId, 0, (bool success, string info) =>
			{
				if(!success)
					Debug.LogErrorFormat("Failed to disconnect from matchmaking game. {0}", info);
				StopMatchMaker();
				StopClient();
				matchInfo = null;
			});
		}
		else
		{
			// Without matchmaker data the client is stopped at once, with no matchmaking call.
			Debug.LogWarning("No matchmaker or matchInfo despite being a client in matchmaking state.");
			StopMatchMaker();
			StopClient();
			matchInfo = null;
		}
	}

	private void TerminateMatchAsHost()
	{
		// The game group stored under matchName is removed before the match itself is destroyed.
		FirebaseConnection.Instance.RemoveGameGroup(matchName);
		if(matchMaker != null && matchInfo != null)
		{
			// As with the client path, StopHost runs in the callback whether or not DestroyMatch
			// succeeded.
			matchMaker.DestroyMatch(matchInfo.networkId, 0, (bool success, string info) =>
			{
				if(!success)
					Debug.LogErrorFormat("Failed to terminate matchmaking game. {0}", info);
				StopMatchMaker();
				StopHost();
				matchInfo = null;
			});
		}
		else
		{
			Debug.LogWarning("No matchmaker or matchInfo despite being a server in matchmaking state.");
			StopMatchMaker();
			StopHost();
			matchInfo = null;
		}
	}

	/// <summary>
	/// Destroys the local Player objects and empties _players; _gameSelectors is left unchanged
	/// here.
	/// </summary>
	public override void OnStopClient()
	{
		Debug.Log("OnStopClient");
		base.OnStopClient();
		for(int i = 0; i < _players.Count; i++)
		{
			Player player = _players[i];
			if(player != null)
			{
				Destroy(player.gameObject);
			}
		}
		_players.Clear();
	}

	/// <summary>
	/// Destroys Player objects across the network and empties both player lists. It also clears the
	/// static networkSceneName, which otherwise keeps its value into the next match.
	/// </summary>
	public override void OnStopHost()
	{
		base.OnStopHost();
		Debug.Log("OnStopHost");
		for(int i = 0; i < _players.Count; i++)
		{
			Player player = _players[i];
			if(player != null)
			{
				NetworkServer.Destroy(player.gameObject);
			}
		}
		_players.Clear();
		_gameSelectors.Clear();
		NetworkManager.networkSceneName = string.Empty;
	}

	/// <summary>
	/// Runs after every server scene change. It waits for clients, spawns avatars for signed-in
	/// players whose connections are ready, and applies the last minigame's rewards. It then enters
	/// the phase that matches the scene.
	/// </summary>
	IEnumerator ServerChangedSceneRoutine(string sceneName)
	{
		// Continues after all clients are ready or after the timeout; the outcome is not checked.
		yield return StartNewSubRoutine(AwaitClientsSceneLoadings());

		for (int i = 0; i < _players.Count; i++) 
		{
			if (_players[i] != null) 
			{
				// Players who are not signed in yet are skipped; PlayerSignIn spawns their avatar
				// when they do sign in.
				if (_players[i].signedIn && _players[i].connectionToClient.isReady) {
					SpawnAppropriateAvatar(_players[i]);
				}
			}
		}
		
		// Must run after the scene change and before the next minigame, because
		// EnteredMiniGameRoutine clears _lastGameScores when it collects new ones.
		UpdatePlayersTotalScore();
		
		if(sceneName == Scenes.GameSelection)
		{
			SetServerState(ServerState.SelectingGame);
			StartEnterMiniGameCountdown();

		}
		else if(sceneName.StartsWith(MINI_GAME_PREFIX))
		{
			SetServerState(ServerState.InMiniGame);
			// StartNewServerRoutine and StartEnterMiniGameCountdown stop this routine too, so they
			// are its last steps.
			StartNewServerRoutine(EnteredMiniGameRoutine());
		}
	}
	
	/// <summary>
	/// On the first visit to selection (_miniGamesPlayed is 0) no countdown starts, and the game
	/// waits for the selector's RequestMiniGame.
	/// </summary>
	void StartEnterMiniGameCountdown()
	{
		if (_miniGamesPlayed != 0) 
		{
			_startedMiniGameStartTimer = true;

			SendUpdatePlayersIntruction((short)Instructions.SelectingGame);
	
			StartNewServerRoutine(CountdownAndEnterMiniGameRoutine (_selectingGameCountdown));
		}
	}
	
	/// <summary>
	/// Counts down, then changes to the requested minigame or, if none was chosen, to a random free
	/// one announced to players first.
	/// </summary>
	IEnumerator CountdownAndEnterMiniGameRoutine(float countdownTime)
	{
		yield return StartNewSubRoutine(PlayersCountdown(countdownTime));

		// While the extra auto-select countdown runs, _requestedMiniGame is still null, so a
		// RequestMiniGame in that time is accepted and replaces this routine.
		if(_requestedMiniGame == null)
		{
			//Player did not select selected the minigame, force enter random mini game.
			SendUpdatePlayersIntruction((short)Instructions.TimerGameStart);

			MiniGameEntry randomMiniGame = GetRandomFreeMiniGame();
			SendMiniGameAutoSelectSequenceStarted(randomMiniGame.sceneName);
			
			//Wait for in-game counter before actually selecting
			yield return StartNewSubRoutine(PlayersCountdown(_onGameSelectedCountdown));
			
			_requestedMiniGame = randomMiniGame.sceneName;
		}		

		// ServerChangeScene triggers OnServerSceneChanged, which starts the next server routine.
		ServerChangeScene(_requestedMiniGame);
		_requestedMiniGame = null;
		// Counted here when entering a minigame and again when EnteredMiniGameRoutine returns to
		// selection, so one full round adds two.
		_miniGamesPlayed++;
	}
	
	MiniGameEntry GetRandomFreeMiniGame()
	{
		List<MiniGameEntry> freePackageMiniGames = MiniGameData.Instance.GetAllMiniGamesInPackage(IAPPackage.Free);
		// Random.Range with integers excludes the upper bound, so the index runs from 0 to Count -
		// 1. An empty list gives 0 and the indexer throws.
		return freePackageMiniGames[Random.Range(0, freePackageMiniGames.Count)];
	}
	
	
	/// <summary>
	/// Runs one minigame from start to results. It waits for clients, counts in three seconds,
	/// starts play with a shared seed and runs the game timer. It then ranks the scores, shows
	/// results and tickets, passes the selector turn on, and returns to selection after the results
	/// timeout.
	/// </summary>
	IEnumerator EnteredMiniGameRoutine()
	{
		// Three-second lead-in, kept in the shared field so StartNextGameIfAllPlayersAreReady can
		// cut it short.
		_remainingCountdownTime = 3;
		Debug.Log("entered minigame");
		int newTime;
		int lastTime = Mathf.CeilToInt(_remainingCountdownTime);
		yield return StartNewSubRoutine(AwaitClientsSceneLoadings());

		SendAllClientsReadyLoadingMiniGame();
		SetServerState(ServerState.MiniGameInProgress);

		// Sends each whole second as an instruction value when it changes: with 3 seconds it sends
		// 2, then 1, then 0, since the ceiling of a small negative remainder is 0.
		while (_remainingCountdownTime > 0)
		{
			yield return null;
			_remainingCountdownTime -= Time.deltaTime;
			
			newTime = Mathf.CeilToInt(_remainingCountdownTime);
			if (newTime != lastTime)
			{
				lastTime = newTime;
				
				SendUpdatePlayersIntruction((short)newTime);
			}
		}
		
		yield return new WaitForSeconds(1f);
		
		SendStartMiniGame();
		float gameDuration = MiniGameController.Current.GetGameDuration();
		// SortAvatarFaces runs at each whole-second tick, so the face order follows the live game
		// scores.
		yield return StartNewSubRoutine(PlayersCountdown(gameDuration, SortAvatarFaces));
		
		SendEndMiniGame();
		// Drops the previous round's entries. Players whose GetAsScoreEntry returns null are not
		// counted as active and get no rank.
		_lastGameScores.Clear();
		int activePlayerCount = 0;
		for(int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null)
			{
				ScoreEntry scoreEntry = _players[i].GetAsScoreEntry();
				if(scoreEntry != null)
				{
					activePlayerCount++;
					_lastGameScores.Add(scoreEntry);
				}
			}
		}

		_lastGameScores.Sort(sortScoreEntryByScore);

		// Rank 1 goes to the first entry after sorting with sortScoreEntryByScore. Each reward is
		// the number of entries left from that rank on, plus 4 - rank for the top three. With 4
		// entries the rewards are 7, 5, 3 and 1.
		byte rank = 1;
		byte baseReward = (byte)_lastGameScores.Count;
		for(int i = 0; i < _lastGameScores.Count; i++)
		{
			_lastGameScores[i].rank = rank;
			_lastGameScores[i].reward = (byte) (baseReward + (rank < 4 ? (4 - rank) : 0));
			rank++;
			baseReward--;
		}

		//show mini game score windows
		for(int j = 0; j < _lastGameScores.Count; j++)
		{
			// Each scored player's end-score RPC carries that player's own entry, matched by
			// connection id.
			for (int i = 0; i < _players.Count; i++)
			{
				if (_players[i] != null && _players[i].connectionToClient.connectionId == _lastGameScores[j].connectionId)
				{
					_players[i].CallRpcCreateMiniGameEndScore(_lastGameScores[j].playerName, _lastGameScores[j].rank, _lastGameScores[j].score, _lastGameScores[j].reward, (byte) activePlayerCount);
					break;
				}
			}
		}

		for (int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null)
			{
				for(int j = 0; j < _lastGameScores.Count; j++)
				{
					if(_lastGameScores[j].connectionId == _players[i].connectionToClient.connectionId)
					{
						_players[i].CallRpcShowMiniGameScoreWindow(_lastGameScores[j].rank);
						break;
					}
				}
			}
		}

		yield return new WaitForSeconds(1f);
		
		// Ticket rewards use networkSceneName, which is still this minigame because the scene
		// changes only at the end of this routine.
		SendShowAndDeliverTicketsToPlayers();

		// Passes the turn to the next player in join order and tells every client who it is before
		// the results countdown.
		UpdateGameSelector();
		SendGameSelectorToPlayers();
		
		for(int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null)
			{
				// Ready flags are cleared so the next start needs every player to confirm again.
				_players[i].NetworkisReadyToPlay = false;
			}
		}
		
		yield return StartNewSubRoutine(PlayersCountdown(_resultScreenTimeout));
		
		// _lastGameScores is kept through this change; ServerChangedSceneRoutine adds the rewards
		// to total scores after it.
		ServerChangeScene(Scenes.GameSelection);
		_requestedMiniGame = null;
		_miniGamesPlayed++;
	}




	/// <summary>
	/// Adds each scored player's reward to their total score, matching by connection id. It then
	/// sorts _players by total score and empties the score list. Without scores, nothing changes.
	/// </summary>
	void UpdatePlayersTotalScore()
	{
		if(_lastGameScores.Count > 0)
		{
			for(int j = 0; j < _lastGameScores.Count; j++)
			{
				for (int i = 0; i < _players.Count; i++)
				{
					if (_players[i] != null)
					{
						if(_lastGameScores[j] != null && _players[i].connectionToClient.connectionId == _lastGameScores[j].connectionId)
						{
							Player player = _players[i];
							player.NetworktotalScore = player.totalScore + _lastGameScores[j].reward;
							break;
						}
					}
				}
			}
			
			//sort players
			_players.Sort(sortPlayersByTotalScore);
			
			// Clearing here keeps the same rewards from being added twice on a later scene change.
			_lastGameScores.Clear();
		}
	}
	
	/// <summary>
	/// Only the first request is taken. A choice of the selection scene itself starts at once; any
	/// minigame waits _onGameSelectedCountdown first. The selector is cleared before the countdown,
	/// so no player holds the turn during it.
	/// </summary>
	public void RequestMiniGame(string sceneName, short selectedGameButtonIndex)
	{
		if(_requestedMiniGame == null)
		{
			_requestedMiniGame = sceneName;
			SetServerState(ServerState.StartingGame);
			SendNextGameInfoToPlayers(selectedGameButtonIndex);
			SendUpdatePlayersIntruction((short)Instructions.TimerGameStart);
			
			float countdownTime = 0;
			if(sceneName == Scenes.GameSelection)
			{ 
				countdownTime = 0;
			}
			else
			{
				countdownTime = _onGameSelectedCountdown;
			}
			
			ClearGameSelector ();
		
			StartNewServerRoutine(CountdownAndEnterMiniGameRoutine(countdownTime));
		}else{
			Debug.Log("ignoring input since a minigame has already been selected");
		}
	}
	
	/// <summary>
	/// Counts non-null players and how many are ready; null entries do not count toward the total.
	/// If every counted player is ready, the running countdown ends at its next frame. For example,
	/// 3 entries with one null and 2 ready qualifies.
	/// </summary>
	public void StartNextGameIfAllPlayersAreReady()
	{
		int tempPlayerCount = _players.Count;
		int readyCount = 0;
		for(int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null)
			{
				if(_players[i].isReadyToPlay)
					readyCount++; 
			}else{
				tempPlayerCount--;
			}
		}
	
		if(tempPlayerCount > 0 && readyCount == tempPlayerCount)
		{
			_remainingCountdownTime = 0;
		}
	}
	
	/// <summary>
	/// The selector is not sent SetNextMiniGame, but every player, the selector included, gets the
	/// ready button.
	/// </summary>
	public void SendNextGameInfoToPlayers(short selectedGameButtonIndex)
	{
		_selectedGameButtonIndex = selectedGameButtonIndex;
		
		for(int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null)
			{
				if(!_players[i].IsGameSelector())
				{
					_players[i].CallRpcSetNextMiniGame(_selectedGameButtonIndex);
				}
				_players[i].CallRpcShowReadyToPlayButton();
			}
		}
	}

	/// <summary>
	/// Writes one shared Countdown value to every player's synced field.
	/// </summary>
	public void UpdatePlayerCountdowns(int currentTime, int totalTime)
	{
		Countdown cd = new Countdown(currentTime, totalTime);
		
		for(int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null)
			{
				_players[i].Networkcountdown = cd;
			}
		}
	}
	
	/// <summary>
	/// Sends the same instruction value to each non-null player by RPC.
	/// </summary>
	public void SendUpdatePlayersIntruction(short instruction)
	{
		for(int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null)
			{
				_players[i].CallRpcUpdateIntruction(instruction);
			}
		}
	}

	/// <summary>
	/// Announces the randomly picked minigame's scene name to every player before its countdown.
	/// </summary>
	public void SendMiniGameAutoSelectSequenceStarted(string randomMiniGame){
		for(int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null)
			{
				_players[i].CallRpcOnAutoSelectMiniGameStarted(randomMiniGame);
			}
		}
	}
	/// <summary>
	/// Sets the taunt id only on the player who started it; other clients read it from that
	/// player's synced field.
	/// </summary>
	public void SendPlayerInitiatedTaunt(long tauntStoreEntryId, NetworkInstanceId initiatingPlayer)
	{
		for(int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null && _players[i].netId == initiatingPlayer)
			{
				_players[i].NetworktauntStoreEntryId = tauntStoreEntryId;
				break;
			}
		}
	}
	
	/// <summary>
	/// Stores the ready flag on the player and shows the ready bubble through an RPC.
	/// </summary>
	public void SendPlayerIsReady(NetworkInstanceId playerId, bool isReady)
	{
		for(int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null && _players[i].netId == playerId)
			{
				_players[i].NetworkisReadyToPlay = isReady; 
				_players[i].CallRpcShowReadyBubble(isReady);
				break;
			}
		}
	}
	
	/// <summary>
	/// Adds the given amount to the player's current XP; unknown ids are ignored.
	/// </summary>
	public void SendPlayerUpdateExperience(NetworkInstanceId playerId, int expAmount)
	{
		Player player = GetPlayer(playerId);
		
		if(player != null)
		{
			player.NetworkplayerXP = player.playerXP + expAmount;
		}
	}
	
	public void SendPlayerLevelUp(NetworkInstanceId playerId, int nextLevel)
	{
		Player player = GetPlayer(playerId);
		if(player != null)
		{
			player.NetworkplayerLevel = nextLevel;
		}
	}
	/// <summary>
	/// Combines the new package with the owned flags using OR, so this call only adds packages.
	/// </summary>
	public void SendUpdatePlayerOwnedPackages(NetworkInstanceId playerId, IAPPackage newPackage)
	{
		Player player = GetPlayer(playerId);
		if(player != null)
		{
			player.NetworkownedIAPPackages = player.ownedIAPPackages | newPackage ;
		}
	}
	
	/// <summary>
	/// Returns the first non-null player with this netId, or null.
	/// </summary>
	Player GetPlayer(NetworkInstanceId playerId)
	{
		for(int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null && _players[i].netId == playerId)
			{
				return _players[i];
			}
		}
		return null;
	}

    /// <summary>
    /// Lists players from the last minigame in rank order first, then everyone else in _players
    /// order. Once UpdatePlayersTotalScore has cleared the scores, this is just _players, sorted by
    /// total score.
    /// </summary>
    public List<Player> GetRankedPlayerList()
    {
        List<Player> rankedPlayers = new List<Player>();

        for (int j = 0; j < _lastGameScores.Count; j++)
        {
            for (int i = 0; i < _players.Count; i++)
            {
                if (_players[i] != null && _players[i].connectionToClient.connectionId == _lastGameScores[j].connectionId)
                {
                    rankedPlayers.Add(_players[i]);
                    break;
                }
            }
        }

        for (int i = 0; i < _players.Count; i++)
        {
            if (_players[i] != null && !rankedPlayers.Contains(_players[i]))
            {
                rankedPlayers.Add(_players[i]);
            }
        }

        return rankedPlayers;
    }
	
	#endregion
	
	#region NetworkServer Helpers
	/// <summary>
	/// Counts down from the given time, once per frame, in the shared _remainingCountdownTime.
	/// Players are sent the whole seconds left and the whole total, and action runs at each
	/// whole-second change. For 20 seconds players see 20/20, 19/20 and so on down to 0/20. A time
	/// of 0 sends 0/0 and returns at once.
	/// </summary>
	IEnumerator PlayersCountdown(float totalCountdownTime, System.Action action = null)
	{
		_remainingCountdownTime = totalCountdownTime;
		Debug.Log("timeGO: " + _remainingCountdownTime);
		int ceiledTotalCountdownTime = Mathf.CeilToInt(_remainingCountdownTime);
		int ceiledRemainingCountdownTime = ceiledTotalCountdownTime;
		UpdatePlayerCountdowns(ceiledRemainingCountdownTime, ceiledTotalCountdownTime);
		while (_remainingCountdownTime > 0) 
		{
			yield return null;
			_remainingCountdownTime -= Time.deltaTime;

			int newCeilTime = Mathf.CeilToInt(_remainingCountdownTime);
			if (newCeilTime != ceiledRemainingCountdownTime) 
			{
				ceiledRemainingCountdownTime = newCeilTime;
				UpdatePlayerCountdowns(ceiledRemainingCountdownTime, ceiledTotalCountdownTime);
				if(action != null)
					action();
			}
		}
	}
	
	/// <summary>
	/// Polls every frame until each non-null server connection is ready, or until about
	/// _waitBeforePlayerTimeout seconds of frame time have passed. With no connections the counts
	/// match and it ends at once. Yielding a bool only waits one frame.
	/// </summary>
	IEnumerator AwaitClientsSceneLoadings()
	{
		bool allClientsReady = false;
		float elapsedTime = 0f;
		while(elapsedTime < _waitBeforePlayerTimeout)
		{
			int connectionCount = 0;
			int readyCount = 0;
			for(int i = 0; i < NetworkServer.connections.Count; i++)
			{
				if(NetworkServer.connections[i] != null)
				{
					connectionCount ++;
					if(NetworkServer.connections[i].isReady)
						readyCount++;
				}
			}
			allClientsReady = connectionCount == readyCount;
			
			if(allClientsReady) {
				break;
			}

			elapsedTime += Time.deltaTime;
			yield return allClientsReady;
		}
		
		yield return allClientsReady;
		//Clients have timed out here, give them a chance to return to minigame selection screen
	}

	/// <summary>
	/// Sends the all-clients-ready RPC to each non-null player.
	/// </summary>
	void SendAllClientsReadyLoadingMiniGame()
	{
		for (int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null)
			{
				_players[i].CallRpcAllClientsReadyForMiniGame();
			}
		}
	}

	void SendStartMiniGame()
	{
		// One seed for all clients, between 0 and 10,000,000, sent together with the player list's
		// count.
		int seed = (int)(Random.Range(0f, 1f) * 10000000);

		for (int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null)
			{
				_players[i].CallRpcClientsStartTheMiniGame(seed, _players.Count);
			}
		}
	}
	
	/// <summary>
	/// Sends the end-of-minigame RPC to each non-null player.
	/// </summary>
	void SendEndMiniGame()
	{
		for (int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null)
			{
				_players[i].CallRpcClientsEndTheMiniGame();
			}
		}
	}

	/// <summary>
	/// Shows each scored player the tickets earned for their score in the current minigame scene.
	/// </summary>
	void SendShowAndDeliverTicketsToPlayers()
	{
		for(int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null)
			{
				for(int j = 0; j < _lastGameScores.Count; j++)
				{
					if(_lastGameScores[j].connectionId == _players[i].connectionToClient.connectionId)
					{
						if(_lastGameScores[j] != null)
						{
							short ticketsEarned = (short) MiniGameData.Instance.GetTicketsRewardFromMiniGameAndScore(NetworkManager.networkSceneName, _lastGameScores[j].score);
							_players[i].CallRpcShowTicketMachine(ticketsEarned);
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Re-sorts _players by game score and numbers the existing avatar faces 0, 1, 2 in that order.
	/// Players without a face are skipped, so the numbers stay contiguous.
	/// </summary>
	void SortAvatarFaces()
	{
		_players.Sort(sortPlayersByGameScore);
		
		int index = 0;
		for(int i = 0; i < _players.Count; i++)
		{
			if(_players[i] != null && _players[i].AvatarFace != null)
			{
				_players[i].AvatarFace.NetworksiblingIndex = index ++;
			}
		}
	}

	/// <summary>
	/// Moves the turn to the next index and wraps to the start: with 3 selectors, index 2 moves to
	/// 0. With no selectors the modulo throws.
	/// </summary>
	void DetermineNextPlayerForChoosingGame()
	{
		int index = indexOfCurrentGameSelector + 1;
		if (index < _gameSelectors.Count) {
			indexOfCurrentGameSelector = index;
		} else {
			indexOfCurrentGameSelector = index % _gameSelectors.Count;
		}
		Debug.Log("NextGameSelectorIndex: "+indexOfCurrentGameSelector);
	}
	#endregion
	
	#region GameSelector
	/// <summary>
	/// Advances the turn until it lands on a non-null selector, making at most nine attempts. If
	/// none is found, the previous selector stays in place. It returns without effect when there
	/// are no players.
	/// </summary>
	void UpdateGameSelector()
	{
		if (_players.Count > 0) {
			Debug.Log ("UPDATE GAME SELECTOR");
			//find next player
			Player selector = null;
			int count = 1;
			
			while(count < 10){ //try N times
				DetermineNextPlayerForChoosingGame();
				selector = _gameSelectors[indexOfCurrentGameSelector];
				if(selector != null){
					break;
				}else{
					count ++;
					Debug.Log("try: "+count);
				}
			}
			
			if (selector != null) {
				_gameSelector.selectorName = selector.playerName;
				_gameSelector.selectorId = selector.netId;
			} else {
				Debug.Log("null selector");
			}
			Debug.Log ("GAME SELECTOR: " + _gameSelector);
		} else {
			Debug.Log("no players");
		}
	}
	
	/// <summary>
	/// Clears the selector name and id and sends the empty selector to every player.
	/// </summary>
	void ClearGameSelector()
	{
		_gameSelector.selectorName = null;
		_gameSelector.selectorId = NetworkInstanceId.Invalid;
		SendGameSelectorToPlayers();
	}
	
	/// <summary>
	/// Copies the current selector into each non-null player's synced field.
	/// </summary>
	void SendGameSelectorToPlayers()
	{
		for(int i = 0;i < _players.Count; i++)
		{
			if(_players[i] != null){
				_players[i].NetworkgameSelector = _gameSelector;
			}
		}
	}
	#endregion
	
	#region UI
	//Used for the Hide/Show Matches buttons during testing
	protected void UnlistMatch()
	{
		// Sets the match's listed flag through the matchmaker. The log line runs whatever the
		// result.
		if (matchMaker != null)
			matchMaker.SetMatchAttributes(matchInfo.networkId, false, 0, (bool success, string info) =>
			{
				Debug.Log("Match hidden");
		});
	}
	
	protected void ListMatch()
	{
		if (matchMaker != null)
			matchMaker.SetMatchAttributes(matchInfo.networkId, true, 0, (bool success, string info) =>
			{
				Debug.Log("Match shown");
		});
	}
	#endregion

	#region DEBUG
	/// <summary>
	/// Calls to this method are kept only when the DEBUGZ symbol is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUGZ")]
	void DebugScoreList(string label)
	{
		StringBuilder builder = new StringBuilder(label);
		builder.Append("\nScoreList: \n");
		for(int i = 0; i < _lastGameScores.Count; i++)
		{
			builder.Append(i+1);
			builder.Append(". ");
			builder.Append(_lastGameScores[i].playerName);
			builder.Append(" score: ");
			builder.Append(_lastGameScores[i].score);
			builder.Append("\n");
		}
		Debug.Log(builder.ToString());
	}
	#endregion

	#region enums
	/// <summary>
	/// Server phases in the order a round passes through them. StopMatchmakingGame sets the state
	/// back to NotStarted.
	/// </summary>
	private enum ServerState
	{
		NotStarted,
		StartingUp,
		SelectingGame,
		StartingGame,
		InMiniGame,
		MiniGameInProgress
	}
	
	/// <summary>
	/// Instruction values sent to clients through SendUpdatePlayersIntruction.
	/// </summary>
	private enum Instructions : short
	{
		SelectingGame,
		TimerGameStart
	}
	#endregion
}
