/*
 * Loads, applies and saves player settings held in sliders. Start checks a first-load flag in
 * PlayerPrefs: on later runs the saved values are copied into the sliders, while on the first run
 * the sliders keep their scene values. Either way each change method then runs, pushing values to
 * the local player's camera and to the audio mixer and writing them back to PlayerPrefs, so every
 * key exists after the first run.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;


public class settings_manager : MonoBehaviour
{
    [Header("GamePlay")]
    public Slider fov_slider;
    [Header("Control")]
    public Slider sens_slider;
    [Header("Audio")]
    public AudioMixer mixer;
    public Slider master_slider;
    public Slider sfx_slider;
    public Slider music_slider;

    void Start()
    {
        if (PlayerPrefs.HasKey("hasFirstLoad"))
        {
            load_settings(true);
        }
        else
        {
            PlayerPrefs.SetString("hasFirstLoad", "true");
            load_settings(false);
        }
    }
    private void load_settings(bool withLoad)
    {
        if (withLoad)
        {
            fov_slider.value = PlayerPrefs.GetFloat("fov_value");
            sens_slider.value = PlayerPrefs.GetFloat("sens_value");
            master_slider.value = PlayerPrefs.GetFloat("master_value");
            sfx_slider.value = PlayerPrefs.GetFloat("sfx_value");
            music_slider.value = PlayerPrefs.GetFloat("music_value");
        }
        change_fov();
        change_sens();

        change_volume(0);
        change_volume(1);
        change_volume(2);
    }
    public void change_fov()
    {
        // Without a spawned local player only the preference is stored, not applied to the camera.
        if (NetworkManager.Singleton.LocalClient.PlayerObject != null)
        {
            NetworkManager.Singleton.LocalClient.PlayerObject.GetComponent<player_action_manager>().camera_ref.fieldOfView = fov_slider.value;
        }

        PlayerPrefs.SetFloat("fov_value", fov_slider.value);
    }
    public void change_sens()
    {
        if (NetworkManager.Singleton.LocalClient.PlayerObject != null)
        {
            NetworkManager.Singleton.LocalClient.PlayerObject.GetComponent<player_action_manager>().camera_rig_ref.GetComponent<player_camera_movement>().mouse_Sens = sens_slider.value;
        }

        PlayerPrefs.SetFloat("sens_value", sens_slider.value);
    }
    /// <summary>
    /// type selects the channel: 0 master, 1 sfx, 2 music; any other value does nothing.
    /// </summary>
    public void change_volume(int type)
    {
        if (type == 0)
        {
            // Converts the linear slider value to decibels: 1 gives 0 dB, 0.5 about -6 dB, 0.1
            // gives -20 dB.
            mixer.SetFloat("Master", Mathf.Log10(master_slider.value) * 20);
            PlayerPrefs.SetFloat("master_value", master_slider.value);
        }
        if (type == 1)
        {
            mixer.SetFloat("sfx", Mathf.Log10(sfx_slider.value) * 20);
            PlayerPrefs.SetFloat("sfx_value", sfx_slider.value);

        }
        if (type == 2)
        {
            mixer.SetFloat("music", Mathf.Log10(music_slider.value) * 20);
            PlayerPrefs.SetFloat("music_value", music_slider.value);

        }

    }
}
