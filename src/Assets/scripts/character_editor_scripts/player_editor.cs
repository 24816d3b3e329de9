/*
 * Applies character editor dropdown choices to the preview model. Each handler takes the picked
 * index and either shows one hair style, sets the hair material, or swaps the body's skin
 * material.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class player_editor : MonoBehaviour
{
    [Header("View")]
    public SkinnedMeshRenderer body_renderer;
    public MeshRenderer[] hair_renderers;
    public GameObject[] hair_styles;
    public Material[] hair_colors, skin_tones;

    [Header("Setup")]
    public TMP_Dropdown hair_style_opt;
    public TMP_Dropdown hair_color_opt, skin_tone_opt;
    // Start is called before the first frame update
    void Start()
    {

    }

    public void OnHairStyleValueChanged(int picked)
    {
        // Hide every style before showing the picked one, so only one stays active; picked must be
        // a valid index.
        for (int i = 0; i < hair_styles.Length; i++)
        {
            hair_styles[i].SetActive(false);
        }
        hair_styles[picked].SetActive(true);
    }

    public void OnHairColorValueChanged(int picked)
    {
        // The loop runs to hair_styles.Length, so hair_renderers needs at least that many entries.
        for (int i = 0; i < hair_styles.Length; i++)
        {
            hair_renderers[i].material = hair_colors[picked];
        }
    }

    public void OnSkinToneValueChanged(int picked)
    {
        for (int i = 0; i < hair_styles.Length; i++)
        {
            // Renderer.materials returns a copy, so the edited array must be assigned back; slot 3
            // takes the skin tone.
            Material[] materials = body_renderer.materials;
            materials[3] = skin_tones[picked];
            body_renderer.materials = materials;
        }
    }
}
