/*
 * Runs an NPC's quest-giving conversation for the local player. call_quest_give reads the NPC's
 * saved quest-line index, freezes player movement and camera, shows the dialogue UI and binds the
 * continue button to dialouge. Each dialouge call shows one line and fires its animation trigger.
 * After the last line, end_dialouge_give_quest hands the quest to quest_manager, marks it active
 * and restores control. Update caches the local player object, which must be set before a quest is
 * given.
 */
using Cinemachine;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class quest_master : MonoBehaviour
{
    GameObject player;

    public UnityEvent call_quest;

    [Header("Info")]
    public string npc_name;
    public int npc_ID;

    public int current_active_quest_in_line;

    [Header("Setup")]
    public quest_giver[] quests;

    public GameObject npc_camera;
    public Animator npc_animator;

    public AudioClip quest_accept;


    [Header("Dialouge Setup")]
    public GameObject dialouge_obj;
    public TMP_Text name_txt;
    public TMP_Text dialouge_txt;
    public Button continue_txt_btn;


    private int how_far_in_dialouge;


    private void Update()
    {
        if (player == null && NetworkManager.Singleton.LocalClient.PlayerObject != null)
        {
            player = NetworkManager.Singleton.LocalClient.PlayerObject.gameObject;

        }
    }
    public void call_quest_give()
    {
        // An index at or past the list end means this NPC has no quests left, so nothing opens;
        // with 3 quests, index 3 returns.
        if (quests.Length <= save_manager.instance.local_data.quest_line_all_npc[npc_ID])
        {
            return;
        }

        current_active_quest_in_line = save_manager.instance.local_data.quest_line_all_npc[npc_ID];

        name_txt.text = npc_name;
        // Clearing first keeps repeated calls from stacking listeners that would advance several
        // lines per click.
        continue_txt_btn.onClick.RemoveAllListeners();
        continue_txt_btn.onClick.AddListener(() => dialouge());

        dialouge_obj.SetActive(true);
        npc_camera.SetActive(true);
        manager.instance.player_camera_mov_ref.isFrozen = true;
        manager.instance.player_mov_script_ref.isFrozen = true;
        player.GetComponent<player_action_manager>().player_ui.SetActive(false);
        Cursor.lockState = CursorLockMode.None;

        how_far_in_dialouge = 0;

        dialouge();
    }

    public void dialouge()
    {
        // Once the index passes the last line, the next click ends the conversation instead of
        // showing text.
        if (quests[current_active_quest_in_line].quest.dialouge.Length <= how_far_in_dialouge)
        {
            end_dialouge_give_quest();
            return;
        }


        dialouge_txt.text = quests[current_active_quest_in_line].quest.dialouge[how_far_in_dialouge];

        // dialouge_moves needs an entry for every dialouge line at the same index.
        string dialouge_anim_ = quests[current_active_quest_in_line].quest.dialouge_moves[how_far_in_dialouge];

        if (dialouge_anim_ != "")
        {
            npc_animator.SetTrigger(dialouge_anim_);
        }
       

        how_far_in_dialouge++;
    }

    void end_dialouge_give_quest()
    {
        play_SFX.instance.play_sfx(quest_accept);

        // quest is a class, so this shares the same object as the quests entry and isActive is set
        // on both.
        quest_manager.instance.quest_ = quests[current_active_quest_in_line].quest;
        quest_manager.instance.quest_.isActive = true; //Give quest to player

        dialouge_obj.SetActive(false);
        npc_camera.SetActive(false);

        manager.instance.player_camera_mov_ref.isFrozen = false;
        manager.instance.player_mov_script_ref.isFrozen = false;
        player.GetComponent<player_action_manager>().player_ui.SetActive(true);
        Cursor.lockState = CursorLockMode.Locked;
    }

}
