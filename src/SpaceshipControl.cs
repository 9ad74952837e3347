/*
 * Flies a Unity rigidbody ship using mouse look and the Horizontal/Vertical axes, and spends a
 * fuel pool clamped to 0–100 on banking, boosting and double-tap maneuvers. Update reads input,
 * accumulates yaw and pitch, starts barrel rolls, somersaults or U-turns, and picks animations.
 * FixedUpdate turns the shared fields it leaves behind into a smoothed rigidbody velocity.
 * Maneuvers end when their clips finish, and SendMessage tells sibling components about the damage
 * and maneuver state. Trigger callbacks count border volumes, force a U-turn when outside, and a
 * coroutine pulls the ship back if it stays out.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
public class SpaceshipControl : MonoBehaviour {
	public float Speed = 75f;

	public float RotationSpeed = 45f;
	public float MinimumPitch = -60f;
	public float MaximumPitch = 60f;
	public float BankStrafe;
	public float BoostFactor = 60f;
	public float BarrelRollStrafe;
	public float SomersaultBoost;

	public float DoubleTapTime = 0.5f;
	public float OutOfBordersTime = 2f;
	public float OutOfBordersBackInside = 10f;

	public float Fuel = 100f;
	public float FuelRegen;
	public float BarrelRollCost;
	public float BankCost;
	public float BoostCost;
	public float SomersaultCost;
	public bool IsDamagable {
		get {
			return !inBarrelRoll && !inScriptedManeuver;
		}
	}
	public bool IsInScriptedManeuver {
		get {
			return inScriptedManeuver;
		}
	}

	/// <summary>
	/// Yaw and pitch in degrees, accumulated across frames and composed onto originalRotation.
	/// </summary>
	private float rotationX = 0f;
	private float rotationY = 0f;

	Quaternion originalRotation;

	float xVelocity = 0f;
	float bankInput;
	float speedChange;

	private bool inScriptedManeuver;
	private bool inBarrelRoll;
	private float lastBankDirection;
	private float lastSpeedDirection;
	private float lastBankTime;
	private float lastSpeedTime;

	Animation animator;

	void Start() {
		Screen.lockCursor = true;

		if(rigidbody) {
			// Physics must not rotate the body; its orientation comes only from rotationX and
			// rotationY.
			rigidbody.freezeRotation = true;
		}
		originalRotation = transform.localRotation;

		animator = transform.GetComponentInChildren<Animation>();
		// Putting the engine clips on blended layer 1 lets them play over the bank and fly clips
		// instead of replacing them.
		animator["Boost"].blendMode = AnimationBlendMode.Blend;
		animator["Boost"].layer = 1;
		animator["Brake"].blendMode = AnimationBlendMode.Blend;
		animator["Brake"].layer = 1;
		animator["NeutralEngine"].blendMode = AnimationBlendMode.Blend;
		animator["NeutralEngine"].layer = 1;
	}

	void Update () {
		// Pressing Left Mouse Button - Locks Mouse Pointer
		if (Input.GetButtonDown("Fire1"))
		{
			Screen.lockCursor = true;
		}

		// Normal flight
		if(!inScriptedManeuver) {
			// Rotate around Y - X axis
			rotationX += Input.GetAxis("Mouse X") * RotationSpeed;

			// Rotate around X - Y axis
			rotationY -=  Input.GetAxis("Mouse Y") * RotationSpeed;
			rotationY = ClampAngle (rotationY, MinimumPitch, MaximumPitch);

			bankInput = Input.GetAxis("Horizontal");
			// Drain scales with axis magnitude and frame time, e.g. BankCost 10 at full input over
			// 0.02 s costs 0.2. Once fuel is empty, this frame's input is ignored.
			Fuel -= Mathf.Abs(bankInput) * BankCost * Time.deltaTime;
			if(Fuel <= 0f) {
				bankInput = 0f;
			}
			float dampenedStrafe = bankInput * BankStrafe;

			if(inBarrelRoll) {
				// During a roll, strafe follows the direction recorded at the tap, not the current
				// input.
				dampenedStrafe = lastBankDirection * BarrelRollStrafe;
			}

			xVelocity = dampenedStrafe;

			speedChange = Input.GetAxis("Vertical");
			Fuel -= Mathf.Abs(speedChange) * BoostCost * Time.deltaTime;
			if(Fuel <= 0f) {
				speedChange = 0f;
			}

			// React to doubletap
			if(!inBarrelRoll && Input.GetButtonDown("Horizontal")) {
				// A second press in the same direction within DoubleTapTime triggers a roll, but
				// only if fuel covers the cost.
				if(Time.time - lastBankTime < DoubleTapTime && Mathf.Approximately(lastBankDirection, Input.GetAxis("Horizontal")) && Fuel >= BarrelRollCost) {
					inBarrelRoll = true;

					if(Input.GetAxis("Horizontal") > 0.1f) {
						animator.CrossFade("BarrelRollRight");
					} else if(Input.GetAxis("Horizontal") < -0.1f) {
						animator.CrossFade("BarrelRollLeft");
					}

					Fuel -= BarrelRollCost;
				}

				// These are recorded on every press, so each tap is compared with the one before
				// it.
				lastBankDirection = Input.GetAxis("Horizontal");
				lastBankTime = Time.time;
			}

			// React to doubletap
			if(Input.GetButtonDown("Vertical")) {
				if(Time.time - lastSpeedTime < DoubleTapTime && Mathf.Approximately(lastSpeedDirection, Input.GetAxis("Vertical")) && Fuel >= SomersaultCost) {
					inScriptedManeuver = true;

					SendMessage("NotDamagable");
					SendMessage("InManeuver");

					if(Input.GetAxis("Vertical") > 0.1f) {
						animator.CrossFade("Somersault");
						animator.CrossFade("Boost");
					} else if(Input.GetAxis("Vertical") < -0.1f) {
						animator.CrossFade("U-turn");
						animator.CrossFade("Boost");
					}

					Fuel -= SomersaultCost;
				}

				lastSpeedDirection = Input.GetAxis("Vertical");
				lastSpeedTime = Time.time;
			}

			// Regenerate and clamp the fuel
			Fuel += FuelRegen * Time.deltaTime;
			if(Fuel < 0f) {
				Fuel = 0f;
			}
			if(Fuel > 100f) {
				Fuel = 100f;
			}

			// Rotation of the local transform according to the local offset of the object
			Quaternion xQuaternion = Quaternion.AngleAxis (rotationX, Vector3.up);
			Quaternion yQuaternion = Quaternion.AngleAxis (rotationY, Vector3.left);
			// Pitch is applied after yaw, so it tilts about the already-yawed axis.
			transform.localRotation = originalRotation * xQuaternion * yQuaternion;
		}

		// Crossfade animations
		if(!inBarrelRoll && !inScriptedManeuver) {
			if(bankInput > 0.1f) {
				animator.CrossFade("BankRight");
			} else if(bankInput < -0.1f) {
				animator.CrossFade("BankLeft");
			} else {
				animator.CrossFade("Fly");
			}

			if(speedChange > 0.1f) {
				animator.CrossFade("Boost");
			} else if(speedChange < -0.1f) {
				animator.CrossFade("Brake");
			} else {
				animator.CrossFade("NeutralEngine");
			}
		} else if(inBarrelRoll && IsAnimationOver(animator["BarrelRollRight"]) && IsAnimationOver(animator["BarrelRollLeft"])) {
			inBarrelRoll = false;
		} else if(inScriptedManeuver && IsAnimationOver(animator["Somersault"]) && lastSpeedDirection > 0f) {
			inScriptedManeuver = false;

			SendMessage("Damagable");
			SendMessage("NotInManeuver");
		} else if(inScriptedManeuver && IsAnimationOver(animator["U-turn"]) && lastSpeedDirection < 0f){
			inScriptedManeuver = false;
			// The clip only turns the model, and this makes the steered heading match the ship
			// when control returns.
			rotationX += 180f;

			SendMessage("Damagable");
			SendMessage("NotInManeuver");
		}
	}

	/// <summary>
	/// Each "Borders" volume the ship is inside adds 1, and each "Negative Borders" volume
	/// subtracts 1. A total of zero or less means the ship is outside the area.
	/// </summary>
	int borders = 0;

	void OnTriggerEnter(Collider trigger) {
		if(trigger.CompareTag("Borders")) {
			borders++;
			StopCoroutine("CheckBorders");
		} else if(trigger.CompareTag("Negative Borders")) {
			borders--;
		}
	
		BorderTurn(trigger);
	}

	void OnTriggerExit(Collider trigger) {
		if(trigger.CompareTag("Borders")) {
			borders--;
		} else if(trigger.CompareTag("Negative Borders")) {
			borders++;
		}

		BorderTurn(trigger);
	}

	void BorderTurn(Collider trigger) {
		if(borders <= 0) {
			// A value of -1 sends the ship down the U-turn path, so FixedUpdate zeroes the
			// velocity and the end check waits on the U-turn clip.
			lastSpeedDirection = -1f;
			inScriptedManeuver = true;
			
			SendMessage("NotDamagable");
			SendMessage("InManeuver");
			
			animator.CrossFade("U-turn");
			animator.CrossFade("Boost");
			StopCoroutine("CheckBorders");
			StartCoroutine(CheckBorders(trigger.ClosestPointOnBounds(transform.position)));
		}
	}

	IEnumerator CheckBorders(Vector3 lastPosition) {
		yield return new WaitForSeconds(OutOfBordersTime);
		
		if(borders <= 0) {
			// (lastPosition - position) points from the ship toward the anchor, so the ship lands
			// OutOfBordersBackInside units beyond the anchor. The check then recurses, after
			// another wait, while the ship is still outside.
			transform.position = lastPosition + (lastPosition - transform.position).normalized*OutOfBordersBackInside;
			yield return CheckBorders(lastPosition);
		}
	}

	void FixedUpdate() {
		Vector3 velocity;

		if(!inScriptedManeuver) {
			// Example: Speed 75 plus BoostFactor 60 times a speedChange of 1 gives 135 forward,
			// plus the local sideways strafe.
			velocity = transform.forward*(Speed + BoostFactor*speedChange) + transform.TransformDirection(xVelocity, 0f, 0f);
		} else if(lastSpeedDirection > 0f) {
			velocity = transform.forward*(Speed + SomersaultBoost);
		} else {
			velocity = Vector3.zero;
		}
		// Each fixed step moves the velocity 10% of the way to the target, which smooths changes.
		rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, velocity, 0.1f);
	}
	
	public static bool IsAnimationOver(AnimationState anim) {
		return anim.time >= anim.length || !anim.enabled;
	}

	public static float ClampAngle (float angle, float min, float max) {
		// The angle is wrapped once into the -360..360 range, then clamped to the pitch limits.
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		return Mathf.Clamp (angle, min, max);
	}

	public void Bounce(Vector3 hitNormal) {
		animator.Stop();

		// Yaw and pitch are nudged by 45 degrees per unit of the local normal's x and y.
		Vector3 localNormal = transform.InverseTransformDirection(hitNormal);
		rotationX += localNormal.x*45f;
		rotationY += localNormal.y*45f;
	}
}
