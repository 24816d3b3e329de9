/*
 * Freezes the projectile's body on any collision and, when it hits an entity_ai, asks the server
 * for a health change and removes itself.
 */
using UnityEngine;

public class projectile_logic : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        GetComponent<Rigidbody>().isKinematic = true;

        

        if (collision.transform.GetComponent<entity_ai>() != null)
        {
            manager.instance.health_change_basic_entity_ServerRpc(collision.transform.GetComponent<Unity.Netcode.NetworkObject>().NetworkObjectId, 100,0);
            Destroy(gameObject);
        }
       
    }
}
