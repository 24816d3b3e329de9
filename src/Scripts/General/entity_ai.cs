/*
 * Drives a networked enemy through a small state machine: it wanders to random NavMesh points,
 * chases and attacks the nearest player, then dies. The server owns health, death and attack flags
 * through network variables, runs the periodic target search, and despawns spawner-made mobs.
 * Every peer plays animation, audio and UI from those values. Each frame Update runs the handler
 * for the current state, then states_logic forces the die state once synced health drops below 1,
 * so death needs no explicit call.
 */
using UnityEngine;
using Unity.Netcode;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;
using TMPro;

public class entity_ai : NetworkBehaviour
{
	[Header("Statistics")]
	public string mob_name;
	public int mob_id, mob_lvl;
	public int mob_maxHealth, mob_damage, mob_karma, mob_defense;
	/// <summary>
	/// mob_range is the reach checked each frame for attacking; mob_alert_range caps how far away a
	/// player can be picked as a target, 25 units by default.
	/// </summary>
	public int mob_range, mob_alert_range = 25;
	public float mob_attack_delay;
	public bool isImmuneToFire, isImmuneToKarma, isImmuneToRanged;
	public List<lootTable> mob_loot_table = new List<lootTable>();
	[HideInInspector]
	public enemy_spawner my_spawner_;
	[HideInInspector]
	public bool isMadeBySpawner;
	public bool isHostile = true;
	public bool isLevelAffected = true;
	public ai_Simple_States state;
	public enum ai_Simple_States
	{
		wander,
		chase,
		attack,
		die,
		gib
	};
	[Header("SFX")]
	public AudioSource audio_source;
	public AudioClip attack_sfx, death_sfx, gib_sfx;
	[Header("VFX")]
	public ParticleSystem gib_stain_vfx;
	[Header("General-Setup")]
	public Animator animator;
	public GameObject model_ref;
	[Header("-")]
	public NetworkVariable<int> health_net = new NetworkVariable<int>(999, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
	public NetworkVariable<bool> isDead = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
	public NetworkVariable<bool> isAttacking = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
	[Header("Local Values")]
	public bool isDeadOnMySide;
	public bool isGibbedOnMySide;
	public bool isLooted;
	[Header("UI")]
	public Slider health_bar;
	public TMP_Text health_count_txt, info_txt;

	private bool isMoving;
	private float wander_timer;
	public int wander_radius = 20, wander_search_time = 5;
	private NavMeshAgent agent;
	private Transform currentTarget;
	// Use this for initialization
	void Start()
	{
		initStats();
		agent = GetComponent<NavMeshAgent>();

		if (!IsServer) { return; }

		StartCoroutine(refreshTarget());
	}

	private void initStats()
	{
		// Each level adds 2 to damage and max health, so a level 3 mob with 10 damage and 40
		// health ends at 16 and 46. This changes the fields in place, so it must run only once.
		if (isLevelAffected)
		{
			for (int f = 0; f < mob_lvl; f++)
			{
				mob_damage += 2;
				mob_maxHealth += 2;
			}
		}
		
		if (IsServer)
		{
			health_net.Value = mob_maxHealth;
		}
		initInfo();
	}
	private void initInfo()
	{
		health_bar.maxValue = mob_maxHealth;
		// Builds inline TMP sprite tags for each immunity, appended in fire, karma, ranged order.
		string immunity_icons = "";
		if (isImmuneToFire) { immunity_icons = immunity_icons + "<sprite index=0>"; }
		if (isImmuneToKarma) { immunity_icons = immunity_icons + "<sprite index=2>"; }
		if (isImmuneToRanged) { immunity_icons = immunity_icons + "<sprite index=1>"; }
		info_txt.text = mob_name + " : Level:" + mob_lvl + " : [ " + immunity_icons + " ]";
		// uiRefresh overwrites this text every frame with the HP-only format.
		health_count_txt.text = health_net.Value + "/" + mob_maxHealth;
	}
	// Update is called once per frame 
	void Update()
	{
		switch (state)
		{
			case ai_Simple_States.wander:
				wander_logic();
				break;
			case ai_Simple_States.chase:
				chase_logic();
				break;
			case ai_Simple_States.attack:
				attack_logic();
				break;
			case ai_Simple_States.die:
				die_logic();
				break;
			case ai_Simple_States.gib:
				gib_logic();
				break;
		}
		animation_logic();
		// states_logic runs after the state handler, so a switch to die is handled on the next
		// frame's dispatch.
		states_logic();
		uiRefresh();
	}

    private void wander_logic()
	{
		wander_timer += Time.deltaTime;

		// With the default of 5, a new random point within wander_radius is picked every 5
		// seconds.
		if (wander_timer >= wander_search_time)
		{
			Vector3 newPos = randomNavSphere(transform.position, wander_radius, -1);
			agent.SetDestination(newPos);
			wander_timer = 0;
		}

		if (isHostile && currentTarget != null)
		{
			state = ai_Simple_States.chase;
		}
	}

	private void chase_logic()
	{
		agent.SetDestination(currentTarget.position);

		// The mob moves to attack once within mob_range; attack_logic sends it back to chase when
		// the target leaves that range.
		if (check_distance_from_target(mob_range))
		{
			state = ai_Simple_States.attack;
		}
	}
	private void attack_logic()
	{
		if(check_distance_from_target(mob_range))
        {
			// A new attack cycle starts only when none is running and the target player is alive.
			// isAttacking stays true for the whole coroutine, so only one cycle runs at a time.
			if (!isAttacking.Value && !currentTarget.GetComponent<player_health_manager>().isDead.Value)
			{
				StartCoroutine(attack_call());
				return;
			}
		}
        else
        {
			state = ai_Simple_States.chase;
        }
	}

	void die_logic()
	{
		if (isDead.Value || isDeadOnMySide) { return; }
		// Stopping coroutines ends the target refresh loop and any attack in progress.
		StopAllCoroutines();
		agent.enabled = false;
		animator.SetBool("walk", false);
		animator.SetBool("attack", false);
		animator.SetTrigger("die");
		audio_source.clip = death_sfx;
		audio_source.Play();

		//manual despawn for spawned mobs
        if (IsServer)
        {
			// A spawner-made mob frees its spawner slot and despawns through the manager 5 seconds
			// later, which leaves time for the death animation.
			if (isMadeBySpawner)
			{
				my_spawner_.howManySpawned--;
				Invoke("destroy_object_net", 5);
			}
			isDead.Value = true;
		}

		isDeadOnMySide = true;
	}

	public void gib_logic()
    {
		if (isGibbedOnMySide) { return; }
		model_ref.SetActive(false);
		gib_stain_vfx.Play();

		audio_source.clip = gib_sfx;
		audio_source.Play();

		isLooted = true;
	}

	private void destroy_object_net()
	{
		manager.instance.despawn_obj4Server_public_call(NetworkObjectId, 0);
	}
	private void animation_logic()
    {
        if (!isDead.Value)
        {
			animator.SetBool("walk", isMoving);
		}
    }
	private void uiRefresh()
	{
		health_bar.value = health_net.Value;
		health_count_txt.text = "HP : " + health_net.Value;
	}
	private void states_logic()
    {
		isMoving = agent.velocity.magnitude > 0;
		state = (health_net.Value < 1) ? ai_Simple_States.die : state;
	}

	private bool check_distance_from_target(int dist_range)
	{
		if (currentTarget != null)
		{
			// Returns false once the mob is dead, which also keeps an attack already in progress
			// from dealing damage.
			if (Vector3.Distance(currentTarget.transform.position, transform.position) < dist_range && !isDead.Value)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}
	IEnumerator attack_call()
	{
		isAttacking.Value = true;
		// The agent stays disabled for the whole swing so the mob stands still. Damage lands
		// halfway through mob_attack_delay, for example 0.5 s into a 1 s delay, and the second
		// half is recovery.
		agent.enabled = false;
		animator.SetBool("attack", true);
		audio_source.clip = attack_sfx;
		audio_source.Play();
		yield return new WaitForSeconds(mob_attack_delay / 2);
		// Damage goes out only if the target is still in range after the wind-up, and karma only
		// when mob_karma is positive.
		if (check_distance_from_target(mob_range)) //extra safety
		{
			manager.instance.health_change_Player_ServerRpc(currentTarget.GetComponent<NetworkObject>().OwnerClientId, mob_damage, 0);

			if(mob_karma > 0)
            {
				manager.instance.effect_change_Player_ServerRpc(currentTarget.GetComponent<NetworkObject>().OwnerClientId, mob_karma, 2);
			}
		}
		yield return new WaitForSeconds(mob_attack_delay / 2);
		animator.SetBool("attack", false);
		agent.enabled = true;
		isAttacking.Value = false;
	}

	IEnumerator refreshTarget()
	{
		// Get all the player holograms objects
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		// Picks the closest player strictly inside mob_alert_range; if no player is that close,
		// currentTarget keeps its previous value.
		float min_distance = mob_alert_range;
		for (int i = 0; i < players.Length; i++)
		{
			float distance = Vector3.Distance(players[i].transform.position, transform.position);
			if (distance < min_distance)
			{
				min_distance = distance;
				currentTarget = players[i].transform;
			}
		}
		yield return new WaitForSeconds(1.5f);
		// Schedules the next search 1.5 seconds later by starting a new coroutine.
		StartCoroutine(refreshTarget());
	}
	Vector3 randomNavSphere(Vector3 origin, float dist, int layermask)
	{
		NavMeshHit navHit;
		// Looks for the nearest NavMesh point within dist of a random spot inside a sphere of
		// radius dist around origin; an area mask of -1 accepts all areas.
		NavMesh.SamplePosition(UnityEngine.Random.insideUnitSphere * dist + origin, out navHit, dist, layermask);

		return navHit.position;
	}
}
