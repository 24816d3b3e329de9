/*
 * UI slot for an item stack. It shows count in the counter text, hides itself when count is zero
 * or less, and forwards item use to a UnityEvent.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class container : MonoBehaviour
{
    [Header("Info")]
    public container_data containerData;
    public int count;

    [Header("UI Setup")]
    public TMP_Text item_counter;
    public UnityEvent used_item;

    // Start is called before the first frame update
    void Start()
    {
        ui_refresh();
    }

    public void onUseItem_Event()
    {
        used_item.Invoke();
    }

    /// <summary>
    /// Start calls this only once, so callers must call it again after changing count.
    /// </summary>
    public void ui_refresh()
    {


        if (count > 0)
        {
            item_counter.text = count.ToString();
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
            item_counter.text = "";
        }
    }
}
