/*
 * Tracks one car's race state and gives other code access to its behaviour, controller, material
 * loader and sound manager. Initialization fills in any missing references, starts the car at the
 * first checkpoint, and launches a loop that every 0.2 seconds asks the track manager for a
 * respawn once the car's air time passes C_REPOP_TIME. Lap counting is a two-step handshake:
 * CanIncreaseLap arms it and TryIncreaseLap consumes it once. Respawning removes the rigidbody
 * constraints, moves the car, and restores the constraints only when it is grounded again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class CEVehicle : FlashReadyMonoBehaviour
{
    /// <summary>
    /// Air time above which CheckIfRespawnNeeded asks for a respawn; it is compared with the
    /// behaviour's GetAirTime.
    /// </summary>
    public const float      C_REPOP_TIME = 3.0f;
    #region public_members

    /// <summary>
    /// Shared by all vehicles. GetDistanceToNextCheckpoint wraps checkpoint ids with it, so it must
    /// be above zero before that call.
    /// </summary>
    public static int       s_checkpointsCnt = 0;
    
    public CECheckpointsContainer.RunTimeCheckpoint m_currentCheckpoint;  // Complete information concerning checkpoint the vehicle must reach
    public GeometryInfo     m_geometryInfo;

    #endregion

    #region private_members

    // Serialized attributes
    [SerializeField]    private     CEIVehicleBehaviour             m_behaviour = null;
    [SerializeField]    private     CEIVehicleController            m_carController = null;
    [SerializeField]    private     CEMaterialLoader                m_materialLoader;
    [SerializeField]    private     CEVehicleSoundFxManager         m_soundFxManager;

    // Chaceable attributes
    private             Transform               m_transform;
    private             Rigidbody               m_rigidbody;

    // Race informations
    public int                      m_currentLap;           // Current lap the vehicle has reached
    public float                    m_sqrDistanceToCheckpoint;   // Distance to the checkpoint the vehicle must reached (value saved in order that position can be calculated)
    public int                      m_currentRacePosition;

    private bool                    m_canIncreaseLap;
    /// <summary>
    /// Set at initialization when the controller is the player's controller; only then is the track
    /// manager told about lap changes.
    /// </summary>
    private bool                    m_isPlayer;
    public bool                     m_isInWrongWay;

    #endregion

    #region init
    // Initialization

    public override void InitializeComponent()
	{
        if (m_behaviour == null)
        {
            m_behaviour = GetComponent<CEIVehicleBehaviour>();
        }
        if (m_carController == null) 
        {
            m_carController = GetComponent<CEIVehicleController>();
        }

        m_isPlayer = m_carController is CEVehicleControllerPlayer;

        m_rigidbody = rigidbody;
        m_transform = transform;

        // Retrieves checkpoint and position informations
        m_currentCheckpoint = CECheckpointsContainer.Instance.GetFirstCheckpoint();
        m_currentLap = 0;

        StartCoroutine(UpdateRoutine());
    }

    private void OnDestroy()
    {
        m_behaviour = null;
        m_carController = null;

        m_currentCheckpoint = null;

        m_transform = null;
        m_rigidbody = null;

        m_materialLoader = null;
        m_soundFxManager = null;

        m_geometryInfo = null;

        // Stops the respawn-check loop and any pending AddConstraints wait.
        StopAllCoroutines();
        
    }

    private IEnumerator UpdateRoutine()
    {
        while (true)
        {
            CheckIfRespawnNeeded();
            yield return new WaitForSeconds(0.2f);
        }
    }

    #endregion

    #region utilities


    /// <summary>
    /// Passing brake as true also forces the controller to brake; passing false leaves any earlier
    /// forced brake in place.
    /// </summary>
    public void SetDrivingState(CEIVehicleBehaviour.DrivingState drivingState, bool brake = false)
    {
        m_behaviour.SetDrivingState(drivingState);

        if (brake)
        {
            m_carController.ForceBrake(true);
        }
    }
    
    #endregion

    #region info

    public Vector3 GetPosition()
    {
        return m_transform.localPosition;
    }
    
    public void TryIncreaseLap()
    {
        // Each arming allows one increment, and later calls do nothing until CanIncreaseLap runs
        // again. The new lap restarts from the track manager's first checkpoint.
        if (m_canIncreaseLap)
        {
            m_currentLap++;
            m_canIncreaseLap = false;
            m_currentCheckpoint = CETrackManager.Instance.GetFirstCheckpoint();
            if (m_isPlayer)
            {
                CETrackManager.Instance.OnPlayerLapIncreased(this);
            }
        }
    }

    public void CanIncreaseLap()
    {
        m_canIncreaseLap = true;
    }
    
    #endregion

    #region methods

    // Start the race
    public void BeginRace()
    {
        m_behaviour.SetDrivingState(CEIVehicleBehaviour.DrivingState.DRIVE);
        m_currentLap = 0;
        m_carController.BeginRace();
    }

    public Vector3 GetLocalVelocity()
    {
        return m_transform.InverseTransformDirection(m_rigidbody.velocity);
    }

    public float GetLastLocalVelocity()
    {
        return m_behaviour.m_lastRelativeVelocity.z;
    }


    public Vector3 GetForwardDirection()
    {
        return m_transform.forward;
    }

    public Vector3 GetRightDirection()
    {
        return m_transform.right;
    }

    public float GetTopSpeed()
    {
        return m_behaviour.GetTopSpeed();
    }

    public float GetThrottle()
    {
        return m_behaviour.GetThrottle();
    }

    public int GetCurrentGear()
    {
        return m_behaviour.GetCurrentGear();
    }

    public int GetGearsNumber()
    {
        return m_behaviour.GetGearsNumber();
    }

    public void RespawnCar(Vector3 respawnPosition, Vector3 lookAtPosition)
    {
        // Constraints are removed before the car is moved; AddConstraints restores them once the
        // behaviour reports the car is on the ground.
        m_behaviour.RemoveConstraintsRigidbody();
        m_transform.localPosition = respawnPosition;
        m_transform.LookAt(lookAtPosition);
        StartCoroutine(AddConstraints());
        OnRespawn();
    }

    IEnumerator AddConstraints()
    {
        // Polls once per frame; if the car never lands, the constraints stay off until the
        // coroutine is stopped.
        while (!m_behaviour.IsOnTheGround())
        {
            yield return null;
        }

        m_behaviour.AddConstraintsRigidbody();
    }

    public void OnEndRace()
    {
        // For the player controller, the forced brake makes every later update write zero throttle
        // and zero steer with braking on.
        SetDrivingState(CEIVehicleBehaviour.DrivingState.RACE_END, true);
        DisableSoundFx();
        m_carController.EndRace();
        m_behaviour.OnRaceEnd();
    }

    public void SetTopSpeed(float speedInKmh, float accelerationCoef)
    {
        m_behaviour.SetTopSpeed(speedInKmh, accelerationCoef);
    }

    public void CheckIfRespawnNeeded()
    {
        if (m_behaviour.GetAirTime() > C_REPOP_TIME)
        {
            // Called every 0.2 seconds from UpdateRoutine; the track manager decides whether the
            // respawn actually happens.
            CETrackManager.Instance.TryRespawnCar(this);
        }
    }

    public void OnRespawn()
    {
        m_behaviour.OnRespawn();
        m_carController.OnRespawn();
    }

    public GameObject GetMainCollider()
    {
        return m_behaviour.m_mainBodyCollider;
    }

    public bool IsWheelGrounded(int wheelIdx)
    {
        return m_behaviour.IsWheelGrounded(wheelIdx);
    }

    /// <summary>
    /// Valid only for a player vehicle: with any other controller the as-cast gives null and the
    /// call throws.
    /// </summary>
    public void OnInputTypeChanged()
    {
        (m_carController as CEVehicleControllerPlayer).OnInputTypeChanged();
    }

    public float GetDistanceToCurrentCheckpoint()
    {
        // Uses local position on both sides and returns a straight-line distance, not a squared
        // one.
        return (m_transform.localPosition - CETrackManager.Instance.GetCheckpointPosition(m_currentCheckpoint.id)).magnitude;
    }

    public float GetDistanceToNextCheckpoint()
    {
        // The next id wraps around: with 10 checkpoints and current id 9, this measures to
        // checkpoint 0.
        return (m_transform.localPosition - CETrackManager.Instance.GetCheckpointPosition((m_currentCheckpoint.id + 1) % s_checkpointsCnt)).magnitude;
    }
    #endregion

    #region getter
    public CEIVehicleBehaviour GetBehaviour()
    {
        // Looks the component up on demand, so callers can use it before InitializeComponent has
        // run.
        if (m_behaviour == null) 
        {
            m_behaviour = GetComponent<CEIVehicleBehaviour>();
        }
        return m_behaviour;
    } 
    #endregion

    #region skinning
    public void LoadMaterial(string materialPath)
    {
        m_materialLoader.ApplyMaterialFromResources(materialPath);
    }

    public void LoadMaterial(string materialPath, int firstRenderer, int lastRenderer)
    {
        m_materialLoader.ApplyMaterialFromResources(materialPath, firstRenderer, lastRenderer);
    }
    #endregion

    #region sound management
    public void PlaySoundFx(int soundIdx, bool canBeInterrupt, float pitch = 1)
    {
        // Without a sound manager, both sound methods silently do nothing.
        if (m_soundFxManager == null)
        {
            return;
        }
        m_soundFxManager.PlaySound(soundIdx, canBeInterrupt, pitch);
    }

    public void DisableSoundFx()
    {
        if (m_soundFxManager == null)
        {
            return;
        }
        m_soundFxManager.Enable(false);
    }
    #endregion
}
