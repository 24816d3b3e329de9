/*
 * Handles the owning player's combat, digging and interaction input. Fire and interact each cast a
 * sphere forward from ray_point. trigger_logic picks a close swing, a teleporting quick swing or a
 * dig from the hit object's tag and distance, while interact_logic forwards to NPC components. The
 * swing coroutines set isSwinging and the networked iS_Attacking flag, and call_hits computes
 * damage against the current_Target and hit_pos stored by trigger_logic, sends it through server
 * RPCs, and on a kill awards XP, quest progress and loot. A damage stack refreshed every owner
 * frame drives the stack text and the combat music flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

public class player_action_manager : NetworkBehaviour
{
	/// <summary>
	/// Base luck out of 1000 in run_a_loot_luck; 7 alone succeeds 7 times in 1000.
	/// </summary>
	public int base_loot_luck = 7;
	[Header("Active-Stats")]
	public int base_dmg;
	public int base_yield;
	[Header("Network-Bools")]
	public NetworkVariable<bool> iS_Attacking = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
	[Header("UI")]
	public GameObject player_ui;
	public TMP_Text state_txt;
	public TMP_Text dmg_stack_txt;
	[Header("Setup")]
	public Transform ray_point;
	/// <summary>
	/// Bit for layer 31; the casts use its complement, so they hit every layer but 31, which Start
	/// gives to the local owner so its own collider is skipped.
	/// </summary>
	public LayerMask ignoreLayer = 1 << 31;
	[HideInInspector]
	public Transform current_Target;
	[Header("References")]
	public GameObject camera_rig_ref;
	public Camera camera_ref;
	public camera_Shake cam_shake_ref;
	public player_ability_manager ability_manager_ref;
	public player_health_manager health_Manager_ref;
	[Header("SFX")]
	public AudioClip dig_clip;
	[Header("Animating")]
	public Animator animator;
	public string swing_anim;
	public AnimationClip swing_anim_clip;
	public string dig_anim;
	public AnimationClip dig_anim_clip;
	public string collide_anim;
	public string quick_anim;
	private Vector3 hit_pos;
	/// <summary>
	/// Seconds the damage stack stays shown after a hit; each landed hit resets timer_dmg_stack to
	/// this.
	/// </summary>
	private float time_dmg_stack_max = 6f;
	private int dmg_stack_value;
	private bool isSwinging;
	private bool isDigging;
	private float timer_dmg_stack;
	/// <summary>
	/// Handle of the last swing started against a player; tool_collision_ stops it.
	/// </summary>
	private Coroutine swing_coroutine;
	private Input_ac_manager input_ac_manager;
	private void Input_onInteract(InputAction.CallbackContext obj)
	{
		interact_logic();
	}
	private void Input_onFire1(InputAction.CallbackContext obj)
	{
		trigger_logic();
	}
	private void Start()
	{
		// Only the owner registers itself with manager, takes layer 31 and subscribes to input;
		// remote copies hide their UI and sit on layer 30, which the owner's casts can hit.
		if (IsOwner)
		{
			manager.instance.player_action_ref = this;
			manager.instance.player_UI = player_ui;
			gameObject.layer = 31;
			input_ac_manager = new Input_ac_manager();
			input_ac_manager.Enable();
			input_ac_manager.Player.interact.performed += Input_onInteract;
			input_ac_manager.Player.fire1.performed += Input_onFire1;
		}
		else if (!IsOwner)
		{
			player_ui.SetActive(false);
			gameObject.layer = 30;
		}
	}
	public override void OnDestroy()
	{
		// Stays null on remote copies, which never create input actions.
		if (input_ac_manager != null)
		{
			input_ac_manager.Disable();
		}
		base.OnDestroy();
	}
	private void Update()
	{
		if (IsOwner)
		{
			ui_refresh();
		}
	}
	private void ui_refresh()
	{
		// Counts down while positive; once it reaches zero the text is cleared, the stack reset
		// and combat music turned off. isCombat is rewritten every owner frame.
		if (timer_dmg_stack > 0f)
		{
			dmg_stack_txt.text = dmg_stack_value.ToString();
			timer_dmg_stack -= Time.deltaTime;
			music_manager.instance.isCombat = true;
			return;
		}
		dmg_stack_txt.text = "";
		dmg_stack_value = 0;
		music_manager.instance.isCombat = false;
	}
	private void trigger_logic()
	{
		// Sphere of radius 0.2 with unlimited range; only the first hit is tested against the
		// three tags below.
		if (Physics.SphereCast(ray_point.position, 0.2f, ray_point.forward, out var hitInfo, float.PositiveInfinity, ~ignoreLayer))
		{
			if (hitInfo.transform.CompareTag("Player") && !isSwinging && !isDigging)
			{
				current_Target = hitInfo.transform;
				hit_pos = hitInfo.point;
				// Players are measured to the target's origin: under 3 units starts a normal
				// swing, between 7.5 and 30 a quick swing, and any other distance starts none,
				// though the label still shows.
				float distance = Vector3.Distance(transform.position, hitInfo.transform.position);
				if (distance < 3f)
				{
					swing_coroutine = StartCoroutine(swing_sequence());
				}
				else if (distance < 30f && distance > 7.5f)
				{
					swing_coroutine = StartCoroutine(quick_swing_sequence(hitInfo.point));
				}
				state_txt.text = "Player";
				Invoke("reset_state", 2f);
			}
			if (hitInfo.transform.CompareTag("hostile") && !isSwinging && !isDigging)
			{
				current_Target = hitInfo.transform;
				hit_pos = hitInfo.point;
				// Hostiles are measured to the hit point instead; the same distance bands apply,
				// and the coroutine handle is not stored.
				float distance = Vector3.Distance(transform.position, hitInfo.point);
				if (distance < 3f)
				{
					StartCoroutine(swing_sequence());
				}
				else if (distance < 30f && distance > 7.5f)
				{
					StartCoroutine(quick_swing_sequence(hitInfo.point));
				}
				state_txt.text = "Hostile Creature";
				Invoke("reset_state", 2f);
			}
			if (hitInfo.transform.CompareTag("farm_area") && !isDigging && !isSwinging)
			{
				farming_area_script hit_area = hitInfo.transform.GetComponent<farming_area_script>();
				// Digging needs remaining capacity and the hit point within 3 units.
				if (hit_area.capacity.Value > 0 && Vector3.Distance(transform.position, hitInfo.point) < 3f)
				{
					StartCoroutine(dig_sequence(hit_area.farming_yield_from_field, hit_area, hitInfo.point));
				}
			}
		}
	}
	private void interact_logic()
	{
		// The checks below are independent, so an object with several of these components triggers
		// each.
		if (!Physics.SphereCast(ray_point.position, 0.2f, ray_point.forward, out var hitInfo, float.PositiveInfinity, ~ignoreLayer))
		{
			return;
		}
		if (hitInfo.transform.CompareTag("quest_npc"))
		{
			hitInfo.transform.GetComponent<quest_master>().call_quest.Invoke();
		}
		if (hitInfo.transform.GetComponent<currency_exchange_npc>() != null)
		{
			hitInfo.transform.GetComponent<currency_exchange_npc>().exchange_bones();
		}
		if (hitInfo.transform.GetComponent<market_npc>() != null)
		{
			hitInfo.transform.GetComponent<market_npc>().market_open();
		}
		// Hamster souls count only while the active quest is of type hamptersoul_find.
		if (hitInfo.transform.GetComponent<hamstersoul>() != null && quest_manager.instance.quest_.isActive && quest_manager.instance.quest_.quest_Type.quest_type == quest_Type.hamptersoul_find)
		{
			quest_manager.instance.quest_.quest_Type.currentAmount++;
			hitInfo.transform.GetComponent<hamstersoul>().claim_hamster_soul();
		}
	}
	private void reset_state()
	{
		state_txt.text = "";
	}
	/// <summary>
	/// Applies a hit to current_Target; nothing in this file calls it. It returns early without a
	/// target or when the player is 4 or more units from the stored hit point.
	/// </summary>
	public void call_hits()
	{
		if (current_Target == null || !(Vector3.Distance(transform.position, hit_pos) < 4f))
		{
			return;
		}
		int total_dmg = 0;
		int pet_dmg = 0;
		int tool_yield = 0;
		// Damage is base plus pet damage plus the summed tool part yields plus crit.
		total_dmg += base_dmg;
		if (ability_manager_ref.iS_A_PetEquiped)
		{
			pet_dmg = pet_settings.instance.pet_dmg_local[ability_manager_ref.currentPetEquiped];
		}
		total_dmg += pet_dmg;
		tool_yield += containers_manager.instance.container_data[save_manager.instance.local_data.tool_head].itemYield;
		tool_yield += containers_manager.instance.container_data[save_manager.instance.local_data.tool_handle].itemYield;
		tool_yield += containers_manager.instance.doodle_data[save_manager.instance.local_data.tool_doodle].itemYield;
		total_dmg += tool_yield;
		int crit_dmg = 0;
		// Range(0,100) yields 0..99, so a crit lands 25 times in 100 and adds max_defense / 4 with
		// integer division, e.g. defense 10 adds 2.
		if (UnityEngine.Random.Range(0, 100) < 25)
		{
			crit_dmg += health_Manager_ref.max_defense / 4;
			Mathf.Round(crit_dmg);
		}
		total_dmg += crit_dmg;
		// Base, crit and pet parts get separate popups; tool yield gets none.
		value_change_popUp.instance.call_a_dmg_popUp("", $"-{base_dmg}", current_Target.position, 2);
		if (crit_dmg > 0)
		{
			value_change_popUp.instance.call_a_dmg_popUp("32CD32", $"•{crit_dmg}", current_Target.position, 2);
		}
		if (ability_manager_ref.iS_A_PetEquiped)
		{
			value_change_popUp.instance.call_a_dmg_popUp("FFA500", $"-{pet_dmg}", current_Target.position, 2);
		}
		if (current_Target.GetComponent<player_action_manager>() != null)
		{
			// When the other player is mid-swing the tools collide: this swing is cancelled, the
			// player is pushed back and no damage is sent.
			if (current_Target.GetComponent<player_action_manager>().iS_Attacking.Value)
			{
				StartCoroutine(tool_collision_());
				GetComponent<player_movement>().add_Force_direction_public(false, -1, 2f, 0.2f);
				return;
			}
			manager.instance.health_change_Player_ServerRpc(current_Target.GetComponent<NetworkObject>().OwnerClientId, total_dmg, 0);
			dmg_stack_value += total_dmg;
			timer_dmg_stack = time_dmg_stack_max;
		}
		else
		{
			if (current_Target.GetComponent<boss_behaviour>() != null)
			{
				manager.instance.health_change_boss_ServerRpc(current_Target.GetComponent<NetworkObject>().NetworkObjectId, total_dmg, 0);
				dmg_stack_value += total_dmg;
				timer_dmg_stack = time_dmg_stack_max;
			}
			// Targets without entity_ai stop here, so a boss hit updates the stack only inside its
			// own branch above.
			if (current_Target.GetComponent<entity_ai>() == null)
			{
				return;
			}
			manager.instance.health_change_basic_entity_ServerRpc(current_Target.GetComponent<NetworkObject>().NetworkObjectId, total_dmg, 0);
			if (current_Target.GetComponent<entity_ai>().isDead.Value)
			{
				List<lootTable> loot_list = current_Target.GetComponent<entity_ai>().mob_loot_table;
				// Kill rewards are granted only while isLooted is false.
				if (!current_Target.GetComponent<entity_ai>().isLooted)
				{
					save_manager.instance.local_data.pet_kill_count[ability_manager_ref.currentPetEquiped]++;
					if (quest_manager.instance.quest_.isActive)
					{
						if (quest_manager.instance.quest_.quest_Type.quest_type == quest_Type.mobs_kill)
						{
							quest_manager.instance.quest_.quest_Type.currentAmount++;
						}
						if (quest_manager.instance.quest_.quest_Type.quest_type == quest_Type.specific_mob_kill && current_Target.GetComponent<entity_ai>().mob_id == quest_manager.instance.quest_.quest_Type.mob_ID)
						{
							quest_manager.instance.quest_.quest_Type.currentAmount++;
						}
					}
					// XP is mob level times 11: level 3 gives 3 + 30 = 33.
					int xp_gain = current_Target.GetComponent<entity_ai>().mob_lvl;
					xp_gain += xp_gain * 10;
					item_msg_manager.instance.create_msg_obj("+", "XP", xp_gain);
					save_manager.instance.local_data.player_xp += xp_gain;
					// Integer division happens before rounding, so 33 XP gives 6 to each of the
					// five pet slots.
					int pet_xp_gain = Mathf.RoundToInt(xp_gain / 5);
					for (int i = 0; i < 5; i++)
					{
						save_manager.instance.local_data.pet_xp[i] += pet_xp_gain;
					}
					for (int j = 0; j < loot_list.Count; j++)
					{
						// lootChance is a percentage: 40 succeeds on draws 0..39. The message
						// always looks up the item name in container_data by itemID.
						if (UnityEngine.Random.Range(0, 100) < loot_list[j].lootChance)
						{
							containers_manager.instance.add_item_to_containers(loot_list[j].lootType, loot_list[j].itemID, loot_list[j].lootAmount);
							item_msg_manager.instance.create_msg_obj("+", containers_manager.instance.container_data[loot_list[j].itemID].itemName, loot_list[j].lootAmount);
						}
					}
					// Saves right away so the kill's XP and loot persist.
					save_manager.instance.save_only_();
					current_Target.GetComponent<entity_ai>().gib_logic();
				}
			}
			dmg_stack_value += total_dmg;
			timer_dmg_stack = time_dmg_stack_max;
		}
	}
	private IEnumerator dig_sequence(int yield_from_field, farming_area_script farm_area, Vector3 _hit_point)
	{
		// isDigging blocks swings and digs until the dig clip's length has passed.
		isDigging = true;
		dig_logic(yield_from_field, farm_area, _hit_point);
		yield return new WaitForSeconds(dig_anim_clip.length);
		animator.SetBool(dig_anim, false);
		isDigging = false;
	}
	private void dig_logic(int yield_from_field, farming_area_script farm_area, Vector3 _hit_point)
	{
		animator.SetBool(dig_anim, true);
		play_SFX.instance.play_sfx(dig_clip);
		int total_yield = 0;
		int pet_yield = 0;
		int tool_yield = 0;
		tool_yield += containers_manager.instance.container_data[save_manager.instance.local_data.tool_head].itemYield;
		tool_yield += containers_manager.instance.container_data[save_manager.instance.local_data.tool_handle].itemYield;
		tool_yield += containers_manager.instance.doodle_data[save_manager.instance.local_data.tool_doodle].itemYield;
		// The popups show the parts before pet yield and before greenhouse doubling, so they can
		// add up to less than the final total.
		value_change_popUp.instance.call_a_dmg_popUp("C0C0C0", $"+{yield_from_field}", _hit_point, 0);
		if (base_yield > 0)
		{
			value_change_popUp.instance.call_a_dmg_popUp("00FF00", $"+{base_yield}", _hit_point, 0);
		}
		if (tool_yield > 0)
		{
			value_change_popUp.instance.call_a_dmg_popUp("FFFF00", $"+{tool_yield}", _hit_point, 0);
		}
		total_yield += yield_from_field;
		total_yield += tool_yield;
		total_yield += base_yield;
		if (ability_manager_ref.iS_A_PetEquiped)
		{
			pet_yield = pet_settings.instance.pet_yield_local[ability_manager_ref.currentPetEquiped];
		}
		total_yield += pet_yield;
		if (ability_manager_ref.iS_A_PetEquiped)
		{
			value_change_popUp.instance.call_a_dmg_popUp("FFA500", $"+{pet_yield}", _hit_point, 0);
		}
		// Two separate luck rolls: one gives a random doodle from this field, the other, during
		// the angel event, spawns enemy 4 at the dig point.
		if (run_a_loot_luck())
		{
			int doodle_index = UnityEngine.Random.Range(0, farm_area.all_possible_doodles.Length);
			containers_manager.instance.add_item_to_containers(1, farm_area.all_possible_doodles[doodle_index].doodle_ID, 1);
			containers_manager.instance.call_a_doodle_find_animation(farm_area.all_possible_doodles[doodle_index]);
		}
		if (weather_cycle.instance.iS_angel_event.Value && run_a_loot_luck())
		{
			manager.instance.spawn_enemy_playerSide_ServerRpc(4, _hit_point);
		}
		// Doubles the whole total: field 5, tool 2, base 1 and no pet give 8, then 16.
		if (weather_cycle.instance.iS_greenhouse_event.Value)
		{
			total_yield *= 2;
		}
		if (quest_manager.instance.quest_.isActive)
		{
			if (quest_manager.instance.quest_.quest_Type.quest_type == quest_Type.bone_gather)
			{
				quest_manager.instance.quest_.quest_Type.currentAmount += total_yield;
			}
			if (quest_manager.instance.quest_.quest_Type.quest_type == quest_Type.specific_bone_gather && farm_area.farming_land_ID == quest_manager.instance.quest_.quest_Type.field_ID)
			{
				quest_manager.instance.quest_.quest_Type.currentAmount += total_yield;
			}
		}
		// A client asks the server to lower capacity; the server or host writes the network
		// variable directly.
		if (!IsServer)
		{
			farm_area.call_remove_capacity_ServerRpc(total_yield);
		}
		else if (IsServer)
		{
			farm_area.capacity.Value -= total_yield;
		}
		save_manager.instance.local_data.player_bones += total_yield;
		save_manager.instance.local_data.pet_total_yield_count[ability_manager_ref.currentPetEquiped]++;
		save_manager.instance.save_only_();
	}
	/// <summary>
	/// Both flags stay set for the clip length; they block new actions in trigger_logic and signal
	/// collisions to other players.
	/// </summary>
	private IEnumerator swing_sequence()
	{
		isSwinging = true;
		iS_Attacking.Value = true;
		animator.SetBool(swing_anim, true);
		yield return new WaitForSeconds(swing_anim_clip.length);
		animator.SetBool(swing_anim, false);
		iS_Attacking.Value = false;
		isSwinging = false;
	}
	private IEnumerator quick_swing_sequence(Vector3 _hit_point)
	{
		isSwinging = true;
		iS_Attacking.Value = true;
		// Jumps the player straight onto the target before the 1-second animation.
		transform.position = current_Target.position;
		animator.SetBool(quick_anim, true);
		yield return new WaitForSeconds(1f);
		animator.SetBool(quick_anim, false);
		iS_Attacking.Value = false;
		isSwinging = false;
	}
	/// <summary>
	/// Because the swing coroutine is stopped, this resets the animator and both flags itself after
	/// 1 second.
	/// </summary>
	private IEnumerator tool_collision_()
	{
		animator.SetBool(swing_anim, false);
		StopCoroutine(swing_coroutine);
		animator.SetBool(collide_anim, true);
		yield return new WaitForSeconds(1f);
		animator.SetBool(collide_anim, false);
		iS_Attacking.Value = false;
		isSwinging = false;
	}
	/// <summary>
	/// Luck is the base plus the loot luck of head, handle and doodle, drawn against 0..999: 7 + 3
	/// = 10 succeeds once in 100.
	/// </summary>
	public bool run_a_loot_luck()
	{
		int loot_luck = 0;
		loot_luck += base_loot_luck;
		loot_luck += containers_manager.instance.container_data[save_manager.instance.local_data.tool_head].itemLootLuck;
		loot_luck += containers_manager.instance.container_data[save_manager.instance.local_data.tool_handle].itemLootLuck;
		loot_luck += containers_manager.instance.doodle_data[save_manager.instance.local_data.tool_doodle].itemLootLuck;
		if (UnityEngine.Random.Range(0, 1000) < loot_luck)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Runs on every physics step inside the trigger, so each step in a shake_area starts a new
	/// shake coroutine.
	/// </summary>
	private void OnTriggerStay(Collider other)
	{
		if (other.transform.tag == "shake_area")
		{
			StartCoroutine(cam_shake_ref.shake_(0.25f, 0.6f, 0.05f));
		}
	}
}
