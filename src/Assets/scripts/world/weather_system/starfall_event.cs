/*
 * On the server only, while the weather cycle's starfall flag is on, this drops one networked star
 * above each connected player, then waits before the next wave. The star_spawn_delay_check flag
 * stops Update from starting overlapping waves.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class starfall_event : NetworkBehaviour
{

    [Header("Setup")]
    public GameObject starfall_star_obj;

    public float falling_height = 750.0f;
    private bool star_spawn_delay_check;
  

    void Update()
    {
        if (!IsServer)
        {
            return;
        }

        if (weather_cycle.instance.iS_starfall_event.Value == true)
        {
            if (star_spawn_delay_check == false)
            {
                StartCoroutine(spawn_stars_sequence());
            }
            
        }
    }
    IEnumerator spawn_stars_sequence()
    {
        // Setting the flag before the first yield blocks Update from starting a second coroutine
        // in the next frame.
        star_spawn_delay_check = true;
        int max_player_amount = NetworkManager.Singleton.ConnectedClients.Count;

        for (int i = 0; i < max_player_amount; i++)
        {
            Vector3 temp_starfall_objSpawnPose = NetworkManager.Singleton.ConnectedClientsList[i].PlayerObject.transform.position;
            // The spawn point is the player's position raised by falling_height, so a player at y
            // 10 gets a star at y 760.
            Vector3 temp_pose = new Vector3(temp_starfall_objSpawnPose.x, temp_starfall_objSpawnPose.y += falling_height, temp_starfall_objSpawnPose.z);

            GameObject spawned_star_obj = Instantiate(starfall_star_obj, temp_pose, Quaternion.identity);
            // The target is assigned before Spawn so that the star's server-side OnNetworkSpawn
            // can read it and publish its id.
            spawned_star_obj.GetComponent<starfall_star_logic>().currentTarget = NetworkManager.Singleton.ConnectedClientsList[i].PlayerObject.gameObject;
            spawned_star_obj.GetComponent<NetworkObject>().Spawn(false);
      
        }

        // With integer bounds, Random.Range picks a whole number of seconds from 1 to 4.
        yield return new WaitForSeconds(Random.Range(1, 5));

        star_spawn_delay_check = false;
       

    }
}
