using System.Collections;
using UnityEngine;

public class CEBoatBehaviour : CEIVehicleBehaviour {
	public const float	C_DEFAULT_FIXED_DELTA_TIME = 0.02f;
	public const float	C_FIXED_Y_RAYCAST_PERIOD = 0.1f;
	public const float	C_ALIGN_VELOCITY_COEF = 2.5f;
	public const float	C_GRAVITY = -7.0f;

	private float		m_currentTorque;
	private float		m_mass;

    [SerializeField]
	private Transform	m_centerOfMass;
	private Vector3		m_carCurrentVelocity;
	private float		m_lastSteerAngle = 0.0f;


	private RaycastHit	m_lastRaycastHit;
	private bool		m_lastRaycastWasHit = false;
	private float		m_lastRaycastTime = 0.0f;
	private int			m_raycastLayer;

	private float		m_brakeTorque;

	private bool		m_isImmobile;
	/// <summary>
	/// Signed: its sign holds the steer direction and its magnitude holds the seconds steered.
	/// </summary>
	private float		m_timeSinceSteering;
	private float		m_timeSinceNoSteering = 0.0f;
	private float		m_timeSinceDrifting = 0.0f;

	[SerializeField]
	private bool m_useConstantHeight;
	private Vector3		m_lastAngularVelocity;
	private float		m_realMaxAngularVelocity;

	[SerializeField]
	private bool m_useSpeedToComputeBrakeForce;
	private bool m_isVibratingCameraOffroad = false;

	[SerializeField]
	private CEVelocityFX[]		m_velocityFX;

	[SerializeField]
	private BoatRendererMoveInfo m_rendererMoveInfo;
	private float m_lastVelocityCoef = 0.0f;

	[SerializeField]
	private float m_minSpeedCarGrip = 70.0f;
	[SerializeField]
	private float m_maxSpeedCarGrip = 70.0f;

	[SerializeField]
	private float m_power = 1500.0f;

	[SerializeField]
	private float m_maxAngularVelocityBase = 1.7f;
	[SerializeField]
	private float m_carTurn = 3.0f;
	[SerializeField]
	private float m_carTurnInverseInertia = 3.0f;

	/// <summary>
	/// Negative while the boat is not timing a stop.
	/// </summary>
	private float m_immobileBeginTime = -1.0f;

	[SerializeField]
	private float m_heightFromRoad = 0.1f;
	[SerializeField]
	private float m_floatingForce = 20.0f;
	[SerializeField]
	private float m_floatingStiffness = 1.0f;
	[SerializeField]
	private float m_influenceLengthPct = 0.3f;

	[SerializeField]
	private float m_turnTorqueMultiplier = 1.1f;

	[SerializeField]
	private float m_offRoadPenaltyCoef = 1.5f;

	[SerializeField]
	private float m_timeBetweenVibrationsOffroad = 0.3f;
	[SerializeField]
	private CEQualityManager.QualityType m_minQualityForVelocityFx = CEQualityManager.QualityType.MEDIUM;
	bool m_isUsingVelocityFx = true;

	public override void InitializeComponent() {
		InitCommon();

		if(m_speedFx != null) {
			m_speedFx.InitFx(m_gearsInfo.m_topSpeed);
		}

		m_isDisplayingEffects = CEQualityManager.IsUsingEffects();

		Vector3 localPos	= m_transform.localPosition;
		m_transform.localPosition = localPos;

		m_timeSinceSteering = 0;
		m_timeSinceNoSteering = 0;

		m_mass = m_rigidBody.mass;

		//add the center of mass
		m_rigidBody.centerOfMass = m_centerOfMass.localPosition;

		if(m_useConstantHeight) {
			m_rigidBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
			m_rigidBody.useGravity = false;
		}
		else {
			m_rigidBody.constraints = RigidbodyConstraints.None;
		}

		// Raycast stuff
		m_raycastLayer			= 1 << CEVehiclePhysicsManager.Instance.RoadLayer;

		//braking parameters
		m_brakeTorque			= 0;

		m_realMaxAngularVelocity = m_maxAngularVelocityBase * (1.0f + ((m_gearsInfo.m_topSpeed - 50.0f) / 22.199997f * 0.1f));

		int currentQuality = CEQualityManager.GetQualitySettings();
		m_isUsingVelocityFx = currentQuality >= (int)m_minQualityForVelocityFx;

		if(m_isUsingVelocityFx && m_velocityFX != null) {
			for(int i = 0; i < m_velocityFX.Length; i++) {
				if(m_velocityFX[i] != null) {
					m_velocityFX[i].Init(currentQuality);
				} else {
					Debug.LogError("velocity fx null");
				}
			}
		}


		m_rendererMoveInfo.defaultRendererLocalPosition = m_renderers.localPosition;
		m_rendererMoveInfo.defaultRendererLocalRotation = m_renderers.localEulerAngles;
	}
	void OnDestroy() {
		m_centerOfMass = null;
		if(m_velocityFX != null) {
			System.Array.Clear(m_velocityFX, 0, m_velocityFX.Length);
			m_velocityFX = null;
		}
		OnDestroyCommon();
	}

	void Update() {
		if(m_drivingState == DrivingState.RACE_START) {
			return;
		}

		m_carCurrentVelocity		= m_rigidBody.velocity;
		Vector3 relativeVelocity	= m_transform.InverseTransformDirection(m_carCurrentVelocity);
		float deltaTime				= Time.deltaTime;
		if(deltaTime == 0) {
			return;
		}

		if(m_isInTurboMode) {
			CheckTurboTime();
		}

		if(m_isVisible) {
			if(m_speedFx != null) {
				m_speedFx.UpdateFX(relativeVelocity.z);
			}

			// Fraction of top speed. It is negative when moving backwards.
			m_lastVelocityCoef = relativeVelocity.z / m_gearsInfo.m_topSpeed;

			if(m_isUsingVelocityFx && m_velocityFX != null) {
				UpdateVelocityFX(m_lastVelocityCoef);
			}

			UpdateRendererHeight(m_lastVelocityCoef, deltaTime);
		}

		UpdateGear(relativeVelocity);

		m_lastRelativeVelocity		= relativeVelocity;
	}

	void FixedUpdate() {
		// Uses a fixed 0.02 step scaled by timeScale, so a paused game applies no physics here.
		float fixedDeltaTime = C_DEFAULT_FIXED_DELTA_TIME * Time.timeScale;
		if(fixedDeltaTime == 0) {
			return;
		}

		// Raycasts run on every step unless height is constant. With constant height they run
		// every 0.08 to 0.12 s, and the interval is re-rolled on each check.
		if(!m_useConstantHeight || Time.time - m_lastRaycastTime > C_FIXED_Y_RAYCAST_PERIOD * (1.0f + Random.Range(-0.2f, 0.2f))) {
			RaycastAgainstGround();
		}

		// Placed after the raycast, so the boat keeps floating during RACE_START without receiving
		// any control.
		if(m_drivingState == DrivingState.RACE_START) {
			return;
		}

		m_carCurrentVelocity		= m_rigidBody.velocity;
		Vector3 relativeVelocity	= m_transform.InverseTransformDirection(m_carCurrentVelocity);

		//calculate where we are
		CalculateState();
		if(m_isOnTheGround) {

			//align the velocity with the vehicle
			AlignVelocityWithVehicle(ref relativeVelocity, fixedDeltaTime);

			//handle the braking values
			CheckBrake(relativeVelocity, fixedDeltaTime);

			//compute aspiration torque multiplier
			if(m_useAspiration) {
				ComputeAspiration(relativeVelocity.z);
			}

			//compute engine torque
			CalculateEnginePower(relativeVelocity, fixedDeltaTime);

			//apply steering
			if(m_vehicleCommand.steer != 0) {
				ApplySteering(relativeVelocity, fixedDeltaTime);
			} else {
				// Records the release time, which opens the 0.2 s window in ApplySteering and
				// drives ReduceAngularVelocity.
				if(m_timeSinceSteering != 0) {
					m_timeSinceSteering = 0;
					m_timeSinceNoSteering = Time.time;
				}
				ReduceAngularVelocity(relativeVelocity, fixedDeltaTime);
			}

			ApplyThrottle(relativeVelocity, fixedDeltaTime);

		} else {
			// no control while in the air
			if(m_timeSinceSteering != 0) {
				m_timeSinceSteering = 0;
				m_timeSinceNoSteering = Time.time;
			}
		}

		//save the vehicle's information
		m_lastRelativeVelocity		= relativeVelocity;
	}

	void RaycastAgainstGround() {
		
		Vector3 myUp = m_transform.up;
		//raycast from the vehicle
		Vector3	raycastPos	= m_transform.localPosition + myUp;
		
		m_lastRaycastTime = Time.time;
		
		// The ray starts 1 unit above the pivot and is 10 long, so hit.distance includes that
		// 1-unit offset.
		m_lastRaycastWasHit = Physics.Raycast(raycastPos, -myUp, out m_lastRaycastHit, 10.0f, m_raycastLayer);
		//get the height from the ground
		if(m_lastRaycastWasHit) {
			if(m_useConstantHeight) {
				UpdateHeight();
			} else {

				Vector3 groundNormal = m_lastRaycastHit.normal;
				float height		= Vector3.Dot(m_transform.localPosition - m_lastRaycastHit.point, groundNormal);
				// Positive when the hull sits below m_heightFromRoad, negative above it. With
				// m_heightFromRoad 0.1, a height of 0.05 gives 0.5 (push up) and a height of 0.2
				// gives -1.
				float distance		= (m_heightFromRoad - height) / m_heightFromRoad;

				Vector3 heightNormal = Vector3.Cross(groundNormal, myUp);
				// Component of the tilt between the ground normal and the hull's up that lies
				// along the hull's forward axis. It is zero when the hull is level with the
				// ground.
				float speedClose = Vector3.Dot(m_transform.forward, heightNormal);

				if(m_drivingState != DrivingState.RACE_START)
				{
					// Force is applied only while height < m_heightFromRoad * (1 +
					// m_influenceLengthPct), e.g. below 0.13 with the defaults. Inside that band a
					// negative distance pulls the hull down.
					if(distance > -m_influenceLengthPct) {
						
						// Raycast spring is not 'centered' - the farther from the car's desired height, the more unstable
						
						float amplifier1 = 1.0f - (0.5f * speedClose);
						float amplifier2 = 1.0f + (0.5f * speedClose);
						
						// we add force to both sides creating a moment giving the effect of "free floating car"
						m_rigidBody.AddForceAtPosition(m_mass * distance * m_floatingStiffness * m_floatingForce * groundNormal * amplifier1, m_transform.localPosition + m_transform.right);
						m_rigidBody.AddForceAtPosition(m_mass * distance * m_floatingStiffness * m_floatingForce * groundNormal * amplifier2, m_transform.localPosition - m_transform.right);	
					}	
				}
				else {
					// Before the race starts the full speedClose is used, so each factor ranges
					// over [0, 2] and the hull levels faster.
					float amplifier1 = 1.0f - (speedClose);
					float amplifier2 = 1.0f + (speedClose);
						
					m_rigidBody.AddForceAtPosition(m_mass * distance * m_floatingStiffness * m_floatingForce * groundNormal * amplifier1, m_transform.localPosition + m_transform.right);
					m_rigidBody.AddForceAtPosition(m_mass * distance * m_floatingStiffness * m_floatingForce * groundNormal * amplifier2, m_transform.localPosition - m_transform.right);

					m_rigidBody.angularVelocity = Vector3.zero;
					// Cuts velocity to a tenth on every raycast, holding the boat almost still on
					// the start line while it settles.
					m_rigidBody.velocity		= m_rigidBody.velocity * C_FIXED_Y_RAYCAST_PERIOD;
				}
			}

			PhysicMaterial raycastMaterial = m_lastRaycastHit.collider.sharedMaterial;
			if(raycastMaterial != null) {
				m_fieldType = CEVehiclePhysicsManager.Instance.GetFieldFromMaterial(raycastMaterial);
			}
			else {
				// A null field type means no off-track handicap applies.
				m_fieldType = null;
			}

		} else {
			m_fieldType = null;
		}
	}

	void CalculateState() {

		bool bNotOnTheGround = true;

		if(!m_useConstantHeight) {
			// A hit distance below 1.2 means the surface is within 0.2 below the pivot, because
			// the ray starts 1 unit above it.
			if(m_lastRaycastWasHit && m_lastRaycastHit.distance < 1.2f) {
				bNotOnTheGround = false;
			}
		} else {
			// With constant height the boat is always treated as grounded, since UpdateHeight pins
			// it to the surface.
			bNotOnTheGround = false;
		}

		if(!bNotOnTheGround) {
			m_isOnTheGround = true;
			if(m_airTime >= 0 ) {
				m_airTime = -1;
			}
		} else {
			m_isOnTheGround = false;
			if(m_airTime < 0) {
				m_airTime = Time.time;
			}
		}
	}

	void CheckBrake(Vector3 v3RelativeVelocity, float deltaTime) {
		//the player has just accelerated, but we have potentially initiated a backwards movement
		if(m_vehicleCommand.throttle > 0 && m_vehicleCommand.isMovingBack) {
			m_vehicleCommand.isMovingBack = false;
		}
		//check if the player is braking or trying to move backwards
		if(m_vehicleCommand.isBraking && !m_vehicleCommand.isMovingBack) {
			//the player is braking, already
			if(m_isImmobile) {
				// At race end, braking while nearly stopped freezes the rigidbody outright.
				if(m_drivingState == DrivingState.RACE_END) {
					m_brakeTorque 		= 0.0f;
					
					if(m_brakeInfo.m_brakeBeginTime >=0) {
						m_brakeInfo.m_brakeBeginTime = -1;
					}
					
					m_rigidBody.velocity	= Vector3.zero;
					m_rigidBody.angularVelocity	= Vector3.zero;
					return;
				} else {
					//if we're immobile, check our time
					if(Time.time - m_immobileBeginTime > m_brakeInfo.m_timeBeforeReverse) {
						
						//any accel from now on will move us backwards
						if(m_drivingState == DrivingState.DRIVE) {
							m_vehicleCommand.isMovingBack = true;
						}
						
						m_isImmobile = false;
						if(m_brakeInfo.m_brakeBeginTime >=0) {
							m_brakeInfo.m_brakeBeginTime = -1;
						}
						m_brakeTorque 	= 0;
					} else {
						if(m_brakeInfo.m_brakeBeginTime < 0) {
							// Back-dating by 0.1 s means the brake ramp starts above zero. With
							// m_maxBrakeTime 0.5 the first step already applies 20% of the force.
							m_brakeInfo.m_brakeBeginTime = (Time.time - C_FIXED_Y_RAYCAST_PERIOD);
						}
						
						m_brakeTorque = m_brakeInfo.m_minBrakeForce * Mathf.Clamp01((Time.time - m_brakeInfo.m_brakeBeginTime) / m_brakeInfo.m_maxBrakeTime);
					}						
				}

			} else if(Mathf.Abs(v3RelativeVelocity.z) < m_brakeInfo.m_stopMovingSpeed) {
				//check if we're less than a velocity, but not totally stopped
				
				m_isImmobile = true;

				if(m_immobileBeginTime < 0) {
					m_immobileBeginTime = Time.time;
				}
				
				if(m_brakeInfo.m_brakeBeginTime < 0) {
					m_brakeInfo.m_brakeBeginTime = (Time.time - C_FIXED_Y_RAYCAST_PERIOD);
				}
				
				m_brakeTorque = m_brakeInfo.m_minBrakeForce * Mathf.Clamp01((Time.time - m_brakeInfo.m_brakeBeginTime) / m_brakeInfo.m_maxBrakeTime);
			} else {
				m_immobileBeginTime = -1;
				
				m_isImmobile = false;
				// Braking while already moving backwards switches to reverse instead of braking.
				if(v3RelativeVelocity.z < 0) {
					m_vehicleCommand.isMovingBack	= true;
					if(m_brakeInfo.m_brakeBeginTime >=0) {
						m_brakeInfo.m_brakeBeginTime = -1;
					}
					m_brakeTorque 	= 0;
				} else {
					if(m_brakeInfo.m_brakeBeginTime < 0) {
						m_brakeInfo.m_brakeBeginTime = (Time.time - C_FIXED_Y_RAYCAST_PERIOD);
					}

					if(m_useSpeedToComputeBrakeForce) {
						float forceSpeedRatio = Mathf.Abs(v3RelativeVelocity.z / m_gearsInfo.m_topSpeed);

						// The coefficient jumps above 90% of top speed: 0.89 stays 0.89, but 0.91
						// becomes 3.64.
						if(forceSpeedRatio > 0.9f) {
							forceSpeedRatio *= 4.0f;
						}

						m_brakeTorque = Mathf.Max(m_brakeInfo.m_brakeForceMultiplier, m_brakeInfo.m_minBrakeForce * Mathf.Sign(v3RelativeVelocity.z)) * forceSpeedRatio * Mathf.Clamp01((Time.time - m_brakeInfo.m_brakeBeginTime) / m_brakeInfo.m_maxBrakeTime);
					}
					else {
						m_brakeTorque = Mathf.Max(m_brakeInfo.m_brakeForceMultiplier, m_brakeInfo.m_minBrakeForce * Mathf.Sign(v3RelativeVelocity.z)) * Mathf.Clamp01((Time.time - m_brakeInfo.m_brakeBeginTime) / m_brakeInfo.m_maxBrakeTime);
					}
				}
			}
		} else {
			//the player is accelerating. we're neither immobile nor braking
			m_isImmobile				= false;
			if(m_brakeInfo.m_brakeBeginTime >=0) {
				m_brakeInfo.m_brakeBeginTime = -1;
			}
			m_brakeTorque					= 0;
			m_immobileBeginTime 			= -1;
		}


		//check drifting status
		if(m_brakeTorque != 0.0f && m_driftInfo.m_canDrift && Mathf.Abs(v3RelativeVelocity.z) > m_driftInfo.m_minSpeedToDrift && m_vehicleCommand.steer != 0.0f && Mathf.Abs(m_timeSinceSteering) > C_FIXED_Y_RAYCAST_PERIOD) {
			if(!m_isDrifting && Mathf.Abs(m_vehicleCommand.steer) > 0.3f) {
				m_isDrifting			= true;
				m_timeSinceDrifting 	= Time.time - C_FIXED_Y_RAYCAST_PERIOD; // the oldest time it can be
			}

			if(m_isDrifting) {
				Drift(v3RelativeVelocity);
			}
		} else if(m_isDrifting) {
			m_isDrifting				= false;
		}

		//if we have a field assigned and are off the neutral gear
		if(m_fieldType != null) {
			// The off-track brake penalty applies only above gear 1.
			if(m_iCurrentGear > 1) {
				if(m_useSpeedToComputeBrakeForce) {
					float forceSpeedRatio = Mathf.Abs(v3RelativeVelocity.z / m_gearsInfo.m_topSpeed);
					m_brakeTorque += m_fieldType.brakeForce * m_offRoadPenaltyCoef * m_lateSpeedBonus * forceSpeedRatio;
				} else {
					m_brakeTorque += m_fieldType.brakeForce * m_offRoadPenaltyCoef * m_lateSpeedBonus;
				}
			}

			// Starts camera and device vibration once when the player goes off track. The
			// coroutine runs until leaving the track clears the flag.
			if(m_isPlayer && !m_isVibratingCameraOffroad) {
				m_isVibratingCameraOffroad = true;
				CEGameCamera.Instance.BeginVibration();

				if(CEOptionsManager.IsUsingVibrations()) {
					StartCoroutine(UseDeviceVibrations());
				}
			}
		}
		else if(m_isPlayer && m_isVibratingCameraOffroad){
			m_isVibratingCameraOffroad = false;
			CEGameCamera.Instance.StopVibration();
		}
		
		//if we're braking, add some torque to the wheels
		if(m_brakeTorque != 0) {
			if(m_drivingState == DrivingState.RACE_END) {
				// Race end triples the braking applied on this step.
				m_brakeTorque *= 3;
			}
			m_rigidBody.AddRelativeForce(-m_brakeTorque * deltaTime * Vector3.forward * 0.3f, ForceMode.VelocityChange);
		}
	}

	IEnumerator UseDeviceVibrations() {
		while(m_isVibratingCameraOffroad) {
			// The phone only vibrates above 30% of top speed.
			if(m_lastVelocityCoef > 0.3f) {
				Handheld.Vibrate();
			}

			yield return new WaitForSeconds(m_timeBetweenVibrationsOffroad);
		}
	}

	void Drift(Vector3 v3RelativeVelocity) {
		m_brakeTorque *= m_driftInfo.m_driftingBrakeModifier;
		// Overrides the throttle command. With a multiplier of 0.5 at half top speed, throttle
		// becomes 1.25.
		m_vehicleCommand.throttle = 1.0f + m_driftInfo.m_driftMotorForceMultiplier * v3RelativeVelocity.z / m_gearsInfo.m_topSpeed;
	}

	void CalculateEnginePower(Vector3 v3RelativeVelocity, float deltaTime) {
		// if we are going backwards
		if(m_vehicleCommand.isMovingBack) {
			//hard limit reverse speed so we stop and can move forward again
			if(v3RelativeVelocity.z < -m_gearsInfo.m_gears[0].maxGearSpeed) {
				m_currentTorque		= 0;
			} else {
				m_currentTorque		= m_gearsInfo.m_reverseForce;
			}
			return;
		} else {
			//if we're not braking OR we're breaking AND drifting
			if(!m_vehicleCommand.isBraking || m_isDrifting) {
				//if we're moving forward and not in neutral
				if(m_iCurrentGear > 0) {
					// Speed in the current gear is measured from a fraction of the previous gear's
					// top. For example, lower 30, upper 50 and pct 0.9 at speed 37 give (37 - 27)
					// / 20 = 0.5.
					float gearMaxSpeed				= m_gearsInfo.m_gears[m_iCurrentGear - 1].maxGearSpeed;
					float gearSpeedRange			= m_gearsInfo.m_gears[m_iCurrentGear].maxGearSpeed - gearMaxSpeed;
					
					//get the percentage of the torque curve to use
					float speedRelativeValue		= Mathf.Clamp01((v3RelativeVelocity.z - gearMaxSpeed * m_gearsInfo.m_maxSpeedPercentNextGear) / (gearSpeedRange));
					
					//assign the engine torque
					m_currentTorque					= m_gearsInfo.m_gears[m_iCurrentGear].torque.Evaluate(speedRelativeValue) * m_gearsInfo.m_accelerationMultiplier * m_gearsInfo.m_gears[m_iCurrentGear].torqueMultiplier;

				} else if(m_iCurrentGear == 0) {
					
					//first gear
					float speedRelativeValue		= v3RelativeVelocity.z / m_gearsInfo.m_gears[1].maxGearSpeed;
					//assign the engine torque
					m_currentTorque					= m_gearsInfo.m_gears[1].torque.Evaluate(Mathf.Max(speedRelativeValue, m_gearsInfo.m_accelerationAtStart)) * m_gearsInfo.m_accelerationMultiplier * m_gearsInfo.m_gears[m_iCurrentGear].torqueMultiplier;

					// if send the player backwards, slow him down while stopping, to make it more pleasant
					if(v3RelativeVelocity.z < 0) {
						m_currentTorque				*= 2;
						m_rigidBody.AddRelativeForce(-m_brakeTorque * deltaTime * Vector3.forward, ForceMode.VelocityChange);
					}
				} else if(m_iCurrentGear < 0) {
					m_currentTorque					= 0;
				}
			} else {
				m_currentTorque						= 0;
			}
		}

		if(m_isInTurboMode) {
			if(!m_isDrifting) {
				m_currentTorque *= m_turboInfo.accelerationCoef;
			} else {
				// While drifting, turbo adds only a tenth of its coefficient: a coefficient of 2
				// gives 1.2 instead of 2.
				m_currentTorque *= 1.0f + m_turboInfo.accelerationCoef * C_FIXED_Y_RAYCAST_PERIOD; // make it appear minimal
			}
		}
	}

	void AlignVelocityWithVehicle(ref Vector3 v3RelativeVelocity, float fixedDeltaTime) {
		//align velocity with the vehicle
		v3RelativeVelocity.x		= v3RelativeVelocity.x * (1 - C_ALIGN_VELOCITY_COEF * fixedDeltaTime);
		v3RelativeVelocity.y		= v3RelativeVelocity.y * (1 - C_ALIGN_VELOCITY_COEF * fixedDeltaTime);
		m_rigidBody.velocity			= m_transform.TransformDirection(v3RelativeVelocity);
	}

	void ApplyThrottle(Vector3 v3RelativeVelocity, float fixedDeltaTime) {

		//get the handicap
		if(m_fieldType != null) {
			m_currentTorque				= m_fieldType.throttleHandicap * m_currentTorque * m_offRoadPenaltyCoef;
		}
		m_currentTorque					*= m_lateSpeedBonus;

		Vector3 velocityAxis			= m_transform.right;
		Vector3 onlyXZCarVelocity 		= new Vector3(m_carCurrentVelocity.x, 0, m_carCurrentVelocity.z);
		Vector3 onlyXZVelocDir	= onlyXZCarVelocity;
		Vector3 movementDir				= Vector3.Normalize(new Vector3(m_transform.forward.x, 0, m_transform.forward.z));
		
		float movementUsingVelocity 	= Vector3.Dot(velocityAxis, onlyXZVelocDir);
		// Magnitude of the horizontal velocity, in rigidbody units.
		float horizontalSpeed 			= onlyXZVelocDir.magnitude;
		float throttle 					= m_vehicleCommand.throttle;
		float maxSpeed 					= m_gearsInfo.m_topSpeed * m_lateSpeedBonus;

		//if we're moving backwards and accelerating, its probably cause we are braking. no diminish torque because of steering in this case
		if(m_vehicleCommand.isMovingBack) {
			throttle = 1;
		} 
		else {
			//if we're mostly head up and turning, throttle the acceleration in curve, according to the speed
			if(Mathf.Abs(m_vehicleCommand.steer) > 0.6f && !m_isDrifting && m_fieldType == null) {
				throttle *= Mathf.Max((v3RelativeVelocity.z / (m_gearsInfo.m_topSpeed * (1.5f)))* Mathf.Min(Mathf.Abs(m_timeSinceSteering * 5.0f), 1.0f) * m_turnTorqueMultiplier * Mathf.Abs(m_vehicleCommand.steer), 1.0f);
			}
			
			//if we're drifting, check the throttle the appropriate way
			if(m_isDrifting && m_fieldType == null) {
				float driftingThrottle = Mathf.Max(1.0f, v3RelativeVelocity.z / m_gearsInfo.m_topSpeed * m_driftInfo.m_driftMotorForceMultiplier * Mathf.Abs(m_vehicleCommand.steer));
				throttle *= Mathf.Lerp(1.0f, driftingThrottle, (Time.time - m_timeSinceDrifting) * m_driftInfo.m_driftLerpCoef);
			}
			
			//check if we're aspired, we're not on offroad terrain and we're not drifting
			if(m_fieldType == null && m_useAspiration && m_aspirationInfo.isAspired && !m_isDrifting) {
				throttle	*= m_aspirationInfo.currentAspirationCoef;
				maxSpeed	*= 1.1f;
			}
		}
		
		// Above 10 units/s and while steering, the push direction is rotated by the last steer
		// angle towards the steer side. m_lastSteerAngle is in degrees.
		if(Mathf.Abs(v3RelativeVelocity.z) > 10 && m_vehicleCommand.steer != 0.0f) {
			float fMovementX = movementDir.x, fMovementZ = movementDir.z;
			float fAngleToRotate = (m_lastSteerAngle * Mathf.Deg2Rad) * Mathf.Sign(m_vehicleCommand.steer);
			
			movementDir.x = fMovementX * Mathf.Cos(fAngleToRotate) - fMovementZ * Mathf.Sin(fAngleToRotate);
			movementDir.z = fMovementX * Mathf.Sin(fAngleToRotate) + fMovementZ * Mathf.Cos(fAngleToRotate);
		}
		
		Vector3 currentMovement			= movementDir * (m_currentTorque * throttle * m_power) * m_mass;
		
		//get the additional pitch torque and power
		if(m_isInTurboMode) {
			maxSpeed *= m_turboInfo.maxSpeedCoef;
		}
		
		//add grip to the vehicle to make it stable. the grip is stronger at high speeds to make it faster turning
		float gripAmount				= Mathf.Lerp(m_minSpeedCarGrip, m_maxSpeedCarGrip, horizontalSpeed / maxSpeed);
		// Pushes against sideways velocity. This force is applied even above the speed cap.
		Vector3 carGripVector			= velocityAxis * (-movementUsingVelocity * m_mass * gripAmount);
		
		//if we are under the top speed, we can apply more movement to the vehicle
		if(horizontalSpeed < maxSpeed) {
			m_rigidBody.AddForce(currentMovement	* fixedDeltaTime);
		}
		
		//apply the velocity-alignment force				
		m_rigidBody.AddForce(carGripVector		* fixedDeltaTime);
		
	}

	void ApplySteering(Vector3 v3RelativeVelocity, float fixedDeltaTime) {
		
		// Below 2 units/s no steering is applied. The release time is refreshed, so the 0.2 s
		// window stays open after speeding up.
		if(Mathf.Abs(v3RelativeVelocity.z) < 2.00f || (m_vehicleCommand.throttle == 0 && Mathf.Abs(v3RelativeVelocity.z) < 1)) {
			m_timeSinceNoSteering = Time.time;
			ReduceAngularVelocity(v3RelativeVelocity, fixedDeltaTime);
			return;
		}
		
		//if we change the steer sign, reset the counter
		if(Mathf.Sign(m_vehicleCommand.steer) != Mathf.Sign(m_timeSinceSteering)) {
			m_timeSinceSteering = 0;
		}
		
		//advance the counter
		m_timeSinceSteering += fixedDeltaTime * Mathf.Sign(m_vehicleCommand.steer);
		

		//apply the steering through the field multiplier
		float fieldSteerMultiplier = 1f;
		if(m_fieldType != null)
		{
			fieldSteerMultiplier = m_fieldType.steerHandicap;
		}

		//Final steer angle has 2 let's call them isolated components. The first is related to speed. The faster we go, the less steerAngle we can get. The second is related to the state of the game
		float speedFactorToCalculateCurrentSteerAngle = EvaluateSpeedToTurn(Mathf.Abs(v3RelativeVelocity.z)); //this is the first component. As bigger is the result the less will be steerAngle
		m_lastSteerAngle = speedFactorToCalculateCurrentSteerAngle;
		
		// Clamping [0.0 , 1.0] vale. Represents the proportion between speedFactor and MaxSteerAngle. 
		float maxSteerAngleRatio =Mathf.Clamp01( speedFactorToCalculateCurrentSteerAngle / m_gearsInfo.m_maxTurnDegrees);
		
		// Calculating steerAngle component which is affetced by driving state. This means that in different Driving states we have different values
		float drivingStateSteerAngleModifier = (m_vehicleCommand.isBraking && !m_vehicleCommand.isMovingBack) ? (m_brakeInfo.m_turnMuliplier) : 1f;

		if ( m_isDrifting){
			drivingStateSteerAngleModifier *= Mathf.Lerp(1.0f, m_driftInfo.m_steerAngleMultiplier, (Time.time - m_timeSinceDrifting) * m_driftInfo.m_driftLerpCoef);
		}

		float steerAngle = speedFactorToCalculateCurrentSteerAngle	* drivingStateSteerAngleModifier * fieldSteerMultiplier;
		
		//turn to the other direction when moving backwards
		if(m_vehicleCommand.isMovingBack) {
			steerAngle						= -steerAngle;
		}
		
		//get the current angular velocity relative to the car
		Vector3 currentAngularVelocity		= m_rigidBody.angularVelocity;
		Vector3 relativeAngularVelocity		= m_transform.InverseTransformDirection(currentAngularVelocity);
		
		//get the appropriate angular velocity to apply
		float angularVelocitySign			= Mathf.Sign(m_vehicleCommand.steer);
		
		if(m_vehicleCommand.isMovingBack) {
			angularVelocitySign				= -angularVelocitySign;
		}
		
		//get the maximum clamp depending on the actual speed
		float maxClamp						= m_realMaxAngularVelocity * maxSteerAngleRatio;
		
		// Calculating steer angle depending on how much we haved steered. This mean that if we press W for about 0.8 sec, and steer reaches 1.0, turning will be not so sharp, but very orientated and controlled
		float steerBoostFactor				= Mathf.Abs(m_vehicleCommand.steer);
		
		// This evaluates the inertia of the car, diminishing the velocity for longer times pressing steer
		float inertiaFactor					= Mathf.Abs(m_timeSinceSteering * m_carTurnInverseInertia);
		// Steering the same way the hull already turns (or from zero yaw) blends 80% towards the
		// new yaw rate. Steering against the current turn clamps the existing yaw and then adds a
		// bounded counter-steer.
		if(Mathf.Sign(relativeAngularVelocity.y) == angularVelocitySign || relativeAngularVelocity.y == 0.0f) {
			
			inertiaFactor					= Mathf.Clamp(inertiaFactor, 0.01f, 1.0f);

			// Within 0.2 s of releasing the steer, inertia is fixed at 0.4.
			if(Time.time - m_timeSinceNoSteering < 0.2f) {
				m_timeSinceSteering		= 0.4f / m_carTurnInverseInertia * Mathf.Sign(m_timeSinceSteering);
				inertiaFactor			= 0.4f;
			}
			
			//get the max clamp only required to achieve the steering velocity			
			maxClamp						*= steerBoostFactor * inertiaFactor * drivingStateSteerAngleModifier;
			
			//add to the current angular velocity the steer needed.
			float steerVelocity				= steerAngle * m_vehicleCommand.steer * inertiaFactor * m_carTurn * steerBoostFactor * maxSteerAngleRatio;
			relativeAngularVelocity.y		= Mathf.Clamp(steerVelocity, -maxClamp, maxClamp);
			relativeAngularVelocity			= Vector3.Lerp(m_lastAngularVelocity, relativeAngularVelocity, 0.8f);

		} else {
			//we are trying to move in the opposite steer direction
			inertiaFactor					= Mathf.Clamp(inertiaFactor, 0.1f, 0.8f);

			float steerVelocity				= steerAngle * m_vehicleCommand.steer * inertiaFactor * m_carTurn * steerBoostFactor * maxSteerAngleRatio;

			maxClamp						*= steerBoostFactor * inertiaFactor;
			relativeAngularVelocity.y		= Mathf.Clamp(relativeAngularVelocity.y, -maxClamp, maxClamp);

			relativeAngularVelocity.y		+= Mathf.Clamp(steerVelocity, -0.7f * steerBoostFactor * maxSteerAngleRatio * inertiaFactor, 0.7f * steerBoostFactor * maxSteerAngleRatio * inertiaFactor);
		}
		
		// Kept for the 80% blend on the next step.
		m_lastAngularVelocity				= relativeAngularVelocity;
		m_rigidBody.angularVelocity			= m_transform.TransformDirection(relativeAngularVelocity);
	}

	void ReduceAngularVelocity(Vector3 relativeVelocity, float fixedDeltaTime) {
		//get the current angular velocity relative to the car
		Vector3 currentAngularVelocity		= m_rigidBody.angularVelocity;
		Vector3 relativeAngularVelocity		= m_transform.InverseTransformDirection(currentAngularVelocity);
		
		//get the speed modifier to determine the steer
		float speedModifier					= EvaluateSpeedToTurn(Mathf.Abs(relativeVelocity.z));
		
		float elapsedTime					= Mathf.Clamp(Time.time - m_timeSinceNoSteering, 0.1f, 0.8f);
		float maxSteerAngleRatio			= Mathf.Clamp01( speedModifier / m_gearsInfo.m_maxTurnDegrees);
		
		// Yaw is limited to 20% of the speed-scaled maximum while the steer is released.
		relativeAngularVelocity.y			= Mathf.Clamp(relativeAngularVelocity.y, -m_realMaxAngularVelocity * maxSteerAngleRatio * 0.2f, m_realMaxAngularVelocity * maxSteerAngleRatio * 0.2f)
												* (1.0f - elapsedTime - 10 * fixedDeltaTime);
		
		m_rigidBody.angularVelocity			= m_transform.TransformDirection(relativeAngularVelocity);
		
	}

	/// <summary>
	/// Every index reports the shared hull state.
	/// </summary>
	public override bool IsWheelGrounded(int wheelIdx) {
		return m_isOnTheGround;
	}

	void UpdateHeight() {
		if(!m_lastRaycastWasHit) {
			return;
		}
				
		// Height is measured along the hull's own up rather than the hit normal. Position is
		// corrected first, then the forward direction is projected onto the hit plane.
		Vector3 hullUp		= m_transform.up;
		float currentHeight	= Vector3.Dot(m_transform.localPosition - m_lastRaycastHit.point, hullUp);

		//if height = m_heightFromRoad we're ok
		if(currentHeight != m_heightFromRoad) {
			//this is the position of the car
			Vector3 currentPosition		= m_transform.localPosition + (m_heightFromRoad - currentHeight) * hullUp;
			
			//this is the current facing vector
			m_transform.localPosition		= currentPosition;
			
			//this is the XZ plane on the current hit point
			Vector3 projectedOnPlane	= PlaneUtils.ProjectVectorOnPlane(hullUp, m_lastRaycastHit.point, m_transform.forward);

			m_transform.LookAt(currentPosition + projectedOnPlane.normalized, hullUp);
		}
	}

	void UpdateVelocityFX(float velocityCoef) {
		// velocity fx are a set of particle systems relying on boat velocity. Make their emission & length depending on the boat speed

		for(int i = 0; i < m_velocityFX.Length; i++) {
			if(m_velocityFX[i] != null && m_velocityFX[i].m_canBeDisplayed) {
				m_velocityFX[i].UpdateFx(velocityCoef);
			} else {
				Debug.LogError("velocity fx null");
			}
		}
	}

	void UpdateRendererHeight(float velocityCoef, float deltaTime) {
		// When enable, tweak the renderer to make it move on the vertical axis as if he was jumping on the waves, based on its velocity
		// If the control of the player and its FPS framerate allows, we can also add some lateral move

		bool processJump = true;
		// Idle state: no jump is timed, pitch speed is zero, the model is not below its rest
		// height, and it is not rising. A new jump is rolled on each Update call, so how often
		// jumps start depends on frame rate.
		if(m_rendererMoveInfo.currentJumpTime == 0 && m_rendererMoveInfo.currentRotationSpeed.x == 0 && m_rendererMoveInfo.currentRendererPositionOffset.y >= 0 && !m_rendererMoveInfo.isGoingUp) {
			if(velocityCoef < m_rendererMoveInfo.minSpeedCoefToJump) {
				processJump = false;
			}

			if(Random.Range(0.0f, 1.0f) < m_rendererMoveInfo.chancesToJump) {
				m_rendererMoveInfo.currentRotationSpeed.x = m_rendererMoveInfo.maxRotationSpeed.x * m_rendererMoveInfo.rotationVelocityCoefs.x * velocityCoef * Random.Range(0.7f, 1.0f);
			}
			else {
				processJump = false;
			}
		}

		if(processJump) {
			m_rendererMoveInfo.currentJumpTime += deltaTime;
			m_rendererMoveInfo.currentRendererRotationOffset.x *= 1.0f - deltaTime;

			if(m_rendererMoveInfo.currentRotationSpeed.x <= 0.0f) {
				m_rendererMoveInfo.currentRendererRotationOffset.x = m_rendererMoveInfo.defaultRendererLocalRotation.x + m_rendererMoveInfo.currentRotationSpeed.x * m_rendererMoveInfo.currentJumpTime + m_rendererMoveInfo.currentJumpTime * m_rendererMoveInfo.currentJumpTime * m_rendererMoveInfo.upMoveAcceleration;
			}
			else {
				m_rendererMoveInfo.currentRendererRotationOffset.x = m_rendererMoveInfo.defaultRendererLocalRotation.x + m_rendererMoveInfo.currentRotationSpeed.x * m_rendererMoveInfo.currentJumpTime - m_rendererMoveInfo.currentJumpTime * m_rendererMoveInfo.currentJumpTime * m_rendererMoveInfo.upMoveAcceleration;
			}

			m_rendererMoveInfo.currentRendererPositionOffset.y = -Mathf.Sin(m_rendererMoveInfo.currentRendererRotationOffset.x * Mathf.Deg2Rad) * m_vehicle.m_geometryInfo.m_vehicleSize.y * m_rendererMoveInfo.verticalCoef;
			
			if(!m_rendererMoveInfo.isGoingUp) {
				// When the pitch crosses above zero on the way down, it rebounds at 60% of its
				// speed.
				if(m_rendererMoveInfo.currentRendererRotationOffset.x > 0 && m_rendererMoveInfo.currentRotationSpeed.x <= 0) {
					m_rendererMoveInfo.currentRotationSpeed.x = m_rendererMoveInfo.currentRotationSpeed.x * -0.6f;
					m_rendererMoveInfo.currentJumpTime = 0.0f;
					m_rendererMoveInfo.isGoingUp = true;
				}			
			}
			else {
				if(m_rendererMoveInfo.currentRendererRotationOffset.x <= 0 && m_rendererMoveInfo.currentRotationSpeed.x >= 0) {
					m_rendererMoveInfo.isGoingUp = false;

					// A rebound that is fast enough bounces again. Otherwise the model comes to
					// rest.
					if(m_rendererMoveInfo.currentRotationSpeed.x > m_rendererMoveInfo.minVelocityToBounce) {
						m_rendererMoveInfo.currentRotationSpeed.x *= -1.0f;
					} else {
						m_rendererMoveInfo.currentRotationSpeed.x = 0.0f;
						m_rendererMoveInfo.currentRendererPositionOffset.y = 0.0f;
					}

					m_rendererMoveInfo.currentJumpTime = 0.0f;
				}
			}

			// Below 5% of top speed, all pitch motion resets.
			if(velocityCoef < 0.05f) {
				m_rendererMoveInfo.currentRotationSpeed.x = 0.0f;
				m_rendererMoveInfo.currentRendererPositionOffset.y = 0.0f;
				m_rendererMoveInfo.currentJumpTime = 0.0f;
				m_rendererMoveInfo.isGoingUp = false;
			}
		}

		//next: lateral velocity
		bool processLateralRotation = true;
		if(m_rendererMoveInfo.currentRotationTime == 0 && m_rendererMoveInfo.currentRotationSpeed.z == 0) {
			if(Random.Range(0.0f, 1.0f) < m_rendererMoveInfo.lateralRotationFreq) {
				// Picks a side of -1 or 1, and the roll speed scales with velocity.
				m_rendererMoveInfo.lastLateralRotationSide = Random.Range(0, 2) < 1 ? -1 : 1;
				m_rendererMoveInfo.currentRotationSpeed.z = m_rendererMoveInfo.maxRotationSpeed.z * m_rendererMoveInfo.rotationVelocityCoefs.z * velocityCoef * m_rendererMoveInfo.lastLateralRotationSide;
			}
			else {
				processLateralRotation = false;
			}
		}

		if(processLateralRotation) {
			m_rendererMoveInfo.currentRotationTime += deltaTime;
			m_rendererMoveInfo.currentRendererRotationOffset.z = m_rendererMoveInfo.defaultRendererLocalRotation.z + m_rendererMoveInfo.currentRotationSpeed.z * m_rendererMoveInfo.currentRotationTime - m_rendererMoveInfo.currentRotationTime * m_rendererMoveInfo.currentRotationTime * m_rendererMoveInfo.centerForce * m_rendererMoveInfo.lastLateralRotationSide;

			// Once the roll passes back through centre it either stops (speed < 0.1) or bounces to
			// the other side with reduced speed.
			if(-Mathf.Sign(m_rendererMoveInfo.currentRendererRotationOffset.z) == m_rendererMoveInfo.lastLateralRotationSide) {
				if(Mathf.Abs(m_rendererMoveInfo.currentRotationSpeed.z) < C_FIXED_Y_RAYCAST_PERIOD) {
					m_rendererMoveInfo.currentRotationSpeed.z = 0.0f;
					m_rendererMoveInfo.currentRotationTime = 0.0f;
					m_rendererMoveInfo.currentRendererRotationOffset.z = 0.0f;
				}
				else {
					m_rendererMoveInfo.currentRotationSpeed.z *= -m_rendererMoveInfo.lateralBounceDecreaseCoef;
					m_rendererMoveInfo.lastLateralRotationSide *= -1.0f;
					m_rendererMoveInfo.currentRotationTime = 0.0f;
					m_rendererMoveInfo.currentRendererRotationOffset.z = 0.0f;
				}
			}
		}

		//rotations on the z axis when steering
		if(m_vehicleCommand.steer != 0) {
			// Hull roll builds opposite to the steer and is clamped to ±maxSteerAngle.
			m_rendererMoveInfo.currentSteerAngle = Mathf.Clamp(m_rendererMoveInfo.currentSteerAngle + m_rendererMoveInfo.steerRotationSpeed * deltaTime * -m_vehicleCommand.steer, -m_rendererMoveInfo.maxSteerAngle, m_rendererMoveInfo.maxSteerAngle);
		}
		else if(m_rendererMoveInfo.currentSteerAngle != 0) {
			float sign = Mathf.Sign(m_rendererMoveInfo.currentSteerAngle);
			m_rendererMoveInfo.currentSteerAngle -= m_rendererMoveInfo.steerRotationSpeed * deltaTime * sign;
			// Snaps to zero when the return overshoots, so the roll never oscillates around
			// centre.
			if(Mathf.Sign(m_rendererMoveInfo.currentSteerAngle) != sign) {
				m_rendererMoveInfo.currentSteerAngle = 0.0f;
			}
		}

		//update the renderers
		m_renderers.localPosition = m_rendererMoveInfo.defaultRendererLocalPosition + m_rendererMoveInfo.currentRendererPositionOffset;
		m_renderers.localEulerAngles = m_rendererMoveInfo.defaultRendererLocalRotation + m_rendererMoveInfo.currentRendererRotationOffset + (Vector3.forward * m_rendererMoveInfo.currentSteerAngle);
	}

}
