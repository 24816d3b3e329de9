/*
 * Editor-created asset holding one pet's display name, icon, stats, rarity and id; evl_manager
 * picks these from per-rarity arrays.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Pet-Assets/pet_data", order = 1)]
public class all_pets_data : ScriptableObject
{
    public Sprite pet_icon;
    public string pet_name;
    public int pet_dmg;
    public int pet_karma;
    public int pet_defense;
    public int pet_oh;
    public int pet_yield;

    public int rarity_id;
    public string pet_rarity;

    public int pet_id;

    public string roll_msg;
}
