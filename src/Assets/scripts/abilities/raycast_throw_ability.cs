/*
 * Casts rays from the camera straight forward up to range, raycastPerActivation times, using the
 * same -32 mask as the projectile ability.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Ability_Creation/raycast_throw_ability", order = 1)]
public class raycast_throw_ability : ability
{
    [Header("Settings")]
    public float range = 200f;
    public int raycastPerActivation = 1;
    public int spread;

    public override void Activate(Vector3 ref_, Transform camera_ref_, ulong playerID)
    {


        // A count of zero or less casts no ray.
        for (int i = 0; i < raycastPerActivation; i++)
        {
            RaycastHit hit;
            Physics.Raycast(camera_ref_.position, camera_ref_.forward, out hit, range, -32);
        }
    }
}
