/*
 * Data-only component holding a damage area's damage, continuity flag, creator ID and special
 * effect settings.
 */
using UnityEngine;

public class damage_area_logic : MonoBehaviour
{
    [Header("Setup")]
    public bool isContinous;
    public int damage;

    public bool isCreatedByPlayer;
    public ulong creator_of_dmg_area;



    [Header("Other")]
    public int special_effect;
    public int special_effect_dur;

    

}
