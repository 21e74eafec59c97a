/*
 * Simulates a motorbike on a rigidbody with no wheel colliders. A downward raycast against the
 * road layer either snaps the bike to a fixed height or pushes it up with spring forces at two
 * side points, and that hit decides whether it counts as grounded. While grounded, FixedUpdate
 * damps sideways drift, runs braking and drift logic, picks engine torque from gear curves, writes
 * the yaw rate directly, then applies thrust and lateral friction. Update drives the visual lean,
 * pilot animations, wheel spin, speed effects and gear. The fields for brake torque, engine
 * torque, last steer angle, steering timers and ground field type carry results from one step to
 * the next, and InitializeComponent must run first.
 */
using System.Collections;
using UnityEngine;
using CE.Utils;

/// <summary>
/// Ground contact comes from one raycast from the body, so every wheel reports the same grounded
/// state and the wheel transforms are graphics only.
/// </summary>
public class CEMotoBehaviourRaycast : CEIVehicleBehaviour {

	/// <summary>
	/// Cast to int for the pilot animator. SIT plays at race start and in reverse at race end. LEFT
	/// and RIGHT play once the lean passes 10 degrees, and the _BACK variants return the pilot to
	/// centre.
	/// </summary>
	public enum AnimToPlay {
		SIT,
		LEFT,
		LEFT_BACK,
		RIGHT,
		RIGHT_BACK
	}
	
	/// <summary>
	/// FixedUpdate multiplies this by Time.timeScale instead of reading Time.fixedDeltaTime. At
	/// time scale 1 every physics step therefore counts as 0.02 s, and at time scale 0 the step
	/// becomes 0 and FixedUpdate returns early.
	/// </summary>
	public const float C_DEFAULT_FIXED_DELTA_TIME = 1.0f/50;
	/// <summary>
	/// The nominal gap between ground raycasts in constant-height mode (0.1 s, jittered by ±20%).
	/// The same value is also reused as a small constant for drift timing, the brake-slip
	/// threshold, the smoke stop delay and the turbo factor while drifting.
	/// </summary>
	public const float C_FIXED_Y_RAYCAST_PERIOD = 1.0f/10;
	
	/// <summary>
	/// Lateral grip at standstill. ApplyThrottle lerps from this to m_maxSpeedCarGrip by speed over
	/// max speed, so with the equal defaults grip stays constant.
	/// </summary>
	[SerializeField]
	private float m_minSpeedCarGrip = 70.0f;
	
	[SerializeField]
	private float m_maxSpeedCarGrip = 70.0f;
	
	/// <summary>
	/// Thrust scale. It is multiplied with engine torque, throttle and mass in ApplyThrottle.
	/// </summary>
	[SerializeField]
	private float m_power = 1500.0f;
	
	/// <summary>
	/// Scales the yaw rate that ApplySteering asks for.
	/// </summary>
	[SerializeField]
	private float m_vehicleTurn = 3.0f;
	/// <summary>
	/// How fast steering builds up. fInertia is |seconds steered| × this, so with 3.0 it reaches
	/// the 1.0 clamp after about 0.33 s of steering.
	/// </summary>
	[SerializeField]
	private float m_vehicleTurnInverseInertia = 3.0f;
	/// <summary>
	/// Base cap on yaw rate. It is written straight into the rigidbody's angular velocity, so the
	/// unit is radians per second.
	/// </summary>
	public const float C_MAX_ANGULAR_VELOCITY_BASE = 1.7f;
	
	[SerializeField]
	private float m_wheelRadius = 0.4f;
	
	[SerializeField]
	private MotoFxInfo m_motoFxInfo = null;
	
	/// <summary>
	/// Set each grounded step by CalculateEnginePower, then scaled further in ApplyThrottle by
	/// field handicap and late speed bonus.
	/// </summary>
	private float m_currentTorque = 0.0f;
	/// <summary>
	/// With the 0.02 s step, local sideways and vertical velocity keep 1 − 2.5 × 0.02 = 0.95 of
	/// their value each physics step.
	/// </summary>
	public const float C_ALIGN_VELOCITY_COEF = 2.5f;
	
	private CENoColliderWheel[] m_aWheels;
	
	private float m_mass;
	
	/// <summary>
	/// Timestamp of when braking brought the bike below the stop speed. −1 means not set.
	/// </summary>
	private float m_immobileBeginTime = -1.0f;
	
	[SerializeField]
	private Transform m_centerOfMass = null;
	
	private Vector3 m_vehicleCurrentVelocity;
	
	// Floating data
	[SerializeField]
	private float m_heightFromRoad = 0.1f;
	
	/// <summary>
	/// Spring strength. The push is mass × height ratio × stiffness × this along the hit normal,
	/// applied at two points.
	/// </summary>
	[SerializeField]
	private float m_floatingForce = 20.0f;
	
	[SerializeField]
	private float m_floatingStiffness = 1.0f;
	
	/// <summary>
	/// The spring works only while the height ratio is above −this. With height 0.1 and 0.3 that
	/// means the body is less than 0.13 above the road. The limit applies only while driving.
	/// </summary>
	[SerializeField]
	private float m_influenceLengthPct = 0.3f;
	
	/// <summary>
	/// Written by ApplySteering once it gets past its low-speed exit. ApplyThrottle reads it to
	/// rotate the thrust toward the turn.
	/// </summary>
	private float m_lastSteerAngle;
	
	/// <summary>
	/// The last ground hit, reused by CalculateState, UpdateHeight and UpdateSkidmarks until the
	/// next raycast.
	/// </summary>
	private RaycastHit m_lastRaycastHit;
	private bool m_lastRaycastWasHit = false;
	private float m_lastRaycastTime = -1.0f;
	/// <summary>
	/// A bit mask holding only the road layer, built in InitializeComponent.
	/// </summary>
	private int m_raycastLayer;
	/// <summary>
	/// Recomputed by CheckBrake every grounded step. The gear-0 branch of CalculateEnginePower also
	/// reads it when the bike rolls backward.
	/// </summary>
	private float m_brakeTorque = 0.0f;
	
	[SerializeField]
	private float m_turnTorqueMultiplier = 1.1f;
	/// <summary>
	/// True while the brake is held and forward speed is below the stop speed. CheckBrake uses it
	/// to time the switch into reverse.
	/// </summary>
	private bool m_isImmobile = false;
	
	/// <summary>
	/// Multiplies both the off-road brake addition and the off-road throttle handicap.
	/// </summary>
	[SerializeField]
	private float m_offRoadPenaltyCoef = 1.5f;
	
	/// <summary>
	/// Signed seconds of continuous steering, with the sign following the steer direction. It is
	/// reset to 0 when steering stops, flips direction or the bike is airborne.
	/// </summary>
	private float m_timeSinceSteering = 0.0f;
	/// <summary>
	/// Despite the name, this holds a Time.time stamp of when steering last stopped. It is read to
	/// detect quick flicks and to time the yaw decay.
	/// </summary>
	private float m_timeSinceNoSteering = 0.0f;
	/// <summary>
	/// A Time.time stamp of when drifting began, set 0.1 s early. Drift lerps measure elapsed time
	/// from it.
	/// </summary>
	private float m_timeSinceDrifting = 0.0f;
	
	/// <summary>
	/// When true, the bike is frozen in Y and in X/Z rotation, has no gravity, and is snapped to
	/// the road by UpdateHeight instead of being held up by spring forces.
	/// </summary>
	[SerializeField]
	private bool m_useConstantHeight = false;
	
	[SerializeField]
	private float m_visualRotationSpeed = 1.0f;
	
	private float m_currentWheelingAngle = -1.0f;
	
	[SerializeField]
	private float m_maxWheelingAngle = 40.0f;
	
	[SerializeField]
	private float m_wheelingSpeed = 1.0f;
	
	/// <summary>
	/// Local-space angular velocity from the last ApplySteering. The next steering step blends from
	/// it, and UpdateWheelGraphics uses its y to size the lean.
	/// </summary>
	private Vector3 m_lastAngularVelocity;
	private float m_realMaxAngularVelocity = C_MAX_ANGULAR_VELOCITY_BASE;
	/// <summary>
	/// Current visual lean in degrees, written to the renderers' z Euler angle. It is positive when
	/// steering left (negative steer) and negative when steering right.
	/// </summary>
	private float m_lastVisualRotationAngle = 0.0f;
	
	private CEVehicleAnimator m_pilotAnimations;
	private bool m_useAnimations = true;
	
	/// <summary>
	/// Caches mass and sets the centre of mass from m_centerOfMass, so that transform must be
	/// assigned. It also configures the rigidbody for the chosen height mode, builds the road-layer
	/// mask and creates the wheel array. Update and FixedUpdate rely on all of these.
	/// </summary>
	public override void InitializeComponent () {
		InitCommon();
		
		// Pilot animations run only at quality levels above 0. With them off, UpdateWheelGraphics
		// never touches m_pilotAnimations.
		m_useAnimations = CEQualityManager.GetQualitySettings() > 0;
		
		if (m_speedFx != null) {
			m_speedFx.InitFx(m_gearsInfo.m_topSpeed);
		}
		
		m_isDisplayingEffects = CEQualityManager.IsUsingEffects();

		Vector3 v3LocalPosition = m_transform.localPosition;
		
		m_transform.localPosition = v3LocalPosition;

		m_timeSinceSteering = 0.0f;
		m_timeSinceNoSteering = 0.0f;

		m_mass = m_rigidBody.mass;
		
		m_rigidBody.centerOfMass = m_centerOfMass.localPosition;
		
		// Constant-height mode keeps the bike upright and at a set height by constraints and
		// transform snapping, so gravity is turned off.
		if(m_useConstantHeight) {
			m_rigidBody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
			m_rigidBody.useGravity = false;
		} else {
			m_rigidBody.constraints = RigidbodyConstraints.None;
		}
		
		// Builds the layer mask for RaycastAgainstGround from the manager's road layer index.
		m_raycastLayer = 1 << CEVehiclePhysicsManager.Instance.RoadLayer;
		
		m_brakeTorque = 0.0f;
		
		SetupWheels();
		m_realMaxAngularVelocity = C_MAX_ANGULAR_VELOCITY_BASE;
	}
	
	/// <summary>
	/// Drops references to the wheels, the effect info and the animator before the shared teardown
	/// runs.
	/// </summary>
	void OnDestroy() {
		if (m_aWheels != null) {
			for (int index = 0; index < m_aWheels.Length; ++index) {
				m_aWheels[index] = null;
			}
			m_aWheels = null;
		}
		
		m_centerOfMass = null;
		m_motoFxInfo = null;
		m_pilotAnimations = null;
		
		OnDestroyCommon();
	}
	
	/// <summary>
	/// Fills one array with the front wheels first and the rear wheels after. It reads smoke
	/// systems from m_motoFxInfo, so that must be assigned. All front wheels share the same front
	/// smoke system, and all rear wheels share the rear one.
	/// </summary>
	private void SetupWheels() {
		int iIndex = 0;
		
		m_aWheels = new CENoColliderWheel[m_frontWheels.Length + m_rearWheels.Length];
		
		// Front wheels
		foreach (Transform trWheel in m_frontWheels) {
			m_aWheels[iIndex] = SetupWheel(trWheel, true);
			m_aWheels[iIndex].skidmarkSmoke = m_motoFxInfo.skidmarkSmokeFront;
			++iIndex;
		}
		
		// Rear wheels
		foreach (Transform trWheel in m_rearWheels) {
			m_aWheels[iIndex] = SetupWheel(trWheel, false);
			m_aWheels[iIndex].skidmarkSmoke = m_motoFxInfo.skidmarkSmokeRear;
			++iIndex;
		}
	}
	
	/// <summary>
	/// The tire and wheel graphic share one transform, so the spin in UpdateWheelGraphics rotates
	/// the wheel transform itself. Front wheels steer. Rear wheels drive, and that flag decides
	/// which wheels get brake slip in UpdateSkidmarks.
	/// </summary>
	private CENoColliderWheel SetupWheel(Transform trWheel, bool bIsFrontWheel) {
		CENoColliderWheel wheel = new CENoColliderWheel();
		
		wheel.wheelGraphicTransform = trWheel;
		wheel.wheelGraphicTransformParent = trWheel.parent;
		wheel.tireGraphicTransform = wheel.wheelGraphicTransform;
		
		if (bIsFrontWheel) {
			wheel.isSteerWheel = true;
		} else {
			wheel.isDriveWheel = true;
		}
		
		return wheel;
	}
	
	/// <summary>
	/// Per-frame visuals and gear selection. It is skipped when the vehicle is off or when the
	/// frame delta is zero, as when paused.
	/// </summary>
	private void Update () {
		if (m_drivingState == DrivingState.OFF) return;

		m_vehicleCurrentVelocity = m_rigidBody.velocity;
		Vector3 v3RelativeVelocity = m_transform.InverseTransformDirection(m_vehicleCurrentVelocity);
		
		float deltaTime = Time.deltaTime;
		if (deltaTime == 0.0f) return;

		if(m_isInTurboMode) {
			CheckTurboTime();
		}
		
		if (m_isVisible) {
			UpdateWheelGraphics(v3RelativeVelocity, deltaTime);
			
			if (m_speedFx != null) {
				m_speedFx.UpdateFX(v3RelativeVelocity.z);
			}
		}
		
		UpdateGear(v3RelativeVelocity);
		
		m_lastRelativeVelocity = v3RelativeVelocity;
	}
	
	/// <summary>
	/// The order matters. The raycast feeds CalculateState. CheckBrake may switch reverse, start a
	/// drift or overwrite the throttle before CalculateEnginePower reads them. Steering sets
	/// m_lastSteerAngle before ApplyThrottle uses it.
	/// </summary>
	void FixedUpdate () {
		
		// Pause cheking
		float deltaTime = C_DEFAULT_FIXED_DELTA_TIME * Time.timeScale;
		if (deltaTime == 0.0f) return;
		
		// In free mode the ground is cast every step. In constant-height mode the cast runs at
		// most about every 0.08–0.12 s. It runs before the OFF check, so a parked bike still
		// floats and settles.
		if (!m_useConstantHeight || Time.time - m_lastRaycastTime > C_FIXED_Y_RAYCAST_PERIOD * (1.0f + Random.Range(-0.2f, 0.2f))) {
			RaycastAgainstGround();
		}
		
		if (m_drivingState == DrivingState.OFF) return;
		
		
		m_vehicleCurrentVelocity = m_rigidBody.velocity;
		Vector3 v3RelativeVelocity = m_transform.InverseTransformDirection(m_vehicleCurrentVelocity);

		CalculateState();
		
		if (m_isOnTheGround) {
		
			// Passed by ref, so the damped local velocity is what every later step in this update
			// sees.
			AlignVelocityWithVehicle(ref v3RelativeVelocity, deltaTime);
			
			CheckBrake(v3RelativeVelocity, deltaTime);

			if (m_useAspiration) {
				ComputeAspiration(v3RelativeVelocity.z);
			}
			
			CalculateEnginePower(v3RelativeVelocity, deltaTime);
			
			if (m_vehicleCommand.steer != 0.0f) {
				ApplySteering(v3RelativeVelocity, deltaTime);
			} else {
				// Steering was just released. This records when, so a quick re-steer can count as
				// a flick and ReduceAngularVelocity can time its decay.
				if (m_timeSinceSteering != 0.0f) {
					m_timeSinceSteering = 0.0f;
					m_timeSinceNoSteering = Time.time;
				}
				
				ReduceAngularVelocity(v3RelativeVelocity, deltaTime);
			}
			
			ApplyThrottle(v3RelativeVelocity, deltaTime);
			
		} else {
			// In the air, no forces other than the physics engine's act. Only the steering timer
			// is reset, so steering restarts from zero after landing.
			if (m_timeSinceSteering != 0.0f) {
				m_timeSinceSteering = 0.0f;
				m_timeSinceNoSteering = Time.time;
			}
		}
		
		m_lastRelativeVelocity = v3RelativeVelocity;
	}
	
	/// <summary>
	/// Casts up to 10 units down along the bike's own up axis, starting 1 unit above its position.
	/// The hit picks the height handling and the ground field type, and a miss clears the field
	/// type.
	/// </summary>
	private void RaycastAgainstGround() {
		Vector3 v3Up = m_transform.up;
		Vector3 v3StartPoint = m_transform.localPosition + v3Up;
		m_lastRaycastTime = Time.time;
		
		m_lastRaycastWasHit = Physics.Raycast(v3StartPoint, -v3Up, out m_lastRaycastHit, 10, m_raycastLayer);
		
		// apply raycast results to motorcycle position/rotation
		if (m_lastRaycastWasHit) {
			if(m_useConstantHeight) {
				UpdateHeight();
			} else {
				
				Vector3 v3Normal = m_lastRaycastHit.normal;
				float fProjectedHeight = Vector3.Dot(m_transform.localPosition - m_lastRaycastHit.point, v3Normal);
				// Worked example with a height of 0.1: a projected height of 0.05 gives 0.5 (push
				// up), 0.12 gives −0.2 (pull down, inside the 0.3 band), and 0.2 gives −1 (no
				// force while driving).
				float fHeightRatio = (m_heightFromRoad - fProjectedHeight) / m_heightFromRoad;
				
				
				// This is zero when the bike's up matches the road normal. Otherwise its dot with
				// forward gives unequal left and right factors, and the uneven pushes at ±right
				// add a rolling torque.
				Vector3 v3TiltVector = Vector3.Cross(v3Normal, v3Up);
				
				float fTiltingRatio = Vector3.Dot(m_transform.forward, v3TiltVector);
				
				// While driving, the tilt split is halved and the band limit applies. When the
				// vehicle is off, the full split applies with no band, then spin is zeroed and
				// velocity is cut to 10% on each raycast so the bike comes to rest.
				if (m_drivingState != DrivingState.OFF) {
					if (fHeightRatio > -m_influenceLengthPct) {
						float fLeftForceFactor = (1.0f - fTiltingRatio*0.5f);
						float fRightForceFactor = (1.0f + fTiltingRatio*0.5f);
						m_rigidBody.AddForceAtPosition(m_mass * fHeightRatio * m_floatingStiffness * m_floatingForce * v3Normal * fLeftForceFactor, m_transform.localPosition + m_transform.right);
						m_rigidBody.AddForceAtPosition(m_mass * fHeightRatio * m_floatingStiffness * m_floatingForce * v3Normal * fRightForceFactor, m_transform.localPosition - m_transform.right);	
					}
				} else {
					float fLeftForceFactor = (1.0f - fTiltingRatio);
					float fRightForceFactor = (1.0f + fTiltingRatio);
					m_rigidBody.AddForceAtPosition(m_mass * fHeightRatio * m_floatingStiffness * m_floatingForce * v3Normal * fLeftForceFactor, m_transform.localPosition + m_transform.right);
					m_rigidBody.AddForceAtPosition(m_mass * fHeightRatio * m_floatingStiffness * m_floatingForce * v3Normal * fRightForceFactor, m_transform.localPosition - m_transform.right);
					
					m_rigidBody.angularVelocity = Vector3.zero;
					m_rigidBody.velocity = m_rigidBody.velocity * C_FIXED_Y_RAYCAST_PERIOD;
				}
			}
			
			// The ground material maps to a field type. A null material is treated like the road,
			// with no off-road penalties.
			PhysicMaterial material = m_lastRaycastHit.collider.sharedMaterial;
			
			if (material != null) {
				m_fieldType = CEVehiclePhysicsManager.Instance.GetFieldFromMaterial(material);
			} else {
				m_fieldType = null;
			}
			
		} else {
			m_fieldType = null;
		}
	}
	
	/// <summary>
	/// The ray starts 1 unit above the body, so a hit distance under 1.2 means the road is within
	/// about 0.2 units below it. Constant-height mode always counts as grounded. m_airTime holds
	/// the take-off time, or −1 on the ground.
	/// </summary>
	private void CalculateState() {
		bool bIsFalling = true;
		
		if (!m_useConstantHeight) {
			
			if (m_lastRaycastWasHit && m_lastRaycastHit.distance < 1.2f) {
				// Not falling while the bike is close to the road
				bIsFalling = false;
			}
		} else {
			bIsFalling = false;
		}
		
		
		if (!bIsFalling) {
			m_isOnTheGround = true;
			
			if (m_airTime >= 0) {
				m_airTime = -1.0f;
			}
		} else {
			m_isOnTheGround = false;
			
			if (m_airTime < 0) {
				m_airTime = Time.time;
			}
		}
	}
	
	/// <summary>
	/// Braking state machine. Throttle cancels reverse. Braking below the stop speed marks the bike
	/// immobile, and after m_timeBeforeReverse seconds in DRIVE it switches to reverse. At race
	/// end, braking at rest freezes the bike. Faster forward motion gets brake torque, and backward
	/// motion turns the brake input into reverse.
	/// </summary>
	private void CheckBrake(Vector3 v3RelativeVelocity, float deltaTime) {
		if (m_vehicleCommand.throttle > 0.0f && m_vehicleCommand.isMovingBack) {
			m_vehicleCommand.isMovingBack = false;
		}
		
		if (m_vehicleCommand.isBraking && !m_vehicleCommand.isMovingBack) {
			if (m_isImmobile) {
				if (m_drivingState == DrivingState.RACE_END) {
					m_brakeTorque = 0.0f;
					m_rigidBody.velocity = Vector3.zero;
					m_rigidBody.angularVelocity = Vector3.zero;
					
					return;
				} else {
					m_brakeTorque = m_brakeInfo.m_minBrakeForce;
				}
				
				if (Time.time - m_immobileBeginTime > m_brakeInfo.m_timeBeforeReverse) {
					if (m_drivingState == DrivingState.DRIVE) {
						m_vehicleCommand.isMovingBack = true;
					}
					m_isImmobile = false;
					m_brakeTorque = 0.0f;
				}
			} else {
				if (Mathf.Abs(v3RelativeVelocity.z) < m_brakeInfo.m_stopMovingSpeed) {
					m_isImmobile = true;
					if (m_immobileBeginTime < 0.0f) {
						m_immobileBeginTime = Time.time;
					}
					
					m_brakeTorque = m_brakeInfo.m_minBrakeForce;
				} else {
					m_immobileBeginTime = -1.0f;
					m_isImmobile = false;

					// Relative z below zero means the bike is rolling backward, so holding brake
					// turns into reverse with no brake torque.
					if (v3RelativeVelocity.z < 0.0f) { // if moving forwards -> brake. Otherwise -> go back
						m_vehicleCommand.isMovingBack = true;
						m_brakeTorque = 0.0f;
					} else {
						// z is positive here, so the sign term equals the minimum force. For
						// example, a multiplier of 20 and a minimum of 5 give max(20, 5) = 20.
						m_brakeTorque = Mathf.Max(m_brakeInfo.m_brakeForceMultiplier, m_brakeInfo.m_minBrakeForce * Mathf.Sign(v3RelativeVelocity.z));	
					}
				}
			}
		} else {
			m_isImmobile = false;
			m_brakeTorque = 0.0f;
			m_immobileBeginTime = -1.0f;
		}
		
		// Check whether drifting should be set or canceled
		if (m_brakeTorque != 0.0f && m_driftInfo.m_canDrift && Mathf.Abs(v3RelativeVelocity.z) > m_driftInfo.m_minSpeedToDrift && m_vehicleCommand.steer != 0.0f  && Mathf.Abs(m_timeSinceSteering) > C_FIXED_Y_RAYCAST_PERIOD) {
			if (!m_isDrifting && Mathf.Abs(m_vehicleCommand.steer) > 0.3f) {
				m_isDrifting = true;
				// Backdating the start by 0.1 s means the drift lerps in ApplySteering and
				// ApplyThrottle begin slightly advanced.
				m_timeSinceDrifting = Time.time - C_FIXED_Y_RAYCAST_PERIOD;
			}
			
			if (m_isDrifting) {
				Drift(v3RelativeVelocity);
			}
		} else {
			if (m_isDrifting) {
				m_isDrifting = false;
			}
		}
		
		// Check field Type
		if (m_fieldType != null && m_iCurrentGear > 1) {
			// Off-road braking is added only above gear 1, so pulling away on rough ground is not
			// held back.
			m_brakeTorque +=  m_fieldType.brakeForce * m_offRoadPenaltyCoef;
		}
		
		// Brake the moto
		if (m_brakeTorque != 0.0f) {
			if (m_drivingState == DrivingState.RACE_END) {
				m_brakeTorque *= 3.0f;
			}
			
			// Applied as a velocity change along −forward. For example, a torque of 20 with a 0.02
			// step removes 20 × 0.02 × 0.3 = 0.12 units/s per step, tripled at race end.
			m_rigidBody.AddRelativeForce(-m_brakeTorque * deltaTime * Vector3.forward * 0.3f, ForceMode.VelocityChange);	
		}
	}
	
	/// <summary>
	/// Overwrites the throttle in the command itself, so ApplyThrottle, and later steps until the
	/// input is written again, see the drift throttle instead of the player's.
	/// </summary>
	private void Drift(Vector3 v3RelativeVelocity) {
		m_brakeTorque *= m_driftInfo.m_driftingBrakeModifier;
		m_vehicleCommand.throttle = m_driftInfo.m_driftMotorForceMultiplier;
	}
	
	/// <summary>
	/// Reverse gives m_reverseForce until backward speed passes gear 0's max speed. Otherwise,
	/// unless braking without a drift, torque comes from the current gear's curve at the fraction
	/// through the gear's speed band. Turbo then scales it. Gear 0 reads gear 1, so at least two
	/// gears are required.
	/// </summary>
	private void CalculateEnginePower(Vector3 v3RelativeVelocity, float deltaTime) {
		if (m_vehicleCommand.isMovingBack) {
			
			if (v3RelativeVelocity.z < -m_gearsInfo.m_gears[0].maxGearSpeed) {
				m_currentTorque = 0.0f;
			} else {
				m_currentTorque = m_gearsInfo.m_reverseForce;
			}
			
			return;
		} else if (!m_vehicleCommand.isBraking || m_isDrifting) {
			if (m_iCurrentGear > 0) {
				float fPreviousGearSpeed = m_gearsInfo.m_gears[m_iCurrentGear - 1].maxGearSpeed;
				float fCurrentGearSpeed = m_gearsInfo.m_gears[m_iCurrentGear].maxGearSpeed;
				float fDeltaGearSpeed = fCurrentGearSpeed - fPreviousGearSpeed;	
				
				// The band starts at m_maxSpeedPercentNextGear of the previous gear's top. For
				// example, previous 20, current 40 and 0.9 give t = (28 − 18) / 20 = 0.5 at 28
				// units/s.
				float fPercentNextGear = Mathf.Clamp01((v3RelativeVelocity.z - fPreviousGearSpeed * m_gearsInfo.m_maxSpeedPercentNextGear) / fDeltaGearSpeed);
				
				m_currentTorque = m_gearsInfo.m_gears[m_iCurrentGear].torque.Evaluate(fPercentNextGear) * m_gearsInfo.m_accelerationMultiplier * m_gearsInfo.m_gears[m_iCurrentGear].torqueMultiplier;
				
				
			} else  if (m_iCurrentGear == 0) {
				// Gear 0 samples gear 1's curve, floored at m_accelerationAtStart so a standing
				// start gets that much torque, but scales it by gear 0's multiplier.
				float fPercentNextGear = v3RelativeVelocity.z / m_gearsInfo.m_gears[1].maxGearSpeed;
				
				m_currentTorque = m_gearsInfo.m_gears[1].torque.Evaluate(Mathf.Max(fPercentNextGear,m_gearsInfo.m_accelerationAtStart)) * m_gearsInfo.m_accelerationMultiplier * m_gearsInfo.m_gears[m_iCurrentGear].torqueMultiplier;
				
				if (v3RelativeVelocity.z < 0.0f) {
					m_currentTorque *= 2.0f;
					m_rigidBody.AddRelativeForce(-m_brakeTorque * deltaTime * Vector3.forward, ForceMode.VelocityChange);
				}
			} else if (m_iCurrentGear < 0) {
				m_currentTorque = 0.0f;
			}
			
		} else {
			m_currentTorque = 0.0f;
		}

		if(m_isInTurboMode) {
			if (! m_isDrifting) {
				m_currentTorque *= m_turboInfo.accelerationCoef;
			} else {
				// While drifting, turbo adds only a tenth of its coefficient. For example, a
				// coefficient of 1.5 gives ×1.15 instead of ×1.5.
				m_currentTorque *= 1+(m_turboInfo.accelerationCoef * C_FIXED_Y_RAYCAST_PERIOD);
			}
		}
	}
	
	/// <summary>
	/// Bleeds off local sideways and vertical velocity and leaves forward speed alone, then writes
	/// the result back to the rigidbody so the bike tracks where it points.
	/// </summary>
	private void AlignVelocityWithVehicle(ref Vector3 v3RelativeVelocity, float fixedDeltaTime) {
		v3RelativeVelocity.x = v3RelativeVelocity.x * (1.0f - C_ALIGN_VELOCITY_COEF * fixedDeltaTime);
		v3RelativeVelocity.y = v3RelativeVelocity.y * (1.0f - C_ALIGN_VELOCITY_COEF * fixedDeltaTime);
		
		m_rigidBody.velocity = m_transform.TransformDirection(v3RelativeVelocity);
	}
	
	/// <summary>
	/// Turns the torque into a thrust along the flattened forward direction, shaped by throttle
	/// rules for reverse, sharp steering, drifting and aspiration. It cuts thrust beyond max speed
	/// and always adds lateral friction against the sideways slide.
	/// </summary>
	private void ApplyThrottle(Vector3 v3RelativeVelocity, float fixedDeltaTime) {
		
		if (m_fieldType != null) {
			m_currentTorque = m_fieldType.throttleHandicap * m_currentTorque * m_offRoadPenaltyCoef;
		}
		
		m_currentTorque *= m_lateSpeedBonus;
		
		Vector3 v3HorizontalVector = m_transform.right; // Transform local horizontal unit
		Vector3 v3VelocityXZPlane = new Vector3(m_vehicleCurrentVelocity.x, 0.0f, m_vehicleCurrentVelocity.z);
		Vector3 v3VelocityAux = v3VelocityXZPlane;
		Vector3 zUnitVector = m_transform.forward;
		zUnitVector = new Vector3(zUnitVector.x, 0.0f,zUnitVector.z);
		Vector3 v3MovementDirection =Vector3.Normalize(zUnitVector);  // Transform local Vertical unit
		 
		// World-space right dotted with the horizontal velocity. Friction below pushes against
		// this sideways speed.
		float horizontalComponent = Vector3.Dot(v3HorizontalVector, v3VelocityAux); // Measure how fast the body is moving horizontally
		
		float throttle = m_vehicleCommand.throttle;
		
		float maxSpeed = m_gearsInfo.m_topSpeed * m_lateSpeedBonus;
		
		if (m_vehicleCommand.isMovingBack) {
			// Reverse uses full throttle, while the direction and size come from m_reverseForce
			// set in CalculateEnginePower.
			throttle = 1.0f;
		} else {
			if (Mathf.Abs(m_vehicleCommand.steer) > 0.6f && !m_isDrifting && m_fieldType == null) {
				// Wrapped in Max(…, 1), so this can only raise throttle. At top speed with full
				// steer held 0.2 s and a multiplier of 1.1, the term is 0.67 × 1.1 ≈ 0.73, so the
				// boost only starts above about 1.36 × top speed.
				throttle *= Mathf.Max(v3RelativeVelocity.z / (m_gearsInfo.m_topSpeed * 1.5f) * Mathf.Min(Mathf.Abs(m_timeSinceSteering * 5.0f), 1.0f) * m_turnTorqueMultiplier * Mathf.Abs(m_vehicleCommand.steer), 1);
			} else if (m_isDrifting && m_fieldType == null) {
				float driftingThrottle = Mathf.Max(1, v3RelativeVelocity.z / m_gearsInfo.m_topSpeed * m_driftInfo.m_driftMotorForceMultiplier * Mathf.Abs(m_vehicleCommand.steer));
				// Lerp clamps its factor, so the drift throttle blends in fully 1/m_driftLerpCoef
				// seconds after the drift starts.
				throttle *= Mathf.Lerp(1, driftingThrottle, ((Time.time - m_timeSinceDrifting) * m_driftInfo.m_driftLerpCoef));
			}
			
			if (m_fieldType == null && m_useAspiration && m_aspirationInfo.isAspired && !m_isDrifting) {
				throttle *= m_aspirationInfo.currentAspirationCoef;
				maxSpeed *= 1.1f;
			}
		}
		
		// Above 10 units/s and while steering, thrust is rotated about Y by the last steer angle
		// toward the steer side, pushing the bike into the turn. m_lastSteerAngle only changes
		// when ApplySteering runs past its low-speed exit.
		if (Mathf.Abs(v3RelativeVelocity.z) > 10.0f && m_vehicleCommand.steer != 0.0f) {
			float xComponent = v3MovementDirection.x;
			float zComponent = v3MovementDirection.z;
			float fAngle = m_lastSteerAngle * Mathf.Deg2Rad * Mathf.Sign(m_vehicleCommand.steer);
			v3MovementDirection.x = xComponent * Mathf.Cos(fAngle) - zComponent * Mathf.Sin(fAngle);
			v3MovementDirection.z = xComponent * Mathf.Sin(fAngle) + zComponent * Mathf.Cos(fAngle);
		}
		
		// Mass is included so the push gives the same acceleration whatever the rigidbody's mass.
		Vector3 v3Torque = v3MovementDirection * (m_currentTorque * throttle * m_power) * m_mass;
		
		if(m_isInTurboMode) {
			maxSpeed *= m_turboInfo.maxSpeedCoef; 
		}
		
		// Lerp clamps at 1, so above max speed grip stays at the max-speed value.
		float currentGrip = Mathf.Lerp(m_minSpeedCarGrip, m_maxSpeedCarGrip, v3VelocityAux.magnitude / maxSpeed);
		
		//NOTE: More grip == less horizontal drift
		Vector3 v3FrictionForce = v3HorizontalVector * (-horizontalComponent * m_mass * currentGrip);
		
		// Check if current speed is lower than top speed (and slower than maximum speed)
		if (v3VelocityAux.magnitude < maxSpeed) {
			// Below max speed the full thrust applies. Above it, 10% of the thrust pushes
			// backward. At exactly max speed there is no thrust.
			m_rigidBody.AddForce(v3Torque * fixedDeltaTime);
		} else  if (v3VelocityAux.magnitude > maxSpeed) {
			m_rigidBody.AddForce(-0.1f * v3Torque * fixedDeltaTime);
		}
		
		
		// Apply friction
		m_rigidBody.AddForce(v3FrictionForce * fixedDeltaTime);
	}
	
	/// <summary>
	/// Below 2 units/s, or below 1 with no throttle, it only damps yaw. Otherwise it accumulates
	/// signed steering time and builds a turn force from the speed-based steer angle and the brake,
	/// drift, field and reverse modifiers. It then writes the yaw rate straight into the rigidbody,
	/// capped by m_realMaxAngularVelocity.
	/// </summary>
	private void ApplySteering(Vector3 v3RelativeVelocity, float fixedDeltaTime) {
		
		if (Mathf.Abs(v3RelativeVelocity.z) < 2.0f || (m_vehicleCommand.throttle == 0.0f && Mathf.Abs(v3RelativeVelocity.z) < 1.0f)) {
			m_timeSinceNoSteering = Time.time;
			ReduceAngularVelocity(v3RelativeVelocity, fixedDeltaTime);
			
			return;
		}
		
		// Mathf.Sign returns 1 for 0. The timer therefore resets on every direction change, and on
		// a fresh left steer.
		if (Mathf.Sign(m_vehicleCommand.steer) != Mathf.Sign(m_timeSinceSteering)) {
			m_timeSinceSteering = 0.0f;
		}
		
		m_timeSinceSteering += fixedDeltaTime * Mathf.Sign(m_vehicleCommand.steer);
		
		float fFieldMultiplier = 1.0f;
		if (m_fieldType != null) {
			fFieldMultiplier = m_fieldType.steerHandicap;
		}
		
		float fSteerAngle = EvaluateSpeedToTurn(Mathf.Abs(v3RelativeVelocity.z));
		
		m_lastSteerAngle = fSteerAngle;
		
		// The speed-based steer angle as a 0..1 share of the maximum turn. It scales both the yaw
		// cap and the requested yaw.
		float fSteerNormalized = Mathf.Clamp01(fSteerAngle / m_gearsInfo.m_maxTurnDegrees);
		float fBrakeModifier = (m_vehicleCommand.isBraking && !m_vehicleCommand.isMovingBack) ? m_brakeInfo.m_turnMuliplier : 1.0f;
		
		if (m_isDrifting) {
			fBrakeModifier *= Mathf.Lerp(1.0f, m_driftInfo.m_steerAngleMultiplier, ((Time.time - m_timeSinceDrifting) * m_driftInfo.m_driftLerpCoef));
		}
		
		float fTurnForce = fSteerAngle * fBrakeModifier * fFieldMultiplier;
		
		if (m_vehicleCommand.isMovingBack) {
			fTurnForce = - fTurnForce;
		}
		
		
		//NOTE: The angular velocity of the motorbike is computed manually, this allows us to
		// make the steering feel more naturally. However is is mandatory to have a caladed rigidbody
		// with angular drag to 0 to allow the ultilities below to work properly.
		
		Vector3 v3AngularVelocity = m_rigidBody.angularVelocity;
		Vector3 v3AngularVelocityRelative = m_transform.InverseTransformDirection(v3AngularVelocity);
		
		//Update the angular velocity each frame so it feels more fluid
		float fSteerSign = Mathf.Sign(m_vehicleCommand.steer);
		if (m_vehicleCommand.isMovingBack) {
			fSteerSign = -fSteerSign;
		}
		
		//Limit the angular velocity to a maximum value (also considering the reversing penalty)
		float fMaxAngularVelLimit = m_realMaxAngularVelocity * fSteerNormalized;
		
		float fSteerAbs = Mathf.Abs(m_vehicleCommand.steer);
		float fInertia = Mathf.Abs(m_timeSinceSteering * m_vehicleTurnInverseInertia);
		
		
		//Change the limit if the player is enough down the current turn
		if (Mathf.Sign(v3AngularVelocityRelative.y) == fSteerSign || v3AngularVelocityRelative.y == 0) {
			
			fInertia = Mathf.Clamp(fInertia, 0.01f, 1.0f);
			
			// Steering back within 0.2 s of releasing jumps straight to 0.4 inertia. For example,
			// with an inverse inertia of 3 the timer becomes 0.133 s, so the turn doesn't restart
			// slowly.
			if (Time.time - m_timeSinceNoSteering < 0.2f) { // Mouse Flick function
				m_timeSinceSteering = 0.4f / m_vehicleTurnInverseInertia * Mathf.Sign(m_timeSinceSteering);
				fInertia = 0.4f;
			}
			
			fMaxAngularVelLimit *= fSteerAbs * fInertia * fBrakeModifier;
			
			// Contains steer × |steer|. For example, turn force 30, steer 1, inertia 0.4, turn 3
			// and normalized 0.5 give 18, and the clamp cuts that to 1.7 × 0.5 × 0.4 = 0.34 rad/s.
			float fAngularValue = fTurnForce * m_vehicleCommand.steer * fInertia * m_vehicleTurn * fSteerAbs * fSteerNormalized;
			
			v3AngularVelocityRelative.y = Mathf.Clamp(fAngularValue, -fMaxAngularVelLimit, fMaxAngularVelLimit);
			
			// Blends all three local components 80% toward the new value, which smooths sudden
			// jumps between steps.
			v3AngularVelocityRelative = Vector3.Lerp(m_lastAngularVelocity, v3AngularVelocityRelative, 0.8f);
		} else {
			// Still yawing the other way: the current yaw is clamped, then pushed toward the steer
			// side by at most 0.9 × |steer| × normalized × inertia per step. The inertia is
			// unclamped here.
			float fAngularValue = fTurnForce * m_vehicleCommand.steer * fInertia * m_vehicleTurn * fSteerAbs * fSteerNormalized;
			
			fMaxAngularVelLimit *= fSteerAbs * fInertia;
			
			v3AngularVelocityRelative.y = Mathf.Clamp(v3AngularVelocityRelative.y, -fMaxAngularVelLimit, fMaxAngularVelLimit);
			
			v3AngularVelocityRelative.y += Mathf.Clamp(fAngularValue, -0.9f * fSteerAbs * fSteerNormalized * fInertia, 0.9f * fSteerAbs * fSteerNormalized * fInertia);
		}
		
		m_lastAngularVelocity = v3AngularVelocityRelative;
		
		m_rigidBody.angularVelocity = m_transform.TransformDirection(v3AngularVelocityRelative);
	}
	
	/// <summary>
	/// Caps yaw at 20% of the speed-scaled limit, then shrinks it by (1 − t − 10·dt), where t is
	/// the seconds since release clamped to 0.1–0.8. At 0.02 s steps this keeps 70% just after
	/// release, and from 0.8 s on the yaw is zeroed.
	/// </summary>
	private void ReduceAngularVelocity(Vector3 relativeVelocity, float fixedDeltaTime) {
		
		Vector3 v3AngularVelocity = m_rigidBody.angularVelocity;
		Vector3 v3AngularVelocityRelative = m_transform.InverseTransformDirection(v3AngularVelocity);
		
		
		float fSteerAngle = EvaluateSpeedToTurn(Mathf.Abs(relativeVelocity.z));
		
		float fDtTime = Mathf.Clamp(Time.time - m_timeSinceNoSteering, 0.1f, 0.8f);
		float fSteerNormalized = Mathf.Clamp01(fSteerAngle / m_gearsInfo.m_maxTurnDegrees);
		
		v3AngularVelocityRelative.y = Mathf.Clamp(v3AngularVelocityRelative.y, - m_realMaxAngularVelocity * fSteerNormalized * 0.2f, m_realMaxAngularVelocity * fSteerNormalized * 0.2f);
		v3AngularVelocityRelative.y = v3AngularVelocityRelative.y * (1.0f - fDtTime - 10.0f * fixedDeltaTime);
		
		m_rigidBody.angularVelocity = m_transform.TransformDirection(v3AngularVelocityRelative);
		
	}
	
	/// <summary>
	/// Every index gets the single body-level grounded flag from CalculateState.
	/// </summary>
	public override bool IsWheelGrounded(int wheelIdx) {
		return m_isOnTheGround;
	}
	
	/// <summary>
	/// Leans the renderers toward a target angle from the last yaw rate and speed. The lean grows
	/// faster when swinging across from beyond 5 degrees the other way and eases back when it
	/// overshoots the target by 20%. It then picks pilot animations from the lean and spins every
	/// wheel by forward speed.
	/// </summary>
	private void UpdateWheelGraphics(Vector3 v3RelativeVelocity, float deltaTime) {
		
		int iWheelCount = 0;
		float fBrakeModifier = 1.0f;
		
		if (m_vehicleCommand.isBraking && !m_vehicleCommand.isMovingBack) {
			fBrakeModifier /= m_brakeInfo.m_turnMuliplier;
		}
		
		// Update steering
		float fVelocityNormalized = Mathf.Abs(v3RelativeVelocity.z * m_vehicleCommand.steer) / m_gearsInfo.m_topSpeed;
		// For example, a yaw of 1 rad/s at half top speed with full steer gives a target of 5
		// degrees, tripled-plus to 17.5 above 10 units/s.
		float fTargetAngle = Mathf.Abs(m_lastAngularVelocity.y * fVelocityNormalized * 10.0f); // Max Aproximated angle
		if (v3RelativeVelocity.z > 10.0f) {
			fTargetAngle *= 3.5f;
		}
		float fLastVisualAngle = m_lastVisualRotationAngle;
		
		bool bIsPlayBock = false;
		
		if (m_vehicleCommand.steer < 0.0f) {
			deltaTime *= Mathf.Abs(m_vehicleCommand.steer);
			
			if (m_lastVisualRotationAngle < fTargetAngle) {
				if (m_lastVisualRotationAngle < -5.0f) {
					deltaTime *= 1.5f;
				}
				m_lastVisualRotationAngle = Mathf.Min(m_lastVisualRotationAngle + m_visualRotationSpeed * deltaTime, fTargetAngle);
			} else if (m_lastVisualRotationAngle > fTargetAngle * 1.2f) {
				m_lastVisualRotationAngle = Mathf.Max(m_lastVisualRotationAngle - m_visualRotationSpeed * C_DEFAULT_FIXED_DELTA_TIME, fTargetAngle);
			}
		} else if (m_vehicleCommand.steer > 0.0f) {
			deltaTime *= Mathf.Abs(m_vehicleCommand.steer);
			
			if (m_lastVisualRotationAngle > -fTargetAngle) {
				if (m_lastVisualRotationAngle > 5.0f) {
					deltaTime *= 1.5f;
				}
				m_lastVisualRotationAngle = Mathf.Max(m_lastVisualRotationAngle - m_visualRotationSpeed * deltaTime, -fTargetAngle);
			} else if (m_lastVisualRotationAngle < -fTargetAngle * 1.2f) {
				m_lastVisualRotationAngle = Mathf.Min(m_lastVisualRotationAngle + m_visualRotationSpeed * C_DEFAULT_FIXED_DELTA_TIME, -fTargetAngle);
			}
		} else {
			bIsPlayBock = true;
			if (m_lastVisualRotationAngle != 0.0f) {
				
				if (m_lastVisualRotationAngle > 0.0f) {
					m_lastVisualRotationAngle = Mathf.Max(m_lastVisualRotationAngle - m_visualRotationSpeed * deltaTime, 0.0f);
				}  else if (m_lastVisualRotationAngle < 0.0f) {
					m_lastVisualRotationAngle = Mathf.Min(m_lastVisualRotationAngle + m_visualRotationSpeed * deltaTime, 0.0f);
				}
			}
		}
		
		if (m_lastVisualRotationAngle != 0.0f) {
			// Halves the change from the previous frame. This is skipped once the lean is exactly
			// 0, so the renderers keep their last z angle.
			m_lastVisualRotationAngle = Mathf.Lerp(fLastVisualAngle, m_lastVisualRotationAngle, 0.5f);
			Vector3 v3RenderersRotation = m_renderers.eulerAngles;
			v3RenderersRotation.z = m_lastVisualRotationAngle;
			
			m_renderers.eulerAngles = v3RenderersRotation;
			
			// Leaning past 10 degrees either way plays the matching turn animation while steering
			// that way. Releasing steering plays the matching _BACK animation, and inside ±10
			// degrees any last LEFT or RIGHT is returned to centre.
			if (m_lastVisualRotationAngle < -10.0f && m_useAnimations) {
				if (bIsPlayBock) {
					if (m_pilotAnimations.m_lastAnimationPlayed == (int)AnimToPlay.RIGHT) {
						m_pilotAnimations.TryPlayAnimationWithLastAnimCompletion((int)AnimToPlay.RIGHT_BACK);
					}
				} else {
					if (m_vehicleCommand.steer > 0.0f) {
						m_pilotAnimations.TryPlayAnimation((int)AnimToPlay.RIGHT);
					}
				}
			} else if (m_lastVisualRotationAngle > 10.0f && m_useAnimations) {
				if (bIsPlayBock) {
					if (m_pilotAnimations.m_lastAnimationPlayed == (int)AnimToPlay.LEFT) {
						m_pilotAnimations.TryPlayAnimationWithLastAnimCompletion((int)AnimToPlay.LEFT_BACK);
					}
				} else {
					if (m_vehicleCommand.steer < 0.0f) {
						m_pilotAnimations.TryPlayAnimation((int)AnimToPlay.LEFT);
					}
				}
			} else if (m_useAnimations) { // Return to central anim
				
				if (m_pilotAnimations.m_lastAnimationPlayed == (int)AnimToPlay.LEFT) {
					m_pilotAnimations.TryPlayAnimationWithLastAnimCompletion((int)AnimToPlay.LEFT_BACK);
				} else if (m_pilotAnimations.m_lastAnimationPlayed == (int)AnimToPlay.RIGHT) {
					m_pilotAnimations.TryPlayAnimationWithLastAnimCompletion((int)AnimToPlay.RIGHT_BACK);
				}
			}
		} else if (m_useAnimations) {
			if (m_pilotAnimations.m_lastAnimationPlayed == (int)AnimToPlay.LEFT) {
				m_pilotAnimations.TryPlayAnimationWithLastAnimCompletion((int)AnimToPlay.LEFT_BACK);
			} else if (m_pilotAnimations.m_lastAnimationPlayed == (int)AnimToPlay.RIGHT) {
				m_pilotAnimations.TryPlayAnimationWithLastAnimCompletion((int)AnimToPlay.RIGHT_BACK);
			}
		}
		
		
		// Update wheel rotation
		foreach (CENoColliderWheel currentWheel in m_aWheels) {
			// deltaTime has been scaled by |steer| above for the lean; the spin takes the frame's.
			currentWheel.tireGraphicTransform.Rotate(v3RelativeVelocity.z * 1.6f * Time.deltaTime * Mathf.Rad2Deg, 0.0f, 0.0f);
			
			iWheelCount++;
		}
	}
	
	/// <summary>
	/// Per wheel and only when grounded, this samples the contact point at the bottom of the wheel.
	/// It rate-limits skidmark emission through m_aSkidmarkTime[wheelCount], derives turn and brake
	/// slip, extends or breaks the skid strip, and drives that wheel's smoke and the skid sound.
	/// </summary>
	private void UpdateSkidmarks(CENoColliderWheel currentWheel, int wheelCount, bool isGrounded, Transform wheelTransform, Vector3 v3RelativeVelocity) {
		
		// Calculate the dependent time
		float currentDeltaTime = Time.deltaTime;
		
		// Update skidmarks
		if (isGrounded) {
			
			// store the latest ground normal for later use
			currentWheel.lastGroundNormal = m_lastRaycastHit.normal;
			
			// calculate some values
			Vector3 point = wheelTransform.position - m_transform.up * m_wheelRadius;
			
			// calculate the wheel movement relative to the ground
			currentWheel.wheelVelocity = m_rigidBody.GetPointVelocity(point);
			
			// wheel velocity in local space?
			currentWheel.groundSpeed = currentWheel.wheelGraphicTransform.InverseTransformDirection(currentWheel.wheelVelocity);
			
			// draw skidmarks?
			if (m_skidmarks != null) {
				
				// accumulate skidmarking time for this wheel, this is because skidmarks are not created each frame
				currentWheel.lastEmitDuration += currentDeltaTime;
				
				// While the strip continues, new segments are added only after at least 0.025 s
				// has accumulated, and time is summed until then.
				if (m_aSkidmarkTime[wheelCount] < 0.025f && currentWheel.lastSkidmark != -1) {
					
					m_aSkidmarkTime[wheelCount] += currentDeltaTime;
					
					currentWheel.skidmarkSmoke.loop = true;
				} else { // add a new skidmark part to the strip
					
					// Zero accumulated time means this is the first emission, so the frame delta
					// stands in for it. The segment is placed ahead by velocity × this time.
					float usedSkidTime = (m_aSkidmarkTime[wheelCount]==0.0f) ? currentDeltaTime : m_aSkidmarkTime[wheelCount];
					m_aSkidmarkTime[wheelCount] = 0.0f;
					
					float brakeSlip = 0.0f;
					
					// Only rear wheels get brake slip, set to 30% of the contact speed and only
					// while braking forward.
					if (m_vehicleCommand.isBraking && currentWheel.isDriveWheel && !m_vehicleCommand.isMovingBack) {
						brakeSlip = currentWheel.wheelVelocity.magnitude * 0.3f;
					}
					
					// This is the squared ratio of lateral to forward speed. Worked example: 3
					// lateral and 10 forward give 0.09, and at full steer turnSlip is 0.9, above
					// 0.5. Forward counts as at least 2 (the speed steering needs), so near a
					// standstill it follows the sideways slide.
					float speedPercent = v3RelativeVelocity.x / Mathf.Max(Mathf.Abs(v3RelativeVelocity.z), 2.0f);
					speedPercent *= speedPercent;
					
					float turnSlip = Mathf.Abs(m_vehicleCommand.steer) * speedPercent * 10.0f;
					float maxSlip = Mathf.Max(turnSlip, brakeSlip);
					
					float slipThreshold = 0.6f;
					
					// A skid needs turn slip above 0.5 or brake slip above 0.1. Smoke needs more,
					// at least 0.6.
					if (turnSlip > 0.5f || brakeSlip > C_FIXED_Y_RAYCAST_PERIOD) {
						
						// add a new skidmark part to the strip
						if (currentWheel.lastSkidmark != -1 && m_isDisplayingEffects) {
							// Continuing strip: slow braking below 10 units/s lets the smoke run
							// out. Otherwise smoke speed follows forward speed and size follows
							// the slip beyond 0.6, so a slip of 0.9 sits 30% of the way from min
							// to max size.
							if (maxSlip > slipThreshold) {
								
								if (Mathf.Abs(v3RelativeVelocity.z) < 10.0f && brakeSlip != 0.0f) {
									currentWheel.skidmarkSmoke.loop = false;
								} else {
									// Smoke influence
									float fSmokeSpeed = Mathf.Lerp(-m_motoFxInfo.minSmokeParticlesSpeed, -m_motoFxInfo.maxSmokeParticlesSpeed, (v3RelativeVelocity.z - m_motoFxInfo.minSpeedToSmokeSpeed) / m_gearsInfo.m_topSpeed);
									currentWheel.skidmarkSmoke.startSpeed = fSmokeSpeed;
									currentWheel.skidmarkSmoke.startSize = Mathf.Lerp(m_motoFxInfo.minSmokeSize, m_motoFxInfo.maxSmokeSize, maxSlip - slipThreshold);
									
									if (!currentWheel.skidmarkSmoke.isPlaying) {
										currentWheel.skidmarkSmoke.loop = true;
										currentWheel.skidmarkSmoke.Play();
									}
								}
							}
						} else if (m_isDisplayingEffects){
							if (v3RelativeVelocity.z < 10.0f && brakeSlip != 0.0f) {
								currentWheel.skidmarkSmoke.loop = false;
							} else {
								if (maxSlip > slipThreshold && v3RelativeVelocity.z > 10.0f) {
									// Smoke influence
									float fSmokeSpeed = Mathf.Lerp(-m_motoFxInfo.minSmokeParticlesSpeed, -m_motoFxInfo.maxSmokeParticlesSpeed, (v3RelativeVelocity.z - m_motoFxInfo.minSpeedToSmokeSpeed) / m_gearsInfo.m_topSpeed);
									currentWheel.skidmarkSmoke.startSpeed = fSmokeSpeed;
									currentWheel.skidmarkSmoke.startSize = Mathf.Lerp(m_motoFxInfo.minSmokeSize, m_motoFxInfo.maxSmokeSize, maxSlip - slipThreshold);
									
									currentWheel.skidmarkSmoke.loop = true;
									currentWheel.skidmarkSmoke.Play();
								}
							}
						}
						
						currentWheel.lastEmitDuration = 0.0f;
							
						currentWheel.lastSkidmark = m_skidmarks.AddSkidMark(point + m_rigidBody.velocity * usedSkidTime,
							m_lastRaycastHit.normal,
							turnSlip + brakeSlip,
							currentWheel.lastSkidmark);
						m_carSoundManager.Skid(true, Mathf.Clamp01(Mathf.Max(turnSlip, brakeSlip)));
					} else {
						// No slip breaks the strip. The smoke stops looping, and the skid sound
						// stops, only once 0.1 s has passed since the last emission.
						currentWheel.lastSkidmark = -1;
						
						if (currentWheel.skidmarkSmoke.isPlaying && currentWheel.lastEmitDuration > C_FIXED_Y_RAYCAST_PERIOD) {
							currentWheel.skidmarkSmoke.loop = false;
							m_carSoundManager.Skid(false, 0.0f);
						}
						
						currentWheel.consecutiveSkidmarkRequest = 0;
					}
				}
			}
		} else {
			// reset the skidmark flag for this wheel
			if (m_skidmarks != null && m_isDisplayingEffects) {
				// An airborne wheel breaks its strip, so the next landing starts a new one.
				currentWheel.lastSkidmark = -1;
				m_carSoundManager.Skid(false, 0.0f);
			}
		}
	}
	
	/// <summary>
	/// Moves the bike along its own up axis to sit exactly m_heightFromRoad above the hit point. It
	/// then aims it along the vector from PlaneUtils.ProjectVectorOnPlane while keeping its current
	/// up, so road slope does not tilt the bike.
	/// </summary>
	private void UpdateHeight() {
		if (!m_lastRaycastWasHit) {
			return;
		}
		Vector3 v3Up = m_transform.up;
		float fProjectedHeight = Vector3.Dot(m_transform.localPosition - m_lastRaycastHit.point, v3Up);
		
		if (fProjectedHeight != m_heightFromRoad) {
			Vector3 v3NewLocalPosition = m_transform.localPosition + (m_heightFromRoad - fProjectedHeight) * v3Up;
			
			m_transform.localPosition = v3NewLocalPosition;
			Vector3 v3NewForward =  PlaneUtils.ProjectVectorOnPlane(v3Up, m_lastRaycastHit.point, m_transform.forward);	
			m_transform.LookAt(v3NewLocalPosition + v3NewForward.normalized, v3Up);
		}
	}
	
	#region Callbacks
	
	#region CEIVehicleBehaviour Callbacks
	/// <summary>
	/// Must be assigned before the race starts. OnRaceBegin, the end-of-race coroutine and the
	/// animation code in UpdateWheelGraphics call it with no null check.
	/// </summary>
	public void SetPilotAnimator(CEVehicleAnimator animator) {
		m_pilotAnimations = animator;
	}
	protected override void OnRaceBegin() {
		m_pilotAnimations.PlayAnimation((int)AnimToPlay.SIT);
	}
	
	/// <summary>
	/// Turbo start resets the wheeling angle and forces a positive wheeling speed.
	/// </summary>
	protected override void OnTurboActivatedSpecific() {
		m_currentWheelingAngle = 0.0f;
		m_wheelingSpeed = Mathf.Abs(m_wheelingSpeed);
	}

	protected override void OnStopTurboSpecific() {
	}
	
	public override void OnRaceEnd () {
		// The sit animation reverses 0.6 s of scaled game time after the race ends, since
		// WaitForSeconds follows Time.timeScale.
		StartCoroutine(PlayEndAnimDelayed(0.6f));
	}
	
	private IEnumerator PlayEndAnimDelayed(float delay) {
		yield return new WaitForSeconds(delay);
		m_pilotAnimations.PlayAnimationReversed((int)AnimToPlay.SIT);
	}
	
	#endregion
	#endregion
}
