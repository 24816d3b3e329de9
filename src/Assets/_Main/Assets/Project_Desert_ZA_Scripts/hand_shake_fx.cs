/*
 * Sways the object with camera input. Each frame, the look delta scaled by sway_Multiplier sets a
 * pitch and yaw target that the local rotation eases toward, while the local position drifts back
 * to its starting point. move_down and move_back snap the position away, and Update pulls it home.
 */
using UnityEngine;

using UnityEngine.InputSystem;

public class hand_shake_fx : MonoBehaviour
{
    [Header("Sway Settings")]
    public float smooth = 8f;
    public float sway_Multiplier = 2f;

    private Vector3 defaultPos;

    private Input_ac_manager input_ac_t;

    // Start is called before the first frame update
    void Start()
    {
        defaultPos = transform.localPosition;
    }

    private void Awake()
    {
        input_ac_t = new Input_ac_manager();
        input_ac_t.Enable();
        
    }

    void Update()
    {
        Vector2 i_delta = input_ac_t.Player.camera.ReadValue<Vector2>();
        float x = i_delta.x * sway_Multiplier;
        Quaternion xq = Quaternion.AngleAxis(-(i_delta.y * sway_Multiplier), Vector3.right);
        Quaternion yq = Quaternion.AngleAxis(x, Vector3.up);
        Quaternion targetRotation = xq * yq;

        // The blend factor is smooth * deltaTime, e.g. 8 × 0.016 ≈ 0.13 of the remaining gap per
        // frame at 60 fps.
        transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRotation, smooth * Time.deltaTime);

        // The fixed 0.0075 factor is not scaled by time, so the return to defaultPos is quicker at
        // higher frame rates.
        transform.localPosition = Vector3.Lerp(transform.localPosition, defaultPos, 0.0075f);
    }



    public void move_down()
    {
        transform.localPosition = new Vector3(0f,-1.6f,-0.0f);
    }

    public void move_back()
    {
        transform.localPosition = new Vector3(0f,-1.7f,-0.25f);
    }
}
