/*
 * UI slot that shows a doodle's icon and owned count. It hides itself when the count is zero or
 * less, and a right-click opens the doodle context menu at the slot.
 */
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class doodle : MonoBehaviour, IPointerClickHandler
{
    [Header("Info")]
    public doodle_data doodleData;
    public int count;

    [Header("UI Setup")]
    public TMP_Text item_counter;
    public Image icon;

    void Start()
    {
        ui_refresh();
        // This still runs after ui_refresh has deactivated the object, so an empty slot also gets
        // its icon.
        icon.sprite = doodleData.doodle_Icon;
    }
    public void ui_refresh()
    {
        // A hidden slot comes back only when other code raises count and calls this again.
        if (count > 0)
        {
            item_counter.text = count.ToString();
            this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
            item_counter.text = "";
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            doodle_cntx_menu.instance.initialize_menu(this, transform.position);
        }
    }
}
