/*
 * Heals the local player by their full max health through the manager's health server RPC.
 */
using Unity.Netcode;
using UnityEngine;

public class item_puppuchino : MonoBehaviour
{
    public void onUseItem()
    {
        int heal = NetworkManager.Singleton.LocalClient.PlayerObject.GetComponent<player_health_manager>().max_health_local;
        manager.instance.health_change_Player_ServerRpc(NetworkManager.Singleton.LocalClientId, heal, 2);
    }
}
