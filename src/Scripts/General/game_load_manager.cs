/*
 * Shows a loading screen through a singleton set in Awake: task_begin shows the screen and sets
 * the step goal, report advances the bar after each step, and task_end hides and resets it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class game_load_manager : MonoBehaviour {

	public static game_load_manager instance;

	[Header("UI")]
	public GameObject loading_screen;
	public Slider progress_bar;
	public TMP_Text current_action_txt;
	private int current_end_goal;
	private string current_action = "";

	// Use this for initialization
	void Awake () {
		instance = this;
	}
	public void task_begin(int end_goal, string action)
    {
		loading_screen.SetActive(true);
		current_action = action;
		current_action_txt.text = ". . .";
		progress_bar.value = 0;
		current_end_goal = end_goal;
		progress_bar.maxValue = current_end_goal;
	}
	public void report(int i)
    {
		// The index is zero-based, so report(0) with a goal of 10 shows 1 / 10.
		progress_bar.value = (i + 1);
		current_action_txt.text = "( " + current_action + " | " + (i + 1) + " / " + current_end_goal + " )";
	}
	public void task_end()
    {
		loading_screen.SetActive(false);
		current_action_txt.text = "";
		progress_bar.value = 0;
	}
}
