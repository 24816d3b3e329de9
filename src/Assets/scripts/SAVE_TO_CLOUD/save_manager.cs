/*
 * Singleton that holds the player's save record and drives cloud saves. Start_Sequences loads
 * first, then saves every time_before_save seconds. A save writes container data into the record,
 * uploads it, and on the timed save reloads it. A load replaces local_data and passes it to the
 * player object, quests, containers and pets.
 */
using Unity.Netcode;
using UnityEngine;

public class save_manager : MonoBehaviour
{
    public static save_manager instance;

    [Header("Local-Data")]
    public _data local_data;

    [Header("Stats")]
    public int time_before_save = 60;

    [Header("Setup")]
    public GameObject save_txt;

    [HideInInspector]
    public long player_lvl;

    private void Awake()
    {
        instance = this;
    }

    public void main_load_func(_data data)
    {
        local_data = data;

        //IF SOMEONE CALLS LOAD AFTER ALREADY CALLED IT WILL LAG THE GAME... PLAYER OBSERVERS NOT REFRESH EVERY TIME - SO I THROW THIS TOGETHA
        if(Unity.Netcode.NetworkManager.Singleton.LocalClient.PlayerObject!=null)
            give_me_my_data();
        
        quest_manager.instance.check_quest_states();
        containers_manager.instance.load_containers_data();
        pet_settings.instance.continiue_load_call();
    }
    public void give_me_my_data()
    {
        NetworkManager.Singleton.LocalClient.PlayerObject.GetComponent<player_visual_manager>().call_tool_display_refresh();
        player_lvl = return_lvl(local_data.player_xp);

        player_action_manager actions = NetworkManager.Singleton.LocalClient.PlayerObject.GetComponent<player_action_manager>();
        player_health_manager health = NetworkManager.Singleton.LocalClient.PlayerObject.GetComponent<player_health_manager>();
        // Takes the remainder of the long level by int.MaxValue, so any level below that passes
        // unchanged.
        int playerLevelBeforeOverflow = (int)(player_lvl % int.MaxValue);

        // return_stats_for_lvl reads player_lvl instead of its argument and gives two per level,
        // so level 3 gives 6 damage, 6 yield and 106 max sp.
        actions.base_dmg = return_stats_for_lvl(playerLevelBeforeOverflow);
        actions.base_yield = return_stats_for_lvl(playerLevelBeforeOverflow);
        health.max_sp = 100 + return_stats_for_lvl(playerLevelBeforeOverflow);
    }

    //Start Saving
    public async void Start_Sequences()
    {
        await data_manager.call_load_all_data();
        StartCoroutine(clock_save());
    }
    System.Collections.IEnumerator clock_save()
    {
        yield return new WaitForSeconds(time_before_save);
        save_();
        // The coroutine restarts itself after each save, so the timer keeps running while this
        // object stays active.
        StartCoroutine(clock_save());
    }
    public void save_()
    {
        save_txt.SetActive(true);
        save(false, false);
        Invoke(nameof(invoke_close), 1f);
    }
    public void save_only_()
    {
        save_txt.SetActive(true);
        save(true, false);
        Invoke(nameof(invoke_close), 1f);
    }
    public void save_firstTime()
    {
        save_txt.SetActive(true);
        // Because first is true, container data isn't written into the record before the upload.
        save(false, true);
        Invoke(nameof(invoke_close), 1f);
    }
    /// <summary>
    /// This is async void, so callers can't await it and the one-second label close runs whether or
    /// not the upload has finished.
    /// </summary>
    async void save(bool save_type, bool first)
    {
        if (first == false)
        {
            containers_manager.instance.save_containers();
        }
        await data_manager.save_local_data_cloud(local_data, save_type);
        Debug.Log("Saved-Pet-Data");
    }

    void invoke_close()
    {
        save_txt.SetActive(false);
    }

    public long return_lvl(long xp)
    {
        // Each full 1000 xp past the first 1000 adds a level: 1000 gives 0, 1001 gives 1, 2500
        // gives 2.
        long xp_needed = 1000;
        long lvl = 0;
        for (
            ;
            xp > xp_needed;
            xp_needed += 1000
        )
        {
            lvl++;
        }
        return lvl;
    }

    public int return_stats_for_lvl(int lvl)
    {
        int dmg = 0;
        for (int i = 0; i < player_lvl; i++)
        {
            dmg += 2;
        }
        return dmg;
    }
}
