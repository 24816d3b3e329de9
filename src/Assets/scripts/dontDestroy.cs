/*
 * Keeps its GameObject alive across scene loads from Awake onward.
 */
using UnityEngine;

public class dontDestroy : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
