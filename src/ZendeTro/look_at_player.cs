/*
 * Turns this object every frame to face the local player's object, rotated 90 degrees about the
 * vertical axis, and picks up that target once the local client's player object exists.
 */
using Unity.Netcode;
using UnityEngine;

public class look_at_player : MonoBehaviour
{
    private GameObject target;

    // Update is called once per frame
    void Update()
    {
        if (target != null)
        {
            Quaternion currentRot = Quaternion.LookRotation(target.transform.position - transform.position, new Vector3(0, 1, 0));
            transform.rotation = currentRot * Quaternion.Euler(0, 90, 0);
        }
        else
        {
            if(NetworkManager.Singleton.LocalClient.PlayerObject != null)
            {
                target = NetworkManager.Singleton.LocalClient.PlayerObject.gameObject;
            }
        }
    }
}
