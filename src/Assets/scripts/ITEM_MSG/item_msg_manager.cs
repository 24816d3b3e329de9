/*
 * Singleton that spawns item messages under a UI parent and destroys each one after three seconds.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;

public class item_msg_manager : MonoBehaviour
{
    public static item_msg_manager instance;

    [Header("Setup")]
    public GameObject item_msg_obj;
    public Transform item_msg_parent;

    private void Awake()
    {
        instance = this;
    }

    public void create_msg_obj(string symbol, string item_added, int amount)
    {
        GameObject obj = Instantiate(item_msg_obj.gameObject, Vector3.zero, Quaternion.identity);
        // Passing false keeps the prefab's local layout instead of its world position.
        obj.transform.SetParent(item_msg_parent, false);
        obj.transform.localScale = Vector3.one;

        obj.GetComponent<item_msg>().item_name_txt.text = item_added;
        // With an amount of zero, only the name is shown and the symbol text stays as the prefab
        // set it. Otherwise 'Bones' and 5 give 'Bones (5)'.
        if (amount != 0)
        {
            obj.GetComponent<item_msg>().item_name_txt.text = $"{item_added} ({amount})";
            obj.GetComponent<item_msg>().item_change_txt.text = symbol;
        }
        Destroy(obj, 3f);
    }
}
