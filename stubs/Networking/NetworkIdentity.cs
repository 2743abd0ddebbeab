// Stand-in for UNet's NetworkIdentity and NetworkBehaviour (UnityEngine.Networking): net ids given on spawn,
// server/client/local-player/authority state, the OnStart* callbacks, SyncVar dirty bits and the serialize hooks.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        NetworkInstanceId m_NetId;
        bool m_IsServer, m_IsClient, m_IsLocalPlayer, m_HasAuthority;
        short m_PlayerId = -1;
        NetworkConnection m_ConnectionToServer, m_ConnectionToClient, m_ClientAuthorityOwner;
        internal bool onServer, onClient;   // listed in NetworkServer's / ClientScene's objects

        public NetworkInstanceId netId { get { return m_NetId; } }
        public bool isServer { get { return m_IsServer && NetworkServer.active; } }
        public bool isClient { get { return m_IsClient; } }
        public bool isLocalPlayer { get { return m_IsLocalPlayer; } }
        public bool hasAuthority { get { return m_HasAuthority; } }
        public NetworkConnection connectionToServer { get { return m_ConnectionToServer; } }
        public NetworkConnection connectionToClient { get { return m_ConnectionToClient; } }

        internal NetworkBehaviour[] Behaviours { get { return GetComponents<NetworkBehaviour>(); } }

        // Gives the objects's authority to a client connection (the host's own link or a remote one). The stand-in
        // does not require localPlayerAuthority for it.
        public bool AssignClientAuthority(NetworkConnection conn)
        {
            if (!isServer) { Debug.LogError("AssignClientAuthority can only be called on the server for spawned objects."); return false; }
            if (conn == null) { Debug.LogError("AssignClientAuthority for " + gameObject + " owner cannot be null. Use RemoveClientAuthority() instead."); return false; }
            if (m_ClientAuthorityOwner != null && m_ClientAuthorityOwner != conn)
            {
                Debug.LogError("AssignClientAuthority for " + gameObject + " already has an owner. Use RemoveClientAuthority() first.");
                return false;
            }
            SetOwner(conn);
            return true;
        }

        internal void SetOwner(NetworkConnection conn)
        {
            m_ClientAuthorityOwner = conn;
            conn.ownedObjects.Add(this);
            if (m_IsServer) UpdateAuthority();
        }

        internal void SetConnectionToClient(NetworkConnection conn, short playerControllerId)
        {
            m_ConnectionToClient = conn;
            m_PlayerId = playerControllerId;
        }

        internal void SetConnectionToServer(NetworkConnection conn) { m_ConnectionToServer = conn; }

        // A fresh spawn: forget the state a destroyed or copied object may carry.
        internal void ResetState()
        {
            if (onServer || onClient) return;
            m_NetId = default(NetworkInstanceId);
            m_IsServer = m_IsClient = m_IsLocalPlayer = m_HasAuthority = false;
            m_PlayerId = -1;
            m_ConnectionToServer = m_ConnectionToClient = m_ClientAuthorityOwner = null;
        }

        // Spawned on the server of this process: a net id, OnStartServer, and on a host the local client's
        // OnStartClient at once (there is no spawn message to wait for), then the authority callbacks.
        internal void StartOnServer()
        {
            if (m_IsServer) return;
            m_IsServer = true;
            if (m_NetId.IsEmpty()) m_NetId = NetworkServer.NextNetId();
            NetworkServer.objects[m_NetId] = this;
            onServer = true;
            foreach (NetworkBehaviour nb in Behaviours) NetSystem.Guard(nb.OnStartServer);
            if (NetworkServer.localClientActive) StartOnClient(m_NetId);
            UpdateAuthority();
        }

        // Seen by the client of this process.
        internal void StartOnClient(NetworkInstanceId id)
        {
            m_NetId = id;
            ClientScene.objects[id] = this;
            onClient = true;
            if (m_IsClient) return;
            m_IsClient = true;
            foreach (NetworkBehaviour nb in Behaviours) NetSystem.Guard(nb.OnStartClient);
        }

        // On the server the owner's side has authority: the host's own client, or the server itself when there
        // is no owner. A client of a remote host gets it from that host.
        internal void UpdateAuthority()
        {
            bool authority = m_ClientAuthorityOwner == null || m_ClientAuthorityOwner.isLocal;
            ForceAuthority(authority);
        }

        internal void ForceAuthority(bool authority)
        {
            if (m_HasAuthority == authority) return;
            m_HasAuthority = authority;
            foreach (NetworkBehaviour nb in Behaviours)
                NetSystem.Guard(authority ? (Action)nb.OnStartAuthority : nb.OnStopAuthority);
        }

        internal void SetLocalPlayer()
        {
            m_IsLocalPlayer = true;
            foreach (NetworkBehaviour nb in Behaviours) NetSystem.Guard(nb.OnStartLocalPlayer);
        }

        // Leaves the server's and client's object lists; the client side hears OnNetworkDestroy.
        internal void Unregister()
        {
            bool wasClient = onClient;
            if (onServer && NetworkServer.objects.TryGetValue(m_NetId, out NetworkIdentity s) && ReferenceEquals(s, this)) NetworkServer.objects.Remove(m_NetId);
            if (onClient && ClientScene.objects.TryGetValue(m_NetId, out NetworkIdentity c) && ReferenceEquals(c, this)) ClientScene.objects.Remove(m_NetId);
            onServer = onClient = false;
            m_ClientAuthorityOwner?.ownedObjects.Remove(this);
            if (wasClient) foreach (NetworkBehaviour nb in Behaviours) NetSystem.Guard(nb.OnNetworkDestroy);
        }

        void OnDestroy() { Unregister(); }

        // The server sends the changed SyncVars of each behaviour once its send interval has passed.
        internal void SendDirtyVars()
        {
            foreach (NetworkBehaviour nb in Behaviours)
            {
                if (nb.DirtyBits == 0 || Time.time - nb.LastSendTime < nb.GetNetworkSendInterval()) continue;
                var writer = new NetworkWriter();
                writer.Write(m_NetId);
                try { nb.OnSerialize(writer, false); }
                catch (Exception e) { EngineLoop.Report(e); }
                nb.ClearAllDirtyBits();
            }
        }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        uint m_SyncVarDirtyBits;
        float m_LastSendTime;
        NetworkIdentity m_MyView;

        NetworkIdentity myView
        {
            get
            {
                if (ReferenceEquals(m_MyView, null) && gameObject != null) m_MyView = GetComponent<NetworkIdentity>();
                return m_MyView;
            }
        }

        public bool isServer { get { return myView != null && myView.isServer; } }
        public bool isClient { get { return myView != null && myView.isClient; } }
        public bool isLocalPlayer { get { return myView != null && myView.isLocalPlayer; } }
        public bool hasAuthority { get { return myView != null && myView.hasAuthority; } }
        public NetworkInstanceId netId { get { return myView != null ? myView.netId : default(NetworkInstanceId); } }
        public NetworkConnection connectionToServer { get { return myView?.connectionToServer; } }
        public NetworkConnection connectionToClient { get { return myView?.connectionToClient; } }

        protected uint syncVarDirtyBits { get { return m_SyncVarDirtyBits; } }
        protected bool syncVarHookGuard { get; set; }

        internal uint DirtyBits { get { return m_SyncVarDirtyBits; } }
        internal float LastSendTime { get { return m_LastSendTime; } }

        // Stores a SyncVar's new value and marks it for sending when it differs from the old one.
        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
            fieldValue = value;
            SetDirtyBit(dirtyBit);
        }

        public void SetDirtyBit(uint dirtyBit) { m_SyncVarDirtyBits |= dirtyBit; }

        public void ClearAllDirtyBits()
        {
            m_LastSendTime = Time.time;
            m_SyncVarDirtyBits = 0;
        }

        public virtual float GetNetworkSendInterval() { return 0.1f; }

        // A command from a client whose server is not in this process (a joined match hosted by another device):
        // it is recorded on the connection (NetworkConnection.commandsSent). On a host, a generated CallCmd* runs the
        // command at once when isServer instead of sending it.
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            if (!(isLocalPlayer || hasAuthority)) { Debug.LogWarning("Trying to send command for object without authority."); return; }
            NetworkConnection conn = ClientScene.readyConnection;
            if (conn == null || !conn.isConnected) { Debug.LogError("Send command attempted with no client running [client=" + connectionToServer + "]."); return; }
            conn.commandsSent.Add(cmdName);
        }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            if (!initialState) writer.WritePackedUInt32(0);
            return false;
        }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
            if (!initialState) reader.ReadPackedUInt32();
        }

        public virtual void OnNetworkDestroy() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }
    }
}
