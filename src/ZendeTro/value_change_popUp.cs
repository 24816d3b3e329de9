/*
 * Spawns a coloured text popup near a world position, scattered randomly so repeated hits don't
 * overlap, and destroys it after two seconds.
 */
using UnityEngine;

public class value_change_popUp : MonoBehaviour
{
    public static value_change_popUp instance;

    [Header("Main")]
    public GameObject obj_to_spawn;

    private void Awake()
    {
        instance = this;
    }

    public void call_a_dmg_popUp(string rgb_value, string value_, Vector3 pos, int y_pos)
    {
        GameObject popup_obj = Instantiate(obj_to_spawn, pos, Quaternion.identity);
        var text_ = popup_obj.GetComponent<pop_up_refs>().txt_;  

        var rand_x = Random.Range(-0.5f, 0.5f);
        rand_x += popup_obj.transform.position.x;
        // The float overload includes both bounds, so y_pos 1 gives an extra height from 1 to 3.
        float rand_y = Random.Range(y_pos, y_pos+2f);
        rand_y += popup_obj.transform.position.y;
        var rand_z = Random.Range(-0.5f, 0.5f);
        rand_z += popup_obj.transform.position.z;

        popup_obj.transform.position = new Vector3(rand_x, rand_y, rand_z);

        Destroy(popup_obj, 2f);

        // An empty colour falls back to red, making the result "<#FF0000>" followed by the value.
        if(rgb_value == "")
        {
            rgb_value = "FF0000";
        }

        text_.text = "<#" + rgb_value + ">" + value_;
    }
}
