/*
 * Drives a shared day and night cycle. Once this peer is the server, a self-restarting coroutine
 * flips a server-written day flag after a fixed day and a random night, counts days and sets
 * weekly and monthly event flags. Every peer's Update reads that flag, slerps the directional
 * light toward the day or night rotation, and on each change sets light intensity, fog colour and
 * the music track once.
 */
using System.Collections;
using TMPro;
using Unity.Netcode;
using UnityEngine;

public class weather_cycle : NetworkBehaviour
{
    public static weather_cycle instance;

    [Header("Setup")]
    public GameObject dL_;
    public Quaternion day_time;
    public Quaternion night_time;
    public TMP_Text event_txt;

    [Header("Stats")]
    public int time_for_cycle = 300;

    [Header("Events")]
    public NetworkVariable<bool> iS_starfall_event = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    public NetworkVariable<bool> iS_angel_event = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    public NetworkVariable<bool> iS_greenhouse_event = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    public NetworkVariable<bool> iS_prehistoricBone_event = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

    [Header("Trackers")]
    public NetworkVariable<bool> state_iS_day = new NetworkVariable<bool>(true, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    public int days;
    private int daysInWeek = 1;
    private int daysInMonth = 1;

    /// <summary>
    /// Last day state applied locally; it starts true like state_iS_day, so no track switch happens
    /// at startup.
    /// </summary>
    private bool local_dayState = true;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        StartCoroutine(wait_until_start_server());
    }

    private IEnumerator wait_until_start_server()
    {
        // Polls every frame until this peer runs as server, so clients never start the cycle.
        yield return new WaitUntil(() => NetworkManager.Singleton.IsServer);

        begin_the_cycle();
    }

    private void Update()
    {
        state_check_logic();
    }

    private void state_check_logic()
    {
        if(state_iS_day.Value == true)
        {
            dL_.transform.rotation = Quaternion.Slerp(dL_.transform.rotation, day_time, 0.01f);

            // Fires only on a transition, so the music switch and fog change happen once per
            // change rather than every frame.
            if (local_dayState == false)
            {
                dL_.GetComponent<Light>().intensity = 1;
                music_manager.instance.switch_track(0);
                RenderSettings.fogColor = Color.gray;
                local_dayState = true;
            }
        } else
        {
            dL_.transform.rotation = Quaternion.Slerp(dL_.transform.rotation, night_time, 0.01f);

            if (local_dayState == true)
            {
                dL_.GetComponent<Light>().intensity = 0;
                music_manager.instance.switch_track(1);
                RenderSettings.fogColor = Color.black;
                local_dayState = false;
            }
        }

    }

    public void begin_the_cycle()
    {
        StartCoroutine(start_cycle());
    }

    private IEnumerator start_cycle()
    {
        // Day lasts time_for_cycle seconds, then night a random whole number of seconds. With 300,
        // the integer overload excludes the upper bound, giving 300 to 599.
        yield return new WaitForSeconds(time_for_cycle);

        state_iS_day.Value = false;

        yield return new WaitForSeconds(Random.Range(time_for_cycle, (time_for_cycle*2)));

        state_iS_day.Value = true;

        days += 1;

        daysInWeek += 1;
        daysInMonth += 1;

        // Weekday wraps from 8 back to 1, and month day from 31 back to 1. Both start at 1 and
        // rise at each dawn, so the first dawn makes them 2.
        if(daysInWeek > 7)
        {
            daysInWeek = 1;
        }

        if(daysInMonth > 30)
        {
            daysInMonth = 1;
        }

        StartCoroutine(run_event_check());
        // Starts a fresh copy of itself for the next day instead of looping.
        StartCoroutine(start_cycle());
    }

    /// <summary>
    /// Each flag is set or cleared every dawn, so events last exactly one day. When several match,
    /// the later text assignment wins; for example, starfall text replaces the weekly one.
    /// </summary>
    private IEnumerator run_event_check()
    {
        if(daysInWeek == 3)
        {
            event_txt.text = "< Prehistoric bones have appeared around the map. >";
            iS_prehistoricBone_event.Value = true;
        } else
        {
            iS_prehistoricBone_event.Value = false;
        }

        if (daysInWeek == 5)
        {
            event_txt.text = "< The Greenhouse has increased sunlight today, more bones have sprouted. >";
            iS_greenhouse_event.Value = true;
        }
        else
        {
            iS_greenhouse_event.Value = false;
        }

        if (daysInWeek == 7)
        {
            event_txt.text = "< You feel a sense of Déjà vu, you feel uncanny collecting bones. >";
            iS_angel_event.Value = true;
        }
        else
        {
            iS_angel_event.Value = false;
        }

        if (daysInMonth == 30)
        {
            event_txt.text = "< The Stars Are Falling, The Sense's Of This World Are Heightened. >";
            iS_starfall_event.Value = true;
        }
        else
        {
            iS_starfall_event.Value = false;
        }

        // The announcement stays for five seconds, then is cleared.
        yield return new WaitForSeconds(5);
        event_txt.text = "";
    }
}
