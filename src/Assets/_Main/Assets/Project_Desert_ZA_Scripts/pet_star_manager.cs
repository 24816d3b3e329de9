/*
 * Lights currentStar_Lvl stars. call_star_reset hides every slot, then enables the first
 * currentStar_Lvl of them. For example, level 2 of 5 lights slots 0 and 1, and a level of zero or
 * less lights none.
 */
using UnityEngine;

public class pet_star_manager : MonoBehaviour
{
    [HideInInspector]
    public int currentStar_Lvl;
    [Header("Setup")]
    public GameObject[] stars;//get all the slots


    //==============================calc

    public void call_star_reset()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(false);
        }

        for (int i = 0; i < stars.Length; i++)
        {
            if (currentStar_Lvl > i)
            {
                stars[i].SetActive(true);
            }
            
        }
    }
}
