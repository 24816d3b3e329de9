/*
 * Tracks the owning player's health, SP and timed effects, and drives death and respawn. Max stats
 * are summed from five pet slots in call_check_stats, which can also refill health through a
 * server RPC, while health itself lives in the synced health_net. A self-restarting one-second
 * tick counts down effect durations, applies their effects and regenerates. Update starts the
 * death coroutine when health drops below 1, which freezes the player, waits, respawns and then
 * clears the dead flags. Trigger colliders set the safe-zone flag and apply one-shot area damage.
 */
using System.Collections;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class player_health_manager : NetworkBehaviour
{
	public int max_health_local = 999;
	public int sp;
	public bool isDeadLocal;
	public int max_sp = 100;
	public int max_defense;
	public int max_karma;
	public int regen_efficiency = 2;
	[Header("Stats")]
	public NetworkVariable<int> health_net = new NetworkVariable<int>();
	public NetworkVariable<bool> isDead = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
	[Header("UI")]
	public Slider health_bar;
	public Slider krm_bar;
	public TMP_Text health_state_txt;
	public Slider sp_bar;
	public TMP_Text sp_state_txt;
	public TMP_Text defense_txt;
	public TMP_Text karma_txt;
	[Header("Setup")]
	public Animator external_anim;
	public GameObject[] hands_anim_ect;
	[Header("Other")]
	public NetworkVariable<bool> iS_safeZone_net = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
	private bool canImmuneDie = true;
	private bool canTakeFireDamage = true;
	[Header("Active-Buffs/De")]
	public int[] Buffs_N_DeBuffs;
	public effect[] Buffs_N_DeBuffs_ref;
	[Header("Setup")]
	public GameObject safezone_icon;
	private void Start()
	{
		// Repeats the stat check and full refill 2 seconds after Start.
		Invoke("DelayedStart", 2f);
		if (IsOwner)
		{
			// Starting at 1 keeps Update's below-1 death check from firing before the refill
			// arrives.
			health_net.Value = 1;
			save_manager.instance.give_me_my_data();
			call_check_stats(should_Max_Regen: true);
			StartCoroutine(do_a_tick());
		}
	}
	private void DelayedStart()
	{
		if (IsOwner)
		{
			call_check_stats(should_Max_Regen: true);
		}
	}
	/// <summary>
	/// Sums health, defense and karma over the five pet slots; the karma bar shares max health as
	/// its maximum. With should_Max_Regen it requests a full refill (mode 2) and fills SP.
	/// </summary>
	public void call_check_stats(bool should_Max_Regen)
	{
		max_health_local = 0;
		max_defense = 0;
		max_karma = 0;
		for (int i = 0; i < 5; i++)
		{
			max_health_local += pet_settings.instance.pet_oh_local[i];
			max_defense += pet_settings.instance.pet_defense_local[i];
			max_karma += pet_settings.instance.pet_karma_local[i];
		}
		health_bar.maxValue = max_health_local;
		krm_bar.maxValue = max_health_local;
		sp_bar.maxValue = max_sp;
		defense_txt.text = max_defense.ToString();
		karma_txt.text = max_karma.ToString();
		if (should_Max_Regen)
		{
			manager.instance.health_change_Player_ServerRpc(OwnerClientId, max_health_local, 2);
			sp = max_sp;
		}
	}
	private void Update()
	{
		if (IsOwner)
		{
			// A zero sum, e.g. before pet stats load, repeats the full check every frame until it
			// turns positive.
			if (max_health_local < 1)
			{
				call_check_stats(should_Max_Regen: true);
			}
			// death_logic sets isDeadLocal before the coroutine's first wait, so only one death
			// coroutine starts per death.
			if (health_net.Value < 1 && !isDeadLocal)
			{
				StartCoroutine(call_death_());
			}
			ui_refresh();
		}
	}
	private void ui_refresh()
	{
		health_state_txt.text = $"HP : {health_net.Value}";
		if (Buffs_N_DeBuffs[2] > 0)
		{
			health_state_txt.text += $" <#FF00DC>KRM ( -{Buffs_N_DeBuffs[2]} )";
		}
		krm_bar.value = Buffs_N_DeBuffs[2];
		health_bar.value = health_net.Value;
		sp_state_txt.text = $"SP : {sp}";
		sp_bar.value = sp;
	}
	private IEnumerator call_death_()
	{
		death_logic();
		yield return new WaitForSeconds(4f);
		// canImmuneDie is false while death immunity lasts; respawn then skips the teleport and
		// leaves the player where they fell.
		if (!canImmuneDie)
		{
			external_anim.GetComponent<Animator>().SetTrigger("death_immunity");
			yield return new WaitForSeconds(0.25f);
		}
		respawn();
		yield return new WaitForSeconds(2f);
		// The flags clear 2 seconds after respawn, so the death check stays blocked while the
		// refill is applied.
		isDead.Value = false;
		isDeadLocal = false;
	}
	public void death_logic()
	{
		player_menu_manager.instance.change_player_ui_state(state: true);
		isDead.Value = true;
		isDeadLocal = true;
		manager.instance.player_mov_script_ref.isFrozen = true;
		manager.instance.player_camera_mov_ref.blockX = true;
		manager.instance.player_camera_mov_ref.change_mouse_lockstate(2);
		external_anim.GetComponent<Animator>().SetTrigger("death");
		for (int i = 0; i < hands_anim_ect.Length; i++)
		{
			hands_anim_ect[i].SetActive(false);
		}
	}
	public void respawn()
	{
		manager.instance.player_mov_script_ref.isFrozen = false;
		manager.instance.player_camera_mov_ref.blockX = false;
		for (int i = 0; i < hands_anim_ect.Length; i++)
		{
			hands_anim_ect[i].SetActive(true);
		}
		if (canImmuneDie)
		{
			transform.position = manager.instance.spawn_points[Random.Range(0, manager.instance.spawn_points.Count)].position;
		}
		call_check_stats(should_Max_Regen: true);
	}
	private void OnTriggerEnter(Collider other)
	{
		if (!IsOwner)
		{
			return;
		}
		if (other.tag == "safezone")
		{
			iS_safeZone_net.Value = true;
			safezone_icon.SetActive(true);
		}
		if (other.tag == "damage_area")
		{
			damage_area_logic area = other.GetComponent<damage_area_logic>();
			// Continuous areas are ignored on entry; areas this player created deal them no
			// damage.
			if (area.isContinous)
			{
				return;
			}
			if (area.isCreatedByPlayer && area.creator_of_dmg_area == OwnerClientId)
			{
				Debug.Log("Entered My Area.");
			}
			else if (area.damage > 0)
			{
				manager.instance.health_change_Player_ServerRpc(OwnerClientId, area.damage, 0);
			}
		}
	}
	private void OnTriggerExit(Collider other)
	{
		if (!IsOwner)
		{
			return;
		}
		if (other.tag == "safezone")
		{
			iS_safeZone_net.Value = false;
			safezone_icon.SetActive(false);
		}
	}
	private IEnumerator do_a_tick()
	{
		// Yields one frame per effect slot, then applies effects and regen, waits a second and
		// restarts itself as a new coroutine.
		for (int i = 0; i < Buffs_N_DeBuffs.Length; i++)
		{
			if (Buffs_N_DeBuffs[i] > 0)
			{
				Buffs_N_DeBuffs[i]--;
				Buffs_N_DeBuffs_ref[i].ui_refresh(Buffs_N_DeBuffs[i], bar_update: false);
			}
			yield return null;
		}
		effects_call_and_logic();
		regen_();
		yield return new WaitForSeconds(1f);
		StartCoroutine(do_a_tick());
	}
	public void give_effect()
	{
	}
	public void receive_effect(int effect_id, int dur)
	{
		// Durations add up: receiving 5 with 3 left gives 8.
		Buffs_N_DeBuffs[effect_id] += dur;
		Buffs_N_DeBuffs_ref[effect_id].ui_refresh(dur, bar_update: true);
	}
	public void regen_()
	{
		if (health_net.Value < max_health_local)
		{
			// Requests regen_efficiency health (mode 1) while below max; SP gains 5 per tick up to
			// max_sp, so 98 becomes 100.
			manager.instance.health_change_Player_ServerRpc(OwnerClientId, regen_efficiency, 1);
		}
		if (sp < max_sp)
		{
			sp += 5;
			if (sp > max_sp)
			{
				sp = max_sp;
			}
		}
	}
	public void effects_call_and_logic()
	{
		death_immunity_logic();
		fire_immunity_logic();
		karma_logic();
	}
	public void death_immunity_logic()
	{
		if (Buffs_N_DeBuffs[0] > 0)
		{
			canImmuneDie = false;
		}
		else
		{
			canImmuneDie = true;
		}
	}
	public void fire_immunity_logic()
	{
		if (Buffs_N_DeBuffs[1] > 0)
		{
			canTakeFireDamage = false;
		}
		else
		{
			canTakeFireDamage = true;
		}
	}
	public void karma_logic()
	{
		if (Buffs_N_DeBuffs[2] > 0)
		{
			int damage = 1;
			// Karma deals 1 per tick, or 2 to 5 with more than 10 left, since Range(1,5) yields
			// 1..4.
			if (Buffs_N_DeBuffs[2] > 10)
			{
				damage += Random.Range(1, 5);
			}
			manager.instance.health_change_Player_ServerRpc(OwnerClientId, damage, 0);
		}
	}
	public void fear_logic()
	{
	}
}
