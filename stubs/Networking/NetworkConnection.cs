// Stand-in for UNet's (UnityEngine.Networking) net ids, connections, player controllers and script attributes:
// plain values; a connection lives in this process (the host's own link or one the host adds for a remote player).
using System;
using System.Collections.Generic;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    [Serializable]
    public struct NetworkInstanceId
    {
        [SerializeField] uint m_Value;

        public NetworkInstanceId(uint value) { m_Value = value; }

        public uint Value { get { return m_Value; } }
        public bool IsEmpty() { return m_Value == 0; }

        public static readonly NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);

        public override int GetHashCode() { return (int)m_Value; }
        public override bool Equals(object obj) { return obj is NetworkInstanceId other && other.m_Value == m_Value; }
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value == b.m_Value; }
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.m_Value != b.m_Value; }
        public override string ToString() { return m_Value.ToString(); }
    }

    public class PlayerController
    {
        public const int MaxPlayersPerClient = 32;

        public short playerControllerId = -1;
        public NetworkIdentity unetView;
        public GameObject gameObject;

        public PlayerController() { }
        internal PlayerController(GameObject go, short playerControllerId)
        {
            gameObject = go;
            unetView = go.GetComponent<NetworkIdentity>();
            this.playerControllerId = playerControllerId;
        }

        public bool IsValid { get { return playerControllerId != -1; } }

        public override string ToString()
        {
            return "ID=" + playerControllerId + " NetworkIdentity NetID=" + (unetView != null ? unetView.netId.ToString() : "null")
                + " Player=" + (gameObject != null ? gameObject.name : "null");
        }
    }

    public class NetworkConnection
    {
        public int hostId = -1;
        public int connectionId = -1;
        public string address;
        public bool isReady;

        internal bool connected;
        internal bool isLocal;               // the host's own link (server side and client side at once)
        internal bool followsSceneChanges;   // a remote player that becomes ready again after each server scene change
        internal MatchRecord remoteHost;     // client side of a link to a match hosted by another device
        internal NodeID matchNode = NodeID.Invalid;
        internal readonly HashSet<NetworkIdentity> ownedObjects = new HashSet<NetworkIdentity>();
        readonly List<PlayerController> m_PlayerControllers = new List<PlayerController>();

        public List<PlayerController> playerControllers { get { return m_PlayerControllers; } }
        public bool isConnected { get { return connected; } }

        /// <summary>Stand-in only: names of the commands this client sent to a server outside this process.</summary>
        public readonly List<string> commandsSent = new List<string>();

        internal void SetPlayerController(PlayerController player)
        {
            while (player.playerControllerId >= m_PlayerControllers.Count) m_PlayerControllers.Add(new PlayerController());
            m_PlayerControllers[player.playerControllerId] = player;
        }

        internal bool GetPlayerController(short playerControllerId, out PlayerController playerController)
        {
            playerController = null;
            if (playerControllerId < 0 || playerControllerId >= m_PlayerControllers.Count) return false;
            playerController = m_PlayerControllers[playerControllerId];
            return playerController != null && playerController.IsValid;
        }

        internal void RemovePlayerController(short playerControllerId)
        {
            for (int i = m_PlayerControllers.Count - 1; i >= 0; i--)
                if (m_PlayerControllers[i].playerControllerId == playerControllerId) { m_PlayerControllers[i] = new PlayerController(); return; }
        }

        public override string ToString()
        {
            // The channel count is a fixed 2 in this stub, while UNet's reports how many channels
            // the connection was set up with.
            return string.Format("hostId: {0} connectionId: {1} isReady: {2} channel count: {3}", hostId, connectionId, isReady, 2);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { public string hook; }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { public int channel = 0; }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { public int channel = 0; }
}
