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
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// Marks the vehicle as the player's.
  /// </summary>
  public void SetIsPlayer(bool isPlayer)
  {
    m_isPlayer = isPlayer;
  }

  /// <summary>
  /// Sets the top speed, given in km/h, and the acceleration multiplier.
  /// </summary>
  public void SetTopSpeed(float speedInKmh, float accelerationCoef)
  {
    throw new System.NotImplementedException("step 4");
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
  /// Turns the turbo on if it is ready; returns whether it was.
  /// </summary>
  public bool TryActivateTurbo()
  {
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// Frees the rigidbody's constraints, before a respawn.
  /// </summary>
  public void RemoveConstraintsRigidbody()
  {
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// Puts the rigidbody's constraints back, once the vehicle is on the ground after a respawn.
  /// </summary>
  public void AddConstraintsRigidbody()
  {
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// Called after the vehicle has been moved to its respawn point.
  /// </summary>
  public void OnRespawn()
  {
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// Called when the vehicle hits something.
  /// </summary>
  public void OnCollisionBegin(Collision collision)
  {
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// Called when the vehicle's race is over.
  /// </summary>
  public virtual void OnRaceEnd()
  {
  }

  #endregion

  #region protected methods

  /// <summary>
  /// The initialisation the subclasses share; they call it first.
  /// </summary>
  protected void InitCommon()
  {
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// The clean-up the subclasses share, from OnDestroy.
  /// </summary>
  protected void OnDestroyCommon()
  {
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// Shifts gear for the velocity given in the vehicle's own axes.
  /// </summary>
  protected void UpdateGear(Vector3 relativeVelocity)
  {
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// Turns the turbo off once its time is over.
  /// </summary>
  protected void CheckTurboTime()
  {
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// Updates m_aspirationInfo for the forward speed given.
  /// </summary>
  protected void ComputeAspiration(float forwardSpeed)
  {
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// The steering angle, in degrees, allowed at the speed given.
  /// </summary>
  protected float EvaluateSpeedToTurn(float speed)
  {
    throw new System.NotImplementedException("step 4");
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
