/*
 * Holds one quest so a quest_master can keep it at a position in its quest line.
 */
using UnityEngine;



public class quest_giver : MonoBehaviour
{
    public quest quest;

}
