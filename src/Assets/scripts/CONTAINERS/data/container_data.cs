/*
 * Editor-created asset holding a container's name, id, icon and numeric item stats.
 */
using UnityEngine;
[CreateAssetMenu()]
public class container_data: ScriptableObject
{
    public string itemName;
    public int container_id;
    public Sprite containterIcon;
    public int itemBaseValue;
    public int itemLootLuck;
    public int itemDamage;
    public int itemYield;
}
