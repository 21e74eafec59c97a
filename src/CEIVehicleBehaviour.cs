using UnityEngine;

/// <summary>
/// Base of the vehicles' driving physics (cars, raycast cars, motorbikes, boats): the settings and
/// state they share, and what CEVehicle, the controllers and the loaders call on them.
/// </summary>
public abstract class CEIVehicleBehaviour : FlashReadyMonoBehaviour
{
  #region enums

  /// <summary>
  /// The race phase that decides whether the driver's commands move the vehicle. The state before
  /// the start has four names, all one value.
  /// </summary>
  public enum DrivingState
  {
    RACE_BEGIN = 0,
    RACE_START = RACE_BEGIN,
    WAIT = RACE_BEGIN,
    OFF = RACE_BEGIN,
    DRIVE,
    RACE_END
  }

  #endregion

  #region constants

  /// <summary>
  /// Index of the collision sound in the vehicle's sound FX manager.
  /// </summary>
  public const int C_COLLISION_SOUND_IDX = 0;

  #endregion

  #region static variables

  /// <summary>
  /// Every vehicle of the current race.
  /// </summary>
  public static CEVehicle[] s_vehiclesInRace;

  #endregion

  #region serialized data

  /// <summary>
  /// Gearbox and speed settings.
  /// </summary>
  [SerializeField]
  protected GearsInfo m_gearsInfo;

  /// <summary>
  /// Brake settings.
  /// </summary>
  [SerializeField]
  protected BrakeInfo m_brakeInfo;

  /// <summary>
  /// Drift settings.
  /// </summary>
  [SerializeField]
  protected DriftInfo m_driftInfo;

  /// <summary>
  /// Turbo settings.
  /// </summary>
  [SerializeField]
  protected TurboInfo m_turboInfo;

  /// <summary>
  /// Whether driving in another vehicle's wake gives a boost.
  /// </summary>
  [SerializeField]
  protected bool m_useAspiration;

  /// <summary>
  /// Largest distance behind another vehicle at which its wake is felt.
  /// </summary>
  [SerializeField]
  protected float m_aspirationDistance = 15.0f;

  /// <summary>
  /// Width of another vehicle's wake.
  /// </summary>
  [SerializeField]
  protected float m_aspirationWidth = 2.0f;

  /// <summary>
  /// Forward speed under which no wake is felt.
  /// </summary>
  [SerializeField]
  protected float m_aspirationMinSpeed = 10.0f;

  /// <summary>
  /// Throttle multiplier in another vehicle's wake.
  /// </summary>
  [SerializeField]
  protected float m_aspirationCoef = 1.2f;

  /// <summary>
  /// Effect shown while in another vehicle's wake, if any.
  /// </summary>
  [SerializeField]
  protected CEAspirationFX m_aspirationFX;

  /// <summary>
  /// Steering angle allowed, as a share of m_gearsInfo.m_maxTurnDegrees, along the speed as a
  /// share of top speed.
  /// </summary>
  [SerializeField]
  protected AnimationCurve m_speedToTurnCurve;

  /// <summary>
  /// The front wheels' transforms.
  /// </summary>
  [SerializeField]
  protected Transform[] m_frontWheels;

  /// <summary>
  /// The rear wheels' transforms.
  /// </summary>
  [SerializeField]
  protected Transform[] m_rearWheels;

  /// <summary>
  /// Parent of the vehicle's visible models.
  /// </summary>
  [SerializeField]
  protected Transform m_renderers;

  /// <summary>
  /// Speed effect, if any.
  /// </summary>
  [SerializeField]
  protected CECarFxSpeed m_speedFx;

  /// <summary>
  /// The object holding the main body's collider.
  /// </summary>
  public GameObject m_mainBodyCollider;

  #endregion

  #region state

  /// <summary>
  /// Cached transform.
  /// </summary>
  protected Transform m_transform;

  /// <summary>
  /// Cached rigidbody.
  /// </summary>
  protected Rigidbody m_rigidBody;

  /// <summary>
  /// The vehicle this behaviour drives.
  /// </summary>
  protected CEVehicle m_vehicle;

  /// <summary>
  /// The driver's commands; the same object as CarCommand.
  /// </summary>
  protected CEVehicleCommand m_vehicleCommand;

  /// <summary>
  /// Where skidmarks are drawn; null draws none.
  /// </summary>
  protected CESkidmark m_skidmarks;

  /// <summary>
  /// The vehicle's sound effects.
  /// </summary>
  protected CEVehicleSoundFxManager m_carSoundManager;

  /// <summary>
  /// Per wheel, time gathered since the last skidmark segment.
  /// </summary>
  protected float[] m_aSkidmarkTime;

  /// <summary>
  /// -1 while on the ground, else the time the vehicle left it.
  /// </summary>
  protected float m_airTime = -1.0f;

  /// <summary>
  /// Slipstream state.
  /// </summary>
  protected AspirationInfo m_aspirationInfo;

  /// <summary>
  /// The off-road ground under the vehicle, null on the road.
  /// </summary>
  protected FieldType m_fieldType;

  /// <summary>
  /// The current race phase.
  /// </summary>
  protected DrivingState m_drivingState;

  /// <summary>
  /// The current gear, 0 being neutral.
  /// </summary>
  protected int m_iCurrentGear;

  /// <summary>
  /// Whether smoke, skidmarks and similar effects are shown.
  /// </summary>
  protected bool m_isDisplayingEffects;

  /// <summary>
  /// Whether the vehicle drifts.
  /// </summary>
  protected bool m_isDrifting;

  /// <summary>
  /// Whether the turbo is on.
  /// </summary>
  protected bool m_isInTurboMode;

  /// <summary>
  /// Whether the vehicle is on the ground.
  /// </summary>
  protected bool m_isOnTheGround;

  /// <summary>
  /// Whether the player drives this vehicle.
  /// </summary>
  protected bool m_isPlayer;

  /// <summary>
  /// Whether a camera sees the vehicle.
  /// </summary>
  protected bool m_isVisible;

  /// <summary>
  /// Velocity in the vehicle's own axes at the last physics update.
  /// </summary>
  public Vector3 m_lastRelativeVelocity;

  /// <summary>
  /// Top speed multiplier an AI gets to catch up or hold back.
  /// </summary>
  public float m_lateSpeedBonus = 1.0f;

  /// <summary>
  /// Time the turbo was turned on.
  /// </summary>
  private float m_turboBeginTime;

  /// <summary>
  /// Time from which the turbo may be turned on again.
  /// </summary>
  private float m_turboReadyTime;

  /// <summary>
  /// The rigidbody's constraints, kept while they are lifted for a respawn.
  /// </summary>
  private RigidbodyConstraints m_rigidbodyConstraints;

  /// <summary>
  /// Whether the rigidbody's constraints are lifted.
  /// </summary>
  private bool m_areConstraintsRemoved;

  #endregion

  #region properties

  /// <summary>
  /// The commands the controller writes and this behaviour drives by.
  /// </summary>
  public CEVehicleCommand CarCommand
  {
    get
    {
      return m_vehicleCommand;
    }
  }

  #endregion

  #region public methods

  /// <summary>
  /// Whether the wheel of that index touches the ground.
  /// </summary>
  public abstract bool IsWheelGrounded(int wheelIdx);

  /// <summary>
  /// Sets the race phase.
  /// </summary>
  public void SetDrivingState(DrivingState drivingState)
  {
    DrivingState previousState = m_drivingState;
    m_drivingState = drivingState;

    if (drivingState == DrivingState.DRIVE && previousState != DrivingState.DRIVE)
    {
      OnRaceBegin();
    }
  }

  /// <summary>
  /// Marks the vehicle as the player's.
  /// </summary>
  public void SetIsPlayer(bool isPlayer)
  {
    m_isPlayer = isPlayer;
  }

  /// <summary>
  /// Sets the top speed, given in km/h, and the acceleration multiplier. The forward gears' speeds
  /// follow the top speed.
  /// </summary>
  public void SetTopSpeed(float speedInKmh, float accelerationCoef)
  {
    float topSpeed = CEVehicleUTils.ConvertKmphToMeterPerSecond(speedInKmh);
    float gearsCoef = topSpeed / m_gearsInfo.m_topSpeed;

    for (int i = 1; i < m_gearsInfo.m_gears.Length; ++i)
    {
      m_gearsInfo.m_gears[i].maxGearSpeed *= gearsCoef;
    }

    m_gearsInfo.m_topSpeed = topSpeed;
    m_gearsInfo.m_accelerationMultiplier = accelerationCoef;
  }

  /// <summary>
  /// Top speed in m/s.
  /// </summary>
  public float GetTopSpeed()
  {
    return m_gearsInfo.m_topSpeed;
  }

  /// <summary>
  /// The throttle asked for by the driver.
  /// </summary>
  public float GetThrottle()
  {
    return m_vehicleCommand.throttle;
  }

  /// <summary>
  /// The current gear, 0 being neutral.
  /// </summary>
  public int GetCurrentGear()
  {
    return m_iCurrentGear;
  }

  /// <summary>
  /// The number of forward gears.
  /// </summary>
  public int GetGearsNumber()
  {
    return m_gearsInfo.m_gearsNumber;
  }

  /// <summary>
  /// Forward speed at the last physics update, in m/s.
  /// </summary>
  public float GetLastRelativeVelocity()
  {
    return m_lastRelativeVelocity.z;
  }

  /// <summary>
  /// Seconds since the vehicle left the ground, 0 while on it.
  /// </summary>
  public float GetAirTime()
  {
    return m_airTime < 0.0f ? 0.0f : Time.time - m_airTime;
  }

  /// <summary>
  /// Whether the vehicle is on the ground.
  /// </summary>
  public bool IsOnTheGround()
  {
    return m_isOnTheGround;
  }

  /// <summary>
  /// Whether the vehicle drifts.
  /// </summary>
  public bool IsDrifting()
  {
    return m_isDrifting;
  }

  /// <summary>
  /// Parent of the vehicle's visible models.
  /// </summary>
  public Transform GetRenderersParent()
  {
    return m_renderers;
  }

  /// <summary>
  /// Turns the turbo on if it is ready: not on already and recharged since it last ran. Returns
  /// whether it was.
  /// </summary>
  public bool TryActivateTurbo()
  {
    if (m_isInTurboMode)
    {
      CheckTurboTime();
    }

    if (m_isInTurboMode || Time.time < m_turboReadyTime)
    {
      return false;
    }

    m_isInTurboMode = true;
    m_turboBeginTime = Time.time;
    OnTurboActivatedSpecific();

    return true;
  }

  /// <summary>
  /// Frees the rigidbody's constraints, before a respawn.
  /// </summary>
  public void RemoveConstraintsRigidbody()
  {
    if (!m_areConstraintsRemoved)
    {
      m_rigidbodyConstraints = m_rigidBody.constraints;
      m_areConstraintsRemoved = true;
    }

    m_rigidBody.constraints = RigidbodyConstraints.None;
  }

  /// <summary>
  /// Puts the rigidbody's constraints back, once the vehicle is on the ground after a respawn.
  /// </summary>
  public void AddConstraintsRigidbody()
  {
    if (m_areConstraintsRemoved)
    {
      m_rigidBody.constraints = m_rigidbodyConstraints;
      m_areConstraintsRemoved = false;
    }
  }

  /// <summary>
  /// Called after the vehicle has been moved to its respawn point: it starts again from a stop,
  /// its time in the air counted afresh.
  /// </summary>
  public void OnRespawn()
  {
    m_rigidBody.velocity = Vector3.zero;
    m_rigidBody.angularVelocity = Vector3.zero;

    m_lastRelativeVelocity = Vector3.zero;
    m_vehicleCommand.isMovingBack = false;
    m_brakeInfo.m_brakeBeginTime = -1.0f;
    m_isDrifting = false;
    m_iCurrentGear = 0;
    m_airTime = -1.0f;
  }

  /// <summary>
  /// Called when the vehicle hits something: plays the collision sound.
  /// </summary>
  public void OnCollisionBegin(Collision collision)
  {
    m_vehicle.PlaySoundFx(C_COLLISION_SOUND_IDX, true);
  }

  /// <summary>
  /// Called when the vehicle's race is over.
  /// </summary>
  public virtual void OnRaceEnd()
  {
  }

  #endregion

  #region messages

  /// <summary>
  /// A camera sees the vehicle.
  /// </summary>
  private void OnBecameVisible()
  {
    m_isVisible = true;
  }

  /// <summary>
  /// No camera sees the vehicle.
  /// </summary>
  private void OnBecameInvisible()
  {
    m_isVisible = false;
  }

  #endregion

  #region protected methods

  /// <summary>
  /// The initialisation the subclasses share; they call it first. The vehicle waits for the race
  /// start, in neutral, with a command of its own for the controller to fill.
  /// </summary>
  protected void InitCommon()
  {
    m_transform = transform;
    m_rigidBody = rigidbody;
    m_vehicle = GetComponent<CEVehicle>();
    m_carSoundManager = GetComponent<CEVehicleSoundFxManager>();
    m_vehicleCommand = new CEVehicleCommand();

    CESkidmarkManager skidmarkManager = CESkidmarkManager.Instance;
    if (skidmarkManager != null && CEQualityManager.IsUsingEffects())
    {
      m_skidmarks = skidmarkManager.GetSkidmark();
    }
    m_aSkidmarkTime = new float[m_frontWheels.Length + m_rearWheels.Length];

    m_aspirationInfo = new AspirationInfo();
    m_aspirationInfo.isAspired = false;
    m_aspirationInfo.currentAspirationCoef = 1.0f;

    m_brakeInfo.m_brakeBeginTime = -1.0f;
    m_drivingState = DrivingState.RACE_BEGIN;
    m_iCurrentGear = 0;
    m_airTime = -1.0f;
    m_fieldType = null;
    m_isInTurboMode = false;
  }

  /// <summary>
  /// The clean-up the subclasses share, from OnDestroy.
  /// </summary>
  protected void OnDestroyCommon()
  {
    m_transform = null;
    m_rigidBody = null;
    m_vehicle = null;
    m_carSoundManager = null;
    m_skidmarks = null;
    m_speedFx = null;
    m_aspirationFX = null;
    m_frontWheels = null;
    m_rearWheels = null;
    m_renderers = null;
    m_mainBodyCollider = null;
  }

  /// <summary>
  /// Shifts to the gear whose speed range holds the forward speed: neutral up to the speed of
  /// gear 0, then the first gear whose top speed is not passed, the top gear at most.
  /// </summary>
  protected void UpdateGear(Vector3 relativeVelocity)
  {
    GearInfo[] gears = m_gearsInfo.m_gears;
    int gear = 0;

    if (relativeVelocity.z > gears[0].maxGearSpeed)
    {
      gear = 1;
      while (gear < gears.Length - 1 && relativeVelocity.z > gears[gear].maxGearSpeed)
      {
        ++gear;
      }
    }

    m_iCurrentGear = gear;
  }

  /// <summary>
  /// Turns the turbo off once its time is over; it may be turned on again once recharged.
  /// </summary>
  protected void CheckTurboTime()
  {
    if (Time.time - m_turboBeginTime > m_turboInfo.duration)
    {
      m_isInTurboMode = false;
      m_turboReadyTime = Time.time + m_turboInfo.rechargeTime;
      OnStopTurboSpecific();
    }
  }

  /// <summary>
  /// Updates m_aspirationInfo for the forward speed given: above the minimum speed, the vehicle
  /// is aspired while another vehicle of the race is ahead of it, within the wake's distance and
  /// width.
  /// </summary>
  protected void ComputeAspiration(float forwardSpeed)
  {
    bool isAspired = false;

    if (forwardSpeed > m_aspirationMinSpeed && s_vehiclesInRace != null)
    {
      Vector3 position = m_transform.localPosition;
      Vector3 forward = m_transform.forward;
      Vector3 right = m_transform.right;

      foreach (CEVehicle vehicle in s_vehiclesInRace)
      {
        if (vehicle == null || vehicle == m_vehicle)
        {
          continue;
        }

        Vector3 offset = vehicle.GetPosition() - position;
        float distance = Vector3.Dot(offset, forward);
        if (distance > 0.0f && distance < m_aspirationDistance && Mathf.Abs(Vector3.Dot(offset, right)) < m_aspirationWidth * 0.5f)
        {
          isAspired = true;
          break;
        }
      }
    }

    if (isAspired != m_aspirationInfo.isAspired && m_aspirationFX != null)
    {
      if (isAspired)
      {
        m_aspirationFX.Play();
      }
      else
      {
        m_aspirationFX.Stop();
      }
    }

    m_aspirationInfo.isAspired = isAspired;
    m_aspirationInfo.currentAspirationCoef = isAspired ? m_aspirationCoef : 1.0f;
  }

  /// <summary>
  /// The steering angle, in degrees, allowed at the speed given: m_speedToTurnCurve at the speed's
  /// share of top speed, times the largest angle.
  /// </summary>
  protected float EvaluateSpeedToTurn(float speed)
  {
    return m_speedToTurnCurve.Evaluate(speed / m_gearsInfo.m_topSpeed) * m_gearsInfo.m_maxTurnDegrees;
  }

  /// <summary>
  /// Called when the race starts.
  /// </summary>
  protected virtual void OnRaceBegin()
  {
  }

  /// <summary>
  /// Called when the turbo turns on.
  /// </summary>
  protected virtual void OnTurboActivatedSpecific()
  {
  }

  /// <summary>
  /// Called when the turbo turns off.
  /// </summary>
  protected virtual void OnStopTurboSpecific()
  {
  }

  #endregion
}
