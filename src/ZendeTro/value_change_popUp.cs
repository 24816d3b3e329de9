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
        GameObject txt_ = Instantiate(obj_to_spawn, pos, Quaternion.identity);
        var text_ = txt_.GetComponent<pop_up_refs>().txt_;  

        var rand_x = Random.Range(-0.5f, 0.5f);
        rand_x += txt_.transform.position.x;
        float rand_y = Random.Range(y_pos, y_pos+2f);
        rand_y += txt_.transform.position.y;
        var rand_z = Random.Range(-0.5f, 0.5f);
        rand_z += txt_.transform.position.z;

        txt_.transform.position = new Vector3(rand_x, rand_y, rand_z);

        Destroy(txt_, 2f);

        if(rgb_value == "")
        {
            rgb_value = "FF0000";
        }

        text_.text = "<#" + rgb_value + ">" + value_;
    }
}
