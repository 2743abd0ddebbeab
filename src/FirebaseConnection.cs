using UnityEngine;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using System.Collections.Generic;
using Firebase.Unity.Editor;
using UnityEngine.Events;
using System;
using UnityEngine.Networking.Types;

public class FirebaseConnection
{
    DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
    private bool isInitialized;
    private bool needsReinitialization;
    private bool isSignedIn;
    private FirebaseAuth _auth;
    private DatabaseReference _db;
    private FirebaseUser _authUser;
    private static List<string> _validQuickplayEntries = new List<string>();
    private DatabaseReference _quickplayRef;
    [Serializable] public class FirebaseOutputEvent : UnityEvent<string> { }

    static string lastestGameVersion_KEY = "LatestGameVersion";
    string latestGameVersion;
    public static string USER_ID_KEY = "UID";
    private string _userId;
    public FirebaseOutputEvent _onFirebaseOutputEvent = new FirebaseOutputEvent();
    private string _lastGameGroupName;

    public FirebaseConnection()
	{
	}

    public static FirebaseConnection Instance { get { return Nested._instance; } }

    #region init
    private class Nested
    {
        static Nested() { _instance = new FirebaseConnection(); _instance.Init(); }
        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        internal static readonly FirebaseConnection _instance;
    }
    void Init()
    {
        dependencyStatus = FirebaseApp.CheckDependencies();
        if (dependencyStatus != DependencyStatus.Available)
        {
            FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                dependencyStatus = FirebaseApp.CheckDependencies();
                if (dependencyStatus == DependencyStatus.Available)
                {
                    InitializeFirebase();
                    ReadLatestGameVersion();
                }
                else
                {
                    Debug.LogError(
                      "Could not resolve all Firebase dependencies: " + dependencyStatus);
                    needsReinitialization = true;
                }
            });
        }
        else
        {
            InitializeFirebase();
        }
        if (isInitialized)
        {
            ReadLatestGameVersion();
        }
    }

    public void WakeUp()
    {
        Debug.Log("FirebaseConnection: I'm awake!");
        if (needsReinitialization)
        {
            Debug.Log("FirebaseConnection failed initialization, trying again...");
            needsReinitialization = false;
            Init();
        }
    }

    public bool IsInitialized()
    {
        return isInitialized;
    }

    public bool HasCreatedUser()
    {
        if (isInitialized)
        {
            return !string.IsNullOrEmpty(_userId);
        }
        else
        {
            return !string.IsNullOrEmpty(PlayerPrefs.GetString(FirebaseConnection.USER_ID_KEY, string.Empty));
        }
    }

    void InitializeFirebase()
    {
        FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, "https://YOUR_PROJECT_ID.firebaseio.com/");
        _auth = FirebaseAuth.DefaultInstance;
        _db = FirebaseDatabase.DefaultInstance.RootReference;
        _quickplayRef = _db.Child("quickplay");
        _userId = PlayerPrefs.GetString(USER_ID_KEY, string.Empty);
        latestGameVersion = PlayerPrefs.GetString(lastestGameVersion_KEY, string.Empty);
        isInitialized = true;
    }

	public void CreateAndSignInUser(string avatarName)
	{
        if(!isInitialized)
        {
            return;
        }
		if(!isSignedIn)
		{
            if (HasCreatedUser())
            { 
                Debug.Log("User already exist: " + _userId);
            }
            else
            {
                CreateNewDefaultUser(avatarName);
            }
			_auth.StateChanged += AuthStateChanged;
			AuthStateChanged(this, null);
            _db.Child(".info").Child("connected").ValueChanged += OnOnlineStatusChanged;

            SignInAnonymously();
			isSignedIn = true;
		}
	}

    void AuthStateChanged(object sender, System.EventArgs eventArgs)
    {
        Debug.Log("_auth.CurrentUser: " + (_auth.CurrentUser != null) + 
                  " _user: " + (_authUser != null));
        if (_auth.CurrentUser != _authUser)
        {
            bool signedIn = _authUser != _auth.CurrentUser && _auth.CurrentUser != null;
            if (!signedIn && _authUser != null)
            {
                Debug.Log("Signed out " + _authUser.UserId);
            }
            _authUser = _auth.CurrentUser;
            if (signedIn)
            {
                Debug.Log("Signed in " + _authUser.UserId);

                List<IUserInfo> providerData = new List<IUserInfo>(_authUser.ProviderData);
                if (providerData.Count > 0)
                {
                    Debug.Log("  Provider Data:");
                    foreach (IUserInfo userInfo in _authUser.ProviderData)
                    {
                        DisplayUserInfo(userInfo, 2);
                    }
                }

                if(eventArgs != null && _authUser.IsAnonymous)
                {
                    SetUserAuthId();
                    Debug.Log("Anonymous Login!");
                }
            }
        }
    }

    private void OnOnlineStatusChanged(object sender, ValueChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            return;
        }

        var snapshot = args.Snapshot;
        if (snapshot.Value != null && (bool)snapshot.Value)
        {
            DatabaseReference userRef = _db.Child("onlinestatus").Child(_userId);
            userRef.OnDisconnect().RemoveValue();
            userRef.SetValueAsync(true);
        }
    }
    #endregion


    public void KeepFirebaseAlive()
    {
        _db.Child("keepalive").GetValueAsync();
    }

    void DisplayUserInfo(IUserInfo userInfo, int indentLevel)
    {
        string indent = new string(' ', 2 * indentLevel);

        var userProperties = new Dictionary<string, string> {
		  {"Display Name", userInfo.DisplayName},
		  {"Email", userInfo.Email},
		  {"Photo URL", userInfo.PhotoUrl != null ? userInfo.PhotoUrl.ToString() : null},
		  {"Provider ID", userInfo.ProviderId},
		  {"User ID", userInfo.UserId}
		};
        foreach (KeyValuePair<string, string> property in userProperties)
        {
            if (!string.IsNullOrEmpty(property.Value))
            {
                Debug.Log(string.Format("{0}{1}: {2}", indent, property.Key, property.Value));
            }
        }
    }

    public void SetUserAuthId()
    {
        if (_userId.Length != 0 && _auth.CurrentUser != null)
        {
            Dictionary<string, object> updates = new Dictionary<string, object>();
            updates["authid"] = _auth.CurrentUser.UserId;
            Debug.Log("AUTH USERID: " + _auth.CurrentUser.UserId + " for userid: " + _userId);
            _db.Child("users").Child(_userId).UpdateChildrenAsync(updates);
        }
        else
        {
            Debug.Log("SetUserAuthData failed: _userId: " + _userId +
                      (_auth == null ? "_auth is null" : " _auth.CurrentUser: " + _auth.CurrentUser));
        }
    }

    public void SetUserXP(int amount)
	{
        if(isInitialized && HasCreatedUser())
        {
            _db.Child("users").Child(_userId).Child("xp").SetValueAsync(amount);
        }
        else
        {
            Debug.Log("Faulty empty userId!");
        }
	}

	public void SetUserTickets(int amount)
	{
		if(isInitialized && HasCreatedUser())
		{
            _db.Child("users").Child(_userId).Child("tickets").SetValueAsync(amount);
		}
        else
        {
            Debug.Log("Faulty empty userId!");
        }
    }

    public void UserBoughtItem(long storeEntryId)
    {
        if (isInitialized && HasCreatedUser())
        {
            string boughtKey = _db.Child("owned").Child(_userId).Push().Key;
            _db.Child("owned").Child(_userId).Child(boughtKey).SetValueAsync(storeEntryId);
        }
        else
        {
            Debug.Log("Faulty empty userId!");
        }
    }

    public void EquippedAvatarItem(long storeEntryId)
    {
        if (isInitialized && HasCreatedUser())
        {
            _db.Child("equipped").Child(_userId).Child(storeEntryId.ToString()).SetValueAsync(true);
        }
        else
        {
            Debug.Log("Faulty empty userId!");
        }
    }

    public void UnequippedAvatarItem(long storeEntryId)
    {
        if (isInitialized && HasCreatedUser())
        {
            _db.Child("equipped").Child(_userId).Child(storeEntryId.ToString()).RemoveValueAsync();
        }
        else
        {
            Debug.Log("Faulty empty userId!");
        }
    }

    public void SetMiniGameHighScore(string sceneName, int score)
    {
        if (isInitialized && HasCreatedUser())
        {
            string boughtKey = _db.Child("owned").Child(_userId).Push().Key;
            _db.Child("highscores").Child(_userId).Child(sceneName).SetValueAsync(score);
        }
        else
        {
            Debug.Log("Faulty empty userId!");
        }
    }

    public void ClaimAnonymousAccount(string email, string password)
    {
        Credential credential = EmailAuthProvider.GetCredential(email, password);
        _auth.CurrentUser.LinkWithCredentialAsync(credential).ContinueWith(task => {
            if (task.IsCanceled)
            {
                Debug.LogError("LinkWithCredentialAsync was canceled.");
                return;
            }
            if (task.IsFaulted)
            {
                Debug.LogError("LinkWithCredentialAsync encountered an error: " + task.Exception);
                return;
            }

            FirebaseUser claimedUser = task.Result;
            Debug.LogFormat("Credentials successfully linked to Firebase user: {0} ({1})",
                           claimedUser.DisplayName, claimedUser.UserId);
        });
    }

    public void SetUserName(string userName)
	{
		if(_userId.Length != 0)
		{
			_db.Child("users").Child(_userId).Child("name").SetValueAsync(userName);
		}
        else
        {
            Debug.Log("Faulty empty userId!");
        }

    }

    public void CheckGameGroupNameAvailability(string gameGroupName)
    {
        if(_lastGameGroupName != null)
        {
            _db.Child("gamegroups").Child(_lastGameGroupName).ValueChanged -= HandleGameGroupNameAvailability;
        }
        _db.Child("gamegroups").Child(gameGroupName).ValueChanged += HandleGameGroupNameAvailability;
        _lastGameGroupName = gameGroupName;
    }

    void HandleGameGroupNameAvailability(object sender, ValueChangedEventArgs args)
    {
        if (_lastGameGroupName != null)
        {
            _db.Child("gamegroups").Child(_lastGameGroupName).ValueChanged -= HandleGameGroupNameAvailability;
            _lastGameGroupName = null;
        }
        if (args.DatabaseError != null)
        {
            Debug.LogError(args.DatabaseError.Message);
            Lobby.gameGroupNameAvailabilityEvent.Invoke(false);
            return;
        }
        var snapshot = args.Snapshot;

        bool isNameAvailable = snapshot.GetValue(false) == null;
        Lobby.gameGroupNameAvailabilityEvent.Invoke(isNameAvailable);
    }

    public void TryCreateGameGroup(string gameGroupName)
    {
        DatabaseReference gameGroupRef = _db.Child("gamegroups").Child(gameGroupName);
        gameGroupRef.OnDisconnect().RemoveValue();
        gameGroupRef.SetValueAsync(true).ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                Debug.LogError("Failed to create game with name: " + gameGroupName+" "+task.Exception);
                Lobby.tryCreateGameGroupEvent.Invoke(gameGroupName, false);
            }
            else if (task.IsCompleted)
            {
                Lobby.tryCreateGameGroupEvent.Invoke(gameGroupName, true);
            }
            
        });
    }

    public void RemoveGameGroup(string gameGroupName)
    {
        _db.Child("gamegroups").Child(gameGroupName).RemoveValueAsync().ContinueWith(task => {
            if (task.IsFaulted)
            {
                Debug.Log("Failed to remove game group: " + gameGroupName + " " + task.Exception);
            }
            else if (task.IsCompleted)
            {
                Debug.Log("Successful removal of game group: " + gameGroupName);
            }
        });
    }

    TransactionResult ClaimPlayersTransaction(MutableData quickplayData)
    {
        _validQuickplayEntries.Clear();
        if(quickplayData.Value != null)
        {
            if (quickplayData.ChildrenCount >= 2)
            {
                foreach (MutableData quickplayEntry in quickplayData.Children)
                {
                    if (quickplayEntry.HasChild("claimed"))
                    {
                        if ((bool)quickplayEntry.Child("claimed").Value != true)
                        {
                            Debug.Log("c" +quickplayEntry.Key);
                            quickplayEntry.Child("claimed").Value = true;
                            _validQuickplayEntries.Add(quickplayEntry.Key);
                        }

                        if (_validQuickplayEntries.Count == 2)
                        {
                            Debug.Log("d" + _validQuickplayEntries.Count);
                            return TransactionResult.Success(quickplayData);
                        }
                    }
                }
            }
            else
            {
                Debug.Log("qpData not enough entries: " + quickplayData.ChildrenCount);
            }
        }
        else
        {
            Debug.Log("qpData.Value null");
            return TransactionResult.Success(quickplayData);
        }
        
        Debug.Log("e");
        _validQuickplayEntries.Clear();
        return TransactionResult.Abort();
    }

    public void TryClaimPlayersForQuickplay()
    {
        _quickplayRef.RunTransaction(ClaimPlayersTransaction).ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                Debug.LogError("Failed to find potential players for quickplay, userId: " + _userId + task.Exception);
                SetAvailableForQuickplay();
            }
            else if (task.IsCompleted)
            {
                Debug.Log("got potential players for quickplay userId: " + _userId + "data: " + task.Result.Value);
                if (_validQuickplayEntries.Count == 2)
                {
                    Debug.Log("create quickplay userId: " + _userId);
                    Lobby.tryCreateQuickplayEvent.Invoke();
                }
                else
                {
                    Debug.Log("not enough valid players, joining queue");
                    SetAvailableForQuickplay();
                }
            }
        });
    }

    public void SetAvailableForQuickplay()
    {
        DatabaseReference quickplayIdRef = _quickplayRef.Child(_userId);
        quickplayIdRef.OnDisconnect().RemoveValue();

        Dictionary<string, object> updates = new Dictionary<string, object>();
        updates[_userId + "/claimed"] = false;
        updates[_userId + "/netid"] = 0L;
        _quickplayRef.UpdateChildrenAsync(updates).ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                Debug.LogError("Failed to set available for quickplay: "+_userId+" "+task.Exception);
            }
            else if (task.IsCompleted)
            {
                quickplayIdRef.Child("netid").ValueChanged += OnQuickplayChanged;
                Debug.Log("Available for quickplay: " + _userId);
            }
        });
    }

    public void OnQuickplayChanged(object sender, ValueChangedEventArgs args)
    {
        DatabaseReference netIdRef = _quickplayRef.Child(_userId).Child("netid");
        Debug.Log("QP changed: " + args.Snapshot.GetRawJsonValue());
        if (args.DatabaseError != null)
        {
            Debug.LogError("OnQuickplayChanged " + args.DatabaseError.Message);
        }
        else
        {
            long netIdLong = (long)args.Snapshot.GetValue(false);
            if(netIdLong != 0)
            {
                NetworkID netId = (NetworkID)netIdLong;
                if(netId != NetworkID.Invalid)
                {
                    netIdRef.ValueChanged -= OnQuickplayChanged;
                    Debug.Log("got quickplay matchId: "+ netId);
                    Lobby.tryJoinQuickplayEvent.Invoke(netId);
                }
            }
        }
    }

    public void InformClaimedPlayersOfQuickplayMatch(NetworkID netId)
    {
        if(_validQuickplayEntries.Count == 2)
        {
            Dictionary<string, object> updates = new Dictionary<string, object>();
            for (int i = 0; i < _validQuickplayEntries.Count; i++)
            {
                updates[_validQuickplayEntries[i] + "/netid"] = (long)netId;
            }
            _quickplayRef.UpdateChildrenAsync(updates).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    Debug.LogError("Failed to inform players with quickplay matchId, userId: "+_userId+" " + task.Exception);
                }
                else if (task.IsCompleted)
                {
                    Debug.Log("Informed quickplay players of matchId: " + netId + " userId: " + _userId);
                }
            });
        }
    }

    public void RemoveFromQuickplay()
    {
        if(_userId != null)
        {
            DatabaseReference quickplayUserRef = _quickplayRef.Child(_userId);
            quickplayUserRef.Child("netid").ValueChanged -= OnQuickplayChanged;
            quickplayUserRef.RemoveValueAsync().ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    Debug.LogError("Failed to remove from quickplay: " + _userId + " " + task.Exception);
                }
                else if (task.IsCompleted)
                {
                    Debug.Log("No longer available for quickplay, userId: " + _userId);
                }
            });
        }
        else
        {
            Debug.LogError("RemoveFromQuickplay: null userId");
        }
    }

    public void ReApplyToQuickplayQueue()
    {
        if (_userId != null)
        {
            DatabaseReference quickplayUserRef = _quickplayRef.Child(_userId);
            quickplayUserRef.Child("netid").ValueChanged -= OnQuickplayChanged;

            Dictionary<string, object> updates = new Dictionary<string, object>();
            updates[_userId + "/claimed"] = false;
            updates[_userId + "/netid"] = 0L;
            _quickplayRef.UpdateChildrenAsync(updates).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    Debug.LogError("Failed to set available for quickplay: " + _userId + " " + task.Exception);
                }
                else if (task.IsCompleted)
                {
                    quickplayUserRef.Child("netid").ValueChanged += OnQuickplayChanged;
                    Debug.Log("Reapplied and available for quickplay: " + _userId);
                }
            });
        }
        else
        {
            Debug.LogError("ReApplyToQuickplayQueue: null userId");
        }
    }

    public void ReadLatestGameVersion()
    {
        if (isInitialized)
        {
            string platform = "ios";
    #if UNITY_EDITOR
            platform = "google";
    #elif UNITY_ANDROID
            platform = "google";
    #elif UNITY_IOS
            platform = "ios";
    #endif
            _db.Child("version").Child(platform).GetValueAsync().ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    Debug.Log("Failed to read latest game version " + task.Exception);
                }
                else if (task.IsCompleted)
                {
                    string latestVersion = (string)task.Result.Value;
                    Debug.Log("Latest app version is: " + latestVersion);

                    // Save latest game version for fast access on game start where firebase might not be ready
                    if (latestGameVersion != latestVersion)
                    {
                        latestGameVersion = latestVersion;
                        PlayerPrefs.SetString(lastestGameVersion_KEY, latestVersion);
                        PlayerPrefs.Save();
                    }
                }
            });
        }
    }

    public static string GetLatestGameVersion()
    {
        if (string.IsNullOrEmpty(Instance.latestGameVersion))
        {
            return AnimalFunParkVersion.GameVersion;
        }
        else
        {
            return Instance.latestGameVersion;
        }
    }

    public void ClearUserId()
    {
        PlayerPrefs.DeleteKey(USER_ID_KEY);
        PlayerPrefs.Save();
        Debug.Log("UID after deletion: " + PlayerPrefs.GetString(USER_ID_KEY, string.Empty));
    }

    public void ReadUserData()
    {
        if (_userId != null)
        {
            FirebaseDatabase.DefaultInstance
              .GetReference("users")
              .Child(_userId)
              .GetValueAsync().ContinueWith(task =>
              {
                  if (task.IsFaulted)
                  {
                      Debug.Log("failed to fetch user data gaaaaaah: " + task.Exception);
                  }
                  else if (task.IsCompleted)
                  {
                      DataSnapshot snapshot = task.Result;
                      if (snapshot.Value == null)
                      {
                          Debug.Log("NO USER FOUND!!");
                      }
                      else
                      {
                          string output = "name: " + snapshot.Child("name").Value + " tickets: " + snapshot.Child("tickets").Value;
                          _onFirebaseOutputEvent.Invoke(output);
                          Debug.Log("Found existing user data: " + output);
                      }

                  }
              });
        }
        else
        {
            Debug.Log("NO USER!");
        }
    }

    void CreateNewDefaultUser(string avatarName)
	{
        _userId = _db.Child("users").Push().Key;
        Debug.Log("Creating NEW USER " + _userId);

        PlayerPrefs.SetString(FirebaseConnection.USER_ID_KEY, _userId);
        PlayerPrefs.Save();

        Dictionary<string, object> updates = new Dictionary<string, object>();
		updates["xp"] = PlayerMemory.Exp;
		updates["tickets"] = PlayerMemory.Tickets;
		updates["name"] = avatarName;
		_db.Child("users").Child(_userId).UpdateChildrenAsync(updates);
        EquippedAvatarItem(568196639068520448);
    }

    void CreateNewCustomUser()
    {
        _userId = _db.Child("users").Push().Key;
        Debug.Log("Creating NEW USER " + _userId);

        PlayerPrefs.SetString(FirebaseConnection.USER_ID_KEY, _userId);
        PlayerPrefs.Save();

        Dictionary<string, object> updates = new Dictionary<string, object>();
        updates["xp"] = PlayerMemory.Exp;
        updates["tickets"] = PlayerMemory.Tickets;
        updates["name"] = PlayerMemory.PlayerName;
        _db.Child("users").Child(_userId).UpdateChildrenAsync(updates);
    }

    public void SignInAnonymously()
    {
        _auth.SignInAnonymouslyAsync().ContinueWith(task => {
            if (task.IsCanceled)
            {
                Debug.LogError("SignInAnonymouslyAsync was canceled.");
                return;
            }
            if (task.IsFaulted)
            {
                Debug.LogError("SignInAnonymouslyAsync encountered an error: " + task.Exception);
                return;
            }

            FirebaseUser newUser = task.Result;
            Debug.LogFormat("User signed in successfully: {0} ({1})",
                                newUser.DisplayName, newUser.UserId);
        });
    }

    public void SignInEmailAndPassword(string email, string password)
    {
        _auth.SignInWithEmailAndPasswordAsync(email, password).ContinueWith(task => {
            if (task.IsCanceled)
            {
                Debug.LogError("SignInEmailAndPassword was canceled.");
                return;
            }
            if (task.IsFaulted)
            {
                Debug.LogError("SignInEmailAndPassword encountered an error: " + task.Exception);
                return;
            }

            FirebaseUser newUser = task.Result;
            Debug.LogFormat("User signed in successfully: {0} ({1})",
                                newUser.DisplayName, newUser.UserId);
        });
    }

    public void SignOut()
    {
        _auth.SignOut();
        _authUser = null;
    }
}
