using UnityEngine;

/// <summary>
/// Turns the body toward where the head looks once the head yaw leaves a dead zone of
/// rotationThreshhold degrees either side of forward.
/// </summary>
public class CustomMovementController : MonoBehaviour
{
	public float rotationSpeed;
	public GameObject head;

	//Reference to the characterController
	protected CharacterController Controller = null;

	void Start()
	{
		//Get the CharacterController
		Controller = this.gameObject.GetComponent<CharacterController>();
	}

	#region Public variables
	//The rate in units/s in which the player will speed up
	public float Acceleration = 0.1f;
	//The rate ad which the player will slow down
	public float Damping = 0.3f;
	//The rate at which the player will slow down when strafing or moving backward.
	public float BackAndSideDampen = 0.5f;
	//The force with which the plyer will jump.
	public float JumpForce = 0.3f;
	//How much the player will rotate with the rotation keys.
	public float RotationAmount = 1.5f;
	//How close the player will either rotate to or from the headset. In degrees.
	public float RotationRatchet = 45.0f;
	public bool HmdResetsY = true;
	//Whether or not the player should rotate with the headset
	public bool HmdRotatesY = true;
	//The gravity
	public float GravityModifier = 0.379f;
	//The rotation threshold for the keyboard rotation
	public float rotationThreshhold = 20.0f;
	public bool useProfileData = true; //If this instance reads data from the profile to define height and locomotion
	#endregion

	#region Private variables
	//The amount by which the player will be slowed down. Gets reset on Grounded.
	private float FallSpeed = 0;
	//The scale at which the player will be moved.
	private float MoveScale = 1.0f;
	//The resulting throttle after player input.
	private Vector3 MoveThrottle = Vector3.zero;
	private float MoveScaleMultiplier = 1.0f;
	private float RotationScaleMultiplier = 1.0f;
	private float SimulationRate = 60f;
	private OVRPose? InitialPose;
	private float InitialYRotation = 0.0f;
	private bool SkipMouseRotation;
	private bool HaltUpdateMovement = false;
	private bool prevHatLeft = false;
	private bool prevHatRight = false;
	#endregion



	void Update()
	{
		UpdateMovement();
	}

	/// <summary>
	/// Read the user input and apply it to the local player's transform.
	/// </summary>
	void UpdateMovement()
	{
		// Only the yaw of the body is changed; pitch and roll are carried over from the current
		// rotation.
		Vector3 euler = base.transform.rotation.eulerAngles;
		
		// Local yaw of the head is in 0..360, so a look to the left shows up as values just below
		// 360.
		float y = head.transform.localRotation.eulerAngles.y;

		// Left turn zone runs from 270 up to 360 minus the threshold; beyond 90 degrees either way
		// nothing turns.
		if (y < (360.0f - rotationThreshhold) && y > 270.0f)
		{
			// Speed grows linearly past the dead zone: with threshold 20 and y 320, factor is
			// (340-320)/10 = 2.
			float factor = ((360.0f - rotationThreshhold) - y) / (rotationThreshhold * 0.5f);
			euler.y -= rotationSpeed * Time.deltaTime * factor;
		}
		else if (y > rotationThreshhold && y < 90.0f)
		{
			// With threshold 20 and y 40, factor is (40-20)/10 = 2, turning right at twice
			// rotationSpeed.
			float factor = (y - rotationThreshhold) / (rotationThreshhold * 0.5f);
			euler.y += rotationSpeed * Time.deltaTime * factor;
		}

		base.transform.rotation = Quaternion.Euler(euler);


	}
}
