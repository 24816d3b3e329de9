/*
 * Keeps three groups of inventory counts in step with the save data held by save_manager:
 * container counts, doodle counts and hamster soul values. load_containers_data first loads
 * containers, then doodles, then hamster souls. A group whose saved list has the wrong length is
 * padded with zeros and saved again, and its values are not applied on that pass. Each group
 * clears its init flag only after a load whose lengths matched. save_containers copies a group's
 * in-memory values back into the save lists only once that flag is cleared.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class containers_manager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Other scripts reach this manager through it.
    /// </summary>
    public static containers_manager instance;

    [Header("Containers")]
    public container[] containers_;
    /// <summary>
    /// The count of entries here is the length the saved container list must have, and the data is
    /// paired by index with containers_.
    /// </summary>
    public container_data[] container_data;
    public doodle_data[] doodle_data;
    //--INFO-PROIPS------------------------
    public GameObject doodle_obj;
    public Transform doodle_parent_object;
    public Animator doodle_animation_window;
    public Image doodle_animation_icon_ref;
    public AudioClip doodle_sfx;

    [Header("Doodles")]
    public List<doodle> doodles_ = new List<doodle>();

    [Header("Other")]
    public int hamstersoul_data;
    public int[] hamstersoul_;
    //--CHECKS --------------- STARTUPCONTAINERS
    bool init_doodles;
    bool init_containers;
    bool init_hamstersouls;

    private void Awake()
    {
        instance = this;

        init_doodles = true;
        init_containers = true;
        init_hamstersouls = true;
    }
    /// <summary>
    /// async void, so callers cannot await it. The doodle step can span several frames, and the
    /// hamster souls load only after it finishes.
    /// </summary>
    public async void load_containers_data()
    {
        load_container_data();
        await load_doodle_data();
        load_hamptersouls();
    }
    void load_container_data()
    {
        int i;
        // The counts are copied only when the saved list has exactly one entry per container_data
        // element. containers_ must be at least that long.
        if (save_manager.instance.local_data.containers.Count == container_data.Length)
        {

            for (i = 0; i < container_data.Length; i++)
            {
                containers_[i].count = save_manager.instance.local_data.containers[i];
                containers_[i].ui_refresh();
            }

            init_containers = false;
            return;
        }
        else
        {
            // Example: with 5 container_data entries and 3 saved counts, bugged is 2 and two zeros
            // are appended. If the save is longer than the data, bugged is negative, the loop adds
            // nothing, and the save is still written.
            int bugged = container_data.Length - save_manager.instance.local_data.containers.Count;
            Debug.Log($"Fix Save Added Container: {bugged}");
            for (int a = 0; a < bugged; a++)
            {
                if (save_manager.instance.local_data.containers.Count == container_data.Length)
                {
                    break;
                }
                save_manager.instance.local_data.containers.Add(0);
            }
            // The init flag stays true here, so a later call is needed to load the padded counts
            // into containers_.
            save_manager.instance.save_();
        }
    }
    void load_hamptersouls()
    {
        int i;
        if (save_manager.instance.local_data.hamsterSouls.Count == hamstersoul_data)
        {
 
            for (i = 0; i < hamstersoul_data; i++)
            {
                hamstersoul_[i] = save_manager.instance.local_data.hamsterSouls[i];
            }

            init_hamstersouls = false;
            return;
        }
        else
        {
            int bugged = hamstersoul_data - save_manager.instance.local_data.hamsterSouls.Count;
            Debug.Log($"Fix Save Added Hampter Souls: {bugged}");
            for (int a = 0; a < bugged; a++)
            {
                if (save_manager.instance.local_data.hamsterSouls.Count == hamstersoul_data)
                {
                    break;
                }
                save_manager.instance.local_data.hamsterSouls.Add(0);
            }
            save_manager.instance.save_();
        }
    }
    /// <summary>
    /// On the first call with matching lengths, one doodle object is built per doodle_data entry.
    /// Later calls only copy the saved counts into the doodles already built.
    /// </summary>
    async Task load_doodle_data()
    {
        if (save_manager.instance.local_data.doodles.Count == doodle_data.Length)
        {
            if (init_doodles == true)
            {
                init_doodles = false;
                game_load_manager.instance.task_begin(doodle_data.Length, "Loading Doodles");
                for (int i = 0; i < doodle_data.Length; i++)
                {
                    GameObject obj = Instantiate(doodle_obj, Vector3.zero, Quaternion.identity);
                    // Passing false keeps the object's local layout when it is parented under the
                    // UI, instead of its world position.
                    obj.GetComponent<RectTransform>().SetParent(doodle_parent_object, false);
                    obj.transform.localScale = Vector3.one;

                    doodles_.Add(obj.GetComponent<doodle>());

                    obj.GetComponent<doodle>().count = save_manager.instance.local_data.doodles[i];
                    obj.GetComponent<doodle>().doodleData = doodle_data[i];
                    obj.GetComponent<doodle>().ui_refresh();
                    game_load_manager.instance.report(i);
                    // Hands control back after each doodle so that creating many of them is spread
                    // over frames, and the loading progress can show.
                    await Task.Yield();

                }
                game_load_manager.instance.task_end();
            }
            else
            {
                //AND REGULAR REFRESH AKA PICK UP ITEM or REMOVE ITEM
                for (int i = 0; i < doodles_.Count; i++)
                {
                    doodles_[i].count = save_manager.instance.local_data.doodles[i];
                    doodles_[i].ui_refresh();
                }
            }
            init_doodles = false;
        }
        else
        {
            int bugged = doodle_data.Length - save_manager.instance.local_data.doodles.Count;
            Debug.Log($"Fix Save Added Doodle: {bugged}");
            for (int a = 0; a < bugged; a++)
            {
                if (save_manager.instance.local_data.doodles.Count == doodle_data.Length)
                {
                    break;
                }
                save_manager.instance.local_data.doodles.Add(0);
            }
            save_manager.instance.save_();
        }
    }

    //DOODLE CRATE, CALL DOOD ANIMATIN
    public void call_a_doodle_find_animation(doodle_data doodle_Found)
    {
        doodle_animation_window.SetTrigger("do_doodle");
        play_SFX.instance.play_sfx(doodle_sfx);
        doodle_animation_icon_ref.sprite = doodle_Found.doodle_Icon;
    }
    /// <summary>
    /// Writes only to the in-memory save lists. It does not call save_(), so nothing is written out
    /// by this method alone.
    /// </summary>
    public void save_containers()
    {
        if (init_containers == false)
        {
            for (int i = 0; i < containers_.Length; i++)
            {
                save_manager.instance.local_data.containers[i] = containers_[i].count;
            }
        }
        if (init_doodles == false)
        {
            for (int i = 0; i < doodles_.Count; i++)
            {
                save_manager.instance.local_data.doodles[i] = doodles_[i].count;
            }
        }
        if (init_hamstersouls == false)
        {
            for (int i = 0; i < hamstersoul_.Length; i++)
            {
                save_manager.instance.local_data.hamsterSouls[i] = hamstersoul_[i];
            }
        }

    }

    /// <summary>
    /// TYPE 0 adds to a container and TYPE 1 adds to a doodle; any other TYPE does nothing. INPUT
    /// is simply added, so a negative value removes items. The change reaches the save lists only
    /// when save_containers runs.
    /// </summary>
    public void add_item_to_containers(int TYPE, int ID, int INPUT)
    {
        if (TYPE == 0)
        {
            containers_[ID].count += INPUT;
            containers_[ID].ui_refresh();
        }
        if (TYPE == 1)
        {
            doodles_[ID].count += INPUT;
            doodles_[ID].ui_refresh();
        }
    }
}
