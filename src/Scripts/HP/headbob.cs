using UnityEngine;

public class headbob : MonoBehaviour
{
	[Header("Setup")]
	public float walkBobSpeed = 10f;       // Speed of head-bob during walk

	public float walkBobAmount = 0.05f;    // Max amplitude of bobbing during walk

	public float tiltAmount = 2f;          // Rotation in degrees when strafing

	public float bobLerpSpeed = 5f;       // Smoothness when blending back

	private Input_ac_manager input_ac_t;
	public player_movement p_mov;

	// Base Positions
	private float defaultYPos;
	private float bobTimer;

	// Input tracking for strafing tilt
	private float x_;
	private float z_;

    void Awake()
    {
		input_ac_t = new Input_ac_manager();
		input_ac_t.Enable();
	}
	void OnDestroy()
	{
		input_ac_t.Disable();
	}
    // Use this for initialization
    void Start()
	{
		defaultYPos = transform.localPosition.y;
	}

	void Update()
	{
		Vector2 input_p = input_ac_t.Player.movement.ReadValue<Vector2>();
		x_ = input_p.x;
		z_ = input_p.y;


		// ---------------- Walk Bobbing ----------------
		if ((x_ != 0 || z_ != 0) && p_mov.iS_grounded)
		{
			bobTimer += Time.deltaTime * walkBobSpeed;
			float newY = defaultYPos + Mathf.Sin(bobTimer) * walkBobAmount;
			// Side sway scales with horizontal input, so moving straight forward only bobs
			// vertically.
			float newX = Mathf.Sin(bobTimer) * walkBobAmount * x_;

			transform.localPosition = new Vector3(newX, newY, transform.localPosition.z);
		}
		else
		{
			// The timer resets so the next step starts at sin(0), with no jump in height.
			bobTimer = 0;
			transform.localPosition = new Vector3(transform.localPosition.x, defaultYPos, transform.localPosition.z);
		}

		// ---------------- Strafing Tilt ----------------
		float targetTilt = -x_ * tiltAmount;
		Quaternion targetRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y, targetTilt);

		// The deltaTime factor eases toward the target each frame rather than over a fixed
		// duration.
		transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRotation, Time.deltaTime * bobLerpSpeed);
	}
}
