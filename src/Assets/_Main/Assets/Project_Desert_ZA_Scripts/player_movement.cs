/*
 * Networked first-person movement on a CharacterController, run only by the owning client. On the
 * ground, input moves the body at p_speed, and holding jump re-jumps whenever grounded if
 * iSautoHop is set. In the air, input steers the stored horizontal velocity through an
 * acceleration step capped at max_speed_limit. Gravity and that velocity are applied every frame
 * after the input move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;
using Unity.Services.Authentication;

using Unity.Services.Core;

using UnityEngine.InputSystem;

public class player_movement : NetworkBehaviour
{
    [Header("Settings")]
    public float walking_Speed = 8f;
    public float max_speed_limit = 16f;
    public float air_acceleration = 14f;
    
    public float jump_Height = 1.5f;
    [HideInInspector]
    public CharacterController controller;
    
    private Input_ac_manager input_ac_t;

    public bool iSautoHop = true;
    public bool iSheadBob = true;

    [Header("Setup")]
    public Transform ground_Check;
    /// <summary>
    /// Bits 0 to 4, value 31, so the ground check sees layers 0 through 4.
    /// </summary>
    public LayerMask ground_Mask = (1 << 0) | (1 << 1) | (1 << 2) | (1 << 3) | (1 << 4);

    [Header("VFX")]
    public AudioClip woosh_air;
    public GameObject speed_fx;
    public GameObject air_sfx;

    [Header("Debug")]
    public float p_speed;
    float gravity = -9.81f;
    Vector3 velocity;
    public bool iS_grounded;
    bool is_Mid_Air;

    bool queueJump;

    [Header("Other")]
    public bool isFrozen;

    void Awake()
    {
        input_ac_t = new Input_ac_manager();
        input_ac_t.Enable();
        input_ac_t.Player.jump.performed += Input_onJumpStart;
        input_ac_t.Player.jump.canceled += Input_onJumpEnd;
    }

    public override void OnDestroy()
    {
        input_ac_t.Disable();
        base.OnDestroy();
    }

    float x_;
    float z_;

    bool isJumpHeld;
    void Input_onJumpStart(InputAction.CallbackContext ctx)
    {
        isJumpHeld = true;
    }

    void Input_onJumpEnd(InputAction.CallbackContext ctx)
    {
        isJumpHeld = false;
    }
    //Jump Fix End



    private void jump_logic(bool hadJumped)
    {
        if (isFrozen)
            return;
        if (iS_grounded || ((hadJumped == true) && !isFrozen))
        {

            if (!hadJumped && !iSautoHop)
                return;

            // Launch speed that peaks at jump_Height under gravity: sqrt(1.5 * 2 * 9.81) ≈ 5.42
            // with the defaults.
            velocity.y = Mathf.Sqrt(jump_Height * -2f * gravity);
            is_Mid_Air = true;

            play_SFX.instance.play_sfx(woosh_air);

            if (hadJumped == true)
            {
                queueJump = false;
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        controller = GetComponent<CharacterController>();

        //if is owner is true move, else go!
        if (IsOwner)
        {
            // The owner registers its camera and movement scripts on manager and moves to a random
            // spawn point; int Random.Range excludes Count, so the index stays below it.
            manager.instance.player_camera_mov_ref = GetComponent<player_action_manager>().camera_rig_ref.GetComponent<player_camera_movement>();
            manager.instance.player_mov_script_ref = this;
            //once connected move to random spawn position

            transform.position = manager.instance.spawn_points[UnityEngine.Random.Range(0, manager.instance.spawn_points.Count)].position;
        }

        else if (!IsOwner == true)
        {
            //NOT THE OWNER, BLOCK CAMERA!!!!!
            GetComponent<player_action_manager>().camera_ref.GetComponent<Camera>().enabled = false;
            // Other players' cameras and look scripts are disabled, so only the owner's view
            // renders.
            GetComponent<player_action_manager>().camera_rig_ref.GetComponent<player_camera_movement>().enabled= false;
        }

        p_speed = walking_Speed;
    }

    // Update is called once per frame
    void Update()
    {
        if (!IsOwner)
            return;
        
        move_logic();
        vfx_routines();
    }

    void vfx_routines()
    {
        // Effects show only above walking_Speed + 4, which is over 12 with the default 8.
        if (p_speed > walking_Speed + 4f)
        {
            speed_fx.SetActive(true);
            air_sfx.SetActive(true);
        }
        else
        {
            speed_fx.SetActive(false);
            air_sfx.SetActive(false);
        }
    }


    void move_logic()
    {
        
        //grounded-check
        iS_grounded = Physics.CheckSphere(ground_Check.position, 0.2f, ground_Mask);


        // A small downward speed keeps the controller pressed to the ground instead of gravity
        // piling up while standing.
        if (iS_grounded && velocity.y < 0f)
        {
            velocity.y = -2f;
        }

        Vector2 i_delta = input_ac_t.Player.movement.ReadValue<Vector2>();
         x_ = i_delta.x; //tweek randomalier
         z_= i_delta.y;

        Vector3 move = transform.right * x_ + transform.forward * z_;

        Physics.SyncTransforms();
        
        if (!isFrozen)
        {
            if (iS_grounded)
            {
                //Ground movement
                if (isJumpHeld)
                {
                    
                    jump_logic(false);
                }
                else
                {
                    // Without jump held, landing drops the air momentum in x and z; holding jump
                    // keeps it, so hops carry speed.
                    p_speed = walking_Speed;
                    velocity.x = 0;
                    velocity.z = 0;                    
                }
                controller.Move(move * p_speed * Time.deltaTime);
            }
            else
            {
                //Air movement
                AirMove(move);
            }
        }


        // Gravity and the stored velocity are applied even when frozen, so a frozen player still
        // falls.
        velocity.y += gravity * Time.deltaTime;
        controller.Move(velocity * Time.deltaTime);


            
        
        

    }



    public void add_Force_direction_public(bool state, int dir, float force, float time)
    {
        StartCoroutine(addForce_onDirection(state, dir, force, time));
    }


    /// <summary>
    /// state false pushes along forward and true along right, and dir sets the sign (-1 is
    /// backward). The push adds force units per second for time seconds on top of normal movement.
    /// </summary>
    public IEnumerator addForce_onDirection(bool state, int dir, float force, float time)
    {
        float startTime = Time.time;
        Vector3 moveDirection = Vector3.zero;
        while ((startTime + time) > Time.time)
        {
            if (state == false)
            {
                moveDirection = transform.forward * force * dir;
            }

            else if (state == true)
            {
                moveDirection = transform.right * force * dir;
            }
            controller.Move(moveDirection * Time.deltaTime);
            yield return null;
        }
    }



    

    private void AirMove(Vector3 move)
    {
        Vector3 wishDir = move.normalized;
        // wishSpeed is the input length times air_acceleration, 14 for unit-length input by
        // default; with no input it is 0 and Accelerate returns at once.
        float wishSpeed = move.magnitude * air_acceleration;

        Accelerate(wishDir, wishSpeed, air_acceleration);

        // Clamp horizontal speed
        float horizontal_speed = new Vector3(velocity.x, 0, velocity.z).magnitude;

        // Scales x and z together, so direction is kept: (12, 12) has speed 16.97 and becomes
        // about (11.31, 11.31).
        if (horizontal_speed > max_speed_limit)
        {
            velocity.x *= max_speed_limit / horizontal_speed;
            velocity.z *= max_speed_limit / horizontal_speed;
        }
    }

    private void Accelerate(Vector3 wishDir, float wishSpeed, float accel)
    {
        // Only the velocity part along wishDir counts, so steering sideways to the current motion
        // meets little resistance and can add speed up to the clamp in AirMove.
        float currentSpeed = Vector3.Dot(velocity, wishDir);
        float addSpeed = wishSpeed - currentSpeed;

        if (addSpeed <= 0)
            return;

        // The gain per frame is accel * deltaTime * wishSpeed, capped at the missing speed: with
        // 14, 14 and 0.02 s that is 3.92, or less if the velocity along wishDir is already near
        // wishSpeed.
        float accelSpeed = accel * Time.deltaTime * wishSpeed;
        if (accelSpeed > addSpeed)
            accelSpeed = addSpeed;

        velocity.x += accelSpeed * wishDir.x;
        velocity.z += accelSpeed * wishDir.z;
    }
}
