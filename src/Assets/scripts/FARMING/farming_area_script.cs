/*
 * Networked field whose capacity only the server changes. The server starts it full and adds
 * amount_per_fill after a two-second wait while it is below max, and any client can ask for a
 * reduction through the server RPC. Every instance watches the synced value each frame and sinks
 * the model as capacity falls.
 */
using System.Collections;
using Unity.Netcode;
using UnityEngine;
public class farming_area_script : NetworkBehaviour
{
    public enum states { normal, burned, glitched }

    [Header("Statistics")]
    public int farming_land_ID;
    public int farming_land_type;
    public float time_before_fill;
    public int amount_per_fill;
    public int max_Capacity;
    public int farming_yield_from_field;
    public doodle_data[] all_possible_doodles;

    [Header("Setup")]
    public Material[] mat_states;
    public GameObject model_ref;

    public NetworkVariable<int> capacity = new NetworkVariable<int>(0);
    bool isFilling;
    float currentScaleY;
    private float previousCapacity = -1f;

    public override void OnNetworkSpawn()
    {
        currentScaleY = transform.localScale.y;
        if (!IsServer)
        {
            return;
        }
        capacity.Value = max_Capacity;
    }

    void Update()
    {        
        // Because previousCapacity starts at -1, the first frame positions the model for any
        // non-negative capacity.
        if (Mathf.Abs(previousCapacity - capacity.Value) > Mathf.Epsilon)
        {
            float normalizedCapacity = Mathf.InverseLerp(0, max_Capacity, capacity.Value);
            // With a max of 10 and a capacity of 5, the offset is -0.75. An empty field sits at
            // -1.5 and a full one at 0, and InverseLerp clamps values outside that range.
            float yOffset = Mathf.Lerp(-1.5f, 0, normalizedCapacity);
            capacity_scale_change(yOffset);
            previousCapacity = capacity.Value;
        }

        if (!IsServer)
        {
            return;
        }
        
        if (capacity.Value < max_Capacity && !isFilling)
        {
            // isFilling allows only one waiting refill at a time, and the added amount isn't
            // capped at max_Capacity.
            StartCoroutine(call_a_refill());
        }
    }
    void capacity_scale_change(float change)
    {
        Vector3 pos = new Vector3(0, 0, change);
        this.model_ref.transform.localPosition = pos;
    }
    IEnumerator call_a_refill()
    {
        isFilling = true;
        yield return new WaitForSeconds(2f);
        capacity.Value += amount_per_fill;
        isFilling = false;
    }
    //SERVER RPC STUFF
    [ServerRpc(RequireOwnership = false)]
    public void call_remove_capacity_ServerRpc(int amount_to_remove)
    {
        capacity.Value -= amount_to_remove;
    }
}
