/*
 * Shows a popup at a given position describing a clicked doodle's name, count and stats, and lets
 * the player either set one as the shovel's tool doodle or discard an amount chosen on a slider,
 * saving afterwards. initialize_menu must run first, since it stores the doodle that the two
 * button actions change. Update refreshes the amount label every frame while the popup is open.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class doodle_cntx_menu : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so other scripts reach the menu through this static field.
	/// </summary>
	public static doodle_cntx_menu instance;

	[Header("UI")]
	public GameObject cntx_menu_obj;
	public Canvas canvas;
	public TMP_Text doodle_name_txt, doodle_count_txt;
	public TMP_Text doodle_lootluck_txt, doodle_dmg_txt, doodle_yield_txt;

	public TMP_Text discard_count_txt;
	public Slider discard_Slider;
	private doodle _temporary_doodle;

	// Use this for initialization
	void Awake () {
		instance = this;
	}

	// Update is called once per frame
	void Update () {
		if (cntx_menu_obj.activeSelf)
        {
			discard_count_txt.text = "•Amount : " + discard_Slider.value.ToString();
		}
	}

	public void initialize_menu(doodle _doodle_clicked, Vector3 movePos)
    {
		cntx_menu_obj.SetActive(true);
		cntx_menu_obj.transform.position = movePos;

		//setup ui
		doodle_name_txt.text = _doodle_clicked.doodleData.doodle_Name;
		doodle_count_txt.text = _doodle_clicked.count.ToString();

		doodle_lootluck_txt.text = "•Loot Luck: " + _doodle_clicked.doodleData.itemLootLuck.ToString();
		doodle_dmg_txt.text = "•Damage: " + _doodle_clicked.doodleData.itemDamage.ToString();
		doodle_yield_txt.text = "•Yield: " + _doodle_clicked.doodleData.itemYield.ToString();

		//setup slider
		discard_Slider.maxValue = _doodle_clicked.count;
		// The slider runs up to the doodle's count and starts at 1; a count of 5 allows discarding
		// 1 to 5.
		discard_Slider.value = 1;

		//store referenced doodle object
		_temporary_doodle = _doodle_clicked;
	}
	public void add_to_shovel()
    {
		cntx_menu_obj.SetActive(false);

		// Takes one from the stack and records its ID as the tool doodle before saving.
		_temporary_doodle.count--;
		save_manager.instance.local_data.tool_doodle = _temporary_doodle.doodleData.doodle_ID;
		save_manager.instance.save_();
    }
	public void discard_doodle()
    {
		cntx_menu_obj.SetActive(false);

		// The slider value is rounded, so 2.6 removes 3.
		_temporary_doodle.count -= Mathf.RoundToInt(discard_Slider.value);
		save_manager.instance.save_();
	}
}
