/*
 * Drives a Unity car on top of CEIVehicleBehaviour. InitializeComponent converts the brake and
 * drift speed thresholds from km/h to m/s, builds one CEWheel per front and rear wheel transform
 * with its WheelCollider, suspension and friction, and places the center of mass. While the car is
 * in DRIVE, each FixedUpdate runs a fixed chain: find the ground field type, work out brake torque
 * and drifting, update the grounded state, compute motor torque from the gear table, then push
 * throttle and steering into the colliders. Each Update places, steers and spins the wheel meshes,
 * drives skidmarks, smoke and skid sound, and calls UpdateGear. The steps pass their results to
 * one another through m_brakeTorque, m_isDrifting, m_currentMotorTorque and m_fieldType.
 */
using UnityEngine;

public class CECarBehaviour : CEIVehicleBehaviour {

    [SerializeField]
	protected CarFxInfo m_carFxInfo;

    [SerializeField]
	private Transform m_centerOfMass;

    [SerializeField]
	private CESuspensionInfo m_suspensionInfo;

	/// <summary>
	/// Front wheels come first, then rear wheels, in inspector order. Drift reads indices 0 and 1
	/// as the front axle and 2 and 3 as the rear axle, so it needs at least four wheels laid out
	/// that way.
	/// </summary>
	private CEWheel[] m_aWheels;
    /// <summary>
    /// These three curves differ only in stiffness. Forward is 0.8, normal sideways is 0.2 and
    /// drift sideways is 0.01, so grip is almost gone while drifting.
    /// </summary>
    private WheelFrictionCurve m_wheelFrictionCurveForward;
	private WheelFrictionCurve m_wheelFrictionCurveSideways;
	private WheelFrictionCurve m_wheelFrictionCurveSidewaysDrift;

	/// <summary>
	/// Set by CalculateEnginePower, then scaled by the field handicap in ApplyThrottle.
	/// </summary>
	private float m_currentMotorTorque;
	/// <summary>
	/// Recomputed from scratch in every FixedUpdate by CheckBrake.
	/// </summary>
	private float m_brakeTorque;

	private bool m_isImmobile;
	/// <summary>
	/// -1 means no stop is being timed. Otherwise it holds the Time.time at which the car first
	/// became immobile under braking.
	/// </summary>
	private float m_immobileBeginTime = -1.0f;

	//-------------------------------------------------------------------------
	 public override void InitializeComponent() {
		
		InitCommon();
		m_isDisplayingEffects = CEQualityManager.IsUsingEffects();
		m_rigidBody = rigidbody;
		m_transform = transform;

		m_iCurrentGear = 0;
		
		m_currentMotorTorque = 0.0f;
		m_brakeTorque = 0.0f;

		// Unit conversion km/h -> m/s
		m_brakeInfo.m_stopMovingSpeed = CEVehicleUTils.ConvertKmphToMeterPerSecond(m_brakeInfo.m_stopMovingSpeed);
		m_driftInfo.m_minSpeedToDrift = CEVehicleUTils.ConvertKmphToMeterPerSecond(m_driftInfo.m_minSpeedToDrift);
		
		SetupWheelColliders();
		SetupCenterOfMass(Vector3.zero);

		m_fieldType = null;
    }
	
	//-------------------------------------------------------------------------
	private void  OnDestroy() {

		// Shared teardown runs first, then this class drops its own references.
		OnDestroyCommon();

		m_centerOfMass = null;
		m_suspensionInfo = null;

		// Assumes InitializeComponent already built m_aWheels; otherwise Length is read on null.
		for (int i = 0; i < m_aWheels.Length; ++i) {
			m_aWheels[i] = null;
		}

		m_aWheels = null;

		m_carFxInfo = null;
	}

	//-------------------------------------------------------------------------
	private void Update() {

        // Local-space velocity, so z is forward speed in m/s and negative when rolling backwards.
        Vector3 v3RelativeVelocity = m_transform.InverseTransformDirection(m_rigidBody.velocity);
        UpdateWheelGraphics(v3RelativeVelocity, Time.deltaTime);
		UpdateGear(v3RelativeVelocity);
		m_lastRelativeVelocity = v3RelativeVelocity;
    }

	//-------------------------------------------------------------------------
    private void FixedUpdate() {

        // If the car is not in DRIVE mode, stop all the wheels
		if (m_drivingState != CEIVehicleBehaviour.DrivingState.DRIVE) {
			// Outside DRIVE every wheel gets a fixed 200 brake torque and no motor torque. The
			// return skips all the steps below, so brake, drift and field state stay as they were.
			foreach (CEWheel wheel in m_aWheels) {
				wheel.wheelCollider.brakeTorque = 200.0f;
				wheel.wheelCollider.motorTorque = 0.0f;
			}
            return;
        }

        float fixedDeltaTime = Time.deltaTime * Time.timeScale;

		/* Calcul vitesse relative repère relatif */
		Vector3 v3RelativeVelocity = m_transform.InverseTransformDirection(m_rigidBody.velocity);

		// The order matters. CheckFieldType sets m_fieldType, which CheckBrake, ApplyThrottle and
		// ApplySteering read. CheckBrake may flip isMovingBack and m_isDrifting before
		// CalculateEnginePower reads them.
		CheckFieldType();
		CheckBrake(v3RelativeVelocity);
		CalculateState();
		CalculateEnginePower(v3RelativeVelocity);
		ApplyThrottle(v3RelativeVelocity, fixedDeltaTime);
		ApplySteering(v3RelativeVelocity, fixedDeltaTime);
    }

	//-------------------------------------------------------------------------
	private void SetupWheelColliders() {

		// The curves must exist before SetupWheel copies them into each collider.
		SetupWheelFrictionCurve();

		m_aWheels = new CEWheel[m_frontWheels.Length + m_rearWheels.Length];

		int iWheelIndex = 0;
		foreach (Transform wheel in m_frontWheels) {
			m_aWheels[iWheelIndex] = SetupWheel(wheel, true);

			// The first front wheel gets the left smoke and any other front wheel gets the right
			// smoke. For rear wheels, index 2 gets the left and the others the right. Each axle
			// array must therefore list left before right.
			if (iWheelIndex == 0) {
				m_aWheels[iWheelIndex].skidmarkSmoke = m_carFxInfo.skidmarkSmokeFL;
			}
			else {
				m_aWheels[iWheelIndex].skidmarkSmoke = m_carFxInfo.skidmarkSmokeFR;
			}

			iWheelIndex++;
		}
		foreach (Transform wheel in m_rearWheels) {
			m_aWheels[iWheelIndex] = SetupWheel(wheel, false);

			if (iWheelIndex == 2) {
				m_aWheels[iWheelIndex].skidmarkSmoke = m_carFxInfo.skidmarkSmokeRL;
			}
			else {
				m_aWheels[iWheelIndex].skidmarkSmoke = m_carFxInfo.skidmarkSmokeRR;
			}
			
			iWheelIndex++;
		}
	}

	//-------------------------------------------------------------------------
	private void SetupWheelFrictionCurve() {
		m_wheelFrictionCurveForward = new  WheelFrictionCurve();
		m_wheelFrictionCurveForward.extremumSlip = 1.0f;
		m_wheelFrictionCurveForward.extremumValue = 20000;
		m_wheelFrictionCurveForward.asymptoteSlip = 2.0f;
		m_wheelFrictionCurveForward.asymptoteValue = 10000;
		m_wheelFrictionCurveForward.stiffness = 0.8f;

		m_wheelFrictionCurveSideways = new  WheelFrictionCurve();
		m_wheelFrictionCurveSideways.extremumSlip = 1.0f;
		m_wheelFrictionCurveSideways.extremumValue = 20000;
		m_wheelFrictionCurveSideways.asymptoteSlip = 2.0f;
		m_wheelFrictionCurveSideways.asymptoteValue = 10000;
		m_wheelFrictionCurveSideways.stiffness = 0.2f;
		
		m_wheelFrictionCurveSidewaysDrift = new  WheelFrictionCurve();
		m_wheelFrictionCurveSidewaysDrift.extremumSlip = 1.0f;
		m_wheelFrictionCurveSidewaysDrift.extremumValue = 20000;
		m_wheelFrictionCurveSidewaysDrift.asymptoteSlip = 2.0f;
		m_wheelFrictionCurveSidewaysDrift.asymptoteValue = 10000;
		m_wheelFrictionCurveSidewaysDrift.stiffness = 0.01f;
	
	}

	//-------------------------------------------------------------------------
	private CEWheel SetupWheel(Transform trWheel, bool bIsFrontWheel) {

		/* Replace the wheels by WheelColliders */
		Transform collider = m_transform.FindChild(trWheel.name + "Collider");
		// The collider is found as a child named after the wheel plus "Collider", then snapped to
		// the wheel's pose. If no such child exists, FindChild returns null and this line throws.
		collider.position = trWheel.position;
		collider.rotation = trWheel.rotation;
		WheelCollider wheelCollider = collider.GetComponent<WheelCollider>();
		wheelCollider.suspensionDistance = m_suspensionInfo.m_suspensionRange;

		// JointSpring is a struct, so it is read, edited, and written back at the assignment
		// below; editing the property in place would not reach the collider.
		JointSpring suspensionSpring = wheelCollider.suspensionSpring;
		if (bIsFrontWheel) {
			suspensionSpring.spring = m_suspensionInfo.m_susprensionSpringFront;
		}
		else {
			suspensionSpring.spring = m_suspensionInfo.m_suspensionSpringRear;
		}
		suspensionSpring.damper = m_suspensionInfo.m_suspensionDamper;
		wheelCollider.suspensionSpring = suspensionSpring;
		
		CEWheel result = new CEWheel();
		result.wheelCollider = wheelCollider;
		result.wheelColliderTransform = collider;

		// Each wheel starts on the normal sideways curve. ReplaceSidewaysFrictionCurveDrift later
		// swaps it for all wheels at once.
		wheelCollider.sidewaysFriction = m_wheelFrictionCurveSideways;
		wheelCollider.forwardFriction = m_wheelFrictionCurveForward;
		
		result.wheelGraphicTransform = trWheel;
		result.wheelGraphicTransformParent = trWheel.parent;
		// The tire and the wheel are the same transform, so UpdateWheelGraphics both places and
		// spins that one transform.
		result.tireGraphicTransform = result.wheelGraphicTransform;

		// Front wheels steer and rear wheels are flagged as drive wheels. isDriveWheel only gates
		// forward slip in UpdateSkidmarks, because ApplyThrottle powers every wheel.
		if (bIsFrontWheel) {
			result.isSteerWheel = true;
		}
		else {
			result.isDriveWheel = true;
		}

		return result;
    }
	
	//-------------------------------------------------------------------------
	// This function will relocate the rigidbody centerofmass
	private void SetupCenterOfMass(Vector3 v3Offset) {

		// Without a marker transform, the rigidbody keeps the center of mass Unity computed.
		if (m_centerOfMass != null) {
			m_rigidBody.centerOfMass = m_centerOfMass.localPosition + v3Offset;
		}
    }

	//-------------------------------------------------------------------------
	private void CheckFieldType() {

		PhysicMaterial pmCurrentMaterial = null;
		int nbGrounded = 0;
		
		WheelHit wheelHit = new WheelHit();
		// Counts grounded wheels whose hit collider has a shared PhysicMaterial. Only the last
		// such wheel's material is kept, so with mixed surfaces the rear wheels' material wins.
		foreach (CEWheel wheel in m_aWheels) {
			bool grounded = wheel.wheelCollider.GetGroundHit(out wheelHit);
			
			if (grounded && wheelHit.collider.sharedMaterial != null) {
				pmCurrentMaterial = wheelHit.collider.sharedMaterial;
				nbGrounded++;
			}
		}

		// A field applies only when enough wheels qualify. With a minimum of 3 and only two wheels
		// on a material, m_fieldType becomes null.
		if (pmCurrentMaterial != null && nbGrounded >= CEVehiclePhysicsManager.Instance.MinimumWheelsToBeInField) {
			m_fieldType = CEVehiclePhysicsManager.Instance.GetFieldFromMaterial(pmCurrentMaterial);
		}
		else {
			m_fieldType = null;
		}
	}
	
	//-------------------------------------------------------------------------
	private void CheckBrake(Vector3 v3RelativeVelocity) {
		
		// if the user decide to perform a braking turn, we release the isMovingBack
		if (m_vehicleCommand.throttle > 0.0f && m_vehicleCommand.isMovingBack) {
			// Any throttle cancels reverse mode, so pressing forward while reversing returns to
			// normal driving.
			m_vehicleCommand.isMovingBack = false;
		}

		// Holding the brake while going forward runs a small state machine. Above the stop speed
		// it brakes in proportion to speed. Below it, it holds the minimum brake. After
		// m_timeBeforeReverse seconds of standing still, it switches to reverse and releases the
		// brake.
		if (m_vehicleCommand.isBraking && !m_vehicleCommand.isMovingBack) {
			// Once immobile, speed is not checked again until the timer expires or the brake is
			// released.
			if (m_isImmobile) {
				m_brakeTorque = m_brakeInfo.m_minBrakeForce;
				
				if (Time.time - m_immobileBeginTime > m_brakeInfo.m_timeBeforeReverse) {
					if (m_drivingState == CEIVehicleBehaviour.DrivingState.DRIVE) {m_vehicleCommand.isMovingBack = true;}
					m_isImmobile = false;
					m_brakeTorque = 0;
				}
			}
			else if (Mathf.Abs(v3RelativeVelocity.z) < m_brakeInfo.m_stopMovingSpeed) {
				m_isImmobile = true;
				// The timer starts only on the first immobile frame, so repeated frames don't
				// restart it.
				if (m_immobileBeginTime < 0.0f) { m_immobileBeginTime = Time.time; }
				m_brakeTorque = m_brakeInfo.m_minBrakeForce;
			}
			else {
				m_immobileBeginTime = -1.0f;
				m_isImmobile = false;
				
				// Braking while already rolling backwards switches to reverse at once, with no
				// brake.
				if (v3RelativeVelocity.z < 0.0f) {
					m_vehicleCommand.isMovingBack = true;
					m_brakeTorque = 0;
				}
				else {
					// Here z is at least m_stopMovingSpeed, so Sign is +1. For example, z = 20
					// with a multiplier of 100 gives max(2000, minBrakeForce).
					m_brakeTorque = Mathf.Max(m_brakeInfo.m_brakeForceMultiplier * v3RelativeVelocity.z, m_brakeInfo.m_minBrakeForce * Mathf.Sign(v3RelativeVelocity.z));
				}
			}
		}
		else {
			m_isImmobile = false;
			m_brakeTorque = 0.0f;
			m_immobileBeginTime = -1.0f;
		}

		/* Drifting states*/
		if (m_brakeTorque != 0 && m_driftInfo.m_canDrift && v3RelativeVelocity.magnitude > m_driftInfo.m_minSpeedToDrift) {
			
			// A drift starts only when braking, drift is allowed, speed exceeds the minimum and
			// the steer is past 0.5. It then continues without the steer test until braking or
			// speed stops qualifying, which restores the normal sideways curve.
			if (!m_isDrifting) {
				if (Mathf.Abs(m_vehicleCommand.steer) > 0.5f) {
						ReplaceSidewaysFrictionCurveDrift(true);
						m_isDrifting = true;
				}
			}
			
			if (m_isDrifting) {
				Drift(v3RelativeVelocity);
			}
		}
		else {
			if (m_isDrifting) {
				ReplaceSidewaysFrictionCurveDrift(false);
				m_isDrifting = false;
			}
		}

		// The field's extra brake applies only above gear 1, and it is added after Drift has
		// scaled m_brakeTorque.
		if (m_fieldType != null && m_iCurrentGear > 1) {
			m_brakeTorque += m_fieldType.brakeForce;
        }

		// All wheels get the same brake torque.
		foreach (CEWheel wheel in m_aWheels) {
			wheel.wheelCollider.brakeTorque = m_brakeTorque;
		}
    }
	
	//-------------------------------------------------------------------------
	private void ReplaceSidewaysFrictionCurveDrift(bool isDrifting) {
		WheelFrictionCurve curve;
		
		if (isDrifting) {
			curve = m_wheelFrictionCurveSidewaysDrift;
		}
		else {
			curve = m_wheelFrictionCurveSideways;
		}
		
		foreach (CEWheel wheel in m_aWheels) {
			wheel.wheelCollider.sidewaysFriction = curve;
		}
	}
	
	//-------------------------------------------------------------------------
	private void Drift(Vector3 v3RelativeVelocity) {
		
		// This changes the brake torque that CheckBrake goes on to apply to the wheels.
		m_brakeTorque *= m_driftInfo.m_driftingBrakeModifier;
		
		float fVelocity = m_rigidBody.velocity.magnitude;
		float fSteer = m_vehicleCommand.steer;
		
		// search for the angle of the drift
		m_driftInfo.m_currentDriftAngle = Utils.AngleSigned(m_transform.forward, m_rigidBody.velocity, Vector3.up);
		
		// Axle midpoints, from wheels 0–1 for the front and 2–3 for the rear, serve as force
		// points so that opposite pushes yaw the body.
		Vector3 v3FrontForce = ( m_aWheels[0].wheelColliderTransform.position + m_aWheels[1].wheelColliderTransform.position) * 0.5f;
		Vector3 v3RearForce = ( m_aWheels[2].wheelColliderTransform.position + m_aWheels[3].wheelColliderTransform.position) * 0.5f;
		
		// The sideways velocity change grows with speed, steer and the rotation coefficient, and
		// is framed by smoothDeltaTime.
		Vector3 v3Drift = -fVelocity * m_transform.right * fSteer * m_driftInfo.m_driftRotationCoef * Time.smoothDeltaTime;
		// The push fades as the drift angle nears its maximum. For example, a max of 40 and an
		// angle of 30 leave 10/40 = 0.25 of it. Past the max the factor turns negative and pushes
		// back.
		float fCurrentMaxDriftAngle = m_driftInfo.m_maxDriftAngle - Mathf.Abs(m_driftInfo.m_currentDriftAngle);
		v3Drift *= fCurrentMaxDriftAngle / m_driftInfo.m_maxDriftAngle;
		
		// The front gets a quarter of the push in the opposite direction and the rear gets all of
		// it. VelocityChange ignores mass.
		m_rigidBody.AddForceAtPosition(-v3Drift * 0.25f , v3FrontForce, ForceMode.VelocityChange);
		m_rigidBody.AddForceAtPosition(v3Drift , v3RearForce, ForceMode.VelocityChange);
		
		// A forward push proportional to speed keeps the car moving through the drift.
		Vector3 v3LongFoce = m_transform.forward * fVelocity * m_driftInfo.m_longitudinalForceCoef;
		m_rigidBody.AddForce(v3LongFoce * Time.smoothDeltaTime, ForceMode.Force);
	}

	//-------------------------------------------------------------------------
    private void UpdateWheelGraphics(Vector3 v3RelativeVelocity, float deltaTime) {
        WheelHit wheelHit = new WheelHit();
		int wheelCount = 0;

		// Divides out the brake turn multiplier that ApplySteering applied, so the drawn wheels
		// don't show that braking boost.
		float steerMultiplier = 1.0f;
		if (m_vehicleCommand.isBraking && !m_vehicleCommand.isMovingBack) {
			steerMultiplier /= m_brakeInfo.m_turnMuliplier;
		}
		
		foreach (CEWheel currentWheel in m_aWheels) {
			Transform collider = currentWheel.wheelColliderTransform;
			bool grounded = currentWheel.wheelCollider.GetGroundHit(out wheelHit);

			if (grounded) {
				// On contact, the wheel sits one radius above the hit point, measured along the
				// collider's up axis.
				currentWheel.wheelGraphicTransform.localPosition = (collider.up * (currentWheel.wheelCollider.radius + collider.InverseTransformPoint(wheelHit.point).y));
			}
			else {
				// In the air, the wheel hangs at the full suspension range.
				currentWheel.wheelGraphicTransform.localPosition = (-collider.up * m_suspensionInfo.m_suspensionRange);
			}

			if (currentWheel.isSteerWheel) {
				Vector3 v3WheelRotation = currentWheel.wheelGraphicTransformParent.localEulerAngles;
				v3WheelRotation.y = currentWheel.wheelCollider.steerAngle * steerMultiplier;
				currentWheel.wheelGraphicTransformParent.localEulerAngles = v3WheelRotation;
			}

			// rpm × 6 gives degrees per second, since 360/60 = 6. For example, 100 rpm over 0.02 s
			// turns 12°.
			currentWheel.tireGraphicTransform.Rotate(currentWheel.wheelCollider.rpm * 6 * deltaTime, 0f, 0f);

			// wheelCount follows m_aWheels order, which is the index into m_aSkidmarkTime.
			if (m_isDisplayingEffects) {
				UpdateSkidmarks(currentWheel, wheelCount, grounded, wheelHit, v3RelativeVelocity);
			}

			wheelCount++;
		}
    }
	
	//--------------------------------------------------------------------------
	private void UpdateSkidmarks(CEWheel currentWheel, int wheelCount, bool isGrounded, WheelHit wheelHit, Vector3 v3RelativeVelocity) {

		float fCurrentDeltaTime = Time.deltaTime;

		WheelCollider wheel = currentWheel.wheelCollider;
				
		if (isGrounded) {
			// hit contact by the wheelhit is the last sol that is grounded
			currentWheel.lastGroundNormal = wheelHit.normal;
			// Velocity of the body at the contact point, taken into wheel space for groundSpeed.
			currentWheel.wheelVelocity = m_rigidBody.GetPointVelocity(wheelHit.point);
			currentWheel.groundSpeed = currentWheel.wheelGraphicTransform.InverseTransformDirection(currentWheel.wheelVelocity);
			
			if (m_skidmarks != null) {
				
				// Time since smoke or a mark was last emitted, reset to 0 at each emission.
				currentWheel.lastEmitDuration += fCurrentDeltaTime;
				
				// While a mark is running, new segments are laid only every 0.025 s; in between,
				// time just accumulates.
				if (m_aSkidmarkTime[wheelCount] < 0.025f && currentWheel.lastSkidmark != -1) {
					m_aSkidmarkTime[wheelCount] += fCurrentDeltaTime;
					currentWheel.skidmarkSmoke.loop = true;
				}
				else {
					
					// The time since the last segment, used at AddSkidMark to push the point ahead
					// by velocity × lastTime.
					float lastTime = (((m_aSkidmarkTime[wheelCount] == 0f)) ? fCurrentDeltaTime : m_aSkidmarkTime[wheelCount]);
					
					m_aSkidmarkTime[wheelCount] = 0f;
					
					// Forward slip exists only when braking forward on rear (drive) wheels, as 30%
					// of the contact speed.
					float fForwardSlip = ((m_vehicleCommand.isBraking && currentWheel.isDriveWheel) && (!m_vehicleCommand.isMovingBack) ? currentWheel.wheelVelocity.magnitude * 0.3f : 0f);
					
					// Side slip is |steer| × (speed / top speed)² − 0.7. At full steer and 80% of
					// top speed that is −0.06. To pass 0.5 it needs a speed above about 1.1× top
					// speed.
					float fSpeedCoef = v3RelativeVelocity.z / m_gearsInfo.m_topSpeed;
					fSpeedCoef *= fSpeedCoef;
					float fSideSlip = (Mathf.Abs(m_vehicleCommand.steer) * fSpeedCoef) - 0.7f;
					
					// Side slip is weighted by the load ratio, force over spring, clamped to 0–1.
					float slipAmount = Mathf.Max((fSideSlip * Mathf.Clamp01(wheelHit.force / wheel.suspensionSpring.spring)), fForwardSlip);

				
                    float maxSlipAmount = 0.6f;
					// Either kind of slip lays a mark; the smoke logic inside needs slip above
					// 0.6.
					if ((fSideSlip > 0.5f || fForwardSlip > 0.1f)) {
						// On a running mark, slow braking below 10 m/s stops smoke looping so it
						// dies out; otherwise smoke is tuned and started if idle.
						if (currentWheel.lastSkidmark != -1) {
							if (slipAmount > maxSlipAmount) {
								if (v3RelativeVelocity.z < 10.0f && fForwardSlip != 0.0f) {
									currentWheel.skidmarkSmoke.loop = false;
								}
								else {
									// interpolation linear
									float interpolatedParticleSpeed = Mathf.Lerp(-m_carFxInfo.minSmokeParticlesSpeed, -m_carFxInfo.maxSmokeParticlesSpeed , (v3RelativeVelocity.z - m_carFxInfo.minSpeedToSmokeSpeed) / m_carFxInfo.minSpeedToSmokeSpeed);
									// Particle speed goes from −min to −max as z goes from
									// minSpeedToSmokeSpeed to twice that, because the value is
									// divided by that same speed.
									currentWheel.skidmarkSmoke.startSpeed = interpolatedParticleSpeed;
									
									// Size follows the slip above 0.6; an excess of 0.3 lands 30%
									// of the way from min to max.
									currentWheel.skidmarkSmoke.startSize = Mathf.Lerp(m_carFxInfo.minSmokeSize, m_carFxInfo.maxSmokeSize, slipAmount - maxSlipAmount);
									
									if (!currentWheel.skidmarkSmoke.isPlaying) {
										currentWheel.skidmarkSmoke.loop = true;
										currentWheel.skidmarkSmoke.Play();
									}
								}
							}
						}
						else {
							// A new mark starts smoke only above 10 m/s.
							if (v3RelativeVelocity.z < 10.0f && fForwardSlip != 0.0f) {
								currentWheel.skidmarkSmoke.loop = false;
							}
							else if (slipAmount > maxSlipAmount && v3RelativeVelocity.z > 10.0f) {
								// interpolation linear
								float interpolatedParticleSpeed = Mathf.Lerp(-m_carFxInfo.minSmokeParticlesSpeed, -m_carFxInfo.maxSmokeParticlesSpeed , (v3RelativeVelocity.z - m_carFxInfo.minSpeedToSmokeSpeed) / m_carFxInfo.minSpeedToSmokeSpeed);
								currentWheel.skidmarkSmoke.startSpeed = interpolatedParticleSpeed;
								
								currentWheel.skidmarkSmoke.startSize = Mathf.Lerp(m_carFxInfo.minSmokeSize, m_carFxInfo.maxSmokeSize , slipAmount - maxSlipAmount);
								currentWheel.skidmarkSmoke.loop = true;
								currentWheel.skidmarkSmoke.Play();
							}
						}

						currentWheel.lastEmitDuration = 0;

						// The mark intensity uses the raw sum of both slips, weighted by load, not
						// slipAmount.
						var workSlipAmount = (fSideSlip + fForwardSlip) * Mathf.Clamp01(wheelHit.force / wheel.suspensionSpring.spring);
						// AddSkidMark returns a segment index that chains the next segment; -1
						// starts a new strip.
						currentWheel.lastSkidmark = m_skidmarks.AddSkidMark(wheelHit.point + m_rigidBody.velocity * lastTime, wheelHit.normal, workSlipAmount, currentWheel.lastSkidmark);
					  
						m_carSoundManager.Skid(true, Mathf.Clamp01(Mathf.Max(fSideSlip, fForwardSlip)));
						
					}
					else {
						// With no slip the strip ends. Smoke and skid sound stop only once 0.1 s
						// has passed without emission.
						currentWheel.lastSkidmark = -1;
						if (currentWheel.skidmarkSmoke.isPlaying && currentWheel.lastEmitDuration > 0.1f) {
							currentWheel.skidmarkSmoke.loop = false;

							m_carSoundManager.Skid(false, 0.0f);
						}
					
						currentWheel.consecutiveSkidmarkRequest = 0;
					}
				}
			}
		}
		else {
			// Leaving the ground breaks the strip and silences the skid.
			if (m_skidmarks != null && m_isDisplayingEffects) {
				currentWheel.lastSkidmark = -1;
				m_carSoundManager.Skid(false, 0.0f);
			}
		}
	}
	
	//-------------------------------------------------------------------------
	private void CalculateEnginePower(Vector3 v3RelativeVelocity) {

		if (m_vehicleCommand.isMovingBack) {
			// In reverse, m_reverseForce applies until backward speed passes gear 0's max speed.
			// The early return skips the drift scaling.
			if (v3RelativeVelocity.z < -m_gearsInfo.m_gears[0].maxGearSpeed) {
				m_currentMotorTorque = 0.0f;
			} 
			else {
				m_currentMotorTorque = m_gearsInfo.m_reverseForce;
			}
		
			return;
		}
		
		// Braking cuts drive torque unless the car is drifting.
		if (!m_vehicleCommand.isBraking || m_isDrifting) {
			if (m_iCurrentGear > 0) {
				// In the top gear, torque is cut above top speed.
				if (m_iCurrentGear == m_gearsInfo.m_gearsNumber-1 && v3RelativeVelocity.z > m_gearsInfo.m_topSpeed) {
					m_currentMotorTorque = 0.0f;
				}
				else {
					// The curve input is speed within the gear. For example, with a previous max
					// of 20, a current max of 35, a percent of 0.8 and z = 25, it is (25 − 16) /
					// 15 = 0.6.
					float fPreviousGearMaxSpeed = m_gearsInfo.m_gears[m_iCurrentGear-1].maxGearSpeed;
					float fCurrenGeartMaxSpeed = m_gearsInfo.m_gears[m_iCurrentGear].maxGearSpeed - fPreviousGearMaxSpeed;
					float fNormalizedSpeed = Mathf.Clamp01((v3RelativeVelocity.z - fPreviousGearMaxSpeed * m_gearsInfo.m_maxSpeedPercentNextGear) / fCurrenGeartMaxSpeed);

					m_currentMotorTorque = m_gearsInfo.m_gears[m_iCurrentGear].torque.Evaluate(fNormalizedSpeed) * m_gearsInfo.m_accelerationMultiplier * m_gearsInfo.m_gears[m_iCurrentGear].torqueMultiplier;
				}
			}
			else if (m_iCurrentGear == 0) {
				// Gear 0 uses gear 1's curve, with input at least m_accelerationAtStart, but gear
				// 0's torqueMultiplier.
				float fNormalizedSpeed = v3RelativeVelocity.z / m_gearsInfo.m_gears[1].maxGearSpeed;
				fNormalizedSpeed = Mathf.Max(fNormalizedSpeed, m_gearsInfo.m_accelerationAtStart);
				
				m_currentMotorTorque = m_gearsInfo.m_gears[1].torque.Evaluate(fNormalizedSpeed) * m_gearsInfo.m_accelerationMultiplier * m_gearsInfo.m_gears[m_iCurrentGear].torqueMultiplier;
			}
			else if (m_iCurrentGear < 0) {
				m_currentMotorTorque = 0.0f;
			}
		}
		else {
			m_currentMotorTorque = 0.0f;
		}
		
		if (m_isDrifting) {
			// The signed drift angle is compared, so only angles on the positive side beyond 20%
			// of the max change torque.
			if (m_driftInfo.m_currentDriftAngle > m_driftInfo.m_maxDriftAngle * 0.2f) {
				m_currentMotorTorque *= m_driftInfo.m_driftMotorForceMultiplier;
			}
		}
	}
	
	//-------------------------------------------------------------------------
	private void CalculateState() {
		
		int nbGrounded = 0;
		
		foreach (CEWheel wheel in m_aWheels) {
			if (wheel.wheelCollider.isGrounded) {
				nbGrounded++;
			}
		}
		
		// The car counts as grounded only when every wheel touches. m_airTime holds the moment it
		// left the ground and -1 while grounded.
		if (nbGrounded == m_aWheels.Length) {
			m_isOnTheGround = true;

			if (m_airTime >= 0) {
				m_airTime = -1.0f;
			}
		}
		else {
			m_isOnTheGround = false;

			if (m_airTime < 0) {
				m_airTime = Time.time;
			}
		}
	}

	//-------------------------------------------------------------------------
	private void ApplyThrottle(Vector3 v3RelativeVelocity, float fixedDeltaTime) {
		if (m_fieldType != null) {
			// The field handicap scales the torque from CalculateEnginePower before it is applied.
			m_currentMotorTorque  = m_fieldType.throttleHandicap * m_currentMotorTorque;
		}
		
		// Every wheel in m_aWheels gets the same motor torque, front wheels included.
		foreach (CEWheel wheel in m_aWheels) {
			wheel.wheelCollider.motorTorque = m_currentMotorTorque;
		}
	}
	
	//-------------------------------------------------------------------------
	private void ApplySteering(Vector3 v3RelativeVelocity, float fixedDeltaTime) {

		float steerFactor = 1.0f;
		
		// handle field effects
		if (m_fieldType != null) {
			steerFactor = m_fieldType.steerHandicap;
		}
		
		float fSpeedToTurn = EvaluateSpeedToTurn(m_rigidBody.velocity.magnitude);
		float steerMultiplier = (m_vehicleCommand.isBraking && !m_vehicleCommand.isMovingBack) ? m_brakeInfo.m_turnMuliplier : 1;

		if (m_isDrifting) {
			steerMultiplier *= m_driftInfo.m_steerAngleMultiplier;
		}

		foreach (CEWheel wheel in m_aWheels) {

			// handle steerring wheels
			if (wheel.isSteerWheel) {
				// The angle is steer × EvaluateSpeedToTurn(speed) × brake multiplier × drift
				// multiplier × field handicap. For example, steer 0.5 with a base of 30 and no
				// other effect gives 15°.
				wheel.wheelCollider.steerAngle = m_vehicleCommand.steer * fSpeedToTurn * steerMultiplier * steerFactor;
			}
		}
	}

	//-------------------------------------------------------------------------
	public override bool IsWheelGrounded (int wheelIdx) {
		// The index follows m_aWheels order, front wheels first, with no range check.
		return m_aWheels[wheelIdx].wheelCollider.isGrounded;
	}
}
