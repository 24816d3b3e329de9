/*
 * Runs a networked two-phase boss fight in which the server owns health and the active flag
 * through network variables, while every peer copies them into the boss bar and model visibility
 * each frame. On the server, checks() drives the fight every frame. When health drops below 1 it
 * either starts phase 2 with a fresh pool or ends and resets the fight. Attacks and target
 * refreshes run as coroutines, each guarded by a bool flag so only one of each kind is in flight.
 * Phase changes reach clients through ClientRpcs that swap the title, bar maximum, material and
 * effects.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class boss_behaviour : NetworkBehaviour
{
    public int id_of_player_that_summoned;
    [Header("Attacks")]
    public GameObject[] attacks_;
    /// <summary>
    /// Spawned near the boss only once it is enraged; it also needs a NetworkObject.
    /// </summary>
    public GameObject area_defense_attack;
    [Header("Setup")]
    public GameObject bossbar_ui;
    public Slider boss_bar;
    public TMP_Text boss_bar_title;

    public string titlePhase1, titlePhase2;
    public GameObject phase2fx;
    public MeshRenderer model_;
    public Material[] all_model_states;
    /// <summary>
    /// Search radius used by refreshTarget; players at this distance or farther are never picked.
    /// </summary>
    public int attack_range;
    [Header("Stats")]
    public NetworkVariable<int> health_net = new NetworkVariable<int>();
    /// <summary>
    /// The phase 1 value is also the starting and reset health; the phase 2 value refills health
    /// once phase 1 is drained.
    /// </summary>
    public int phase1health = 25000, phase2health = 15000;

    /// <summary>
    /// Server-side and not replicated, so clients learn of phase 2 only through
    /// begin_phase2_ClientRpc.
    /// </summary>
    public bool isEnraged;

    /// <summary>
    /// Each flag is set when its coroutine starts and cleared when it finishes, which keeps at most
    /// one coroutine of each kind running.
    /// </summary>
    private bool isAttacking;
    private bool isAttacking_area;
    private bool isRefreshTarget;

    [Header("Options + Debug")]
    public NetworkVariable<bool> isActive = new NetworkVariable<bool>();
    /// <summary>
    /// Set by refreshTarget; while it is null the boss starts no attacks.
    /// </summary>
    public Transform target_main;
    // Start is called before the first frame update
    void Start()
    {
        // Only the server writes network variables, while each peer resets its own visuals to
        // phase 1.
        if (IsServer)
        {
            isActive.Value = false;
            health_net.Value = phase1health;
        }
        model_.enabled = false;
        boss_bar.maxValue = phase1health;
        boss_bar_title.text = titlePhase1;
        model_.material = all_model_states[0];
        phase2fx.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Runs on every peer, so the bar and model follow the replicated active flag without
        // needing an RPC.
        if (isActive.Value)
        {
            bossbar_ui.SetActive(true);
            boss_bar.value = health_net.Value;
            model_.enabled = true;
        }
        else
        {
            bossbar_ui.SetActive(false);
            model_.enabled = false;
        }

        if (!IsServer)
        {
            return;
        }


        checks();
        ui_refresh();
    }

    void checks()
    {
        // A health value below 1 marks a phase boundary. Example: 25000 drained to 0 becomes 15000
        // with the boss enraged; draining that to 0 ends the fight and resets health to 25000 with
        // the boss inactive.
        if (health_net.Value < 1)
        {
            if (!isEnraged)
            {
                health_net.Value = phase2health;
                isEnraged = true;
                begin_phase2_ClientRpc();
            }
            else
            {
                end_the_fight();
            }
        }

        if (target_main != null && isActive.Value)
        {
            if (!isAttacking)
            {
                // The integer Random.Range excludes its upper bound, so any index of attacks_ can
                // come out.
                StartCoroutine(run_an_attack(Random.Range(0, attacks_.Length)));
            }
            if (!isAttacking_area && isEnraged)
            {
                StartCoroutine(run_an_area_defense_attack());
            }
        }
        // Targets are refreshed even while the boss is inactive, so a target can already be set
        // when the fight starts.
        if (!isRefreshTarget)
        {
            StartCoroutine(refreshTarget());
        }
    }

    /// <summary>
    /// Sent by the server when phase 2 begins.
    /// </summary>
    [ClientRpc]
    public void begin_phase2_ClientRpc()
    {
        if (IsClient)
        {
            boss_bar_title.text = titlePhase2;
            boss_bar.maxValue = phase2health;
            model_.material = all_model_states[1];
            phase2fx.SetActive(true);

        }
    }

    /// <summary>
    /// Resets the server state to phase 1, and the RPC then brings client visuals back to phase 1
    /// to match.
    /// </summary>
    void end_the_fight()
    {
        isActive.Value = false;
        health_net.Value = phase1health;
        isEnraged = false;
        end_the_fight_ClientRpc();
    }

    [ClientRpc]
    public void end_the_fight_ClientRpc()
    {
        model_.enabled = false;
        phase2fx.SetActive(false);
        model_.material = all_model_states[0];
        boss_bar.maxValue = phase1health;
        boss_bar_title.text = titlePhase1;
    }

    void ui_refresh()
    {
        boss_bar.value = health_net.Value;
    }

    /// <summary>
    /// Aims at where the target stood when the attack began, not where it is 0.1–0.2 s later when
    /// the prefab spawns. The object is destroyed after 5 s, and the next attack can start after a
    /// further 0.1–0.2 s.
    /// </summary>
    IEnumerator run_an_attack(int attack_ID)
    {
        isAttacking = true;
        Vector3 spawn_Pos = target_main.position;
        yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
        GameObject attack_ = Instantiate(attacks_[attack_ID], spawn_Pos, Quaternion.identity);
        attack_.GetComponent<NetworkObject>().Spawn();
        Destroy(attack_, 5f);
        yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
        isAttacking = false;
    }
    IEnumerator run_an_area_defense_attack()
    {
        isAttacking_area = true;
        // These use the integer overload, so each axis gets a whole-number offset from -15 to 14.
        float rand_x = Random.Range(-15, 15);
        float rand_y = Random.Range(-15, 15);
        float rand_z = Random.Range(-15, 15);

        Vector3 spawn_Pos = new Vector3(transform.position.x + rand_x, transform.position.y + rand_y, transform.position.z + rand_z);

        GameObject attack_ = Instantiate(area_defense_attack, spawn_Pos, Quaternion.identity);
        attack_.GetComponent<NetworkObject>().Spawn();
        Destroy(attack_, 2f);
        yield return new WaitForSeconds(Random.Range(0.07f, 0.04f));
        isAttacking_area = false;
    }

    /// <summary>
    /// Picks the nearest Player-tagged object closer than attack_range and keeps the old target if
    /// none qualifies. Example: with attack_range 30, players at 40 and 12 give the one at 12. The
    /// search runs at most once every 1.5 s.
    /// </summary>
    IEnumerator refreshTarget()
    {
        isRefreshTarget = true;
        GameObject[] all_targets = GameObject.FindGameObjectsWithTag("Player");

        float min_dist = attack_range;
        for (int i = 0; i < all_targets.Length; i++)
        {
            float dist = Vector3.Distance(all_targets[i].transform.position, transform.position);
            if (dist < min_dist)
            {
                min_dist = dist;
                target_main = all_targets[i].transform;
            }
        }

        yield return new WaitForSeconds(1.5f);
        isRefreshTarget = false;
    }
}
