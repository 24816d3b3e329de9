/*
 * Editor-created ability assets: a base ability with cooldown, active time, cost and type, and a
 * set holding arrays of abilities, animation names and mastery requirements.
 */
using UnityEngine;


[CreateAssetMenu(menuName = "Ability_Creation/ability", order = 1)]
public class ability : ScriptableObject
{
    [Header("Settings")]
    public string name_;
    public float cooldownTime_;
    public float activeTime;
    public int sp_cost; 

    /*
    0: melee
    1: ranged

    */
    public int type;
    /// <summary>
    /// The base version does nothing; subclasses override it to act from a spawn point and camera
    /// for the given player ID.
    /// </summary>
    public virtual void Activate(Vector3 spawn_ref_, Transform camera_ref_, ulong playerID)
    {

    }

}
[CreateAssetMenu(menuName = "Ability_Creation/ability_set", order = 1)]
public class ability_set : ScriptableObject
{
    [Header("Settings")]
    public int[] mastery_requiremnt;

    [Header("Refs")]
    public ability[] abs;
    public string[] abs_anim;


}
