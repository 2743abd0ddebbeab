// Stand-in for UNet's NetworkManager (UnityEngine.Networking): starts and stops
// the host (server plus local client) or a client in this process, changes networked scenes through SceneManager,
// and raises the same virtual callbacks, in UNet's order, whose base implementations do what UNet's do.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        [SerializeField] int m_MaxConnections = 4;
        [SerializeField] GameObject m_PlayerPrefab;
        [SerializeField] string m_OnlineScene = "";
        [SerializeField] string m_OfflineScene = "";

        public static NetworkManager singleton;
        public static string networkSceneName = "";

        public string matchName = "default";
        public uint matchSize = 4;
        public NetworkMatch matchMaker;
        public MatchInfo matchInfo;
        public List<MatchInfoSnapshot> matches;
        public NetworkClient client;
        public bool isNetworkActive;

        static NetworkManager s_Current;                     // the manager that started the server or client
        static NetworkConnection s_ClientReadyConnection;    // a client connected while its scene still loads
        static string s_LoadingScene;
        static int s_LoadingFromHandle;
        bool clientLoadedScene;

        public int maxConnections { get { return m_MaxConnections; } set { m_MaxConnections = value; } }
        public GameObject playerPrefab { get { return m_PlayerPrefab; } set { m_PlayerPrefab = value; } }
        public string onlineScene { get { return m_OnlineScene; } set { m_OnlineScene = value; } }
        public string offlineScene { get { return m_OfflineScene; } set { m_OfflineScene = value; } }

        static NetworkManager() { NetSystem.Ensure(); }

        internal static NetworkManager Current { get { return s_Current != null ? s_Current : singleton; } }

        void Awake()
        {
            NetSystem.Ensure();
            InitializeSingleton();
        }

        void InitializeSingleton()
        {
            if (singleton != null && singleton == this) return;
            if (singleton != null) { Destroy(gameObject); return; }
            singleton = this;
            // Always keeps the manager across scene loads, while UNet's does so only while its
            // dontDestroyOnLoad setting is on, which is the default.
            DontDestroyOnLoad(gameObject);
        }

        // ---- starting ----
        public virtual NetworkClient StartHost() { return StartHost(null); }

        public virtual NetworkClient StartHost(MatchInfo info)
        {
            NetSystem.Ensure();
            InitializeSingleton();
            s_Current = this;
            NetSystem.Guard(OnStartHost);
            if (info != null) matchInfo = info;
            if (!StartServerInternal()) return null;
            NetworkClient c = ConnectLocalClient();
            NetSystem.Guard(() => OnStartClient(c));
            return c;
        }

        bool StartServerInternal()
        {
            if (NetworkServer.active) { Debug.LogError("StartServer: a server is already running in this process."); return false; }
            NetSystem.Guard(OnStartServer);
            // Set on every start here, while UNet's sets it only while its runInBackground setting
            // is on, which is the default.
            Application.runInBackground = true;
            NetworkServer.Listen(matchInfo != null ? matchInfo.networkId : NetworkID.Invalid);
            isNetworkActive = true;
            string loaded = SceneManager.GetActiveScene().name;
            if (!string.IsNullOrEmpty(m_OnlineScene) && m_OnlineScene != loaded && m_OnlineScene != m_OfflineScene)
                ServerChangeScene(m_OnlineScene);
            return true;
        }

        // The host's own client: the server hears OnServerConnect now, the client its connection on the frame loop.
        NetworkClient ConnectLocalClient()
        {
            var c = new NetworkClient();
            var conn = new NetworkConnection { hostId = -1, connectionId = 0, address = "localClient", connected = true, isLocal = true };
            c.connection = conn;
            c.connectedFlag = true;
            client = c;
            NetworkServer.AddLocalClient(conn);
            NetSystem.Post(() => OnClientConnectInternal(c));
            return c;
        }

        // A client-only start. Joining a match made by another device (NetworkMatch.AddRemoteMatch) connects to that
        // remote host on the next frame; with no match, or the match this process hosts, it connects to the server
        // running in this process if that server has no local client yet; otherwise the connection fails
        // (OnClientDisconnect) on the next frame.
        public NetworkClient StartClient(MatchInfo info)
        {
            NetSystem.Ensure();
            InitializeSingleton();
            if (client != null && client.isConnected) { Debug.LogError("StartClient: this NetworkManager already has a connected client."); return null; }
            s_Current = this;
            if (info != null) matchInfo = info;
            Application.runInBackground = true;
            isNetworkActive = true;
            var c = new NetworkClient();
            c.connection = new NetworkConnection { hostId = 0, connectionId = 1, address = info != null ? info.address : "localhost" };
            client = c;
            NetSystem.Post(() => ClientConnectAttempt(c, info));
            NetSystem.Guard(() => OnStartClient(c));
            return c;
        }

        void ClientConnectAttempt(NetworkClient c, MatchInfo info)
        {
            if (client != c) return;
            NetworkConnection conn = c.connection;
            MatchRecord remote = info != null ? NetworkMatch.FindRemote(info.networkId) : null;
            if (remote != null && remote.nodes.Contains(info.nodeId))
            {
                conn.connected = true;
                conn.remoteHost = remote;
                conn.matchNode = info.nodeId;
                c.connectedFlag = true;
                OnClientConnectInternal(c);
                // The remote host tells the client its scene, which the client loads.
                string hostScene = remote.hostScene ?? m_OnlineScene;
                if (client == c && c.isConnected && !string.IsNullOrEmpty(hostScene) && hostScene != m_OfflineScene)
                    ClientChangeScene(hostScene, true);
                return;
            }
            bool ownServer = info == null || info.networkId == NetworkServer.hostedMatch;
            if (remote == null && ownServer && NetworkServer.active && !NetworkServer.localClientActive)
            {
                conn.connectionId = 0;
                conn.hostId = -1;
                conn.address = "localClient";
                conn.connected = true;
                conn.isLocal = true;
                c.connectedFlag = true;
                NetworkServer.AddLocalClient(conn);
                OnClientConnectInternal(c);
                return;
            }
            Debug.LogWarning("Client connection failed: no server answered" + (info != null ? " for match " + info.networkId : "") + ".");
            NetSystem.Guard(() => OnClientDisconnect(conn));
        }

        void OnClientConnectInternal(NetworkClient c)
        {
            if (client != c || !c.isConnected) return;
            string loaded = SceneManager.GetActiveScene().name;
            // The s_LoadingScene term makes the client also wait while any networked scene load is
            // under way, which UNet's check on the online scene alone does not do.
            bool waitForScene = s_LoadingScene != null
                || (!string.IsNullOrEmpty(m_OnlineScene) && m_OnlineScene != m_OfflineScene && loaded != m_OnlineScene);
            if (!waitForScene)
            {
                clientLoadedScene = false;
                NetSystem.Guard(() => OnClientConnect(c.connection));
            }
            else s_ClientReadyConnection = c.connection;
        }

        // ---- scenes ----
        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrEmpty(newSceneName)) { Debug.LogError("ServerChangeScene empty scene name"); return; }
            NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;
            // No scene message goes to clients here, unlike UNet's, so remote players that follow
            // scene changes are made ready in FinishLoadScene instead.
            LoadScene(newSceneName);
        }

        void ClientChangeScene(string newSceneName, bool forceReload)
        {
            if (string.IsNullOrEmpty(newSceneName)) { Debug.LogError("ClientChangeScene empty scene name"); return; }
            if (newSceneName == networkSceneName && !forceReload) { FinishLoadScene(); return; }
            networkSceneName = newSceneName;
            LoadScene(newSceneName);
        }

        static void LoadScene(string sceneName)
        {
            s_LoadingScene = sceneName;
            s_LoadingFromHandle = SceneManager.GetActiveScene().handle;
            // Loads synchronously with SceneManager.LoadScene, where UNet's uses LoadSceneAsync,
            // and UpdateScene notices the finished load on a later frame.
            SceneManager.LoadScene(sceneName);
        }

        // Once the scene SceneManager loaded at the end of a frame is active (checked on the next frame, after its
        // objects' Start): the waiting client connects, then OnServerSceneChanged, then OnClientSceneChanged.
        internal static void UpdateScene()
        {
            if (s_LoadingScene == null) return;
            Scene scene = SceneManager.GetActiveScene();
            if (scene.name != s_LoadingScene || scene.handle == s_LoadingFromHandle) return;
            s_LoadingScene = null;
            NetworkManager m = Current;
            if (m != null) m.FinishLoadScene();
        }

        void FinishLoadScene()
        {
            if (client != null && s_ClientReadyConnection != null)
            {
                NetworkConnection conn = s_ClientReadyConnection;
                s_ClientReadyConnection = null;
                clientLoadedScene = true;
                NetSystem.Guard(() => OnClientConnect(conn));
            }
            if (NetworkServer.active)
            {
                NetSystem.Guard(() => OnServerSceneChanged(networkSceneName));
                // Remote players load the scene too and tell the server they are ready.
                foreach (NetworkConnection conn in NetworkServer.ExternalConnections())
                    if (conn.followsSceneChanges && conn.isConnected && !conn.isReady) NetSystem.Guard(() => OnServerReady(conn));
            }
            if (IsClientConnected() && client != null)
                NetSystem.Guard(() => OnClientSceneChanged(client.connection));
        }

        // ---- stopping ----
        public void StopHost()
        {
            NetSystem.Guard(OnStopHost);
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            NetSystem.Guard(OnStopServer);
            isNetworkActive = false;
            NetworkServer.Shutdown();
            StopMatchMaker();
            // Goes through ClientChangeScene, which skips the load when the offline scene is
            // already the network scene, while UNet's StopServer calls ServerChangeScene for the
            // offline scene.
            if (!string.IsNullOrEmpty(m_OfflineScene)) ClientChangeScene(m_OfflineScene, false);
        }

        public void StopClient()
        {
            NetSystem.Guard(OnStopClient);
            isNetworkActive = false;
            s_ClientReadyConnection = null;
            if (client != null)
            {
                client.Disconnect();
                client.Shutdown();
                client = null;
            }
            StopMatchMaker();
            ClientScene.DestroyAllClientObjects();
            if (!string.IsNullOrEmpty(m_OfflineScene)) ClientChangeScene(m_OfflineScene, false);
        }

        public bool IsClientConnected() { return client != null && client.isConnected; }

        // ---- matchmaker ----
        public void StartMatchMaker()
        {
            NetSystem.Ensure();
            if (matchMaker == null) matchMaker = gameObject.AddComponent<NetworkMatch>();
        }

        public void StopMatchMaker()
        {
            if (matchMaker != null) Destroy(matchMaker);
            matchMaker = null;
        }

        // ---- server callbacks ----
        public virtual void OnServerConnect(NetworkConnection conn) { }

        public virtual void OnServerReady(NetworkConnection conn)
        {
            NetworkServer.SetClientReady(conn);
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (m_PlayerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object."); return; }
            if (m_PlayerPrefab.GetComponent<NetworkIdentity>() == null) { Debug.LogError("The PlayerPrefab does not have a NetworkIdentity. Please add a NetworkIdentity to the player prefab."); return; }
            if (conn.GetPlayerController(playerControllerId, out PlayerController existing) && existing.gameObject != null)
            {
                Debug.LogError("There is already a player at that playerControllerId for this connections.");
                return;
            }
            // Always spawns at the origin, while UNet's uses a start position from
            // GetStartPosition when one is registered.
            var player = Instantiate(m_PlayerPrefab, Vector3.zero, Quaternion.identity);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }

        public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
        {
            if (player.gameObject != null) NetworkServer.Destroy(player.gameObject);
        }

        public virtual void OnServerSceneChanged(string sceneName) { }

        // ---- client callbacks ----
        public virtual void OnClientConnect(NetworkConnection conn)
        {
            if (!clientLoadedScene)
            {
                ClientScene.Ready(conn);
                // Always adds player 0, while UNet's does so only while autoCreatePlayer is on,
                // which is the default.
                ClientScene.AddPlayer(0);
            }
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
        }

        public virtual void OnClientSceneChanged(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            // Adds player 0 whenever no local player has an object, with no autoCreatePlayer
            // setting to turn it off as UNet's has.
            if (!ClientScene.localPlayers.Any(pc => pc.gameObject != null)) ClientScene.AddPlayer(0);
        }

        // ---- start / stop callbacks ----
        public virtual void OnStartHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopServer() { }
        public virtual void OnStopClient() { }
        public virtual void OnStopHost() { }

        // ---- matchmaker callbacks ----
        public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success) StartHost(matchInfo);
        }

        public virtual void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList)
        {
            matches = matchList;
        }

        public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success) StartClient(matchInfo);
        }

        internal static void ResetState()
        {
            singleton = null;
            networkSceneName = "";
            s_Current = null;
            s_ClientReadyConnection = null;
            s_LoadingScene = null;
        }
    }
}
