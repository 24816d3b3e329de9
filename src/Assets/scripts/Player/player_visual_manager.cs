/*
 * Shows or hides the player model and name label by ownership and shares the owner's username over
 * the network. It also swaps tool materials and the doodle icon from save data, and each owner
 * frame sets the walk and jump animator flags from movement.
 */
using TMPro;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class player_visual_manager : NetworkBehaviour
{
	/// <summary>
	/// Owner-written name, limited to FixedString32Bytes; remote copies read it once in
	/// DelayedStart, 2 seconds after Start.
	/// </summary>
	public NetworkVariable<FixedString32Bytes> username_player_net = new NetworkVariable<FixedString32Bytes>("", NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
	[Header("Setup")]
	public SkinnedMeshRenderer body;
	public GameObject[] accesories;
	public TMP_Text username_;
	[Header("Tool Setup")]
	public MeshFilter tool_mesh_filter;
	public MeshRenderer tool_mesh_renderer;
	public Material[] all_tool_mats;
	public Image doodle_image;
	[Header("Refs")]
	public Animator animator;
	[Header("Values")]
	public string walk_anim = "walk";
	public string jump_anim = "jump";
	private player_movement p_mov;
	private Vector3 current_pos;
	private void Start()
	{
		p_mov = GetComponent<player_movement>();
		Invoke("DelayedStart", 2f);
		// The owner hides its own body, accessories and name label; remote copies show them.
		if (IsOwner)
		{
			body.enabled = false;
			for (int i = 0; i < accesories.Length; i++)
			{
				accesories[i].SetActive(false);
			}
			username_.text = "";
			username_player_net.Value = new FixedString32Bytes(manager.instance.playerUsername);
		}
		else if (!IsOwner)
		{
			body.enabled = true;
			for (int j = 0; j < accesories.Length; j++)
			{
				accesories[j].SetActive(true);
			}
		}
	}
	private void DelayedStart()
	{
		if (!IsOwner)
		{
			username_.text = username_player_net.Value.ToString();
		}
	}
	public void call_tool_display_refresh()
	{
		// Slot 0 gets the head material and slot 1 the handle material, both indexed by saved tool
		// ids.
		tool_mesh_renderer.materials = new Material[2]
		{
			all_tool_mats[save_manager.instance.local_data.tool_head],
			all_tool_mats[save_manager.instance.local_data.tool_handle]
		};
		doodle_image.sprite = containers_manager.instance.doodle_data[save_manager.instance.local_data.tool_doodle].doodle_Icon;
	}
	private void Update()
	{
		if (IsOwner)
		{
			if (p_mov.iS_grounded)
			{
				// Walking means grounded and moved since last frame; current_pos is stored at the
				// end of each owner frame for this test.
				if (current_pos != transform.position)
				{
					animator.SetBool(walk_anim, value: true);
				}
				else
				{
					animator.SetBool(walk_anim, value: false);
				}
				animator.SetBool(jump_anim, value: false);
			}
			else
			{
				animator.SetBool(jump_anim, value: true);
				animator.SetBool(walk_anim, value: false);
			}
			current_pos = transform.position;
		}
	}
}
