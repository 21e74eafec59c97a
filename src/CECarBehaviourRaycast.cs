//---------------------------------------------------------------------------------
// File : CECarBehaviourRaycast.cs
// Description : Vehicle behavioural class for raycast-based vehicle

using System.Collections;
using UnityEngine;

public class CECarBehaviourRaycast : CEIVehicleBehaviour {

    public const float C_DEFAULT_FIXED_DELTA_TIME   = 0.02f;
    public const float C_FIXED_Y_RAYCAST_PERIOD     = 0.1f;
    public const float C_ALIGN_VELOCITY_COEF        = 2.5f;

    #region Serialized Variables

    // Min speed (km/h) at which we have the minSpeedCarGrip in the turn
    [SerializeField]
    private float m_minSpeedCarGrip = 70.0f;

    // Max speed (km/h) at which we have the m_maxSpeedCarGrip in the turn
    [SerializeField]
    private float m_maxSpeedCarGrip = 70.0f;

    // Power coming from motor
    [SerializeField]
    private float m_power = 1500.0f;

    // Max turn velocity for car at speed = 50km/h
    [SerializeField]
    private float m_maxAngularVelocityBase = 1.7f;

    // Acceleration for car when turning
    [SerializeField]
    private float m_carTurn = 3.0f;

    // Acceleration for car when turning (this will affect inertia for the turn)
    [SerializeField]
    private float m_carTurnInverseInertia = 3.0f;

    // Radius of the wheels, used to compute the position of skidmarks beneath the wheels
    [SerializeField]
    private float m_wheelRadius = 0.4f;

    // Height to hover from the ground (hover only)
    [SerializeField]
    private float m_heightFromRoad = 0.1f;    
    // Hanging force for normal direction (hover only)
    [SerializeField]
    private float m_floatingForce = 20.0f;
    // Stiffness to raycast validation
    [SerializeField]
    private float m_floatingStiffness = 1.0f;    
    // Influence percentage = [0,1]
    [SerializeField]
    private float m_influenceLengthPct = 0.3f;
    
    // Power to apply to current instant acceleration when turning
    [SerializeField]
    private float m_turnTorqueMultiplier = 1.1f;

    // Penalty to movement and steering when driving off road surface
    [SerializeField]
    private float m_offRoadPenaltyCoef = 1.5f;

    // Angle coef bween acceleration torque and wheel visual rotation
    [SerializeField]
    private float m_visualWheelRotationCoef = 0.8f;

    // Speed at which the steered wheel will turn
    [SerializeField]
    private float m_steerWheelTurnSpeed = 1.0f;

    // Min brake coef to display skidmarks
    [SerializeField]
    private float m_minBrakeCoefForSkids = 0.5f;

    // Duration between vibration loop iterations when driving offroad (in seconds)
    [SerializeField]
    private float m_timeBetweenVibrationsOffroad = 0.3f;

    #endregion
    #region Variables

    private float m_currentTorque;

    // Wheel Colliders
    private CENoColliderWheel[] m_aWheels;

    // Mass
    private float m_mass;

    // The vehicle center of mass, positionned by a transform in the prefab
    [SerializeField]
    private Transform m_centerOfMass;

    // The vehicle velocity
    private Vector3 m_carCurrentVelocity;

    // Angle of the front wheels
    private float m_lastSteerAngle;

    // Last raycast structure
    private RaycastHit m_lastRaycastHit;
    private bool m_lastRaycastWasHit;
    private float m_lastRaycastTime;

    // Raycast layerMask
    private int m_raycastLayer;

    // Time the vehicle needs to drive backward when braking
    private float m_immobileBeginTime = -1.0f;

    // Torque of brake
    private float m_brakeTorque;
    // Used by brake For fullstop behaviour
    private bool m_isImmobile;

    // Signed time spent steering in the current direction
    private float m_timeSinceSteering;
    // Time since last no steer
    private float m_timeSinceNoSteering;

    // Time since drift started
    private float m_timeSinceDrifting;

    // Constant height of vehicle
    [SerializeField]
    private bool m_useConstantHeight;

    // Effects for special car damages
    [SerializeField]
    protected CarFxInfo m_carFxInfo;

    // Last angular velocity vector
    private Vector3 m_lastAngularVelocity;

    // Maximum allowed angular velocity, updated on starting accordin gear information
    private float m_realMaxAngularVelocity;

    // Last steer wheel local angle
    private float m_lastSteerWheelAngle;

    // Whether to use speed to compute brake torque or only the tick timer
    [SerializeField]
    private bool m_useSpeedToComputeBrakeForce;

    private bool m_isVibratingCameraOffroad;

    #endregion

    public override void InitializeComponent() {
        InitCommon();

        // Initialize Fx speed
        if (m_speedFx != null) {
            m_speedFx.InitFx(m_gearsInfo.m_topSpeed);
        }

        m_isDisplayingEffects = CEQualityManager.IsUsingEffects();

        Vector3 v3LocalPosition = m_transform.localPosition;  // original height

        m_transform.localPosition = v3LocalPosition;

        // Initialize wheel properties
        m_timeSinceSteering = 0.0f;
        m_timeSinceNoSteering = 0.0f;
        m_mass = m_rigidBody.mass;
        m_rigidBody.centerOfMass = m_centerOfMass.localPosition;        
        if (m_useConstantHeight) {
            m_rigidBody.constraints = RigidbodyConstraints.FreezePositionY
                | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
            m_rigidBody.useGravity = false;
        }
        else {
            m_rigidBody.constraints = RigidbodyConstraints.None;
        }

        // Raycast layer
        m_raycastLayer = 1 << CEVehiclePhysicsManager.Instance.RoadLayer;

        // Init flags
        m_brakeTorque = 0.0f;

        SetupWheels();

        m_realMaxAngularVelocity = m_maxAngularVelocityBase * (1.0f +
                (m_gearsInfo.m_topSpeed - 50.0f) / (76.3f - 50.0f) * C_FIXED_Y_RAYCAST_PERIOD);
    }

    private void OnDestroy() {       
        // Destroy CE wheels
        if (m_aWheels != null) {
            for (int i = 0; i < m_aWheels.Length; ++i) {
                m_aWheels[i] = null;
            }
            m_aWheels = null;
        }

        m_centerOfMass = null;

        m_carFxInfo = null;

        OnDestroyCommon();
    }

    private void SetupWheels() {
        int iWheelIndex = 0;        
        m_aWheels = new CENoColliderWheel[m_frontWheels.Length + m_rearWheels.Length];

        foreach (Transform frontWheel in m_frontWheels) {
            m_aWheels[iWheelIndex] = SetupWheel(frontWheel, true);
            // Slot 0 gets the front-left smoke and every other front wheel gets front-right. This
            // relies on the front-left wheel being listed first and exactly two front wheels.
            if (iWheelIndex == 0) {
                m_aWheels[iWheelIndex].skidmarkSmoke = m_carFxInfo.skidmarkSmokeFL;
            } else {
                m_aWheels[iWheelIndex].skidmarkSmoke = m_carFxInfo.skidmarkSmokeFR;
            }

            ++iWheelIndex;
        }

        foreach (Transform rearWheel in m_rearWheels) {
            m_aWheels[iWheelIndex] = SetupWheel(rearWheel, false);
            // Slot 2 maps to rear-left. This assumes exactly two front wheels ahead of it in the
            // array.
            if (iWheelIndex == 2) {
                m_aWheels[iWheelIndex].skidmarkSmoke = m_carFxInfo.skidmarkSmokeRL;
            } else {
                m_aWheels[iWheelIndex].skidmarkSmoke = m_carFxInfo.skidmarkSmokeRR;
            }

            ++iWheelIndex;
        }
    }

    private CENoColliderWheel SetupWheel(Transform trWheel, bool bIsFrontWheel) {
        CENoColliderWheel NoColliderWheel = new CENoColliderWheel();
        NoColliderWheel.wheelGraphicTransform = trWheel;
        NoColliderWheel.wheelGraphicTransformParent = trWheel.parent;
        NoColliderWheel.tireGraphicTransform = NoColliderWheel.wheelGraphicTransform;

        if (bIsFrontWheel) {
            NoColliderWheel.isSteerWheel = true;
        } else {
            NoColliderWheel.isDriveWheel = true;
        }
        return NoColliderWheel;
    }

    /**************************************************************************
     * Main update - Animate wheels, update velocity and relative velocity
     *************************************************************************/
    private void Update() {
        // Nothing to do while waiting
        if (m_drivingState == CEIVehicleBehaviour.DrivingState.WAIT) {
            return;
        }

        // Velocity of the RigidBody(m_rigidBody)
        m_carCurrentVelocity = m_rigidBody.velocity;

        // We need only the relative velocity on the Z local axis
        Vector3 v3RelativeVelocity = m_transform.InverseTransformDirection(m_carCurrentVelocity);

        // Time.deltaTime already includes the time scale. At timeScale 0 the update is skipped.
        float deltaTime = Time.deltaTime;

        if (deltaTime == 0) {
            return;
        }

        if (m_isInTurboMode) {
            CheckTurboTime();
        }

        if (m_isVisible) {
            UpdateWheelGraphics(v3RelativeVelocity, deltaTime);

            if (m_speedFx != null) {
                m_speedFx.UpdateFX(v3RelativeVelocity.z);
            }
        }

        UpdateGear(v3RelativeVelocity);

        // Remember last relative speeds
        m_lastRelativeVelocity = v3RelativeVelocity;
    }

    /**************************************************************************
     * Main fixed update - Raycast ground, update physics
     *************************************************************************/
    private void FixedUpdate() {
        // The nominal 0.02 step is used instead of Time.fixedDeltaTime, and it is scaled by
        // timeScale. A paused game, where timeScale is 0, therefore skips everything below.
        float fixedDeltaTime = C_DEFAULT_FIXED_DELTA_TIME * Time.timeScale;

        if (fixedDeltaTime == 0) {
            return;
        }

        // Raycast (not every frame)
        if (!m_useConstantHeight || (Time.time - m_lastRaycastTime) > (C_FIXED_Y_RAYCAST_PERIOD * (1.0f + Random.Range(-0.2f, 0.2f)))) {
            RaycastAgainstGround();
        }

        // Is the player currently moving?
        if (m_drivingState == CEIVehicleBehaviour.DrivingState.WAIT) {
            return;
        }

        // Velocity of the RigidBody(m_rigidBody)
        m_carCurrentVelocity = m_rigidBody.velocity;

        // We need only the relative velocity on the Z local axis
        Vector3 v3RelativeVelocity = m_transform.InverseTransformDirection(m_carCurrentVelocity);

        // The grounded state is worked out from the latest ray, which may be up to about 0.12 s
        // old when constant height is used.
        CalculateState();

        // If the car is on the ground
        if (m_isOnTheGround) {
            AlignVelocityWithVehicle(ref v3RelativeVelocity, fixedDeltaTime);

            CheckBrake(v3RelativeVelocity, fixedDeltaTime);

            if (m_useAspiration) {
               ComputeAspiration(v3RelativeVelocity.z);
            }

            CalculateEnginePower(v3RelativeVelocity, fixedDeltaTime);

            if (Mathf.Abs(m_vehicleCommand.steer) > 0.0f) {
                ApplySteering(v3RelativeVelocity, fixedDeltaTime);
            } else {
                if (m_timeSinceSteering != 0.0f) {
                    m_timeSinceSteering = 0.0f;
                    m_timeSinceNoSteering = Time.time;
                }
                ReduceAngularVelocity(v3RelativeVelocity, fixedDeltaTime);
            }
            ApplyThrottle(v3RelativeVelocity, fixedDeltaTime);
        } else if (m_timeSinceSteering != 0.0f) {
            m_timeSinceSteering = 0.0f;
            m_timeSinceNoSteering = Time.time;
        }

        // Remember last relative speeds
        m_lastRelativeVelocity = v3RelativeVelocity;
    }

    /**************************************************************************
     * Raycast agaist the road, update Y wheel position, Compute hanging force
     *************************************************************************/
    private void RaycastAgainstGround() {
        // Up direction of vehicle
        Vector3 v3UpDirection = m_transform.up;
        // The local position is used as a world position. This only matches when the car has no
        // parent or its parent sits at the origin.
        Vector3 origin = m_transform.localPosition + v3UpDirection;

        m_lastRaycastTime = Time.time;
        // Avoid a declaration at each update
        m_lastRaycastWasHit = Physics.Raycast(origin, -v3UpDirection, out m_lastRaycastHit, 10.0f, m_raycastLayer);

        if (m_lastRaycastWasHit) {
            if (m_useConstantHeight) {
                UpdateHeight();
            } else {
                // Get normal of road
                Vector3 v3RoadNormal = m_lastRaycastHit.normal;

                // Dot road normal and vehicle up direction to get current height
                float fCurrentHeight = Vector3.Dot(m_transform.localPosition - m_lastRaycastHit.point, v3RoadNormal);

                // Compare this height and force to get to the correct height (vehicle suspension)
                float fDifferenceInHeight = (m_heightFromRoad - fCurrentHeight) / m_heightFromRoad;

                // Right vector to control the vehicle roll and yaw corrections
                Vector3 v3RightVector = Vector3.Cross(v3RoadNormal, v3UpDirection);

                // This will help us to determinate the roll and yaw corrections power according
                // to the turn velocity
                float fActualRollingVelocity = Vector3.Dot(m_transform.forward, v3RightVector);

                // Driving or stopped?
                if (m_drivingState != CEIVehicleBehaviour.DrivingState.WAIT) {
                    // Does it in range of influence?
                    if (fDifferenceInHeight > -m_influenceLengthPct) {
                        // Compute corrections to make vehicle up vector equal to normal map of the road.
                        float trackingModifier = 1.0f - (0.5f * fActualRollingVelocity);
                        // The right-side force is weighted opposite to the left side. The
                        // difference between the two corrects roll towards the road normal.
                        float trackingModifier_R = 1.0f + (0.5f * fActualRollingVelocity);

                        // Apply hanging power for both wheels
                        m_rigidBody.AddForceAtPosition(m_mass * fDifferenceInHeight * m_floatingStiffness * m_floatingForce * v3RoadNormal * trackingModifier,
                            m_transform.localPosition + m_transform.right, ForceMode.Force);
                        // The two forces act one unit to the right and one unit to the left of the
                        // pivot, so any imbalance between them produces roll torque.
                        m_rigidBody.AddForceAtPosition(m_mass * fDifferenceInHeight * m_floatingStiffness * m_floatingForce * v3RoadNormal * trackingModifier_R,
                            m_transform.localPosition - m_transform.right, ForceMode.Force);
                    }
                } else {
                    // While waiting, the full rolling term is used instead of half, and no
                    // influence-range check is made, so the car settles onto the grid.
                    float trackingModifier = 1.0f - fActualRollingVelocity;
                    float trackingModifier_R = 1.0f + fActualRollingVelocity;

                    // Apply hanging power for both wheels
                    m_rigidBody.AddForceAtPosition(m_mass * fDifferenceInHeight * m_floatingStiffness * m_floatingForce * v3RoadNormal * trackingModifier,
                        m_transform.localPosition + m_transform.right, ForceMode.Force);
                    m_rigidBody.AddForceAtPosition(m_mass * fDifferenceInHeight * m_floatingStiffness * m_floatingForce * v3RoadNormal * trackingModifier_R,
                        m_transform.localPosition - m_transform.right, ForceMode.Force);

                    // Stop all the movement
                    m_rigidBody.angularVelocity = Vector3.zero;
                    // Velocity is cut to 10% on each ray while waiting, so any drift dies out
                    // within a few steps.
                    m_rigidBody.velocity = m_rigidBody.velocity * C_FIXED_Y_RAYCAST_PERIOD;
                }
            }

            // A road collider with no physic material counts as on-road. Only a material known to
            // the physics manager gives a field type.
            PhysicMaterial physicMaterial = m_lastRaycastHit.collider.sharedMaterial;
            if (physicMaterial != null) {
                m_fieldType = CEVehiclePhysicsManager.Instance.GetFieldFromMaterial(physicMaterial);
            } else {
                m_fieldType = null;
            }
        } else {
            m_fieldType = null;
        }
    }

    private void CalculateState() {
        bool bIsOnTheGround = true;

        // Are we in the air?(for special air FX)
        if (!m_useConstantHeight) {
            // The ray starts one unit above the pivot along the up vector. A hit closer than 1.2
            // therefore means the road is within about 0.2 below the pivot.
            if (m_lastRaycastWasHit && m_lastRaycastHit.distance < 1.2f) {
                bIsOnTheGround = false;
            }
        } else {
            // With constant height the car is always treated as grounded, whatever the last ray
            // returned.
            bIsOnTheGround = false;
        }

        // Are we on the ground
        if (!bIsOnTheGround) {
            // Grounded branch. m_airTime is reset to -1 so that the next take-off can record a
            // fresh start time.
            m_isOnTheGround = true;

            if (m_airTime >= 0.0f) {
                m_airTime = -1.0f;
            }
        } else {
            m_isOnTheGround = false;

            if (m_airTime < 0.0f) {
                // The take-off time is only recorded once per airborne period, while m_airTime is
                // still negative.
                m_airTime = Time.time;
            }
        }
    }

    private void CheckBrake(Vector3 v3RelativeVelocity, float deltaTime) {
        // Are we throttling in the invert side?
        if (m_vehicleCommand.throttle > 0.0f && m_vehicleCommand.isMovingBack) {
            m_vehicleCommand.isMovingBack = false;
        }

        // Is the player braking?
        if (m_vehicleCommand.isBraking && !m_vehicleCommand.isMovingBack) {
            // Full stop ?
            if (m_isImmobile) {
                // Continue to apply brakes if we are on end line
                if (m_drivingState == CEIVehicleBehaviour.DrivingState.RACE_END) {
                    // Stop moving
                    m_brakeTorque = 0.0f;
                    // At race end the car is pinned in place every step while the brake is held.
                    if (m_brakeInfo.m_brakeBeginTime >= 0.0f) {
                        m_brakeInfo.m_brakeBeginTime = -1.0f;
                    }
                    m_rigidBody.velocity = Vector3.zero;
                    m_rigidBody.angularVelocity = Vector3.zero;
                    return;
                }

                // If player want to go backward we wait until speed is smaller than 1
                if (Time.time - m_immobileBeginTime > m_brakeInfo.m_timeBeforeReverse) {
                    // Go backward
                    if (m_drivingState == CEIVehicleBehaviour.DrivingState.DRIVE) {
                        // Reverse is only entered in the DRIVE state. In any other state the car
                        // stays put but leaves the immobile state.
                        m_vehicleCommand.isMovingBack = true;
                    }
                    m_isImmobile = false;
                    if (m_brakeInfo.m_brakeBeginTime >= 0.0f) {
                        m_brakeInfo.m_brakeBeginTime = -1.0f;
                    }
                    m_brakeTorque = 0.0f;
                } else {
                    if (m_brakeInfo.m_brakeBeginTime < 0.0f) {
                        // The start time is backdated by 0.1 s, so the brake ramp is already
                        // partly built on the first step.
                        m_brakeInfo.m_brakeBeginTime = Time.time - C_FIXED_Y_RAYCAST_PERIOD;
                    }

                    // The ramp is Clamp01(elapsed / m_maxBrakeTime). With a 0.5 s max, the first
                    // step already yields 0.1 / 0.5 = 0.2 of full force.
                    m_brakeTorque = m_brakeInfo.m_minBrakeForce
                        * Mathf.Clamp01((Time.time - m_brakeInfo.m_brakeBeginTime) / m_brakeInfo.m_maxBrakeTime);
                }
            } else {
                // Stop bond force when velocity is small
                if (Mathf.Abs(v3RelativeVelocity.z) < m_brakeInfo.m_stopMovingSpeed) {
                    // Enable fullstop flag
                    m_isImmobile = true;

                    if (m_immobileBeginTime < 0.0f) {
                        m_immobileBeginTime = Time.time;
                    }

                    if (m_brakeInfo.m_brakeBeginTime < 0.0f) {
                        m_brakeInfo.m_brakeBeginTime = Time.time - C_FIXED_Y_RAYCAST_PERIOD;
                    }

                    m_brakeTorque = m_brakeInfo.m_minBrakeForce
                        * Mathf.Clamp01((Time.time - m_brakeInfo.m_brakeBeginTime) / m_brakeInfo.m_maxBrakeTime);
                } else {
                    m_immobileBeginTime = -1.0f;

                    m_isImmobile = false;

                    // Negative brake causes a backward motion
                    if (v3RelativeVelocity.z < 0.0f) {
                        // Go backward
                        m_vehicleCommand.isMovingBack = true;
                        if (m_brakeInfo.m_brakeBeginTime >= 0.0f) {
                            m_brakeInfo.m_brakeBeginTime = -1.0f;
                        }
                        m_brakeTorque = 0.0f;
                    } else {
                        if (m_brakeInfo.m_brakeBeginTime < 0.0f) {
                            m_brakeInfo.m_brakeBeginTime = Time.time - C_FIXED_Y_RAYCAST_PERIOD;
                        }

                        if (m_useSpeedToComputeBrakeForce) {
                            // Worked example: at 90% of top speed and above, the ratio is
                            // multiplied by 4. For instance 0.95 becomes 3.8, which gives a much
                            // harder brake near top speed.
                            float fForceSpeedRatio = Mathf.Abs(v3RelativeVelocity.z / m_gearsInfo.m_topSpeed);
                            if (fForceSpeedRatio > 0.9f) {
                                fForceSpeedRatio *= 4;
                            }

                            // Sign(z) is +1 on this branch because negative z was handled above.
                            // The base is therefore the larger of the multiplier and the minimum
                            // force.
                            m_brakeTorque = (Mathf.Max(m_brakeInfo.m_brakeForceMultiplier, m_brakeInfo.m_minBrakeForce * Mathf.Sign(v3RelativeVelocity.z))
                                * fForceSpeedRatio) * Mathf.Clamp01((Time.time - m_brakeInfo.m_brakeBeginTime) / m_brakeInfo.m_maxBrakeTime);

                        } else {
                            m_brakeTorque = Mathf.Max(m_brakeInfo.m_brakeForceMultiplier, m_brakeInfo.m_minBrakeForce * Mathf.Sign(v3RelativeVelocity.z))
                                * Mathf.Clamp01((Time.time - m_brakeInfo.m_brakeBeginTime) / m_brakeInfo.m_maxBrakeTime);
                        }
                    }
                }
            }
        } else {
            m_isImmobile = false;
            if (m_brakeInfo.m_brakeBeginTime >= 0.0f) {
                m_brakeInfo.m_brakeBeginTime = -1.0f;
            }
            m_brakeTorque = 0.0f;
            m_immobileBeginTime = -1.0f;
        }

        // Drifting detection
        if (m_brakeTorque != 0.0f && m_driftInfo.m_canDrift
                && Mathf.Abs(v3RelativeVelocity.z) > m_driftInfo.m_minSpeedToDrift
                && m_vehicleCommand.steer != 0.0f
                && Mathf.Abs(m_timeSinceSteering) > C_FIXED_Y_RAYCAST_PERIOD) {
            if (!m_isDrifting && Mathf.Abs(m_vehicleCommand.steer) > 0.3f) {
                m_isDrifting = true;
                m_timeSinceDrifting = Time.time - C_FIXED_Y_RAYCAST_PERIOD;
            }

            if (m_isDrifting) {
                Drift(v3RelativeVelocity);
            }
        } else if (m_isDrifting) {
            m_isDrifting = false;
        }

        // Offroad detection
        if (m_fieldType != null) {
            // The off-road drag only applies above gear 1. This leaves neutral and first gear free
            // to pull away from grass.
            if (m_iCurrentGear > 1) {
                if (m_useSpeedToComputeBrakeForce) {
                    float fForceSpeedRatio = Mathf.Abs(v3RelativeVelocity.z / m_gearsInfo.m_topSpeed);
                    m_brakeTorque += m_fieldType.brakeForce * m_offRoadPenaltyCoef
                        * m_lateSpeedBonus * fForceSpeedRatio;
                } else {
                    m_brakeTorque += m_fieldType.brakeForce * m_offRoadPenaltyCoef * m_lateSpeedBonus;                    
                }
            }

            // Vibration
            if (m_isPlayer && !m_isVibratingCameraOffroad) {
                // The flag guards against starting the camera vibration and the coroutine again on
                // every step. Clearing it also ends the coroutine loop.
                m_isVibratingCameraOffroad = true;
                CEGameCamera.Instance.BeginVibration();

                if (CEOptionsManager.IsUsingVibrations()) {
                    StartCoroutine(UseDeviceVibrations());
                }
            }
        } else if (m_isPlayer && m_isVibratingCameraOffroad) {
            m_isVibratingCameraOffroad = false;
            CEGameCamera.Instance.StopVibration();
        }

        if (m_brakeTorque != 0.0f) {
            if (m_drivingState == CEIVehicleBehaviour.DrivingState.RACE_END) {
                m_brakeTorque *= 3.0f;
            }

            // The force is applied as a velocity change, so it is independent of mass. It is
            // scaled by 0.3, and it is tripled at race end.
            m_rigidBody.AddRelativeForce(-m_brakeTorque * deltaTime * Vector3.forward * 0.3f, ForceMode.VelocityChange);
        }
    }

    private IEnumerator UseDeviceVibrations() {
        while (m_isVibratingCameraOffroad) {
            Handheld.Vibrate();
            yield return new WaitForSeconds(m_timeBetweenVibrationsOffroad);
        }
    }

    private void Drift(Vector3 v3RelativeVelocity) {
        // Drifting overrides the driver's throttle with the drift motor multiplier.
        m_brakeTorque *= m_driftInfo.m_driftingBrakeModifier;
        m_vehicleCommand.throttle = m_driftInfo.m_driftMotorForceMultiplier;
    }

    private void CalculateEnginePower(Vector3 v3RelativeVelocity, float deltaTime) {
        // Is there a progression on throttle?
        if (m_vehicleCommand.isMovingBack) {
            // Reverse!
            if (v3RelativeVelocity.z < -m_gearsInfo.m_gears[0].maxGearSpeed) {
                m_currentTorque = 0.0f;
            } else {
                m_currentTorque = m_gearsInfo.m_reverseForce;
            }
            return;
        }

        // Drifting keeps the engine driving even while the brake is held.
        if (!m_vehicleCommand.isBraking || m_isDrifting) {
            // Recover gear index
            if (m_iCurrentGear > 0) {
                // Apply force to current velocity with torque curves
                float fPreviousMaxGearSpeed = m_gearsInfo.m_gears[(m_iCurrentGear - 1)].maxGearSpeed;
                float fSpeedRange = m_gearsInfo.m_gears[m_iCurrentGear].maxGearSpeed - fPreviousMaxGearSpeed;
                // Progress within the gear starts at a fraction of the previous gear's top speed,
                // not at that speed itself. This makes the torque curve overlap the shift point.
                float fSpeedPercentage = Mathf.Clamp01((v3RelativeVelocity.z - fPreviousMaxGearSpeed *
                        m_gearsInfo.m_maxSpeedPercentNextGear) / fSpeedRange);

                m_currentTorque = m_gearsInfo.m_gears[m_iCurrentGear].torque.Evaluate(fSpeedPercentage) *
                    m_gearsInfo.m_accelerationMultiplier * m_gearsInfo.m_gears[m_iCurrentGear].torqueMultiplier;
            } else if (m_iCurrentGear == 0) {  // Neutral
                // Full accelration from start    
                float fSpeedPercentage = v3RelativeVelocity.z / m_gearsInfo.m_gears[1].maxGearSpeed;
                // In neutral, gear 1's curve is evaluated from at least m_accelerationAtStart.
                // This makes a standing start pull hard, and the gear 0 multiplier is still
                // applied.
                m_currentTorque = m_gearsInfo.m_gears[1].torque.Evaluate(Mathf.Max(fSpeedPercentage,
                        m_gearsInfo.m_accelerationAtStart)) * m_gearsInfo.m_accelerationMultiplier * m_gearsInfo.m_gears[m_iCurrentGear].torqueMultiplier;

                if (v3RelativeVelocity.z < 0.0f) {
                    // Double power to leave backward
                    m_currentTorque *= 2.0f;

                    // Add braking force
                    m_rigidBody.AddRelativeForce(-m_brakeTorque * deltaTime * Vector3.forward, ForceMode.VelocityChange);
                }
            } else if (m_iCurrentGear < 0) {
                // No acceleration in reverse
                m_currentTorque = 0.0f;
            }
        } else {
            m_currentTorque = 0.0f;
        }

        // Turbo modifier applies additionnal force
        if (m_isInTurboMode) {
            if (!m_isDrifting) {
                m_currentTorque *= m_turboInfo.accelerationCoef;
            } else {
                // During a drift turbo adds only a tenth of its coefficient. For example, a
                // coefficient of 2 gives 1 + 0.2 = 1.2.
                m_currentTorque *= 1.0f + (m_turboInfo.accelerationCoef * C_FIXED_Y_RAYCAST_PERIOD);
            }
        }
    }

    /**************************************************************************
     * Align car velocity and facing
     *************************************************************************/
    private void AlignVelocityWithVehicle(ref Vector3 v3RelativeVelocity, float fixedDeltaTime) {
        // Reduce relative velocity on side to prevent skiding
        v3RelativeVelocity.x = v3RelativeVelocity.x * (1.0f - C_ALIGN_VELOCITY_COEF * fixedDeltaTime);
        // Reduce relative velocity vertically
        v3RelativeVelocity.y = v3RelativeVelocity.y * (1.0f - C_ALIGN_VELOCITY_COEF * fixedDeltaTime);

        // This writes the damped velocity back. Later steps in the same tick also read the damped
        // local copy.
        m_rigidBody.velocity = m_transform.TransformDirection(v3RelativeVelocity);
    }

    /**************************************************************************
     * Accelerate by force
     *************************************************************************/
    private void ApplyThrottle(Vector3 v3RelativeVelocity, float fixedDeltaTime) {
        // Handicap the current torque with floor coef
        if (m_fieldType != null) {
            // Off-road, the torque is scaled by the field handicap times m_offRoadPenaltyCoef.
            m_currentTorque = m_fieldType.throttleHandicap * m_currentTorque * m_offRoadPenaltyCoef;
        }

        m_currentTorque *= m_lateSpeedBonus;

        // Compute force to apply to velocity
        // Get current right direction of car
        Vector3 v3RightDirection = m_transform.right;
        // Only the XoZ plane is considered since the motor power has no
        // vertical effect
        Vector3 v3OMVelocityProjOnXoZ = new Vector3(
            m_carCurrentVelocity.x, 0.0f, m_carCurrentVelocity.z);
        // Copy the projection into a second vector for the angle computation
        //  with the right direction
        Vector3 v2OMVelocityXoZ = v3OMVelocityProjOnXoZ;
        // Same with the OMFacing
        Vector3 v3OMFacing = m_transform.forward;
        Vector3 v3ProjFacingOnXoZ = new Vector3(v3OMFacing.x, 0.0f, v3OMFacing.z);
        // Current facing normalized
        Vector3 v3OMFacingNormalized = Vector3.Normalize(v3ProjFacingOnXoZ);

        // Dot product between the right direction of the car and the current velocity
        // positive : car is driving in the right direction
        // negative : car is driven in the wrong direction
        // zero     : the speed is null (no movement)
        float fDotForceRelativeVelocity = Vector3.Dot(v3RightDirection, v2OMVelocityXoZ);
        // Length of the current velocity
        float fCurrentVelocity = v2OMVelocityXoZ.magnitude;

        float fCurrentThrottle = m_vehicleCommand.throttle;
        float fSpeedLimiter = m_gearsInfo.m_topSpeed * m_lateSpeedBonus;

        // Are we using reverse gear
        if (m_vehicleCommand.isMovingBack) {
            fCurrentThrottle = 1.0f;
        } else {
            // Add torque for keeping strong grip even in sharp turn
            if (Mathf.Abs(m_vehicleCommand.steer) > 0.6f && !m_isDrifting && m_fieldType == null) {
                // Sharp steering, above 0.6, raises throttle so the car does not bog down in a
                // tight turn. The Max with 1 means it never lowers throttle. The boost fades in
                // over the first 0.2 s of steering.
                fCurrentThrottle *= Mathf.Max(
                    ((v3RelativeVelocity.z / (m_gearsInfo.m_topSpeed * 1.5f))
                    * Mathf.Min(Mathf.Abs(m_timeSinceSteering * 5.0f), 1.0f)) * m_turnTorqueMultiplier
                     * Mathf.Abs(m_vehicleCommand.steer),
                    1.0f);
            }

            if (m_isDrifting && m_fieldType == null) {
                float fMultiplier = Mathf.Max(1.0f, (v3RelativeVelocity.z / m_gearsInfo.m_topSpeed)
                        * m_driftInfo.m_driftMotorForceMultiplier * Mathf.Abs(m_vehicleCommand.steer));

                // The Lerp blends from 1 towards the drift multiplier as the drift goes on. Unity
                // clamps the Lerp factor, so the blend stops at the multiplier.
                fCurrentThrottle *= Mathf.Lerp(1.0f, fMultiplier, (Time.time - m_timeSinceDrifting) * m_driftInfo.m_driftLerpCoef);
            }

            if (m_fieldType == null && m_useAspiration && m_aspirationInfo.isAspired && !m_isDrifting) {
                fCurrentThrottle *= m_aspirationInfo.currentAspirationCoef;
                // To keep aspiration power in effect, we increase the max speed
                fSpeedLimiter *= 1.1f;
            }
        }

        // Try with little delay to prevent rotation
        if (Mathf.Abs(v3RelativeVelocity.z) > 10.0f && m_vehicleCommand.steer != 0.0f) {
            // Correct current driving direction with rotation angle
            float x = v3OMFacingNormalized.x;
            float z = v3OMFacingNormalized.z;
            float fAngle = m_lastSteerAngle * Mathf.Deg2Rad * Mathf.Sign(m_vehicleCommand.steer);
            v3OMFacingNormalized.x = x * Mathf.Cos(fAngle) - z * Mathf.Sin(fAngle);
            v3OMFacingNormalized.z = x * Mathf.Sin(fAngle) + z * Mathf.Cos(fAngle);
        }

        // Force to apply on the direction
        Vector3 v3ForceToApply = v3OMFacingNormalized * (m_currentTorque * fCurrentThrottle * m_power) * m_mass;

        // Reduce forward force when on max speed
        if (m_isInTurboMode) {
            fSpeedLimiter *= m_turboInfo.maxSpeedCoef;
        }

        // Grip is better when velocity is low
        float fCarGrip = Mathf.Lerp(m_minSpeedCarGrip, m_maxSpeedCarGrip,
                fCurrentVelocity / fSpeedLimiter);

        // Force to remove X velocity while turning (skids)
        Vector3 v3ForceToApplyX = v3RightDirection * (-fDotForceRelativeVelocity * m_mass * fCarGrip);

        // Only apply acceleration if speed is under limit
        if (fCurrentVelocity < fSpeedLimiter) {
            m_rigidBody.AddForce(v3ForceToApply * fixedDeltaTime);
        }
        m_rigidBody.AddForce(v3ForceToApplyX * fixedDeltaTime);
    }

    /**************************************************************************
     * Steer angular velocity and rotate wheels
     *************************************************************************/
    private void ApplySteering(Vector3 v3RelativeVelocity, float fixedDeltaTime) {
        // Cannot steer at low or zero speed and if throttle is null
        if (Mathf.Abs(v3RelativeVelocity.z) < 2.0f
                || (m_vehicleCommand.throttle == 0.0f && Mathf.Abs(v3RelativeVelocity.z) < 1.0f)) {
            m_timeSinceNoSteering = Time.time;
            ReduceAngularVelocity(v3RelativeVelocity, fixedDeltaTime);
            return;
        }

        // Reversing the steer direction resets the signed steering timer, so the turn-in ramp
        // starts over.
        if (Mathf.Sign(m_vehicleCommand.steer) != Mathf.Sign(m_timeSinceSteering)) {
            m_timeSinceSteering = 0.0f;
        }

        m_timeSinceSteering += fixedDeltaTime * Mathf.Sign(m_vehicleCommand.steer);

        // Compute rotation
        // Offroad handicap
        float fOffroadCoef = 1.0f;
        if (m_fieldType != null) {
            fOffroadCoef = m_fieldType.steerHandicap;
        }

        // Angle to turn for current vehicle velocity
        // Get steer angle according to speed and wheel angle
        float fLastAngle = EvaluateSpeedToTurn(Mathf.Abs(v3RelativeVelocity.z));
        m_lastSteerAngle = fLastAngle;

        float fRateOfTurn = Mathf.Clamp01(fLastAngle / m_gearsInfo.m_maxTurnDegrees);

        // Modifier according to driving state
        float stateModifier = (m_vehicleCommand.isBraking && !m_vehicleCommand.isMovingBack) ? m_brakeInfo.m_turnMuliplier : 1.0f;

        if (m_isDrifting) {
            stateModifier *= Mathf.Lerp(1.0f, m_driftInfo.m_steerAngleMultiplier, (Time.time - m_timeSinceDrifting) * m_driftInfo.m_driftLerpCoef);
        }

        // Compute total rotation
        float fTotalRotation = fLastAngle * stateModifier * fOffroadCoef;

        // Reverse
        if (m_vehicleCommand.isMovingBack) {
            // In reverse the turn is mirrored so that the car's nose follows the steer input.
            fTotalRotation = -fTotalRotation;
        }

        // Get Angular Velocity
        Vector3 v3OMAngularVelocity = m_rigidBody.angularVelocity;
        Vector3 v3LocalAngularVelocity = m_transform.InverseTransformDirection(v3OMAngularVelocity);

        // Apply increased turn torque
        float fRotationSign = Mathf.Sign(m_vehicleCommand.steer);
        if (m_vehicleCommand.isMovingBack) {
            fRotationSign = -fRotationSign;
        }

        float fMaxAngleVelocity = m_realMaxAngularVelocity * fRateOfTurn;
        float fAbsoluteSteer = Mathf.Abs(m_vehicleCommand.steer);

        float fTimeSinceSteering = Mathf.Abs(m_timeSinceSteering * m_carTurnInverseInertia);

        // Compute turn
        if (Mathf.Sign(v3LocalAngularVelocity.y) == fRotationSign || (v3LocalAngularVelocity.y == 0.0f)) {
            fTimeSinceSteering = Mathf.Clamp(fTimeSinceSteering, 0.01f, 1.0f);

            if ((Time.time - m_timeSinceNoSteering) < 0.2f) {
                // Within 0.2 s of going straight, the timer is rescaled so the next steps see a
                // ramp factor near 0.4. This avoids a dead start after a quick re-steer.
                m_timeSinceSteering = (0.4f) / m_carTurnInverseInertia * Mathf.Sign(m_timeSinceSteering);
                fTimeSinceSteering = 0.4f;
            }

            fMaxAngleVelocity *= fAbsoluteSteer * fTimeSinceSteering * stateModifier;

            float targetAngularYDiff = fTotalRotation * m_vehicleCommand.steer * fTimeSinceSteering * m_carTurn * fAbsoluteSteer * fRateOfTurn;

            v3LocalAngularVelocity.y = Mathf.Clamp(targetAngularYDiff, -fMaxAngleVelocity, fMaxAngleVelocity);

            // Blending 80% towards the new value smooths yaw from one step to the next.
            v3LocalAngularVelocity = Vector3.Lerp(m_lastAngularVelocity, v3LocalAngularVelocity, 0.8f);
        } else {
            // When counter-steering, the current spin is first clamped, and then a bounded push of
            // at most 0.7 × steer × rate × ramp is added.
            fTimeSinceSteering = Mathf.Clamp(fTimeSinceSteering, C_FIXED_Y_RAYCAST_PERIOD, 0.8f);

            float fTargetAngularYDiff = fTotalRotation * m_vehicleCommand.steer * fTimeSinceSteering 
                * m_carTurn * fAbsoluteSteer * fRateOfTurn;

            fMaxAngleVelocity *= fAbsoluteSteer * fTimeSinceSteering;
            v3LocalAngularVelocity.y = Mathf.Clamp(v3LocalAngularVelocity.y, -fMaxAngleVelocity, fMaxAngleVelocity);

            v3LocalAngularVelocity.y += Mathf.Clamp(fTargetAngularYDiff,
                    -0.7f * fAbsoluteSteer * fRateOfTurn * fTimeSinceSteering, 0.7f * fAbsoluteSteer * fRateOfTurn * fTimeSinceSteering);
        }

        m_lastAngularVelocity = v3LocalAngularVelocity;

        m_rigidBody.angularVelocity = m_transform.TransformDirection(v3LocalAngularVelocity);
    }

    private void ReduceAngularVelocity(Vector3 relativeVelocity, float fixedDeltaTime) {
        Vector3 v3AngularVelocity = m_rigidBody.angularVelocity;
        Vector3 v3LocalAngularVelocity = m_transform.InverseTransformDirection(v3AngularVelocity);

        // Get current turn rate according to speed
        float fLastAngle = EvaluateSpeedToTurn(Mathf.Abs(relativeVelocity.z));

        // The time since going straight, from 0.1 to 0.8 s, makes the factor 1 - t - 10 * dt fall
        // from 0.7 to 0 at the 0.02 step, so the yaw dies out as the release lasts.
        float fTimeSinceNoSteering = Mathf.Clamp(Time.time - m_timeSinceNoSteering, 0.1f, 0.8f);

        // If turn ratio (0 : vehicle wants to go straight, 1: vehicle wants to go very turn)
        float fRateOfTurn = Mathf.Clamp01(fLastAngle / m_gearsInfo.m_maxTurnDegrees);

        // Compute smoothing
        v3LocalAngularVelocity.y = Mathf.Clamp(v3LocalAngularVelocity.y,
                -m_realMaxAngularVelocity * fRateOfTurn * 0.2f, m_realMaxAngularVelocity * fRateOfTurn * 0.2f)
                * (1.0f - fTimeSinceNoSteering - 10.0f * fixedDeltaTime);

        m_rigidBody.angularVelocity = m_transform.TransformDirection(v3LocalAngularVelocity);
    }

    public override bool IsWheelGrounded(int wheelIdx) {
        return m_isOnTheGround;
    }

    private void UpdateWheelGraphics(Vector3 v3RelativeVelocity, float deltaTime) {
        int iWheelCount = 0;

        // Modify wheel visual angle to animate rotation
        float fSteerWheelAngle = m_lastSteerWheelAngle;
        // The steer-wheel angle target is the signed steer input times the last steer angle. The
        // visual wheel moves towards it at m_steerWheelTurnSpeed per second.
        float fMaxSteerWheelAngle = m_vehicleCommand.steer * m_lastSteerAngle;

        // Rather than go straight to the last steer angle value, we animate it suing the last wheel turn angle
        if (fMaxSteerWheelAngle > fSteerWheelAngle) {
            fSteerWheelAngle = Mathf.Min(m_lastSteerWheelAngle + m_steerWheelTurnSpeed * deltaTime, fMaxSteerWheelAngle);
        } else if (fMaxSteerWheelAngle < fSteerWheelAngle) {
            fSteerWheelAngle = Mathf.Max(m_lastSteerWheelAngle - m_steerWheelTurnSpeed * deltaTime, fMaxSteerWheelAngle);
        }
        m_lastSteerWheelAngle = fSteerWheelAngle;

        fSteerWheelAngle *= m_visualWheelRotationCoef;
        
        foreach (CENoColliderWheel NoColliderWheel in m_aWheels) {
            // Check if it's a steer wheel to update this steered wheel
            if (NoColliderWheel.isSteerWheel) {
                Vector3 v3LocalEulerAngle = NoColliderWheel.wheelGraphicTransformParent.localEulerAngles;
                if (v3LocalEulerAngle.y != fSteerWheelAngle) {
                    v3LocalEulerAngle.y = fSteerWheelAngle;

                    NoColliderWheel.wheelGraphicTransformParent.localEulerAngles = v3LocalEulerAngle;
                }
            }

            // Spin in degrees is speed × 1.6 × dt, converted through Rad2Deg. This fits a wheel
            // radius of about 0.625 and does not use m_wheelRadius.
            NoColliderWheel.tireGraphicTransform.Rotate(v3RelativeVelocity.z * 1.6f * deltaTime * Mathf.Rad2Deg, 0.0f, 0.0f);

            if (m_isDisplayingEffects) {
                UpdateSkidmarks(NoColliderWheel, iWheelCount, m_isOnTheGround,
                    NoColliderWheel.wheelGraphicTransformParent,
                    v3RelativeVelocity);
            }

            ++iWheelCount;
        }
    }

    private void UpdateSkidmarks(CENoColliderWheel NoColliderWheel, int iWheelCount, bool bIsGrounded,
            Transform wheelTransform, Vector3 v3RelativeVelocity) {
        float fGameDeltaTime = Time.deltaTime;

        // Wheel is grounded if works as always
        if (bIsGrounded) {
            // Let's get the latest information about the contact point
            NoColliderWheel.lastGroundNormal = m_lastRaycastHit.normal;

            // Compute helper positions on desired CoM-XZ plane
            Vector3 v3ContactPoint = wheelTransform.position - m_transform.up * m_wheelRadius;

            // Update latest velocity based on the current velocity of the rigidbody on the wheel position
            NoColliderWheel.wheelVelocity = m_rigidBody.GetPointVelocity(v3ContactPoint);

            NoColliderWheel.groundSpeed = NoColliderWheel.wheelGraphicTransform.InverseTransformDirection(NoColliderWheel.wheelVelocity);

            if (m_skidmarks != null) {
                // Aggregate skids if we can
                NoColliderWheel.lastEmitDuration += fGameDeltaTime;

                // Skidmarks are batched per wheel in windows of about 25 ms while a mark is
                // active, which limits how many segments are added.
                if (m_aSkidmarkTime[iWheelCount] < 0.025f && NoColliderWheel.lastSkidmark != -1) {
                    // Accumulate a bit of time to combine skids marks
                    m_aSkidmarkTime[iWheelCount] += fGameDeltaTime;
                    NoColliderWheel.skidmarkSmoke.loop = true;
                } else {
                    // A zero accumulator means no batching happened, so the frame's own delta is
                    // used instead.
                    float fDeltaTime = (m_aSkidmarkTime[iWheelCount] == 0.0f ? fGameDeltaTime : m_aSkidmarkTime[iWheelCount]);
                    m_aSkidmarkTime[iWheelCount] = 0.0f;

                    // Check if power exceeds +x% of cruising speed on accelerating or braking
                    float fTimeBasedBrakePower = (Time.time - m_brakeInfo.m_brakeBeginTime) / m_brakeInfo.m_maxBrakeTime;
                    float fNewBrakeTorque = m_vehicleCommand.isBraking && NoColliderWheel.isDriveWheel
                        && !m_vehicleCommand.isMovingBack && fTimeBasedBrakePower > m_minBrakeCoefForSkids
                        ? NoColliderWheel.wheelVelocity.magnitude * 0.01f * fTimeBasedBrakePower : 0.0f;

                    // The slip measure is (sideways / forward)², forward taken as at least 2 (the
                    // speed steering needs), so near a standstill it follows the sideways slide.
                    float fLateralImpulseCoef = v3RelativeVelocity.x / Mathf.Max(Mathf.Abs(v3RelativeVelocity.z), 2.0f);
                    fLateralImpulseCoef *= fLateralImpulseCoef;

                    float fLateralImpulse = Mathf.Abs(m_vehicleCommand.steer) * fLateralImpulseCoef * 10.0f;
                    float fTotalImpulse = Mathf.Max(fLateralImpulse, fNewBrakeTorque);
                    float fSkidThreshold = 0.6f;

                    // Start slipping
                    if (fLateralImpulse > 0.5f || fNewBrakeTorque > C_FIXED_Y_RAYCAST_PERIOD) {
                        if (NoColliderWheel.lastSkidmark != -1 && m_isDisplayingEffects) {
                            if (fTotalImpulse > fSkidThreshold) {
                                if (Mathf.Abs(v3RelativeVelocity.z) < 10.0f && fNewBrakeTorque != 0.0f) {
                                    NoColliderWheel.skidmarkSmoke.loop = false;
                                } else {
                                    float fParticlesSpeed = Mathf.Lerp(-m_carFxInfo.minSmokeParticlesSpeed,
                                            -m_carFxInfo.maxSmokeParticlesSpeed,
                                            (v3RelativeVelocity.z - m_carFxInfo.minSpeedToSmokeSpeed) / m_gearsInfo.m_topSpeed);

                                    NoColliderWheel.skidmarkSmoke.startSpeed = fParticlesSpeed;
                                    NoColliderWheel.skidmarkSmoke.startSize = Mathf.Lerp(m_carFxInfo.minSmokeSize,
                                            m_carFxInfo.maxSmokeSize, fTotalImpulse - fSkidThreshold);
                                    if (!NoColliderWheel.skidmarkSmoke.isPlaying) {
                                        NoColliderWheel.skidmarkSmoke.loop = true;
                                        NoColliderWheel.skidmarkSmoke.Play();
                                    }
                                }
                            }
                        } else if (m_isDisplayingEffects) {
                            if (v3RelativeVelocity.z < 10.0f && fNewBrakeTorque != 0.0f) {
                                NoColliderWheel.skidmarkSmoke.loop = false;
                            } else {
                                if (fTotalImpulse > fSkidThreshold && v3RelativeVelocity.z > 10.0f) {
                                    float fParticlesSpeed = Mathf.Lerp(-m_carFxInfo.minSmokeParticlesSpeed,
                                            -m_carFxInfo.maxSmokeParticlesSpeed, (v3RelativeVelocity.z - m_carFxInfo.minSpeedToSmokeSpeed)
                                            / m_gearsInfo.m_topSpeed);

                                    NoColliderWheel.skidmarkSmoke.startSpeed = fParticlesSpeed;
                                    NoColliderWheel.skidmarkSmoke.startSize = Mathf.Lerp(m_carFxInfo.minSmokeSize,
                                            m_carFxInfo.maxSmokeSize, fTotalImpulse - fSkidThreshold);
                                    NoColliderWheel.skidmarkSmoke.loop = true;
                                    NoColliderWheel.skidmarkSmoke.Play();
                                }
                            }
                        }

                        NoColliderWheel.lastEmitDuration = 0.0f;
                        // The mark is placed ahead along velocity by the batched time, and it is
                        // chained to the previous segment index. A value of -1 begins a new strip.
                        NoColliderWheel.lastSkidmark = m_skidmarks.AddSkidMark(v3ContactPoint + m_rigidBody.velocity * fDeltaTime,
                                m_lastRaycastHit.normal, fLateralImpulse + fNewBrakeTorque,
                                NoColliderWheel.lastSkidmark);

                        m_carSoundManager.Skid(true, Mathf.Clamp01(Mathf.Max(fLateralImpulse, fNewBrakeTorque)));
                    } else {
                        // Skid done with wheel => Display last smoke
                        NoColliderWheel.lastSkidmark = -1;
                        // The smoke and the sound stop only when more than 0.1 s has passed since
                        // the last emission. This avoids flicker between frames.
                        if (NoColliderWheel.skidmarkSmoke.isPlaying
                                && NoColliderWheel.lastEmitDuration > C_FIXED_Y_RAYCAST_PERIOD) {
                            NoColliderWheel.skidmarkSmoke.loop = false;

                            m_carSoundManager.Skid(false, 0.0f);
                        }
                        NoColliderWheel.consecutiveSkidmarkRequest = 0;
                    }
                }
            }
        } else {
            // Skid done with wheel and still skidding => Display last smoke
            if (m_skidmarks != null && m_isDisplayingEffects) {
                NoColliderWheel.lastSkidmark = -1;

                m_carSoundManager.Skid(false, 0.0f);
            }
        }
    }

    private void UpdateHeight() {
        if (!m_lastRaycastWasHit) {
            return;
        }

        // Up direction of vehicle
        Vector3 vehicleUpDirection = m_transform.up;

        // Current height above the road
        float fPreviousHeight = Vector3.Dot(m_transform.localPosition - m_lastRaycastHit.point,
                vehicleUpDirection);

        // Compare this height and force to get to the correct height (vehicle suspension)
        if (fPreviousHeight != m_heightFromRoad) {
            // The car is moved straight to the target height along its up vector, with no spring
            // force.
            Vector3 v3PlannedPosition = m_transform.localPosition + ((m_heightFromRoad - fPreviousHeight) * vehicleUpDirection);
            m_transform.localPosition = v3PlannedPosition;

            // Correct jump using xz plane
            Vector3 v3NewUpNormalProj = PlaneUtils.ProjectVectorOnPlane(vehicleUpDirection, m_lastRaycastHit.point, m_transform.forward);
            // The car is re-oriented so that forward follows the projected up direction and up is
            // kept. This removes pitch gained from a jump.
            m_transform.LookAt(v3PlannedPosition + v3NewUpNormalProj.normalized, vehicleUpDirection);
        }
    }
}
