/*
 * An ability that asks the server, through the manager singleton's RPC, to spawn an area object
 * with its ID, position, duration and player ID.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Ability_Creation/area_attack_ability", order = 1)]
public class area_attack_ability : ability
{
    [Header("Settings")]
    public int ab_obj_id;
    public float area_dur = 15f;
    public override void Activate(Vector3 ref_, Transform camera_ref_, ulong playerID)
    {
        manager.instance.spawn_ab_obj_ServerRpc(ab_obj_id, ref_, area_dur, playerID);
    }
}
