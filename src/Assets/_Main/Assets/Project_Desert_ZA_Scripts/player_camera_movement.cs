/*
 * Mouse look for a first-person rig. Each frame the look input is scaled by sensitivity and frame
 * time; pitch is clamped to ±90° and applied to this transform, and yaw turns char_body. The
 * cursor starts locked, and the unlockMouse action or change_mouse_lockstate switches it. isFrozen
 * stops all turning.
 */
using Unity.Netcode;
using UnityEngine;

using UnityEngine.InputSystem;

public class player_camera_movement : MonoBehaviour
{
    private Input_ac_manager input_ac_t;
    [Header("Settings")]
    public float mouse_Sens = 10f;
    public float smoothTime = 5f; //ONLY ON TAB
    private float mouseX, mouseY, xRot, yRot;

    [Header("Assign")]
    public Transform char_body; //assign in inspector

    public bool smooth;
    public bool blockX;

    [Header("Other")]
    public bool isFrozen;
    public bool mouseLocked = false;
    void Awake()
    {
        input_ac_t = new Input_ac_manager();
        input_ac_t.Enable();
        input_ac_t.Player.unlockMouse.performed += Input_onMouseUnlock;
        
    }

    void OnDestroy()
    {
        input_ac_t.Disable();
    }


    // Start is called before the first frame update
    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        mouseLocked = true;
    }

    private void Input_onMouseUnlock(InputAction.CallbackContext obj)
    {
        // Passes 0, so each press toggles the cursor between locked and unlocked.
        change_mouse_lockstate(0);
    }

    //cursers
    public void change_mouse_lockstate(int c_state)
    {
        //== 0 just switch state
        //== 1 unlock
        //== 2 lock

        if (mouseLocked == true && c_state != 2 || c_state == 1)
        {
            //unlock
            Cursor.lockState = CursorLockMode.None;
            mouseLocked = false;
        }
        else if (mouseLocked == false || c_state == 2)
        {
            // Reached when c_state is 2, or when it is 0 and the cursor was unlocked; 1 always
            // takes the unlock branch above.
            Cursor.lockState = CursorLockMode.Locked;
            mouseLocked = true; 
        }
    }



    void Update()
    {
        if (isFrozen)
            return;

        move_logic();
    }




//==================MOVE_LOGIC
    void move_logic()
    {

        Vector2 i_delta = input_ac_t.Player.camera.ReadValue<Vector2>();

        mouseX = i_delta.x * mouse_Sens * Time.deltaTime;
        mouseY = i_delta.y * mouse_Sens * Time.deltaTime;

        xRot -= mouseY;
        // Pitch accumulates across frames and stops at straight up or down, while yaw below is
        // unbounded.
        xRot = Mathf.Clamp(xRot, -90, 90);

        yRot += mouseX;

        Quaternion targetRotationX = Quaternion.Euler(xRot, 0, 0);
        Quaternion targetRotationY = Quaternion.Euler(0, yRot, 0);

        if (smooth)
        {
            // The Slerp factor smoothTime * deltaTime is a per-frame fraction, about 0.08 at 5 and
            // 60 fps, so the view eases toward the target; blockX is not checked here, so the body
            // always turns.
            transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRotationX, smoothTime * Time.deltaTime);

            char_body.localRotation = Quaternion.Slerp(char_body.localRotation, targetRotationY, smoothTime * Time.deltaTime);
        }

        else
        {
            transform.localRotation = targetRotationX;
            if(blockX == false)
            {
                char_body.localRotation = targetRotationY;
            }
        }


        //make the body follow too!!! IMPORTAANT!!!!
        //coded in!!!!
    }
}
