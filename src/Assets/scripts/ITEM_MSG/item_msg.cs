/*
 * Holds the name and change text fields of a pop-up item message.
 */
using TMPro;
using UnityEngine;

public class item_msg : MonoBehaviour
{
    public TMP_Text item_name_txt;
    public TMP_Text item_change_txt;
}
