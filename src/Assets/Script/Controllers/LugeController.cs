/*
 * Drives a four-wheeled physics sled from device tilt or keyboard input while the game controller
 * is in its RUNNING state. It applies brake torque once braking has been held briefly, and maps
 * speed to engine pitch and camera field of view. It ends the run when the sled stays airborne or
 * nearly still for too long. Setup records the start pose and freezes the rigidbody. RunGame
 * unfreezes it and gives the starting push, Reset restores the recorded pose, and GameOver tells
 * gameController and freezes the body again.
 */
using UnityEngine;
using UnityEngine.UI;

public class LugeController : MonoBehaviour {

	public WheelCollider frontLeftWheel, frontRightWheel, rearLefttWheel, rearRightWheel;

	public int maxSteeringAngle;
	public Text speed;
	public Image speedGauge;
	public GameObject mainBody;
	/// <summary>
	/// Captured once in Setup so Reset can return the sled to where the scene placed it.
	/// </summary>
	Vector3 originPosition;
	Quaternion originRotation;

	public MaterialContainer materialContainer;
	public MeshRenderer lugeRenderer;

	public AvatarController avatarController;
	public GameController gameController;

	public float outOfTrackTimeout = 4;
	public float noSpeedTimeout = 3;
	float outOfTrackElapsedTime;
	float noSpeedElapsedTime;
	bool soundPausedWheelNotGrounded;
	/// <summary>
	/// Counts physics steps in which the grounded check fails without pausing audio; past
	/// frameNotGrounedLimit, a playing engine sound is paused and the count restarts at 0.
	/// </summary>
	int frameNotGrouned; 

	int frameNotGrounedLimit = 10;

	/// <summary>
	/// Brake input must accumulate more than 0.2 s of Time.deltaTime before torque is applied;
	/// until then only the brake animation runs.
	/// </summary>
	float brakeDelay = 0.2f;
	float brakeElapsedTime;

	void Start () {
		Setup();
	}

	void Setup () {
		originPosition = transform.position;
		originRotation = transform.rotation;
		
		// The saved luge index must fall within lugeMaterials.
		lugeRenderer.material = materialContainer.lugeMaterials[GameSave.Instance.Luge];

		gameObject.GetComponent<AudioSource>().pitch = 0f;
		// Kinematic keeps physics from moving the sled before RunGame.
		GetComponent<Rigidbody>().isKinematic = true;
	}

	public void Reset () {
		mainBody.GetComponent<Animation>().Stop();
		transform.position = originPosition;
		transform.rotation = originRotation;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		GetComponent<Rigidbody>().isKinematic = true;

		outOfTrackElapsedTime = 0;
		noSpeedElapsedTime = 0;
	}
	  
	public void RunGame () {
		GetComponent<Rigidbody>().isKinematic = false;
		// A single force pushes the sled off; it is applied only on this call.
		GetComponent<Rigidbody>().AddForce(transform.forward * 2000000);
		gameObject.GetComponent<AudioSource>().Play();
		mainBody.GetComponent<Animation>().Play();
	}

	public void FixedUpdate () {
		if(gameController.currentState == GameController.State.RUNNING) {
			float steering = 0;

			// Tilt steering is quadratic with the sign kept: x = -0.5 gives -7.5 degrees and full
			// tilt gives 30, independent of maxSteeringAngle.
			if(SystemInfo.supportsAccelerometer) {
				Vector3 accelTilt = Input.acceleration;

				if(accelTilt.x < 0) {
					steering = -accelTilt.x * accelTilt.x * 30;
				} else {
					steering = accelTilt.x * accelTilt.x * 30;
				}
			} else {
				steering = maxSteeringAngle * Input.GetAxis("Horizontal");
			}

			frontLeftWheel.steerAngle = steering;
			frontRightWheel.steerAngle= steering;

			// Key Handling (checks break)
			float braking = 0;
			
			float brakeSpeed = 15000f;

			// Sets braking to Vertical Input, so that S and Down trigger braking
			braking = Mathf.Abs (Input.GetAxis ("Vertical") * brakeSpeed);
			
			// Exactly one touch in the Began, Moved or Stationary phase forces full braking;
			// Ended, Canceled or multi-touch leave the keyboard value.
			if (Input.touchCount == 1) {
				if (Input.GetTouch (0).phase == TouchPhase.Began) {
					braking = brakeSpeed;
				}
				
				if (Input.GetTouch (0).phase == TouchPhase.Moved) {
					braking = brakeSpeed;
				}
				
				if (Input.GetTouch (0).phase == TouchPhase.Stationary) {
					braking = brakeSpeed;
				}
			}

			// At rest this gives 0.25; at 30 m/s it gives (30 + 10) / 40 = 1. Braking past the
			// delay overrides it with 2.
			float pitch = (gameObject.GetComponent<Rigidbody>().velocity.magnitude + 10) / 40;

			if (braking > 0) {
				brakeElapsedTime += Time.deltaTime;
				avatarController.BrakeAnim();

				if( brakeElapsedTime > brakeDelay) {
					pitch = 2f;
					frontLeftWheel.brakeTorque = braking;
					frontRightWheel.brakeTorque = braking;
					rearLefttWheel.brakeTorque = braking;
					rearRightWheel.brakeTorque = braking;
				}
			} else {
				// Releasing the brake restarts the delay and clears torque on all four wheels.
				brakeElapsedTime = 0;
				avatarController.UnbrakeAnim();
				frontLeftWheel.brakeTorque = 0;
				frontRightWheel.brakeTorque = 0;
				rearLefttWheel.brakeTorque = 0;
				rearRightWheel.brakeTorque = 0;
			}

			gameObject.GetComponent<AudioSource>().pitch = pitch;

			int groundedWheels = CountGroundedWheels();

			if(groundedWheels > 0 && !gameController.ragdoll.activeInHierarchy) {
				// Field of view widens one degree per m/s above 60 and is capped at 90, e.g. 20
				// m/s gives 80 and 35 m/s gives 90.
				float fov = 60 + gameObject.GetComponent<Rigidbody>().velocity.magnitude;

				if(fov > 90) {
					fov = 90;
				}
				Camera.main.fieldOfView = fov;

				// Resumes only a sound that the airborne branch below paused, not one stopped by
				// Pause or GameOver.
				if(soundPausedWheelNotGrounded) {
					gameObject.GetComponent<AudioSource>().Play();
					soundPausedWheelNotGrounded = false;
				}
			} else if (frameNotGrouned > frameNotGrounedLimit && gameObject.GetComponent<AudioSource>().isPlaying) {
				soundPausedWheelNotGrounded = true;
				gameObject.GetComponent<AudioSource>().Pause();
				frameNotGrouned = 0;
			} else {
				frameNotGrouned++;
			}


			// With no wheel touching, airborne time builds up, and beyond outOfTrackTimeout the
			// run ends; any contact resets it.
			if(CountGroundedWheels() == 0) {
				outOfTrackElapsedTime += Time.deltaTime;

				if(outOfTrackElapsedTime > outOfTrackTimeout) {
					GameOver();
				}
			 } else {
				outOfTrackElapsedTime = 0;
			 }


			// Speed below 0.1 m/s for longer than noSpeedTimeout also ends the run.
			if(gameObject.GetComponent<Rigidbody>().velocity.magnitude < 0.1f ) {
				noSpeedElapsedTime += Time.deltaTime;
				
				if(noSpeedElapsedTime > noSpeedTimeout) {
					GameOver();
				}
			} else {
				noSpeedElapsedTime = 0;
			}
		}
	}

	/// <summary>
	/// Returns 0 to 4.
	/// </summary>
	public int CountGroundedWheels () {
		int result = 0;

		if(frontLeftWheel.isGrounded) {
			result ++;
		}
		if(frontRightWheel.isGrounded) {
			result ++;
		}
		if(rearLefttWheel.isGrounded) {
			result ++;
		}
		if(rearRightWheel.isGrounded) {
			result ++;
		}

		return result;
	}

	public void Pause () {
		gameObject.GetComponent<AudioSource>().Pause();		
	}

	public void Resume () {
		gameObject.GetComponent<AudioSource>().UnPause();		
	}

	/// <summary>
	/// Only silences the sled; unlike GameOver it leaves the rigidbody and gameController
	/// untouched.
	/// </summary>
	public void GameOverCrash () {
		gameObject.GetComponent<AudioSource>().Stop();	
	}

	public void GameOver () {
		gameController.GameOver();
		gameObject.GetComponent<AudioSource>().Stop();
		GetComponent<Rigidbody>().isKinematic = true;
	}

	void Update () {

	}
}
