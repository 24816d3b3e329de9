/*
 * Fills five pet slots of a panel from saved data. Each slot's saved pet id picks an
 * all_pets_data_ref entry, whose base stats are copied into the local arrays, raised by level and
 * star bonuses, and written to the slot's text, icon and star widgets. Level comes from saved xp,
 * and stars come from kill or yield counts. save_manager.instance.local_data must be loaded before
 * continiue_load_call runs, and Awake publishes the component as instance.
 */
using UnityEngine;
using Unity.Netcode;

using TMPro;

using UnityEngine.UI;

using Unity.Services.Core;
using Unity.Services.Authentication;
using Unity.Services.CloudSave;
using Unity.Services.Leaderboards;
using Unity.Services.Leaderboards.Models;

using Newtonsoft.Json;




public class pet_settings : MonoBehaviour
{
    public static pet_settings instance;
    [Header("Refs")]
    public all_pets_data[] all_pets_data_ref; //ref for all pets data holder
    
    [Header("Setup")]
    public Image[] pet_icon_local;
    public TMP_Text[] name_txt_local;
    public pet_star_manager[] stars_manager_local;
    public TMP_Text[] lvl_txt_local;
    public TMP_Text[] dmg_txt_local;
    public TMP_Text[] karma_txt_local;
    public TMP_Text[] defense_txt_local;
    public TMP_Text[] oh_txt_local;
    public TMP_Text[] yield_txt_local;
    public TMP_Text[] rarity_txt_local;
    

    private int count_ = 0; //mynum
    /// <summary>
    /// Every array here and the UI arrays above are indexed by slot 0-4 and need at least five
    /// elements.
    /// </summary>
    [Header("Local-Stats")]
    //Local-Stats
    public string[] pet_name_local = new string[5] {"","","","",""};
    public int[] pet_dmg_local = new int[5];
    public int[] pet_karma_local = new int[5];
    public int[] pet_defense_local = new int[5];
    public int[] pet_oh_local = new int[5];
    public int[] pet_yield_local = new int[5];
    public string[] pet_rarity_local = new string[5] {"","","","",""};

    private void Awake()
    {
        instance = this;
    }



    // Update is called once per frame
    void Update()
    {
        
    }

    //load all data
    public void continiue_load_call()
    {
        for (int i = 0; i < 5; i++)
        {
            //lvl and xp calculations
            int total_lvl = call_level_calculation(i);
            // This call and the star call below run before the base stats are copied, so the stat
            // bonuses they add are overwritten right after; only their returned values are used.
            lvl_txt_local[i].text = string.Format("LVL:{0}",total_lvl);

            //star caldcuations
            int star_level = call_star_calculation(i);
            stars_manager_local[i].currentStar_Lvl = star_level;
        
            //rest of data
            pet_name_local[i] = all_pets_data_ref[save_manager.instance.local_data.pet_id[i]].pet_name;
            // The saved pet id at slot i indexes all_pets_data_ref and must be within its range.
            pet_dmg_local[i] = all_pets_data_ref[save_manager.instance.local_data.pet_id[i]].pet_dmg;
            pet_karma_local[i] = all_pets_data_ref[save_manager.instance.local_data.pet_id[i]].pet_karma;
            pet_defense_local[i] = all_pets_data_ref[save_manager.instance.local_data.pet_id[i]].pet_defense;
            pet_oh_local[i] = all_pets_data_ref[save_manager.instance.local_data.pet_id[i]].pet_oh;
            pet_yield_local[i] = all_pets_data_ref[save_manager.instance.local_data.pet_id[i]].pet_yield;
            pet_rarity_local[i] = all_pets_data_ref[save_manager.instance.local_data.pet_id[i]].pet_rarity;
        
            //once all data is set, do stuff
            call_level_calculation(i);
            // Together with the level call above, this reruns both calculations on the fresh base
            // stats, so each level above 1 and each star adds its bonus; the return values are
            // dropped.
            call_star_calculation(i);
            pet_icon_local[i].sprite = all_pets_data_ref[save_manager.instance.local_data.pet_id[i]].pet_icon;
            name_txt_local[i].text = pet_name_local[i];
            dmg_txt_local[i].text = string.Format("DMG:{0}",pet_dmg_local[i]);
            karma_txt_local[i].text = string.Format("KRM:{0}",pet_karma_local[i]);
            defense_txt_local[i].text = string.Format("DFN:{0}",pet_defense_local[i]);
            oh_txt_local[i].text = string.Format("OH:{0}",pet_oh_local[i]);
            yield_txt_local[i].text = string.Format("YLD:{0}",pet_yield_local[i]);
            rarity_txt_local[i].text = pet_rarity_local[i];
            
            //once all data is set and stuff is called, do reset of anything != null
            stars_manager_local[i].call_star_reset();
        }
        Debug.Log("Loaded-Pet-Data");
    }




    //level-computation stuff
    int call_level_calculation(int PET_TO_CHECK)
    {  
        // Each 1000 xp step adds a level, up to 75 beyond 1: xp 2500 passes 1000 and 2000 for
        // level 3, while xp 999 stays at 1.
        int level_count = 1; //level start
        int element_level = 1000;
        
        //start of function
        for (int i = 0; i < 75; i++)
        {
            // xp + 1 > threshold is the same as xp >= threshold, so exactly 1000 xp is already
            // level 2.
            if (save_manager.instance.local_data.pet_xp[PET_TO_CHECK] + 1 > element_level)
            {
                element_level += 1000; //add here xp of next missing donut
                level_count++;

                //addition-to-skills
                addition_to_skills_from_lvl(PET_TO_CHECK);
                
            }
        }

        return(level_count);
    }

    int call_star_calculation(int PET_TO_CHECK)
    {  
        // One star is given per 200-point step reached by kills or by total yield, at most five:
        // 450 kills and 0 yield pass 200 and 400 for 2 stars.
        int star_count = 0; //star start
        int star_element_level = 200;
        
        //start of function
        for (int i = 0; i < 5; i++)
        {
            if (save_manager.instance.local_data.pet_kill_count[PET_TO_CHECK] + 1 > star_element_level || save_manager.instance.local_data.pet_total_yield_count[PET_TO_CHECK] + 1 > star_element_level)
            {
                star_element_level += 200; //add here xp of next missing donut
                star_count++;

                //addition-to-skills
                addition_to_skills_from_lvl(PET_TO_CHECK);
                
            }
        }

        return(star_count);
    }

    /// <summary>
    /// Karma and defense only grow when already above 0, so a pet with base 0 keeps 0; damage, oh
    /// and yield always gain 2.
    /// </summary>
    void addition_to_skills_from_lvl(int PET_TO_CHECK)
    {
        
        //addition_codes

        pet_dmg_local[PET_TO_CHECK] += 2;
        if (pet_karma_local[PET_TO_CHECK] > 0)
        {
            pet_karma_local[PET_TO_CHECK] += 2;
        }

        if (pet_defense_local[PET_TO_CHECK] > 0)
        {
            pet_defense_local[PET_TO_CHECK] += 2;
        }
        
        pet_oh_local[PET_TO_CHECK] += 2;
        pet_yield_local[PET_TO_CHECK] += 2;
        
    }


}
