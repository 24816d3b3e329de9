/*
 * Spends treats on a weighted rarity roll and replaces a pet slot with a random pet of the rolled
 * rarity. It writes the new id to the save data, refreshes player stats and saves. Optional
 * toggles make the roll repeat, recursively, until a target rarity comes up or treats run out.
 * specific_evl skips the roll and applies a chosen rarity directly.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class evl_manager : MonoBehaviour
{
    private pet_settings _pet_settings;
 
    public all_pets_data[] pet_data_uncommon;
    public all_pets_data[] pet_data_rare;
    public all_pets_data[] pet_data_epic;
    public all_pets_data[] pet_data_legendary;
    public all_pets_data[] pet_data_mythic;
    public all_pets_data[] pet_data_special;

    [Header("Roll-Data")]
    public int rollCost = 1000;
    /// <summary>
    /// Relative weights for rarities 1–6 in order; they need not sum to 100, since the roll
    /// normalises by their total.
    /// </summary>
    public float[] rarity_table = new float[] { 45f, 25f, 15f, 10f, 2f, 0.2f };
    /// <summary>
    /// Rarity id for each weight position; must have at least as many entries as rarity_table.
    /// </summary>
    private int[] all_rarity = new int[] { 1, 2, 3, 4, 5, 6 };

    [Header("Roll-UI")]
    public GameObject evl_panel;
    public GameObject[] ribbons;
    public TMP_Text name_txt_local_evl;
    public TMP_Text dmg_txt_local_evl;
    public TMP_Text karma_txt_local_evl;
    public TMP_Text defense_txt_local_evl;
    public TMP_Text oh_txt_local_evl;
    public TMP_Text yield_txt_local_evl;
    public TMP_Text rarity_txt_local_evl;

    [Header("Options")]
    public Toggle tillLegendary;
    public Toggle tillMythic;
    public Toggle tillJackOfAllTrades;

    private void Awake()
    {
        _pet_settings = GetComponent<pet_settings>();
    }

    public void evl_chance_roll(int dog_to_change)
    {
        // Nothing is spent or shown when the player can't afford a roll.
        if (save_manager.instance.local_data.player_treats < rollCost)
        {
            return;
        }

        save_manager.instance.local_data.player_treats -= rollCost;
        evl_panel.SetActive(true);

        for (int i = 0; i < ribbons.Length; i++)
        {
            ribbons[i].SetActive(false);
        }

        /////////////////////////////////////////////////////////////////

        float rarityNormalizer = 0.0f;

        // Sums the weights, giving 97.2 with the defaults, as the upper bound of the random draw.
        for (int i = 0; i < rarity_table.Length; i++)
        {
            rarityNormalizer = rarityNormalizer + rarity_table[i];
        }

        /////////////////////////////////////////////////////////////////

        float randomIndex = UnityEngine.Random.Range(0f, rarityNormalizer);
        float current_sum = 0.0f;
        int rarity_index = 0;

        // Picks the first rarity whose running weight total reaches the draw. With the defaults
        // and a draw of 80, the totals run 45, 70, 85, so the loop stops at index 2 and picks
        // rarity 3.
        for (int i = 0; i < rarity_table.Length; i++)
        {
            current_sum = current_sum + rarity_table[i];
            rarity_index = all_rarity[i];
            if (current_sum >= randomIndex)
                break;
        }

        // The toggles are checked in this order, so only the first one that is on applies. Each
        // stops only when the rolled rarity equals its target exactly, or when the remaining
        // treats can no longer pay another roll. Otherwise it calls itself, which deducts the cost
        // again.
        if(tillLegendary.isOn == true)
        {
            if(rarity_index == 4 || save_manager.instance.local_data.player_treats < rollCost)
            {
                item_msg_manager.instance.create_msg_obj("-", "Treats", rollCost);

                evl_add(dog_to_change, rarity_index, false, false);
            } else
            {
                evl_chance_roll(dog_to_change);
                // Runs after the nested roll returns, so there is one treat message per roll
                // taken.
                item_msg_manager.instance.create_msg_obj("-", "Treats", rollCost);
            }
        } else if (tillMythic.isOn == true)
        {
            if (rarity_index == 5 || save_manager.instance.local_data.player_treats < rollCost)
            {
                item_msg_manager.instance.create_msg_obj("-", "Treats", rollCost);

                evl_add(dog_to_change, rarity_index, false, false);
            }
            else
            {
                evl_chance_roll(dog_to_change);
                item_msg_manager.instance.create_msg_obj("-", "Treats", rollCost);
            }
        } else if (tillJackOfAllTrades.isOn == true)
        {
            if (rarity_index == 6 || save_manager.instance.local_data.player_treats < rollCost)
            {
                item_msg_manager.instance.create_msg_obj("-", "Treats", rollCost);

                evl_add(dog_to_change, rarity_index, false, false);
            }
            else
            {
                evl_chance_roll(dog_to_change);
                item_msg_manager.instance.create_msg_obj("-", "Treats", rollCost);
            }
        } else
        {
            item_msg_manager.instance.create_msg_obj("-", "Treats", rollCost);

            evl_add(dog_to_change, rarity_index, false, false);
        }

      
    }

    public void specific_evl(int dog_to_change, int type, bool maxStar)
    {
        bool isAncient = false;

        // A negative slot index marks an ancient pet; it is flipped to the positive slot index
        // before use.
        if(dog_to_change < 0)
        {
            isAncient = true;
            dog_to_change = Mathf.Abs(dog_to_change);
        }

        evl_add(dog_to_change, type, maxStar, isAncient);
    }

    private void evl_add(int dog_to_change, int type, bool maxStar, bool isAncient)
    {
        // Lights the first type ribbons, so type 3 shows ribbons 0, 1 and 2.
        for(int i = 0; i < ribbons.Length; i++)
        {
            if(i < type)
            {
                ribbons[i].SetActive(true);
            }
        }

        all_pets_data[] pet_type = null;
        int pet_type_array_length = 0;

        // type must be 1–6; any other value leaves pet_type null and the indexing below fails.
        if(type == 1)
        {
            pet_type = pet_data_uncommon;
            pet_type_array_length = pet_data_uncommon.Length;
        }
        else if(type == 2)
        {
            pet_type = pet_data_rare;
            pet_type_array_length = pet_data_rare.Length;
        }
        else if (type == 3)
        {
            pet_type = pet_data_epic;
            pet_type_array_length = pet_data_epic.Length;
        }
        else if (type == 4)
        {
            pet_type = pet_data_legendary;
            pet_type_array_length = pet_data_legendary.Length;
        }
        else if (type == 5)
        {
            pet_type = pet_data_mythic;
            pet_type_array_length = pet_data_mythic.Length;
        } else if (type == 6)
        {
            pet_type = pet_data_special;
            pet_type_array_length = pet_data_special.Length;
        }

        // The integer overload excludes the upper bound, so the index is always within the chosen
        // array when it is non-empty.
        var rand_ = Random.Range(0, pet_type_array_length);

        var data = pet_type[rand_];
        name_txt_local_evl.text = data.pet_name;
        dmg_txt_local_evl.text = data.pet_dmg.ToString();
        karma_txt_local_evl.text = data.pet_karma.ToString();
        defense_txt_local_evl.text = data.pet_defense.ToString();
        oh_txt_local_evl.text = data.pet_oh.ToString();
        yield_txt_local_evl.text = data.pet_yield.ToString();
        rarity_txt_local_evl.text = data.pet_rarity;

        // The new pet in this slot starts with zero XP.
        save_manager.instance.local_data.pet_xp[dog_to_change] = 0;
        save_manager.instance.local_data.pet_id[dog_to_change] = data.pet_id;

        // Recomputes the local player's stats from the new pet before the save is written.
        NetworkManager.Singleton.LocalClient.PlayerObject.GetComponent<player_health_manager>().call_check_stats(false);
        save_manager.instance.save_();
    }
}
