/*
 * Shows a market screen that previews the player's saved tool. Opening it activates the market
 * objects, hides the player UI, and reads the saved handle, head and doodle indices. Those indices
 * look up stat entries in containers_manager, whose values are summed and displayed, and then the
 * matching materials and doodle icon are applied to the preview. Closing it hides the market
 * objects and restores the player UI.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class market_npc : MonoBehaviour
{
    /// <summary>
    /// These starting values are replaced by saved data in stat_check before they are read.
    /// </summary>
    private int active_head_material = 5;
    private int active_handle_material = 6;
    private int part_to_change;
    private int active_doodle = 0;

    private int current_LootLuck;
    private int current_Damage;
    private int current_Yield;

    [Header("Setup")]
    public Material[] display_materials;
    public Image doodle_image;
    public MeshRenderer display_tool;
    [Header("U.I")]
    public GameObject accept_craft_btn;
    public GameObject[] market_objs;
    public GameObject item_change_menu;
    public TMP_Text[] stats_txts_refs;
    public TMP_Text treat_cost_txt;
    public TMP_Text material_cost_txt;
    public Image[] tool_icon_refs;

    void Start()
    {

    }

    void Update()
    {

    }

    public void market_open()
    {
        for (int i = 0; i < market_objs.Length; i++)
        {
            market_objs[i].SetActive(true);
        }

        stat_check();
        // Passing false hides the player UI while the market is open, and market_close passes
        // true.
        player_menu_manager.instance.change_player_ui_state(false);
    }

    public void market_close()
    {
        for (int i = 0; i < market_objs.Length; i++)
        {
            market_objs[i].SetActive(false);
        }
        player_menu_manager.instance.change_player_ui_state(true);
    }

    void stat_check()
    {
        //get active material values
        active_handle_material = save_manager.instance.local_data.tool_handle;
        // The saved indices serve both as keys into container data and as indices into
        // display_materials.
        active_head_material = save_manager.instance.local_data.tool_head;
        active_doodle = save_manager.instance.local_data.tool_doodle;
        Debug.Log($"{active_handle_material}, {active_head_material}, {active_doodle}");

        //reset current stats values
        current_LootLuck = 0;
        // The totals are accumulated with +=, so they must be cleared on every open or they would
        // grow each time.
        current_Damage = 0;
        current_Yield = 0;

        //compile list of stats
        current_LootLuck += containers_manager.instance.container_data[active_handle_material].itemLootLuck;
        current_Damage += containers_manager.instance.container_data[active_handle_material].itemDamage;
        current_Yield += containers_manager.instance.container_data[active_handle_material].itemYield;

        current_LootLuck += containers_manager.instance.container_data[active_head_material].itemLootLuck;
        current_Damage += containers_manager.instance.container_data[active_head_material].itemDamage;
        current_Yield += containers_manager.instance.container_data[active_head_material].itemYield;

        // The doodle is read from doodle_data, a separate list from the handle and head entries.
        current_LootLuck += containers_manager.instance.doodle_data[active_doodle].itemLootLuck;
        current_Damage += containers_manager.instance.doodle_data[active_doodle].itemDamage;
        current_Yield += containers_manager.instance.doodle_data[active_doodle].itemYield;

        //display stats
        stats_txts_refs[0].text = $" •Loot Luck: {current_LootLuck}";
        stats_txts_refs[1].text = $" •Damage: {current_Damage}";
        stats_txts_refs[2].text = $" •Yield: {current_Yield}";

        view_materials();
    }

    void view_materials()
    {
        //change material
        Material[] tool_materials = display_tool.materials;

        // Slot 0 shows the handle and slot 1 shows the head, so the preview mesh needs at least
        // two material slots.
        tool_materials[0] = display_materials[active_handle_material];
        tool_materials[1] = display_materials[active_head_material];

        doodle_image.sprite = containers_manager.instance.doodle_data[active_doodle].doodle_Icon;

        display_tool.materials = tool_materials;
    }
}
