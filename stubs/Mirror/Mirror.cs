// Stand-in for Mirror networking: this process is the host, its server and its own client at once. Spawning gives
// net ids and runs the OnStart* hooks; with no weaver, a command or RPC called on the host runs in place.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    public class SyncVarAttribute : Attribute { }
    public class CommandAttribute : Attribute { }
    public class TargetRpcAttribute : Attribute { }
    public class ClientAttribute : Attribute { }
    public class ServerCallbackAttribute : Attribute { }

    /// <summary>
    /// In this stub a connection carries no transport, id or state; only its identity as an object
    /// is used, as owner and as the local client's connection.
    /// </summary>
    public class NetworkConnection { }
    public class NetworkWriter { }
    public class NetworkReader { }

    public class NetworkIdentity : MonoBehaviour
    {
        public uint netId { get; internal set; }
        public bool isServer { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
        public bool hasAuthority { get; internal set; }
        public NetworkConnection connectionToClient { get; internal set; }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>();
        public uint netId => netIdentity ? netIdentity.netId : 0;
        public bool isServer => netIdentity && netIdentity.isServer;
        public bool isLocalPlayer => netIdentity && netIdentity.isLocalPlayer;
        public bool hasAuthority => netIdentity && netIdentity.hasAuthority;
        public NetworkConnection connectionToClient => netIdentity ? netIdentity.connectionToClient : null;

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStartLocalPlayer() { }
        /// <summary>
        /// In this stub this returns false and writes nothing, so [SyncVar] fields are never sent
        /// or read back, whereas in Mirror the weaver-generated override serializes them.
        /// </summary>
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
    }

    public static class NetworkServer
    {
        static uint lastNetId;
        internal static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        public static bool active { get; internal set; }

        public static void Spawn(GameObject obj) => Spawn(obj, null, false);
        public static void SpawnWithClientAuthority(GameObject obj, NetworkConnection conn) => Spawn(obj, conn, false);

        internal static void Spawn(GameObject obj, NetworkConnection owner, bool localPlayer)
        {
            NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
            id.netId = ++lastNetId;
            id.isServer = true;
            id.hasAuthority = owner != null;
            id.isLocalPlayer = localPlayer;
            id.connectionToClient = owner;
            spawned[id.netId] = id;
            NetworkBehaviour[] behaviours = obj.GetComponents<NetworkBehaviour>();
            foreach (NetworkBehaviour b in behaviours)
                b.OnStartServer();
            foreach (NetworkBehaviour b in behaviours)
                b.OnStartClient();
            foreach (NetworkBehaviour b in behaviours)
                if (owner != null)
                    b.OnStartAuthority();
            foreach (NetworkBehaviour b in behaviours)
                if (localPlayer)
                    b.OnStartLocalPlayer();
        }

        public static void Shutdown()
        {
            active = false;
            spawned.Clear();
        }
    }

    public static class NetworkClient
    {
        public static bool active { get; internal set; }
        public static bool isConnected => active && NetworkServer.active;
        public static NetworkConnection connection { get; internal set; }

        public static void Shutdown()
        {
            active = false;
            connection = null;
        }
    }

    public static class ClientScene
    {
        public static GameObject FindLocalObject(uint netId) =>
            NetworkServer.spawned.TryGetValue(netId, out NetworkIdentity id) && id ? id.gameObject : null;
    }

    public class NetworkManager : MonoBehaviour
    {
        public GameObject playerPrefab;
        public string onlineScene;
        public string offlineScene;

        public virtual void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        // Starts the server and its local client, then loads onlineScene; once it is built the scene's identities are
        // spawned and then the local player.
        public void StartHost()
        {
            NetworkServer.active = true;
            NetworkClient.active = true;
            NetworkClient.connection = new NetworkConnection();
            SceneManager.sceneLoaded += OnOnlineSceneBuilt;
            SceneManager.LoadScene(onlineScene);
        }

        void OnOnlineSceneBuilt(Scene scene, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= OnOnlineSceneBuilt;
            if (!NetworkServer.active)
                return;
            foreach (NetworkIdentity id in FindObjectsOfType<NetworkIdentity>())
                if (id.netId == 0)
                    NetworkServer.Spawn(id.gameObject, null, false);
            NetworkServer.Spawn(Instantiate(playerPrefab), NetworkClient.connection, true);
        }

        // Only a host in this process can be reached.
        public void StartClient()
        {
            NetworkClient.active = true;
        }

        public void StopClient() => NetworkClient.Shutdown();

        /// <summary>
        /// In this stub this only clears the registries and flags: spawned objects stay in the
        /// scene and offlineScene is not loaded, whereas Mirror's StopHost switches to offlineScene
        /// when one is set.
        /// </summary>
        public void StopHost()
        {
            NetworkServer.Shutdown();
            NetworkClient.Shutdown();
        }
    }
}
