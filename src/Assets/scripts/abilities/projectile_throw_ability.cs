/*
 * Spawns a projectile at the spawn point with the camera's rotation, destroys it after 12 seconds,
 * and throws it with an impulse toward whatever the camera is aiming at.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Ability_Creation/projectile_throw_ability", order = 1)]
public class projectile_throw_ability : ability
{
    [Header("Settings")]
    public float throw_force;
    public float throw_up_force;
    public GameObject projectile;
    
    public override void Activate(Vector3 ref_, Transform camera_ref_, ulong playerID)
    {
        GameObject st_throw = Instantiate(projectile, ref_, camera_ref_.rotation);
        Destroy(st_throw, 12f);

        Vector3 dir_ = camera_ref_.transform.forward;

        RaycastHit hit;
        // The mask -32 leaves out layers 0 to 4. On a hit within 500 units, aim from the spawn
        // point to the hit point; otherwise keep the camera's forward direction.
        if (Physics.Raycast(camera_ref_.position, camera_ref_.forward, out hit, 500f, -32))
        {
            dir_ = (hit.point - ref_).normalized;
        }

        Vector3 throw_dir = dir_ * throw_force + st_throw.transform.up * throw_up_force;

        st_throw.GetComponent<Rigidbody>().AddForce(throw_dir, ForceMode.Impulse);

    }
}
