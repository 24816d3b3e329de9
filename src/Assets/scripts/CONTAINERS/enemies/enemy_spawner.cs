/*
 * Spawns enemies on the server only, one at a time after a fixed delay, at random points inside a
 * rectangle around the spawner. After every till_boss + 1 regular spawns it also spawns the next
 * enemy index as a mini-boss. It pauses while howManySpawned is at or above maxSpawn.
 */
using Unity.Netcode;
using UnityEngine;

public class enemy_spawner : NetworkBehaviour
{
    public int enemy_obj;
    int countForMiniBoss;

    [Header("Stats")]
    public int timer_before_spawn = 25;
    public int maxSpawn = 12;
    public int till_boss = 11;
    public int Min_x = -10;
    public int Max_x = 10;
    public int Min_z = -10;
    public int Max_z = 10;

    public bool debug_;

    [HideInInspector]
    public int howManySpawned;
    private void OnDrawGizmos()
    {
        float center_x = this.transform.position.x;
        float center_z = this.transform.position.z;
        // The box is centred on the middle of the Min/Max range. The defaults of -10 to 10 give a
        // 20 by 20 box centred on the spawner.
        Vector3 center = new Vector3(center_x + (Max_x + Min_x) / 2f, this.transform.position.y, center_z + (Max_z + Min_z) / 2f);
        Vector3 size = new Vector3(Max_x - Min_x, 1, Max_z - Min_z);

        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(center, size);
    }
    public override void OnNetworkSpawn()
    {
        if (!IsServer)
        {
            return;
        }
        StartCoroutine(spawner_cycle());
    }

    System.Collections.IEnumerator spawner_cycle()
    {
        yield return new WaitForSeconds(timer_before_spawn);
        // Both bounds are offsets added to the spawner's own position, so moving the spawner moves
        // the area with it.
        Vector3 spawn_pos = new Vector3(Random.Range(transform.position.x + Max_x, transform.position.x + Min_x), transform.position.y, Random.Range(transform.position.z + Max_z, transform.position.z + Min_z));
        manager.instance.spawn_enemy(enemy_obj, spawn_pos, this);
        countForMiniBoss++;
        howManySpawned++;

        // With till_boss = 11, the counter passes it on the 12th regular spawn, so the mini-boss
        // comes with every 12th enemy. The mini-boss does not add to howManySpawned.
        if (countForMiniBoss > till_boss)
        {
            manager.instance.spawn_enemy(enemy_obj + 1, spawn_pos, this);
            countForMiniBoss = 0;
        }
        // Blocks here until something lowers howManySpawned below maxSpawn. The cycle then
        // restarts as a new coroutine, with the full delay again.
        yield return new WaitUntil(() => howManySpawned < maxSpawn);
        StartCoroutine(spawner_cycle());
    }
}
