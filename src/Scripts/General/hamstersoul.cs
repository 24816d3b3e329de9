/*
 * Hides this collectible whenever its slot in the shared hamstersoul_ array holds 1, checked at
 * start and after claiming.
 */
using UnityEngine;

public class hamstersoul : MonoBehaviour
{
	[Header("Settings")]
	public int hamstersoul_id;
	// Use this for initialization
	void Start()
	{
		state_check();
	}
    private void state_check()
    {
		if (containers_manager.instance.hamstersoul_[hamstersoul_id] == 1)
        {
			gameObject.SetActive(false);
		}
    }
    public void claim_hamster_soul()
    {
		containers_manager.instance.hamstersoul_[hamstersoul_id] = 1;
		state_check();
	}
}
