/*
 * Spins the object around its Y axis at rotationSpeed degrees per second.
 */
using UnityEngine;

public class circus_dog : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        transform.Rotate(0, rotationSpeed * Time.deltaTime, 0);
    }
    public float rotationSpeed = 90.0f;
}
