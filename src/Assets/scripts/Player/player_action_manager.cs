using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;

public class player_action_manager : NetworkBehaviour
{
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
	private float time_dmg_stack_max = 6f;
	private int dmg_stack_value;
	private bool isSwinging;
	private bool isDigging;
	private float timer_dmg_stack;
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
		if (base.IsOwner)
		{
			manager.instance.player_action_ref = this;
			manager.instance.player_UI = player_ui;
			base.gameObject.layer = 31;
			input_ac_manager = new Input_ac_manager();
			input_ac_manager.Enable();
			input_ac_manager.Player.interact.performed += Input_onInteract;
			input_ac_manager.Player.fire1.performed += Input_onFire1;
		}
		else if (!base.IsOwner)
		{
			player_ui.SetActive(value: false);
			base.gameObject.layer = 30;
		}
	}
	public override void OnDestroy()
	{
		if (input_ac_manager != null)
		{
			input_ac_manager.Disable();
		}
		base.OnDestroy();
	}
	private void Update()
	{
		if (base.IsOwner)
		{
			ui_refresh();
		}
	}
	private void ui_refresh()
	{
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
		if (Physics.SphereCast(ray_point.position, 0.2f, ray_point.forward, out var hitInfo, float.PositiveInfinity, ~(int)ignoreLayer))
		{
			if (hitInfo.transform.CompareTag("Player") && !isSwinging && !isDigging)
			{
				current_Target = hitInfo.transform;
				hit_pos = hitInfo.point;
				float num = Vector3.Distance(base.transform.position, hitInfo.transform.position);
				if (num < 3f)
				{
					swing_coroutine = StartCoroutine(swing_sequence());
				}
				else if (num < 30f && (double)num > 7.5)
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
				float num2 = Vector3.Distance(base.transform.position, hitInfo.point);
				if (num2 < 3f)
				{
					StartCoroutine(swing_sequence());
				}
				else if (num2 < 30f && (double)num2 > 7.5)
				{
					StartCoroutine(quick_swing_sequence(hitInfo.point));
				}
				state_txt.text = "Hostile Creature";
				Invoke("reset_state", 2f);
			}
			if (hitInfo.transform.CompareTag("farm_area") && !isDigging && !isSwinging)
			{
				farming_area_script hit_area = hitInfo.transform.GetComponent<farming_area_script>();
				if (hitInfo.transform.GetComponent<farming_area_script>().capacity.Value > 0 && Vector3.Distance(base.transform.position, hitInfo.point) < 3f)
				{
					StartCoroutine(dig_sequence(hit_area.farming_yield_from_field, hit_area, hitInfo.point));
				}
			}
		}
	}
	private void interact_logic()
	{
		if (!Physics.SphereCast(ray_point.position, 0.2f, ray_point.forward, out var hitInfo, float.PositiveInfinity, ~(int)ignoreLayer))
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
	public void call_hits()
	{
		if (current_Target == null || !(Vector3.Distance(base.transform.position, hit_pos) < 4f))
		{
			return;
		}
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		num += base_dmg;
		if (ability_manager_ref.iS_A_PetEquiped)
		{
			num2 = pet_settings.instance.pet_dmg_local[ability_manager_ref.currentPetEquiped];
		}
		num += num2;
		num3 += containers_manager.instance.container_data[save_manager.instance.local_data.tool_head].itemYield;
		num3 += containers_manager.instance.container_data[save_manager.instance.local_data.tool_handle].itemYield;
		num3 += containers_manager.instance.doodle_data[save_manager.instance.local_data.tool_doodle].itemYield;
		num += num3;
		int num4 = 0;
		if (UnityEngine.Random.Range(0, 100) < 25)
		{
			num4 += health_Manager_ref.max_defense / 4;
			Mathf.Round(num4);
		}
		num += num4;
		value_change_popUp.instance.call_a_dmg_popUp("", $"-{base_dmg}", current_Target.position, 2);
		if (num4 > 0)
		{
			value_change_popUp.instance.call_a_dmg_popUp("32CD32", $"•{num4}", current_Target.position, 2);
		}
		if (ability_manager_ref.iS_A_PetEquiped)
		{
			value_change_popUp.instance.call_a_dmg_popUp("FFA500", $"-{num2}", current_Target.position, 2);
		}
		if (current_Target.GetComponent<player_action_manager>() != null)
		{
			if (current_Target.GetComponent<player_action_manager>().iS_Attacking.Value)
			{
				StartCoroutine(tool_collision_());
				GetComponent<player_movement>().add_Force_direction_public(state: false, -1, 2f, 0.2f);
				return;
			}
			manager.instance.health_change_Player_ServerRpc(current_Target.GetComponent<NetworkObject>().OwnerClientId, num, 0);
			dmg_stack_value += num;
			timer_dmg_stack = time_dmg_stack_max;
		}
		else
		{
			if (current_Target.GetComponent<boss_behaviour>() != null)
			{
				manager.instance.health_change_boss_ServerRpc(current_Target.GetComponent<NetworkObject>().NetworkObjectId, num, 0);
				dmg_stack_value += num;
				timer_dmg_stack = time_dmg_stack_max;
			}
			if (!(current_Target.GetComponent<entity_ai>() != null))
			{
				return;
			}
			manager.instance.health_change_basic_entity_ServerRpc(current_Target.GetComponent<NetworkObject>().NetworkObjectId, num, 0);
			if (current_Target.GetComponent<entity_ai>().isDead.Value)
			{
				List<lootTable> list = new List<lootTable>();
				list = current_Target.GetComponent<entity_ai>().mob_loot_table;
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
					int num5 = current_Target.GetComponent<entity_ai>().mob_lvl;
					num5 += num5 * 10;
					item_msg_manager.instance.create_msg_obj("+", "XP", num5);
					save_manager.instance.local_data.player_xp += num5;
					int num6 = Mathf.RoundToInt(num5 / 5);
					for (int i = 0; i < 5; i++)
					{
						save_manager.instance.local_data.pet_xp[i] += num6;
					}
					for (int j = 0; j < list.Count; j++)
					{
						if (UnityEngine.Random.Range(0, 100) < list[j].lootChance)
						{
							containers_manager.instance.add_item_to_containers(list[j].lootType, list[j].itemID, list[j].lootAmount);
							item_msg_manager.instance.create_msg_obj("+", containers_manager.instance.container_data[list[j].itemID].itemName, list[j].lootAmount);
						}
					}
					save_manager.instance.save_only_();
					current_Target.GetComponent<entity_ai>().gib_logic();
				}
			}
			dmg_stack_value += num;
			timer_dmg_stack = time_dmg_stack_max;
		}
	}
	private IEnumerator dig_sequence(int yield_from_field, farming_area_script temp_ref, Vector3 _hit_point)
	{
		isDigging = true;
		dig_logic(yield_from_field, temp_ref, _hit_point);
		yield return new WaitForSeconds(dig_anim_clip.length);
		animator.SetBool(dig_anim, value: false);
		isDigging = false;
	}
	private void dig_logic(int yield_from_field, farming_area_script temp_ref, Vector3 _hit_point)
	{
		animator.SetBool(dig_anim, value: true);
		play_SFX.instance.play_sfx(dig_clip);
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		num3 += containers_manager.instance.container_data[save_manager.instance.local_data.tool_head].itemYield;
		num3 += containers_manager.instance.container_data[save_manager.instance.local_data.tool_handle].itemYield;
		num3 += containers_manager.instance.doodle_data[save_manager.instance.local_data.tool_doodle].itemYield;
		value_change_popUp.instance.call_a_dmg_popUp("C0C0C0", $"+{yield_from_field}", _hit_point, 0);
		if (base_yield > 0)
		{
			value_change_popUp.instance.call_a_dmg_popUp("00FF00", $"+{base_yield}", _hit_point, 0);
		}
		if (num3 > 0)
		{
			value_change_popUp.instance.call_a_dmg_popUp("FFFF00", $"+{num3}", _hit_point, 0);
		}
		num += yield_from_field;
		num += num3;
		num += base_yield;
		if (ability_manager_ref.iS_A_PetEquiped)
		{
			num2 = pet_settings.instance.pet_yield_local[ability_manager_ref.currentPetEquiped];
		}
		num += num2;
		if (ability_manager_ref.iS_A_PetEquiped)
		{
			value_change_popUp.instance.call_a_dmg_popUp("FFA500", $"+{num2}", _hit_point, 0);
		}
		if (run_a_loot_luck())
		{
			int num4 = UnityEngine.Random.Range(0, temp_ref.all_possible_doodles.Length);
			containers_manager.instance.add_item_to_containers(1, temp_ref.all_possible_doodles[num4].doodle_ID, 1);
			containers_manager.instance.call_a_doodle_find_animation(temp_ref.all_possible_doodles[num4]);
		}
		if (weather_cycle.instance.iS_angel_event.Value && run_a_loot_luck())
		{
			manager.instance.spawn_enemy_playerSide_ServerRpc(4, _hit_point);
		}
		if (weather_cycle.instance.iS_greenhouse_event.Value)
		{
			num *= 2;
		}
		if (quest_manager.instance.quest_.isActive)
		{
			if (quest_manager.instance.quest_.quest_Type.quest_type == quest_Type.bone_gather)
			{
				quest_manager.instance.quest_.quest_Type.currentAmount += num;
			}
			if (quest_manager.instance.quest_.quest_Type.quest_type == quest_Type.specific_bone_gather && temp_ref.farming_land_ID == quest_manager.instance.quest_.quest_Type.field_ID)
			{
				quest_manager.instance.quest_.quest_Type.currentAmount += num;
			}
		}
		if (!base.IsServer)
		{
			temp_ref.call_remove_capacity_ServerRpc(num);
		}
		else if (base.IsServer)
		{
			temp_ref.capacity.Value -= num;
		}
		save_manager.instance.local_data.player_bones += num;
		save_manager.instance.local_data.pet_total_yield_count[ability_manager_ref.currentPetEquiped]++;
		save_manager.instance.save_only_();
	}
	private IEnumerator swing_sequence()
	{
		isSwinging = true;
		iS_Attacking.Value = true;
		animator.SetBool(swing_anim, value: true);
		yield return new WaitForSeconds(swing_anim_clip.length);
		animator.SetBool(swing_anim, value: false);
		iS_Attacking.Value = false;
		isSwinging = false;
	}
	private IEnumerator quick_swing_sequence(Vector3 _hit_point)
	{
		isSwinging = true;
		iS_Attacking.Value = true;
		base.transform.position = current_Target.position;
		animator.SetBool(quick_anim, value: true);
		yield return new WaitForSeconds(1f);
		animator.SetBool(quick_anim, value: false);
		iS_Attacking.Value = false;
		isSwinging = false;
	}
	private IEnumerator tool_collision_()
	{
		animator.SetBool(swing_anim, value: false);
		StopCoroutine(swing_coroutine);
		animator.SetBool(collide_anim, value: true);
		yield return new WaitForSeconds(1f);
		animator.SetBool(collide_anim, value: false);
		iS_Attacking.Value = false;
		isSwinging = false;
	}
	public bool run_a_loot_luck()
	{
		int num = 0;
		num += base_loot_luck;
		num += containers_manager.instance.container_data[save_manager.instance.local_data.tool_head].itemLootLuck;
		num += containers_manager.instance.container_data[save_manager.instance.local_data.tool_handle].itemLootLuck;
		num += containers_manager.instance.doodle_data[save_manager.instance.local_data.tool_doodle].itemLootLuck;
		if (UnityEngine.Random.Range(0, 1000) < num)
		{
			return true;
		}
		return false;
	}
	private void OnTriggerStay(Collider other)
	{
		if (other.transform.tag == "shake_area")
		{
			StartCoroutine(cam_shake_ref.shake_(0.25f, 0.6f, 0.05f));
		}
	}
}
