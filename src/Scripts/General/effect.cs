/*
 * Shows an effect's remaining duration as text and a bar, hidden at start and whenever the
 * duration is below 1.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class effect : MonoBehaviour
{
	[Header("U.I")]
	public TMP_Text duration_txt;
	public Slider duration_slider_bar;

	// Use this for initialization
	void Start()
	{
		gameObject.SetActive(false);
	}

	public void ui_refresh(int duration, bool bar_update)
	{
		// Passing true sets the bar's maximum, so later calls with false shrink it: max 10 and
		// duration 4 fills 40%.
		if (bar_update)
		{
			duration_slider_bar.maxValue = duration;
		}

		if (duration < 1)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
			duration_txt.text = duration.ToString();
			duration_slider_bar.value = duration;
		}
	}
}
