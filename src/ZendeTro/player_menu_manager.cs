/*
 * Toggles the in-game menu from an input binding, freezing or freeing the local player's camera
 * and movement and hiding or showing the gameplay UI. It also rewrites the XP, level, treat and
 * bone text every frame from the save data. The input handler and Update both do nothing until the
 * local client has a spawned player object.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;

public class player_menu_manager : MonoBehaviour
{
    public static player_menu_manager instance;

    [Header("Setup")]
    public TMP_Text player_xp_txt;
    public TMP_Text player_lvl_txt;
    public TMP_Text treats_txt;
    public TMP_Text bones_txt;

    [Header("Dialouge")]

    [Header("Refs")]
    public GameObject ui_menu;
    public GameObject[] tabs;

    private bool isMenuState;
    private Input_ac_manager act;

    private void Awake()
    {
        instance = this;

        act = new Input_ac_manager();
        act.Enable();

        // Paired with the unsubscribe and Disable in OnDestroy so the handler doesn't outlive this
        // object.
        act.Player.menu.performed += Input_onMenu;
    }

    private void OnDestroy()
    {
        act.Player.menu.performed -= Input_onMenu;
        act.Disable();
    }

    private void Input_onMenu(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if(NetworkManager.Singleton.LocalClient.PlayerObject == null)
        {
            return;
        }

        menu_state();
    }

    private void Update()
    {
        if(NetworkManager.Singleton.LocalClient.PlayerObject == null)
        {
            return;
        }

        // Refreshed every frame rather than on change, so any write to the save data shows up on
        // the next frame.
        ui_refresh();
    }

    private void ui_refresh()
    {
        player_xp_txt.text = save_manager.instance.local_data.player_xp.ToString();
        player_lvl_txt.text = save_manager.instance.player_lvl.ToString();
        treats_txt.text = save_manager.instance.local_data.player_treats.ToString();
        bones_txt.text = save_manager.instance.local_data.player_bones.ToString();
    }

    public void switch_to_tab(int tab_switch)
    {
        for(int i = 0; i < tabs.Length; i++)
        {
            tabs[i].SetActive(false);
        }

        // All tabs are hidden first, so exactly one stays visible; tab_switch must be a valid
        // index into tabs.
        tabs[tab_switch].SetActive(true);
    }

    /// <summary>
    /// Flips between open and closed on each press, keeping isMenuState in step with ui_menu.
    /// </summary>
    private void menu_state()
    {
        if(isMenuState == false)
        {
            ui_menu.SetActive(true);
            change_player_ui_state(false);
            isMenuState = true;
        } else if (isMenuState == true)
        {
            ui_menu.SetActive(false);
            change_player_ui_state(true);
            isMenuState = false;
        }
    }


    public void change_player_ui_state(bool state)
    {
        // A dead player keeps the current control and UI state; the menu still opens or closes and
        // isMenuState still flips.
        if(NetworkManager.Singleton.LocalClient.PlayerObject.GetComponent<player_health_manager>().isDeadLocal == true)
        {
            return;
        }

        if (state == false)
        {
            // Lock-state 1 is used when opening the menu and 2 when closing it.
            manager.instance.player_camera_mov_ref.change_mouse_lockstate(1);
            manager.instance.player_mov_script_ref.isFrozen = true;
            manager.instance.player_camera_mov_ref.isFrozen = true;
            manager.instance.player_UI.SetActive(false);
            manager.instance.gameplay_UI.SetActive(false);
        }
        else if (state == true)
        {
            manager.instance.player_camera_mov_ref.change_mouse_lockstate(2);
            manager.instance.player_mov_script_ref.isFrozen = false;
            manager.instance.player_camera_mov_ref.isFrozen = false;
            manager.instance.player_UI.SetActive(true);
            manager.instance.gameplay_UI.SetActive(true);
        }
    }
}
