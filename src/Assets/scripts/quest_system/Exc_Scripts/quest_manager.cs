/*
 * Shows the active quest in a UI panel every frame and, once its goal is reached, pays its rewards
 * into the saved player data and completes it. Update calls ui_refresh each frame, but ui_refresh
 * does nothing while init_quests is true. Start sets that flag, and check_quest_states clears it
 * only when the saved per-NPC quest list already has npc_in_game entries on entry. When the list
 * is shorter, that call pads it with zeros and saves, so the flag stays set until a later call
 * finds the counts equal.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Runtime.CompilerServices;

public class quest_manager : MonoBehaviour
{
    public static quest_manager instance;

    [Header("Info")]
    public int npc_in_game;

    public quest quest_;


    [Header ("UI")]
    public GameObject panel;
    public TMP_Text title;
    public TMP_Text description;
    public Slider progress_bar;
    public TMP_Text progress_text;

    /// <summary>
    /// Blocks every UI refresh and payout until the saved quest list has been checked against
    /// npc_in_game.
    /// </summary>
    private bool init_quests;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        init_quests = true;
    }
   

    // Update is called once per frame
    void Update()
    {
        ui_refresh();

    }
    public void check_quest_states()
    {
        // A longer saved list also skips padding: dif goes negative, the loop never runs, and the
        // data is still saved.
        if (save_manager.instance.local_data.quest_line_all_npc.Count == npc_in_game)
        {
            init_quests = false;
            return;
        }


        // For example, npc_in_game 5 with 3 saved entries gives dif 2, so two zero entries bring
        // the list to 5.
        int dif = npc_in_game - save_manager.instance.local_data.quest_line_all_npc.Count;

        Debug.Log(string.Format("Fix Save Added Quest Npc's: {0}", dif));
        

        for (int i = 0; i < dif; i++)
        {

            if (save_manager.instance.local_data.quest_line_all_npc.Count == npc_in_game)
            {
                 break;
            }
           
            save_manager.instance.local_data.quest_line_all_npc.Add(0);

        }
        save_manager.instance.save_();
        
    }

    public void ui_refresh()
    {
        if (init_quests)
        {
             return;
        }
           

        if (quest_.isActive)
        {
            panel.SetActive(true);
            title.text = quest_.title;
            description.text = quest_.description;

            progress_bar.maxValue = quest_.quest_Type.requiredAmount;
            progress_bar.value = quest_.quest_Type.currentAmount;
            progress_text.text = quest_.quest_Type.currentAmount.ToString() + " / " + quest_.quest_Type.requiredAmount.ToString();
           

            // The payout runs inside the per-frame refresh, so it happens once only if
            // complete_quest ends the reached or active state.
            if (quest_.quest_Type.IsReached())
            {
                save_manager.instance.local_data.player_xp += quest_.xpReward;

                if (quest_.xpReward > 0)
                {
                    item_msg_manager.instance.create_msg_obj("+", "XP", quest_.xpReward);
                }

                // Each of the first five pet_xp slots gets a fifth of the quest XP, so pet_xp must
                // hold at least five entries.
                int pet_xp_gain = Mathf.RoundToInt(quest_.xpReward / 5);

                for (int i = 0; i < 5; i++)
                {
                    save_manager.instance.local_data.pet_xp[i] += pet_xp_gain;
                }

                save_manager.instance.local_data.player_treats += quest_.treatsReward;

                if (quest_.treatsReward > 0)
                {
                    item_msg_manager.instance.create_msg_obj("+", "Treats", quest_.treatsReward);
                }



                // For item rewards, rewardsIDs and rewardsAmount are parallel arrays read by the
                // same index, and entries with no positive amount are skipped. The message names
                // the item by indexing containers_ with the reward ID.
                if (quest_.rewardID == 0)
                {
                    for (int i = 0; i < quest_.rewardsIDs.Length; i++)
                    {
                        if (quest_.rewardsAmount[i] > 0)
                        {
                            containers_manager.instance.add_item_to_containers(0, quest_.rewardsIDs[i], quest_.rewardsAmount[i]);
                            item_msg_manager.instance.create_msg_obj("+", containers_manager.instance.containers_[quest_.rewardsIDs[i]].ToString(), quest_.rewardsAmount[i]);
                        }


                        
                    }
                }
                if (quest_.rewardID == 1)
                {
                    for (int i = 0; i < quest_.rewardsIDs.Length; i++)
                    {
                    }
                }
                
                
                
                
                quest_.complete_quest();
            }
        }
        else
        {
            panel.SetActive(false);
        }
    }

   
}
