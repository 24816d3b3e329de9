using System.Collections;
using UnityEngine;

public class music_manager : MonoBehaviour
{
    public static music_manager instance;

    private AudioSource volume_master;


    [Header("Music Tracks")]
    public AudioClip[] music_;
    public bool isCombat;

    private void Awake()
    {
        volume_master = GetComponent<AudioSource>();
        instance = this;

        switch_track(0);
    }

    public void Update()
    {
        // Gradually adjust the pitch based on combat state
        if (isCombat)
        {
            volume_master.pitch = Mathf.Lerp(volume_master.pitch, 1.2f, 2 * Time.deltaTime);
        }
        else
        {
            volume_master.pitch = Mathf.Lerp(volume_master.pitch, 0.7f , 2 * Time.deltaTime);
        }
    }
    public void switch_track(int track_to_change_to)
    {
        StartCoroutine(transition(track_to_change_to));
    }

    private IEnumerator transition(int trackToChangeTo)
    {
        float fadeOutDuration = 2.0f; // Adjust the duration as needed
        float fadeTimer = 0f;

        while (fadeTimer < fadeOutDuration)
        {
            // Decrease the volume over time
            volume_master.volume = Mathf.Lerp(volume_master.volume, 0f, fadeTimer / fadeOutDuration);
            fadeTimer += Time.deltaTime;
            yield return null;
        }

        // Ensure the volume is completely faded out
        volume_master.volume = 0f;
        volume_master.Stop();

        // Wait for a short duration before switching the track
        yield return new WaitForSeconds(0.1f); // Adjust the wait time as needed

        // Switch the track and play it
        volume_master.clip = music_[trackToChangeTo];
        yield return null; // Wait for the frame to ensure smooth transition
        volume_master.Play();

        // Fade in the new track
        float fadeInDuration = 2.0f; // Adjust the duration as needed
        fadeTimer = 0f;

        while (fadeTimer < fadeInDuration)
        {
            // Increase the volume over time
            volume_master.volume = Mathf.Lerp(volume_master.volume, 1f, fadeTimer / fadeInDuration);
            fadeTimer += Time.deltaTime;
            yield return null;
        }

        // Ensure the volume is completely faded in
        volume_master.volume = 1f;
    }
}
