/*
 * Scene-wide sound effect player: Awake caches the AudioSource and publishes this as instance for
 * one-shot clip playback.
 */
using UnityEngine;

public class play_SFX : MonoBehaviour
{


    private AudioSource sfx_source;
    public static play_SFX instance;
    private void Awake()
    {
        sfx_source = GetComponent<AudioSource>();
        instance = this;
    }
    public void play_sfx(AudioClip clip)
    {
        sfx_source.PlayOneShot(clip);
    }
}
