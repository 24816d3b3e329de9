/*
 * One loot entry with type, item id, amount and chance fields.
 */
using UnityEngine;

[System.Serializable]
public class lootTable
{
    public int lootType;
    public int itemID;
    public int lootAmount;
    public int lootChance;
}
