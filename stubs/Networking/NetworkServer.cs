// Stand-in for UNet's NetworkServer, ClientScene and NetworkClient (UnityEngine.Networking), run in one process:
// this process is the host (server plus its own client on one local link); remote players are connections the
// host adds (stand-in only), living as objects of this process. Also the frame-loop system of the UNet stand-in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public sealed class NetworkServer
    {
        static bool s_Active, s_LocalClientActive;
        static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
        static readonly ReadOnlyCollection<NetworkConnection> s_ConnectionsView = s_Connections.AsReadOnly();
        internal static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        static uint s_NextNetId = 1;
        internal static NetworkConnection localConnection;
        internal static NetworkID hostedMatch = NetworkID.Invalid;

        NetworkServer() { }
        static NetworkServer() { NetSystem.Ensure(); }

        public static bool active { get { return s_Active; } }
        public static bool localClientActive { get { return s_LocalClientActive; } }
        public static ReadOnlyCollection<NetworkConnection> connections { get { return s_ConnectionsView; } }

        static NetworkManager Manager { get { return NetworkManager.Current; } }

        internal static NetworkInstanceId NextNetId() { return new NetworkInstanceId(s_NextNetId++); }

        internal static void Listen(NetworkID match)
        {
            NetSystem.Ensure();
            s_Active = true;
            s_Connections.Clear();
            objects.Clear();
            hostedMatch = match;
        }

        // The host's own client joins through the local link (connection 0): the server hears OnServerConnect now.
        internal static void AddLocalClient(NetworkConnection conn)
        {
            localConnection = conn;
            s_LocalClientActive = true;
            SetSlot(0, conn);
            NetworkManager m = Manager;
            if (m != null) NetSystem.Guard(() => m.OnServerConnect(conn));
        }

        internal static void RemoveLocalClient()
        {
            if (localConnection == null) return;
            int i = s_Connections.IndexOf(localConnection);
            if (i >= 0) s_Connections[i] = null;
            localConnection = null;
            s_LocalClientActive = false;
        }

        static void SetSlot(int index, NetworkConnection conn)
        {
            while (s_Connections.Count <= index) s_Connections.Add(null);
            s_Connections[index] = conn;
        }

        // Stops the server: remote links are closed without callbacks (as UNet's shutdown does), the spawned
        // objects are destroyed, and the match this host made is closed at the matchmaker (the relay drops it).
        internal static void Shutdown()
        {
            if (!s_Active) return;
            foreach (NetworkConnection conn in s_Connections.Where(c => c != null && !c.isLocal)) { conn.connected = false; conn.isReady = false; }
            foreach (NetworkIdentity id in objects.Values.ToList()) DestroyObject(id, true);
            s_Active = false;
            s_LocalClientActive = false;
            s_Connections.Clear();
            objects.Clear();
            localConnection = null;
            NetworkMatch.HostStopped(hostedMatch);
            hostedMatch = NetworkID.Invalid;
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return objects.TryGetValue(netId, out NetworkIdentity id) && id != null ? id.gameObject : null;
        }

        public static void Spawn(GameObject obj)
        {
            if (!s_Active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
            if (obj == null) { Debug.LogError("SpawnObject: object is null"); return; }
            NetworkIdentity id = obj.GetComponent<NetworkIdentity>() ?? obj.AddComponent<NetworkIdentity>();
            if (id.onServer) return;
            id.ResetState();
            id.StartOnServer();
        }

        public static bool SpawnWithClientAuthority(GameObject obj, GameObject player)
        {
            NetworkIdentity pid = player != null ? player.GetComponent<NetworkIdentity>() : null;
            if (pid == null) { Debug.LogError("SpawnWithClientAuthority player object has no NetworkIdentity"); return false; }
            if (pid.connectionToClient == null) { Debug.LogError("SpawnWithClientAuthority player object is not a player."); return false; }
            return SpawnWithClientAuthority(obj, pid.connectionToClient);
        }

        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn)
        {
            if (conn == null || !conn.isReady) { Debug.LogError("SpawnWithClientAuthority NetworkConnection is not ready!"); return false; }
            Spawn(obj);
            NetworkIdentity id = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (id == null || !id.isServer) return false;
            return id.AssignClientAuthority(conn);
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            if (!s_Active) { Debug.LogError("AddPlayer: the server is not active."); return false; }
            if (conn == null || player == null) { Debug.LogError("AddPlayer: connection or player object is null."); return false; }
            if (playerControllerId < 0 || playerControllerId >= PlayerController.MaxPlayersPerClient)
            {
                Debug.LogError("AddPlayer: playerControllerId of " + playerControllerId + " is out of range.");
                return false;
            }
            if (conn.GetPlayerController(playerControllerId, out PlayerController old) && old.gameObject != null)
            {
                Debug.LogError("AddPlayer: player object already exists for playerControllerId of " + playerControllerId);
                return false;
            }
            NetworkIdentity id = player.GetComponent<NetworkIdentity>() ?? player.AddComponent<NetworkIdentity>();
            id.ResetState();
            var pc = new PlayerController(player, playerControllerId);
            conn.SetPlayerController(pc);
            id.SetConnectionToClient(conn, playerControllerId);
            id.SetOwner(conn);
            SetClientReady(conn);
            id.StartOnServer();
            if (conn.isLocal && s_LocalClientActive)
            {
                ClientScene.InternalAddPlayer(id, playerControllerId, conn);
                id.SetLocalPlayer();
            }
            return true;
        }

        public static void Destroy(GameObject obj)
        {
            if (obj == null) return;
            NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
            if (id == null) { Debug.LogError("NetworkServer.Destroy: " + obj + " has no NetworkIdentity"); return; }
            DestroyObject(id, true);
        }

        internal static void DestroyObject(NetworkIdentity id, bool destroyServerObject)
        {
            id.Unregister();
            if (destroyServerObject && id.gameObject != null) Object.Destroy(id.gameObject);
        }

        public static void SetClientReady(NetworkConnection conn)
        {
            // This stub only sets isReady, unlike UNet's SetClientReady, which also sends a ready
            // remote connection the objects already spawned on the server.
            if (conn != null) conn.isReady = true;
        }

        internal static void SetClientNotReady(NetworkConnection conn)
        {
            if (conn == null || !conn.isReady) return;
            conn.isReady = false;
            if (conn.isLocal) ClientScene.SetNotReady();
        }

        public static void SetAllClientsNotReady()
        {
            foreach (NetworkConnection conn in s_Connections.ToList()) SetClientNotReady(conn);
        }

        // Each frame the server sends the objects' changed SyncVars (OnSerialize) and clears their dirty bits.
        internal static void UpdateObjects()
        {
            if (!s_Active) return;
            foreach (NetworkIdentity id in objects.Values.ToList())
                if (id != null) id.SendDirtyVars();
        }

        // ---- stand-in only: remote players, as the host sees them ----

        /// <summary>Stand-in only: another device joins the match this process hosts and connects (OnServerConnect).
        /// Refused (null) when the server is not active, maxConnections remote links exist or the hosted match is
        /// full. A connection that follows scene changes becomes ready again after each ServerChangeScene.</summary>
        public static NetworkConnection AddExternalConnection(bool followsSceneChanges = true)
        {
            if (!s_Active) { Debug.LogError("AddExternalConnection: the server is not active."); return null; }
            NetworkManager m = Manager;
            int remotes = s_Connections.Count(c => c != null && !c.isLocal);
            if (m != null && remotes >= m.maxConnections) { Debug.LogWarning("AddExternalConnection: refused, maxConnections (" + m.maxConnections + ") reached."); return null; }
            NodeID node = NodeID.Invalid;
            if (hostedMatch != NetworkID.Invalid && !NetworkMatch.TryJoinHosted(hostedMatch, out node))
            {
                Debug.LogWarning("AddExternalConnection: refused, the match is full or closed.");
                return null;
            }
            int slot = 1;
            while (slot < s_Connections.Count && s_Connections[slot] != null) slot++;
            var conn = new NetworkConnection
            {
                hostId = 0, connectionId = slot, address = "::ffff:10.0.0." + (slot + 1), connected = true,
                followsSceneChanges = followsSceneChanges, matchNode = node,
            };
            SetSlot(slot, conn);
            if (m != null) NetSystem.Guard(() => m.OnServerConnect(conn));
            return conn;
        }

        /// <summary>Stand-in only: the remote client readies (OnServerReady) if it is not yet, and asks for a player
        /// (OnServerAddPlayer). Returns the player object the server added for it, or null.</summary>
        public static GameObject AddExternalPlayer(NetworkConnection conn, short playerControllerId = 0)
        {
            if (!IsExternal(conn)) { Debug.LogError("AddExternalPlayer: not a remote connection of this server."); return null; }
            NetworkManager m = Manager;
            if (m == null) return null;
            if (!conn.isReady) NetSystem.Guard(() => m.OnServerReady(conn));
            NetSystem.Guard(() => m.OnServerAddPlayer(conn, playerControllerId));
            return conn.GetPlayerController(playerControllerId, out PlayerController pc) ? pc.gameObject : null;
        }

        /// <summary>Stand-in only: the remote client removes one of its players (OnServerRemovePlayer).</summary>
        public static bool RemoveExternalPlayer(NetworkConnection conn, short playerControllerId = 0)
        {
            if (!IsExternal(conn)) { Debug.LogError("RemoveExternalPlayer: not a remote connection of this server."); return false; }
            if (!conn.GetPlayerController(playerControllerId, out PlayerController pc))
            {
                Debug.LogError("Received remove player message but could not find the player ID: " + playerControllerId);
                return false;
            }
            NetworkManager m = Manager;
            if (m != null) NetSystem.Guard(() => m.OnServerRemovePlayer(conn, pc));
            conn.RemovePlayerController(playerControllerId);
            return true;
        }

        static bool IsExternal(NetworkConnection conn)
        {
            return s_Active && conn != null && !conn.isLocal && s_Connections.Contains(conn);
        }

        internal static IEnumerable<NetworkConnection> ExternalConnections()
        {
            return s_Connections.Where(c => c != null && !c.isLocal).ToList();
        }

        internal static void ResetState()
        {
            s_Active = s_LocalClientActive = false;
            s_Connections.Clear();
            objects.Clear();
            s_NextNetId = 1;
            localConnection = null;
            hostedMatch = NetworkID.Invalid;
        }
    }

    public class ClientScene
    {
        static readonly List<PlayerController> s_LocalPlayers = new List<PlayerController>();
        static bool s_IsReady;
        static NetworkConnection s_ReadyConnection;
        internal static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        internal static readonly List<GameObject> prefabs = new List<GameObject>();

        static ClientScene() { NetSystem.Ensure(); }

        public static List<PlayerController> localPlayers { get { return s_LocalPlayers; } }
        public static bool ready { get { return s_IsReady; } }
        public static NetworkConnection readyConnection { get { return s_ReadyConnection; } }

        static NetworkManager Manager { get { return NetworkManager.Current; } }

        // The client tells its server it is ready; the host's server hears it at once (OnServerReady).
        public static bool Ready(NetworkConnection conn)
        {
            if (s_IsReady) { Debug.LogError("A connection has already been set as ready. There can only be one."); return false; }
            if (conn == null) { Debug.LogError("Ready() called with invalid connection object: conn=null"); return false; }
            s_IsReady = true;
            s_ReadyConnection = conn;
            conn.isReady = true;
            NetworkManager m = Manager;
            if (conn.isLocal && NetworkServer.active && m != null) NetSystem.Guard(() => m.OnServerReady(conn));
            return true;
        }

        internal static void SetNotReady()
        {
            s_IsReady = false;
            if (s_ReadyConnection != null) s_ReadyConnection.isReady = false;
        }

        public static bool AddPlayer(short playerControllerId) { return AddPlayer(null, playerControllerId); }

        // Asks the server for a player: the host's server runs OnServerAddPlayer at once; a remote host (another
        // device) answers on the next frame by spawning this client's local player.
        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            if (playerControllerId < 0) { Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " is negative"); return false; }
            if (playerControllerId > PlayerController.MaxPlayersPerClient) { Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " is too high"); return false; }
            while (playerControllerId >= s_LocalPlayers.Count) s_LocalPlayers.Add(new PlayerController());
            if (readyConn == null)
            {
                if (!s_IsReady) { Debug.LogError("Must call AddPlayer() with a connection the first time to become ready."); return false; }
            }
            else
            {
                s_IsReady = true;
                s_ReadyConnection = readyConn;
            }
            NetworkConnection conn = s_ReadyConnection;
            if (conn.GetPlayerController(playerControllerId, out PlayerController existing) && existing.gameObject != null)
            {
                Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
                return false;
            }
            NetworkManager m = Manager;
            if (conn.isLocal && NetworkServer.active && m != null) NetSystem.Guard(() => m.OnServerAddPlayer(conn, playerControllerId));
            else if (conn.remoteHost != null) NetSystem.Post(() => RemoteHostSpawnsPlayer(conn, playerControllerId));
            return true;
        }

        public static void RegisterPrefab(GameObject prefab)
        {
            if (prefab == null) { Debug.LogError("Could not register prefab because it was null"); return; }
            if (prefab.GetComponent<NetworkIdentity>() == null)
            {
                Debug.LogError("Could not register '" + prefab.name + "' since it contains no NetworkIdentity component");
                return;
            }
            if (!prefabs.Contains(prefab)) prefabs.Add(prefab);
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return objects.TryGetValue(netId, out NetworkIdentity id) && id != null ? id.gameObject : null;
        }

        internal static void InternalAddPlayer(NetworkIdentity view, short playerControllerId, NetworkConnection conn)
        {
            while (playerControllerId >= s_LocalPlayers.Count) s_LocalPlayers.Add(new PlayerController());
            var pc = new PlayerController(view.gameObject, playerControllerId);
            s_LocalPlayers[playerControllerId] = pc;
            view.SetConnectionToServer(conn);
            if (!conn.GetPlayerController(playerControllerId, out PlayerController existing) || existing.gameObject != view.gameObject)
                conn.SetPlayerController(pc);
        }

        // The remote host (another device) spawns this client's player from the match's player prefab: on this
        // client it is the local player (isClient, hasAuthority, isLocalPlayer; not isServer).
        static void RemoteHostSpawnsPlayer(NetworkConnection conn, short playerControllerId)
        {
            MatchRecord host = conn.remoteHost;
            if (!conn.isConnected || host == null) return;
            GameObject prefab = host.playerPrefab;
            if (prefab == null && Manager != null) prefab = Manager.playerPrefab;
            if (prefab == null) prefab = prefabs.FirstOrDefault(p => p != null);
            if (prefab == null) { Debug.LogError("The remote host has no player prefab to spawn (register one with ClientScene.RegisterPrefab)."); return; }
            var go = Object.Instantiate(prefab);
            NetworkIdentity id = go.GetComponent<NetworkIdentity>() ?? go.AddComponent<NetworkIdentity>();
            id.ResetState();
            id.SetConnectionToClient(null, playerControllerId);
            id.SetConnectionToServer(conn);
            id.StartOnClient(new NetworkInstanceId(host.nextNetId++));
            InternalAddPlayer(id, playerControllerId, conn);
            id.ForceAuthority(true);
            id.SetLocalPlayer();
        }

        internal static void HandleClientDisconnect(NetworkConnection conn)
        {
            if (s_ReadyConnection == conn) { s_IsReady = false; s_ReadyConnection = null; }
        }

        // Spawned objects the client sees are destroyed when it stops.
        internal static void DestroyAllClientObjects()
        {
            foreach (NetworkIdentity id in objects.Values.ToList())
            {
                if (id == null) continue;
                id.Unregister();
                Object.Destroy(id.gameObject);
            }
            objects.Clear();
            s_LocalPlayers.Clear();
        }

        internal static void ResetState()
        {
            s_LocalPlayers.Clear();
            s_IsReady = false;
            s_ReadyConnection = null;
            objects.Clear();
            prefabs.Clear();
        }
    }

    public class NetworkClient
    {
        internal bool connectedFlag;

        public NetworkConnection connection { get; internal set; }
        public bool isConnected { get { return connectedFlag; } }

        /// <summary>
        /// Internal in this stub, so game code cannot make a client itself, unlike UNet, whose
        /// NetworkClient has public constructors.
        /// </summary>
        internal NetworkClient() { }

        public void Disconnect()
        {
            connectedFlag = false;
            NetworkConnection conn = connection;
            if (conn == null) return;
            ClientScene.HandleClientDisconnect(conn);
            conn.connected = false;
            conn.isReady = false;
            if (conn.isLocal) NetworkServer.RemoveLocalClient();
            else if (conn.remoteHost != null) NetworkMatch.LeaveRemote(conn.remoteHost, conn.matchNode);
        }

        /// <summary>
        /// Empty in this stub: it closes nothing and changes no state, unlike UNet's
        /// NetworkClient.Shutdown, which shuts the client down and removes it from
        /// NetworkClient.allClients.
        /// </summary>
        public void Shutdown() { }
    }

    // The stand-in's part of the frame loop: posted network events (a client's connection, a remote host's
    // answers), the end of a networked scene change, SyncVar sends; and the reset of all UNet state.
    internal static class NetSystem
    {
        static bool registered;
        static readonly List<Action> pending = new List<Action>();

        internal static void Ensure()
        {
            if (registered) return;
            registered = true;
            EngineLoop.RegisterSystem("UNet", Update, null, Reset);
        }

        internal static void Post(Action action)
        {
            Ensure();
            pending.Add(action);
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { EngineLoop.Report(e); }
        }

        static void Update()
        {
            List<Action> now = pending.ToList();
            pending.Clear();
            foreach (Action a in now) Guard(a);
            NetworkManager.UpdateScene();
            NetworkServer.UpdateObjects();
        }

        static void Reset()
        {
            pending.Clear();
            NetworkServer.ResetState();
            ClientScene.ResetState();
            NetworkManager.ResetState();
            NetworkMatch.ResetState();
        }
    }
}
