/*
 * Editor-created asset for one doodle: its id, icon and name, plus the same value, luck, damage
 * and yield stats as container_data.
 */
using UnityEngine;
[CreateAssetMenu(menuName = "Doodle_Creation/doodle", order = 1)]
public class doodle_data: ScriptableObject
{
    public int doodle_ID;
    public Sprite doodle_Icon;
    public string doodle_Name;
    public int itemBaseValue;
    public int itemLootLuck;
    public int itemDamage;
    public int itemYield;
}
