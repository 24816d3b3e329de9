using UnityEngine;
using Unity.Netcode;


public class spawn_points_init : MonoBehaviour
{

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        

    }
}
