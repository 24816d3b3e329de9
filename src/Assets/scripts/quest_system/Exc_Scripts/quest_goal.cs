/*
 * Serializable goal with progress counters and per-type target ids; it counts as reached once
 * currentAmount is at least requiredAmount.
 */
using UnityEngine;

[System.Serializable]
public class quest_goal
{
    public quest_Type quest_type;

    [Header("Main")]
    public int requiredAmount;
    public int currentAmount;

    [Header("For Farming")]
    public int field_ID;

    [Header ("For Combat")]
    public int mob_ID;
    public int player_ID;

    [Header ("For Doodle")]
    public int doodle_ID;


    public bool IsReached()
    {
        return (currentAmount >= requiredAmount);
    }


       
}
