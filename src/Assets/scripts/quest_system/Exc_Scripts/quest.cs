/*
 * Serializable quest data; completing it advances its NPC's saved quest-line index, saves, and
 * deactivates the quest.
 */
using UnityEngine;


[System.Serializable]
public class quest 
{
    public bool isActive;

    public int npc_ID;

    public string title;
    public string description;

    public string[] dialouge;
    /// <summary>
    /// Read in step with dialouge by index; an empty entry means no animation trigger for that
    /// line.
    /// </summary>
    public string[] dialouge_moves;


    public int xpReward;
    public int treatsReward;


    public int rewardID;
    public int[] rewardsAmount;
    public int[] rewardsIDs;

    public quest_goal quest_Type;


    public void complete_quest()
    {
       
        save_manager.instance.local_data.quest_line_all_npc[npc_ID]++;
        save_manager.instance.save_();
        isActive = false;
    }
}
