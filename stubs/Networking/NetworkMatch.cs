// Stand-in for Unity's matchmaker client (UnityEngine.Networking.Match, .Types): the matches made in this process
// (and, stand-in only, matches of "other devices") are kept in a registry; each request changes it at once and its
// callback answers with success or failure on the next frame, unless the NetworkMatch is destroyed before.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
    public enum NodeID : ushort { Invalid = 0 }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public string address { get; internal set; }
        public int port { get; internal set; }
        public int domain { get; internal set; }
        public NetworkID networkId { get; internal set; }
        public NodeID nodeId { get; internal set; }
        public bool usingRelay { get; internal set; }

        internal MatchInfo(NetworkID networkId, NodeID nodeId, int domain, bool success)
        {
            this.networkId = networkId;
            this.nodeId = nodeId;
            this.domain = domain;
            address = success ? "relay.local" : "";
            port = success ? 9000 : 0;
            usingRelay = success;
        }

        public override string ToString()
        {
            return string.Format("{0} @ {1}:{2} [{3},{4}]", networkId, address, port, nodeId, usingRelay);
        }
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId { get; internal set; }
        public NodeID hostNodeId { get; internal set; }
        public string name { get; internal set; }
        public int averageEloScore { get; internal set; }
        public int maxSize { get; internal set; }
        public int currentSize { get; internal set; }
        public bool isPrivate { get; internal set; }

        internal MatchInfoSnapshot(MatchRecord m)
        {
            networkId = m.id;
            hostNodeId = m.hostNode;
            name = m.name;
            averageEloScore = m.elo;
            maxSize = (int)m.size;
            currentSize = m.nodes.Count;
            isPrivate = !string.IsNullOrEmpty(m.password);
        }

        public override string ToString() { return name + " (" + networkId + ", " + currentSize + "/" + maxSize + ")"; }
    }

    // A match as the matchmaking service keeps it.
    internal class MatchRecord
    {
        public NetworkID id;
        public string name, password;
        public uint size;
        public bool advertise;
        public int elo, domain, order;
        public bool remote;                 // hosted by another device (stand-in only)
        public NodeID hostNode;
        public readonly List<NodeID> nodes = new List<NodeID>();
        public ushort nextNode = 1;
        public string hostScene;            // remote: the scene its host is in
        public GameObject playerPrefab;     // remote: what its host spawns for a joining client
        public uint nextNetId = 1;          // remote: its host's net ids

        public NodeID AddNode()
        {
            var node = (NodeID)nextNode++;
            nodes.Add(node);
            return node;
        }
    }

    public class NetworkMatch : MonoBehaviour
    {
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        static readonly Dictionary<NetworkID, MatchRecord> s_Matches = new Dictionary<NetworkID, MatchRecord>();
        static ulong s_NextId = 1;
        static int s_Order;

        static NetworkMatch() { NetSystem.Ensure(); }

        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            if (string.IsNullOrEmpty(matchName)) return Fail(callback, "Match name must not be empty", requestDomain);
            if (matchSize < 1) return Fail(callback, "Match size must be at least 1", requestDomain);
            MatchRecord m = NewMatch(matchName, matchSize, matchAdvertise, matchPassword, eloScoreForMatch, requestDomain, false);
            var info = new MatchInfo(m.id, m.hostNode, requestDomain, true);
            return Respond(() => callback?.Invoke(true, "", info));
        }

        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
            int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            if (startPageNumber < 0 || resultPageSize < 1)
                return Respond(() => callback?.Invoke(false, "Invalid page: start " + startPageNumber + ", size " + resultPageSize, new List<MatchInfoSnapshot>()));
            string filter = matchNameFilter ?? "";
            List<MatchInfoSnapshot> page = s_Matches.Values
                .Where(m => m.advertise && m.domain == requestDomain)
                .Where(m => m.name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
                .Where(m => !filterOutPrivateMatchesFromResults || string.IsNullOrEmpty(m.password))
                .OrderBy(m => Math.Abs((long)m.elo - eloScoreTarget)).ThenBy(m => m.order)
                .Skip(startPageNumber * resultPageSize).Take(resultPageSize)
                .Select(m => new MatchInfoSnapshot(m)).ToList();
            return Respond(() => callback?.Invoke(true, "", page));
        }

        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress,
            int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            if (!s_Matches.TryGetValue(netId, out MatchRecord m) || m.domain != requestDomain) return Fail(callback, "Match not found: " + netId, requestDomain);
            if (!string.IsNullOrEmpty(m.password) && m.password != (matchPassword ?? "")) return Fail(callback, "Wrong password for match " + netId, requestDomain);
            if (m.nodes.Count >= m.size) return Fail(callback, "Match " + netId + " is full", requestDomain);
            NodeID node = m.AddNode();
            var info = new MatchInfo(m.id, node, requestDomain, true);
            return Respond(() => callback?.Invoke(true, "", info));
        }

        // Only the match's host (a match created in this process) may destroy it or change its attributes.
        public Coroutine DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
        {
            if (!s_Matches.TryGetValue(netId, out MatchRecord m)) return Respond(() => callback?.Invoke(false, "Match not found: " + netId));
            if (m.remote) return Respond(() => callback?.Invoke(false, "Only the host of match " + netId + " can destroy it"));
            s_Matches.Remove(netId);
            return Respond(() => callback?.Invoke(true, ""));
        }

        public Coroutine DropConnection(NetworkID netId, NodeID dropNodeId, int requestDomain, BasicResponseDelegate callback)
        {
            if (!s_Matches.TryGetValue(netId, out MatchRecord m)) return Respond(() => callback?.Invoke(false, "Match not found: " + netId));
            if (!m.nodes.Remove(dropNodeId)) return Respond(() => callback?.Invoke(false, "Node " + dropNodeId + " is not in match " + netId));
            return Respond(() => callback?.Invoke(true, ""));
        }

        public Coroutine SetMatchAttributes(NetworkID networkId, bool isListed, int requestDomain, BasicResponseDelegate callback)
        {
            if (!s_Matches.TryGetValue(networkId, out MatchRecord m)) return Respond(() => callback?.Invoke(false, "Match not found: " + networkId));
            if (m.remote) return Respond(() => callback?.Invoke(false, "Only the host of match " + networkId + " can change it"));
            m.advertise = isListed;
            return Respond(() => callback?.Invoke(true, ""));
        }

        Coroutine Fail(DataResponseDelegate<MatchInfo> callback, string reason, int domain)
        {
            var info = new MatchInfo(NetworkID.Invalid, NodeID.Invalid, domain, false);
            return Respond(() => callback?.Invoke(false, reason, info));
        }

        Coroutine Respond(Action answer)
        {
            NetSystem.Ensure();
            return StartCoroutine(Answer(answer));
        }

        static IEnumerator Answer(Action answer)
        {
            yield return null;
            answer();
        }

        static MatchRecord NewMatch(string name, uint size, bool advertise, string password, int elo, int domain, bool remote)
        {
            var m = new MatchRecord
            {
                id = (NetworkID)s_NextId++, name = name, size = size, advertise = advertise, password = password ?? "",
                elo = elo, domain = domain, remote = remote, order = s_Order++,
            };
            m.hostNode = m.AddNode();
            s_Matches[m.id] = m;
            return m;
        }

        // ---- the stand-in's links to the server and client ----
        internal static MatchRecord FindRemote(NetworkID id)
        {
            return s_Matches.TryGetValue(id, out MatchRecord m) && m.remote ? m : null;
        }

        // Another device joins the match hosted here (NetworkServer.AddExternalConnection).
        internal static bool TryJoinHosted(NetworkID id, out NodeID node)
        {
            node = NodeID.Invalid;
            if (!s_Matches.TryGetValue(id, out MatchRecord m) || m.nodes.Count >= m.size) return false;
            node = m.AddNode();
            return true;
        }

        internal static void LeaveRemote(MatchRecord m, NodeID node) { m.nodes.Remove(node); }

        // The host stopped: the relay closes its match.
        internal static void HostStopped(NetworkID id)
        {
            if (s_Matches.TryGetValue(id, out MatchRecord m) && !m.remote) s_Matches.Remove(id);
        }

        internal static void ResetState()
        {
            s_Matches.Clear();
            s_NextId = 1;
            s_Order = 0;
        }

        // ---- stand-in only ----

        /// <summary>Stand-in only: a match made by another device (its host plus playersInMatch - 1 clients), found
        /// by ListMatches and joined with JoinMatch. A client that joins it connects to that remote host, which sends
        /// it hostScene (default: the NetworkManager's onlineScene) and, when the client adds its player, spawns
        /// playerPrefab (default: the manager's playerPrefab, else the first prefab given to
        /// ClientScene.RegisterPrefab) as this client's local player. The remote host runs no game logic.</summary>
        public static NetworkID AddRemoteMatch(string name, uint size, string password, int requestDomain, bool advertise = true,
            int playersInMatch = 1, string hostScene = null, GameObject playerPrefab = null)
        {
            NetSystem.Ensure();
            MatchRecord m = NewMatch(name, size, advertise, password, 0, requestDomain, true);
            for (int i = 1; i < playersInMatch; i++) m.AddNode();
            m.hostScene = hostScene;
            m.playerPrefab = playerPrefab;
            return m.id;
        }

        /// <summary>Stand-in only: the other device's host closes its match; a client of this process connected to
        /// it loses its connection (OnClientDisconnect).</summary>
        public static bool RemoveRemoteMatch(NetworkID id)
        {
            MatchRecord m = FindRemote(id);
            if (m == null) return false;
            s_Matches.Remove(id);
            NetworkManager manager = NetworkManager.Current;
            NetworkConnection conn = manager != null && manager.client != null ? manager.client.connection : null;
            if (conn != null && conn.remoteHost == m && conn.isConnected)
            {
                conn.connected = false;
                manager.client.connectedFlag = false;
                ClientScene.HandleClientDisconnect(conn);
                NetSystem.Guard(() => manager.OnClientDisconnect(conn));
            }
            return true;
        }

        /// <summary>Stand-in only: every match the matchmaker holds (listed or not, private or not).</summary>
        public static List<MatchInfoSnapshot> allMatches
        {
            get { return s_Matches.Values.OrderBy(m => m.order).Select(m => new MatchInfoSnapshot(m)).ToList(); }
        }
    }
}
