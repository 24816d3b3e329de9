/*
 * Drives a falling slam ability. The object lifts itself by falling_height on creation, the server
 * pushes it down with an impulse, and the first collision freezes it and plays the slam effect and
 * sound. If that hit is a farming area, the server credits the area's whole capacity to the
 * creator's client as bones and asks the area to remove that capacity.
 */
using Unity.Netcode;
using UnityEngine;

public class falling_attack_ability : NetworkBehaviour
{
    /// <summary>
    /// Client id of the player credited with farm rewards; the RPC compares it with the local
    /// client id.
    /// </summary>
    public ulong creator_of_ab;

    [Header("Settings")]
    public float falling_height = 50f;
    public float falling_force = 16f;
    [Header("SFX")]
    public AudioSource audio_source;
    public AudioClip slam_sfx;

    [Header("VFX")]
    public GameObject slam_vfx;

    private bool hasCollided;
    private void Awake()
    {
        // Awake runs before Start, so the object is raised (50 units by default) before any force
        // is applied.
        float y = transform.position.y;
        y += falling_height;
        transform.position = new Vector3(transform.position.x, y, transform.position.z);
    }
    private void Start()
    {
        if (!IsServer)
        {
            return;
        }

        GetComponent<Rigidbody>().AddForce(-transform.up * falling_force, ForceMode.Impulse);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only the first contact counts.
        if (hasCollided)
        {
            return;
        }

        GetComponent<Rigidbody>().isKinematic = true;
        slam_vfx.SetActive(true);

        audio_source.clip = slam_sfx;
        audio_source.Play();

        if (IsServer && collision.transform.GetComponent<farming_area_script>() != null)
        {
            farming_area_script f_ref = collision.transform.GetComponent<farming_area_script>();
            // The reward is sent before the removal request, both using the capacity read at
            // impact.
            ab_farm_reward_ClientRpc(creator_of_ab, f_ref.capacity.Value);
            f_ref.call_remove_capacity_ServerRpc(f_ref.capacity.Value);
        }

        hasCollided = true;
    }

    [ClientRpc]
    public void ab_farm_reward_ClientRpc(ulong creator_of_ab_, int amount)
    {
        // Every client receives this RPC, but only the creator's client adds the amount to its own
        // saved bones.
        if(creator_of_ab_ == NetworkManager.Singleton.LocalClientId) {
            save_manager.instance.local_data.player_bones += amount;
        }
    }

}
