/*
 * Plays the sfx_list clip at index clip_ID, which must be in range, as a one-shot on this object's
 * AudioSource, which is fetched in Awake.
 */
using UnityEngine;

public class animation_sfx_player : MonoBehaviour
{
    private AudioSource sfx_source;
    [Header("Setup")]
    public AudioClip[] sfx_list;

    private void Awake()
    {
        sfx_source = GetComponent<AudioSource>();
    }

    public void play_sfx(int clip_ID)
    {
        sfx_source.PlayOneShot(sfx_list[clip_ID]);
    }
}
