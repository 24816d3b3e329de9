/*
 * Moves a star toward one player object and, on its first collision, swaps to the explosion
 * visuals and sound, then asks manager to despawn it. The server receives the target from the
 * spawner and publishes its NetworkObjectId. Clients resolve that id back to the object when they
 * spawn. hasCollided stops both the movement and any repeat explosion.
 */
using Cinemachine;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

public class starfall_star_logic : NetworkBehaviour
{
    [HideInInspector] public GameObject currentTarget;
    public NetworkVariable<ulong> currentTarget_id = new NetworkVariable<ulong>();
    public GameObject dmg_area;

    [Header("Setup")]
    public float t_speed = 0.3f;

    [Header("VFX")]
    public GameObject star_model_obj;
    public GameObject explosion_obj;

    [Header("SFX")]
    public AudioSource audio_source;
    public AudioClip explosion_sfx;

    private bool hasCollided;

  

    public override void OnNetworkSpawn()
    {
        if (IsServer)
        {
            // This sends the target to clients by its network id.
            currentTarget_id.Value = currentTarget.GetComponent<NetworkObject>().NetworkObjectId;
            return;
        }
        // The lookup on a client requires the server to have set currentTarget_id before the spawn
        // reaches that client.
        currentTarget = NetworkManager.Singleton.SpawnManager.SpawnedObjects[currentTarget_id.Value].gameObject;
    }

    private void Start()
    {
        audio_source.pitch = Random.Range(0.8f, 1.2f);
    }

    // Update is called once per frame
    void Update()
    {
        if (hasCollided)
        {
            return;
        }

        // Each frame the star moves at most t_speed units. At 60 frames per second, the default
        // 0.3 covers 18 units a second.
        transform.position = Vector3.MoveTowards(transform.position, currentTarget.transform.position, t_speed);

    }

    private void OnCollisionEnter(Collision collision)
    {
        if (hasCollided)
        {
            return;
        }

        // Making the body kinematic keeps physics from moving the star after impact while the
        // explosion plays.
        GetComponent<Rigidbody>().isKinematic = true;

        audio_source.Stop();
        audio_source.pitch = 1;
        audio_source.clip = explosion_sfx;
        audio_source.Play();

        star_model_obj.SetActive(false);
        explosion_obj.SetActive(true);

        manager.instance.despawn_obj4Server_public_call(NetworkObjectId, 6);

        hasCollided = true;
      
      
        
        

    }

}
