// Stand-in for Netcode for GameObjects (Unity.Netcode, .Components, .Transports.UTP), in one process: the game's
// server is not rebuilt. Start* set the roles; the server's objects are spawned here; StartClient stands in for a
// server that accepts the connection at the transport's address and syncs its scene; RPCs are plain calls. Own code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    public enum NetworkVariableReadPermission { Everyone, Owner }
    public enum NetworkVariableWritePermission { Server, Owner }

    [System.Serializable]
    public class NetworkVariable<T> : ICopiedValue
    {
        /// <summary>
        /// Value is a plain field here, so setting it raises no change event and checks no write
        /// permission. Netcode's NetworkVariable has an OnValueChanged event and rejects a write
        /// from a client that lacks write permission.
        /// </summary>
        public T Value;
        NetworkVariableReadPermission read;
        NetworkVariableWritePermission write;

        public NetworkVariable() { }
        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            Value = value;
            read = readPerm;
            write = writePerm;
        }
        object ICopiedValue.copy() => new NetworkVariable<T>(Value, read, write);
    }

    public class ServerRpcAttribute : System.Attribute
    {
        /// <summary>
        /// Nothing here reads RequireOwnership, so a call from a non-owner runs. In Netcode, when
        /// it is true, a server RPC sent by a client that does not own the object is not run.
        /// </summary>
        public bool RequireOwnership = true;
    }
    public class ClientRpcAttribute : System.Attribute { }

    //RPCs are plain calls here: the sender is the client that makes the call, unless the caller names another
    public struct ServerRpcReceiveParams
    {
        ulong? sender;
        public ulong SenderClientId { get => sender ?? NetworkManager.Singleton.LocalClientId; set => sender = value; }
    }
    public struct ServerRpcParams
    {
        public ServerRpcReceiveParams Receive;
    }

    public class NetworkObject : Behaviour
    {
        public ulong NetworkObjectId { get; internal set; }
        public ulong OwnerClientId { get; internal set; }
        public bool IsSpawned { get; internal set; }
        public bool IsPlayerObject { get; internal set; }
        public bool IsOwner => IsSpawned && NetworkManager.Singleton != null && OwnerClientId == NetworkManager.Singleton.LocalClientId;

        /// <summary>
        /// Neither Spawn nor SpawnAsPlayerObject checks that the caller is the server or that the
        /// object is not yet spawned, so a second call gives the object a fresh id. Netcode throws
        /// in both cases.
        /// </summary>
        public void Spawn(bool destroyWithScene = false)
        {
            gameObject.network_kept = !destroyWithScene;
            NetworkManager.Singleton.spawn(this, NetworkManager.ServerClientId);
        }
        public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene = false)
        {
            IsPlayerObject = true;
            gameObject.network_kept = true;
            NetworkManager.Singleton.spawn(this, clientId);
        }
        /// <summary>
        /// Any caller can despawn here, whereas Netcode throws when a client that is not the server
        /// despawns an object.
        /// </summary>
        public void Despawn(bool destroy = true)
        {
            NetworkManager.Singleton?.despawn(this);
            if (destroy) Destroy(gameObject);
        }
        internal override void on_destroyed() => NetworkManager.Singleton?.despawn(this);
        internal IEnumerable<NetworkBehaviour> behaviours() =>
            gameObject.GetComponents<NetworkBehaviour>().Concat(transform.children.Cast<Transform>().SelectMany(child => child.gameObject.GetComponents<NetworkBehaviour>()));
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject NetworkObject
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<NetworkObject>() != null) return t.GetComponent<NetworkObject>();
                return null;
            }
        }
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsOwner => NetworkObject != null && NetworkObject.IsOwner;
        public bool IsServer => NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer;
        public bool IsClient => NetworkManager.Singleton != null && NetworkManager.Singleton.IsClient;
        public bool IsHost => IsServer && IsClient;
        public bool IsSpawned => NetworkObject != null && NetworkObject.IsSpawned;
        public ulong OwnerClientId => NetworkObject.OwnerClientId;
        public ulong NetworkObjectId => NetworkObject.NetworkObjectId;

        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
        public virtual void OnDestroy() { }
    }

    public class NetworkClient
    {
        public ulong ClientId;
        public NetworkObject PlayerObject;
    }

    public class NetworkSpawnManager
    {
        public Dictionary<ulong, NetworkObject> SpawnedObjects = new Dictionary<ulong, NetworkObject>();
    }

    public enum SceneEventProgressStatus { Started, SceneNotLoaded }

    public class NetworkSceneManager
    {
        //a network scene load keeps the spawned objects (players, spawned mobs) and spawns the new scene's objects
        public SceneEventProgressStatus LoadScene(string sceneName, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode)
        {
            Runner.load_scene(UnityEngine.SceneManagement.SceneManager.index_of(sceneName), true);
            return SceneEventProgressStatus.Started;
        }
    }

    public class NetworkConfig
    {
        public GameObject PlayerPrefab;
    }

    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        public static NetworkManager Singleton { get; private set; }

        public NetworkConfig NetworkConfig = new NetworkConfig();
        //the stand-in's setting: the scene that the server a client joins is running
        public string server_scene;

        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public bool IsListening => IsServer || IsClient;
        public ulong LocalClientId => LocalClient.ClientId;
        public NetworkClient LocalClient { get; private set; } = new NetworkClient();
        /// <summary>
        /// A client-only instance can read this dictionary here, while Netcode throws when
        /// ConnectedClients is read anywhere but on the server.
        /// </summary>
        public Dictionary<ulong, NetworkClient> ConnectedClients { get; } = new Dictionary<ulong, NetworkClient>();
        public List<NetworkClient> ConnectedClientsList => ConnectedClients.Values.ToList();
        public NetworkSpawnManager SpawnManager { get; } = new NetworkSpawnManager();
        public NetworkSceneManager SceneManager { get; } = new NetworkSceneManager();

        ulong next_object_id = 1;
        ulong next_client_id = 1;

        static NetworkManager()
        {
            Runner.scene_loaded += index => { if (Singleton != null && Singleton.IsListening) Singleton.spawn_scene_objects(); };
        }
        internal static void reset() => Singleton = null;

        void Awake() => Singleton = this;

        public bool StartHost()
        {
            if (IsListening) return false;
            IsServer = IsClient = true;
            LocalClient = new NetworkClient { ClientId = ServerClientId };
            ConnectedClients[ServerClientId] = LocalClient;
            spawn_scene_objects();
            spawn_player(LocalClient);
            return true;
        }

        public bool StartServer()
        {
            if (IsListening) return false;
            IsServer = true;
            LocalClient = new NetworkClient { ClientId = ServerClientId };
            spawn_scene_objects();
            return true;
        }

        public bool StartClient()
        {
            if (IsListening) return false;
            string address = GetComponent<Transports.UTP.UnityTransport>().ConnectionData.Address;
            if (string.IsNullOrWhiteSpace(address))
            {
                Debug.LogError("Invalid network endpoint: the connection address is empty; the client failed to connect.");
                return false;
            }
            IsClient = true;
            LocalClient = new NetworkClient { ClientId = next_client_id++ };
            ConnectedClients[LocalClient.ClientId] = LocalClient;
            spawn_scene_objects();
            spawn_player(LocalClient);
            if (!string.IsNullOrEmpty(server_scene)) SceneManager.LoadScene(server_scene, UnityEngine.SceneManagement.LoadSceneMode.Single);
            return true;
        }

        //another client joins this server: its player is spawned with its own client id
        public NetworkObject connect_client()
        {
            NetworkClient client = new NetworkClient { ClientId = next_client_id++ };
            ConnectedClients[client.ClientId] = client;
            return spawn_player(client);
        }

        //the server drops a client: its player is despawned and it is no longer connected
        public void DisconnectClient(ulong clientId)
        {
            if (!ConnectedClients.TryGetValue(clientId, out NetworkClient client)) return;
            ConnectedClients.Remove(clientId);
            if (client.PlayerObject != null) client.PlayerObject.Despawn(true);
        }

        public void Shutdown()
        {
            foreach (NetworkObject spawned in SpawnManager.SpawnedObjects.Values.ToList())
            {
                if (spawned.gameObject.network_kept) Destroy(spawned.gameObject);
                else despawn(spawned);
            }
            IsServer = IsClient = false;
            ConnectedClients.Clear();
            LocalClient = new NetworkClient();
        }

        NetworkObject spawn_player(NetworkClient client)
        {
            GameObject player = Instantiate(NetworkConfig.PlayerPrefab);
            client.PlayerObject = player.GetComponent<NetworkObject>();
            client.PlayerObject.SpawnAsPlayerObject(client.ClientId);
            return client.PlayerObject;
        }

        void spawn_scene_objects()
        {
            foreach (NetworkObject o in FindObjectsOfType<NetworkObject>().Where(o => !o.IsSpawned))
                spawn(o, ServerClientId);
        }

        internal void spawn(NetworkObject o, ulong owner)
        {
            o.NetworkObjectId = next_object_id++;
            o.OwnerClientId = owner;
            o.IsSpawned = true;
            SpawnManager.SpawnedObjects[o.NetworkObjectId] = o;
            foreach (NetworkBehaviour b in o.behaviours().ToList())
                Runner.safe(b.OnNetworkSpawn);
        }

        internal void despawn(NetworkObject o)
        {
            if (!o.IsSpawned) return;
            o.IsSpawned = false;
            SpawnManager.SpawnedObjects.Remove(o.NetworkObjectId);
            foreach (NetworkBehaviour b in o.behaviours().ToList())
                Runner.safe(b.OnNetworkDespawn);
        }
    }
}

namespace Unity.Netcode.Components
{
    //the owner or the server writes the transform, as OnIsServerAuthoritative says
    public class NetworkTransform : NetworkBehaviour
    {
        public bool CanCommitToTransform => OnIsServerAuthoritative() ? IsServer : IsOwner;
        protected virtual bool OnIsServerAuthoritative() => true;
    }

    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator Animator;
        public bool CanCommitToAnimator => OnIsServerAuthoritative() ? IsServer : IsOwner;
        protected virtual bool OnIsServerAuthoritative() => true;
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : Behaviour
    {
        public struct ConnectionAddressData
        {
            public string Address;
        }
        public ConnectionAddressData ConnectionData = new ConnectionAddressData { Address = "127.0.0.1" };
    }
}
