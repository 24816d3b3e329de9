/*
 * Runs the networked game flow for a session, reached through a static instance. When the local
 * player object first exists, the client asks the server whether its stored ID is banned; a match
 * disables the game for that client and the server disconnects it. The remaining server RPCs and
 * helpers change health and effects, spawn enemies and ability objects, and despawn network
 * objects. A shared rights check limits which senders may change whom.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class manager : NetworkBehaviour
{
    /// <summary>
    /// Assigned in Awake, so each new manager overwrites the previous one and other scripts reach
    /// the latest through this field.
    /// </summary>
    public static manager instance;

    [HideInInspector] public player_movement player_mov_script_ref;
    [HideInInspector] public player_camera_movement player_camera_mov_ref;
    [HideInInspector] public player_action_manager player_action_ref;

    public string playerUsername;
    /// <summary>
    /// Sent to the server once the local player has joined, and compared there, as a string, with
    /// every entry of banned_players.
    /// </summary>
    public string player_ID;

    [Header("Setup")]
    public GameObject[] enemy_List;
    public GameObject[] ab_obj_List;

    [Header("Local-Refs")]
    public List<Transform> spawn_points = new List<Transform>();
    [Header("UI")]
    public GameObject player_UI;
    public GameObject gameplay_UI;

    [Header("Management")]
    public string admin_password;
    public GameObject ban_msg;
    /// <summary>
    /// Matched by exact, case-sensitive string equality against the ID each client reports.
    /// </summary>
    public List<string> banned_players = new List<string>();

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        StartCoroutine(wait_until_player_joined());
    }

    /// <summary>
    /// WaitUntil checks the condition every frame, so the ban check runs once, on the first frame
    /// the local player object exists.
    /// </summary>
    IEnumerator wait_until_player_joined()
    {
        yield return new WaitUntil(delegate
        {
            return NetworkManager.Singleton.LocalClient.PlayerObject != null;
        });

        OnPlayerJoinedStart();
    }

    private void OnPlayerJoinedStart()
    {
        // The client ID passed here is replaced on the server by the sender's ID.
        check_player_status_ServerRpc(player_ID, NetworkManager.Singleton.LocalClient.ClientId);
    }

    private void Update()
    {
        if (NetworkManager.Singleton.LocalClient.PlayerObject == null)
        {
            return;
        }

    }
    [ServerRpc(RequireOwnership = false)]
    public void check_player_status_ServerRpc(FixedString32Bytes user_id_, ulong id, ServerRpcParams rpc_params = default)
    {
        // The ID travels as a 32-byte fixed string, so a player_ID must fit in it to be sent.
        string user_id = user_id_.ToString();
        id = rpc_params.Receive.SenderClientId; //the server knows who calls: the id the client sends is not trusted
        for (int i = 0; i < banned_players.Count; i++)
        {
            if(user_id == banned_players[i])
            {
                // A ClientRpc reaches every client, so the banned client's ID goes with it and
                // only that client acts on it.
                ban_player_ClientRpc(id);
                if (id != NetworkManager.ServerClientId) NetworkManager.Singleton.DisconnectClient(id); //the server drops the banned client itself
                return;
            }
        }
    }

    [ClientRpc]
    public void ban_player_ClientRpc(ulong id)
    {
        if (id == NetworkManager.Singleton.LocalClient.ClientId)
        {
            // The ban message is shown and the cursor unlocked before scene 0 loads and the
            // network shuts down.
            ban_msg.SetActive(true);
            Cursor.lockState = CursorLockMode.None;
            SceneManager.LoadScene(0);
            NetworkManager.Shutdown();
        }
    }

    //General Functions

    [ServerRpc(RequireOwnership = false)]
    public void health_change_boss_ServerRpc(ulong Obj_ID, int INPUT, int TYPE, ServerRpcParams rpc_params = default)
    {
        // Passing the server's ID as the target means a client sender passes only with TYPE 0, so
        // clients can damage a boss but not heal or set its health.
        if (IsServer && may_change_player(NetworkManager.ServerClientId, TYPE, rpc_params))
        {
            // SpawnedObjects is indexed directly, so an ID that is not spawned throws instead of
            // being skipped.
            boss_behaviour boss = NetworkManager.Singleton.SpawnManager.SpawnedObjects[Obj_ID].GetComponent<boss_behaviour>();
            // TYPE 0 subtracts, 1 adds and 2 sets health; any other value changes nothing. For
            // example, with health 100 and INPUT 30, TYPE 0 gives 70, TYPE 1 gives 130 and TYPE 2
            // gives 30.
            if (TYPE == 0)
            {
                boss.health_net.Value -= INPUT;
            }
            else if (TYPE == 1)
            {
                boss.health_net.Value += INPUT;
            }
            else if (TYPE == 2)
            {
                boss.health_net.Value = INPUT;
            }
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void health_change_basic_entity_ServerRpc(ulong Obj_ID, int INPUT, int TYPE, ServerRpcParams rpc_params = default)
    {
        // Same rights and TYPE codes as the boss version, applied to an entity_ai object.
        if (IsServer && may_change_player(NetworkManager.ServerClientId, TYPE, rpc_params))
        {
            entity_ai entity = NetworkManager.Singleton.SpawnManager.SpawnedObjects[Obj_ID].GetComponent<entity_ai>();
            if (TYPE == 0)
            {
                entity.health_net.Value -= INPUT;
            }
            else if (TYPE == 1)
            {
                entity.health_net.Value += INPUT;
            }
            else if (TYPE == 2)
            {
                entity.health_net.Value = INPUT;
            }
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void health_change_Player_ServerRpc(ulong player_ID, int INPUT, int TYPE, ServerRpcParams rpc_params = default)
    {
        if (IsServer && may_change_player(player_ID, TYPE, rpc_params))
        {
            // The target is looked up by client ID in ConnectedClients, and a missing ID throws.
            player_health_manager player_health = NetworkManager.Singleton.ConnectedClients[player_ID].PlayerObject.GetComponent<player_health_manager>();
            // A player in a safe zone ignores all three change types, including heals and sets.
            if (player_health.iS_safeZone_net.Value == true) return;
            if (TYPE == 0)
            {
                player_health.health_net.Value -= INPUT;
            }
            else if (TYPE == 1)
            {
                player_health.health_net.Value += INPUT;
            }
            else if (TYPE == 2)
            {
                player_health.health_net.Value = INPUT;
            }
        }
    }

    //rights: the server changes any player or mob; a client changes its own player, and only damages (TYPE 0) another or a mob, as in PvP
    bool may_change_player(ulong player_ID, int TYPE, ServerRpcParams rpc_params)
    {
        ulong sender = rpc_params.Receive.SenderClientId;
        return sender == NetworkManager.ServerClientId || sender == player_ID || TYPE == 0;
    }

    [ServerRpc(RequireOwnership = false)]
    public void effect_change_Player_ServerRpc(ulong player_ID, int INPUT, int effect_type, ServerRpcParams rpc_params = default)
    {
        // TYPE -1 never matches the damage case, so only the server or the affected player may
        // apply an effect.
        if (IsServer && may_change_player(player_ID, -1, rpc_params))
        {
            player_health_manager player_health = NetworkManager.Singleton.ConnectedClients[player_ID].PlayerObject.GetComponent<player_health_manager>();
            player_health.receive_effect(effect_type, INPUT);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void despawn_obj_ServerRpc(ulong objID, ServerRpcParams rpc_params = default)
    {
        NetworkObject net_object = NetworkManager.Singleton.SpawnManager.SpawnedObjects[objID];
        ulong sender = rpc_params.Receive.SenderClientId;
        if (sender != NetworkManager.ServerClientId && sender != net_object.OwnerClientId) return; //only the server or the object's owner despawns it
        // The object is despawned across the network with destroy set to true, then its GameObject
        // is destroyed locally.
        net_object.Despawn(true);
        Destroy(net_object.gameObject);
    }

    public void despawn_obj4Server_public_call(ulong objID, float despawnTime)
    {
        StartCoroutine(despawn_obj4Server(objID, despawnTime));
    }

    /// <summary>
    /// Has no sender check, so it is meant to run only on the server: after despawnTime seconds it
    /// despawns the object it finds by ID.
    /// </summary>
    IEnumerator despawn_obj4Server(ulong objID, float despawnTime)
    {
        yield return new WaitForSeconds(despawnTime);
        NetworkObject net_object = NetworkManager.Singleton.SpawnManager.SpawnedObjects[objID];
        net_object.Despawn(true);
        Destroy(net_object.gameObject);
    }

    [ServerRpc(RequireOwnership = false)]
    public void spawn_enemy_playerSide_ServerRpc(int EnemyType, Vector3 PosSpawn)
    {
        // A null spawner leaves the enemy unlinked, unlike enemies created by an enemy_spawner.
        spawn_enemy(EnemyType, PosSpawn, null);
    }

    public void spawn_enemy(int EnemyType, Vector3 PosSpawn, enemy_spawner spawner)
    {
        GameObject enemy_obj = Instantiate(enemy_List[EnemyType].gameObject, PosSpawn, Quaternion.identity);
        entity_ai enemy_ai = enemy_obj.GetComponent<entity_ai>();
        if (spawner != null)
        {
            // The spawner link is set before Spawn, so the component holds it when the object goes
            // live on the network.
            enemy_ai.my_spawner_ = spawner;
            enemy_ai.isMadeBySpawner = true;
        }
        enemy_obj.GetComponent<NetworkObject>().Spawn();
    }

    [ServerRpc(RequireOwnership = false)]
    public void spawn_ab_obj_ServerRpc(int AbObjType, Vector3 PosSpawn, float despawnTime, ulong playerID)
    {

        // AbObjType indexes ab_obj_List and must be within its bounds.
        GameObject ab_obj = Instantiate(ab_obj_List[AbObjType].gameObject, PosSpawn, Quaternion.identity);

        if (ab_obj.GetComponent<falling_attack_ability>() != null)
        {
            // Only ability objects with a falling_attack_ability record the player ID that created
            // them.
            ab_obj.GetComponent<falling_attack_ability>().creator_of_ab = playerID;
        }

        ab_obj.GetComponent<NetworkObject>().Spawn();
        // Each ability object is scheduled for server-side despawn despawnTime seconds after it
        // spawns.
        StartCoroutine(despawn_obj4Server(ab_obj.GetComponent<NetworkObject>().NetworkObjectId, despawnTime));
    }
}
