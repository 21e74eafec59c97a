/*
 * Drives an AI car: each frame while driving, Update turns the pathfinding targets, recorded
 * collision contacts, nearby cars and the distance to the player into throttle, steer and brake
 * values on m_vehicleCommand, then checks whether the car is stuck. ManageCollisions and
 * CheckOtherVehiclesProximity run before the track-following method because it reads
 * m_collisionForce and m_currentProximityInfluences, which they rebuild. Collision contacts reach
 * ManageCollisions through OnCollisionEnter and OnCollisionExit. Race-wide data is held in
 * statics: every controller's InitializeComponent nulls them, so the static Init must run after
 * all controllers are initialized.
 */
using UnityEngine;
using System.Collections;


public class CEAIVehicleController : CEIVehicleController 
{
	//****************************************************************************//
	//							 PUBLIC ENUM S									  //
	//****************************************************************************//
	public enum TurnStrategy
	{
		/// <summary>
		/// DRIFT (or any value other than BRAKE_THEN_TURN) makes Update call FollowTrack;
		/// BRAKE_THEN_TURN makes it call FollowTrackTurnAfterBrake.
		/// </summary>
		DRIFT,
		BRAKE_THEN_TURN
	}


	//****************************************************************************//
	//							 PUBLIC CONSTANTS								  //
	//****************************************************************************//
	public const float C_TIME_BETWEEN_DISTANCE_TO_PLAYER_CHECK = 0.25f;


	//****************************************************************************//
	//							 PUBLIC MEMBERS									  //
	//****************************************************************************//
	
	public static CEVehicle[] s_carsInRace;

	/// <summary>
	/// Read by CheckDistanceToPlayer; it stays null until Init is called after InitializeComponent.
	/// </summary>
	private static CEVehicle s_player;

	private static float[] s_checkPointDistances;

	/// <summary>
	/// CheckDistanceToPlayer treats the lap numbered s_lapsNumber - 1 as the one where a speed
	/// bonus above 1 is removed.
	/// </summary>
	public static int s_lapsNumber;
	
	/// <summary>
	/// InitializeComponent squares this per component, so (2, 4) becomes (4, 16), and the proximity
	/// code compares it with squared distances.
	/// </summary>
	[SerializeField] private Vector2 m_carSize = Vector2.one;
	
	/// <summary>
	/// Only collisions with objects on these layers are stored in m_collisions.
	/// </summary>
	[SerializeField] 
	private LayerMask m_collisionUsedLayers = 0;

	[SerializeField] private TurnStrategy m_turnStrategy;

	/// <summary>
	/// Dead zone on sideCoef, the dot of the car's right axis with the unit direction to the
	/// target, before any steering is applied.
	/// </summary>
	[SerializeField] private float m_minAngleCoefToTurn = 0.1f;

	/// <summary>
	/// Also the threshold for switching early to the second target when it lies sharply on the
	/// other side.
	/// </summary>
	[SerializeField] private float m_minAngleCoefToBrake = 0.5f;

	[SerializeField] private float m_minSteerToBrake = 0.5f;

	/// <summary>
	/// Gain applied to the dead-zoned side coefficient, clamped to ±m_maxAngleInfluence.
	/// </summary>
	[SerializeField] private float m_angleInfluence = 2.0f;

	[SerializeField] private float m_maxAngleInfluence = 5.0f;

	/// <summary>
	/// Added per stored contact to m_collisionForce in ManageCollisions.
	/// </summary>
	[SerializeField] private float m_collisionInfluence = 0.2f;

	[SerializeField] private float m_maxCollisionInfluence = 5.0f;

	[SerializeField] private float m_immobileTimeBeforeRespawn = 2.0f;

	/// <summary>
	/// Relative spread of the pathfinding anticipation time: with 0.2, an anticipation of 1.0
	/// becomes a random value between 0.8 and 1.2.
	/// </summary>
	[SerializeField] private float m_anticipationRandomVariation = 0.2f;

	/// <summary>
	/// Other cars are considered only when their squared distance is below this value.
	/// </summary>
	[SerializeField] private float m_proximityMinSqrDistance = 1.0f;

	[SerializeField] private float m_minFrontCoefToBrake = 0.8f;

	[SerializeField] private float m_maxProximityInfluenceForSteering = 1.0f;

	[SerializeField] private float m_proximityInfluenceMultiplier = 9.0f;
	
	[SerializeField] private float m_avoidInfluenceMultiplier = 9.0f;

	/// <summary>
	/// Compared with the pathfinding component's m_currentCumulatedAngle to tell a curve from a
	/// straight.
	/// </summary>
	[SerializeField] private float m_minAnticipationAngleToBrake = 15.0f;

	[SerializeField] private float m_minAnticipationSqrDistanceToBrake = 25.0f;

	[SerializeField] private float m_minSqrSpeedToBrakeSteering = 1000.0f;

	/// <summary>
	/// Not a lerp factor: the clamped steer is multiplied by (1 + this), so 0.5 becomes 0.65, and
	/// the result is clamped again.
	/// </summary>
	[SerializeField] private float m_steeringLerp = 0.3f;
	
	[SerializeField] private float m_minTimeToStopBrake = 0.1f;

	[SerializeField] private float m_minTimeToChangeDirection = 0.1f;
	
	public bool m_useProximityCheck = true;
	/// <summary>
	/// A value of exactly 1 turns off every call to CheckDistanceToPlayer, even when
	/// m_earlySpeedBonusPct differs from 1.
	/// </summary>
	public float m_lateSpeedBonusPct = 1.1f;
	public float m_earlySpeedBonusPct = 0.9f;
	/// <summary>
	/// Distance to the player at which the full late bonus applies; below it the bonus scales
	/// linearly.
	/// </summary>
	public float m_minDistanceForBonus = 20.0f;
	public float m_minDistanceForMalus = 150.0f;
	
	//****************************************************************************//
	//							 PRIVATE MEMBERS								  //
	//****************************************************************************//
	
	private CEPathfindingComponent m_pathfindingCpt;
	
	/// <summary>
	/// The point steered towards this frame, either the current waypoint or the second one.
	/// </summary>
	private Vector3 m_currentTarget;
	
	private Transform m_transform;

	private int m_predictionOffset;

	private Rigidbody m_rigidBody;

	/// <summary>
	/// Capacity 5 is set in InitializeComponent; ManageCollisions reads it every frame.
	/// </summary>
	private FixedSizeArray<Collision> m_collisions;
	
	/// <summary>
	/// x is the lateral push (positive for contacts on the right) and z the longitudinal one
	/// (negative for contacts ahead); rebuilt from zero each frame.
	/// </summary>
	private Vector3 m_collisionForce = Vector3.zero;

	private CEVehicle m_car;

	/// <summary>
	/// -1 means the car is not currently being timed as immobile.
	/// </summary>
	private float m_immobileTimeBeginning = -1.0f;

	/// <summary>
	/// Smoothed half-width of the allowed corridor, carried between frames.
	/// </summary>
	private float m_lastHalfAllowedDistance = 10.0f;

	/// <summary>
	/// x is the steering push, y the front-obstacle weight; the previous frame's y is kept to
	/// detect a growing obstacle.
	/// </summary>
	private Vector2 m_lastProximityInfluences;
	private Vector2 m_currentProximityInfluences;
	/// <summary>
	/// Squared distance to each race slot from the previous call, indexed like s_carsInRace.
	/// </summary>
	private float[] m_sqrDistanceToOtherCars;
	private float m_lastPlayerDistanceCheckTime;

	/// <summary>
	/// Both timers use -1 as the idle value.
	/// </summary>
	private float m_brakeStopRequiredTime = -1.0f;

	private float m_directionChangeRequiredTime = -1.0f;

	/// <summary>
	/// Waypoints ahead whose allowed distance is below this trigger anticipatory braking in
	/// FollowTrackTurnAfterBrake.
	/// </summary>
	[SerializeField] private float m_minDistanceForNoBreak = 7.0f;
	/// <summary>
	/// Waypoint offset ahead that is inspected for the anticipatory brake.
	/// </summary>
	[SerializeField] private int m_brakePredictionOffset = 3;
	/// <summary>
	/// Replaces the fixed 0.5 factor on the waypoint allowed distance in FollowTrackTurnAfterBrake.
	/// </summary>
	[SerializeField] private float m_allowedDistanceCoef = 0.3f;

    //****************************************************************************//
    //                            PUBLIC OVERRIDE METHODS                         //
    //****************************************************************************//
	public override void InitializeComponent()
	{
		m_carSize = Vector3.Scale(m_carSize, m_carSize);
		CEAIVehicleController.s_carsInRace = null;
		CEAIVehicleController.s_player = null;
		CEAIVehicleController.s_checkPointDistances = null;
		m_immobileTimeBeginning = -1.0f;
		
		m_car = GetComponent<CEVehicle>();
		
		m_pathfindingCpt = GetComponent<CEPathfindingComponent>();
		m_pathfindingCpt.m_anticipationTime += m_pathfindingCpt.m_anticipationTime * Random.Range(-m_anticipationRandomVariation, m_anticipationRandomVariation);
		
		m_vehicleBehaviour = GetComponent<CEIVehicleBehaviour>();
		
		m_collisions = new FixedSizeArray<Collision>(5);
		
		m_transform = transform;
		
		m_rigidBody = rigidbody;
		
		m_collisionForce = Vector3.zero;
		
		StartCoroutine(InitAI());
	}

	/// <summary>
	/// Clears the contact list before dropping it and releases the cached references.
	/// </summary>
	void OnDestroy()
	{
		m_pathfindingCpt = null;
		m_transform = null;
		m_rigidBody = null;
		m_collisions.Clear();
		m_collisions = null;
		m_car = null;
		m_sqrDistanceToOtherCars = null;
	}

	/// <summary>
	/// Waits one frame, then starts pathfinding from the closest node and takes the behaviour's
	/// command; until then Update works on whatever m_vehicleCommand already holds.
	/// </summary>
	private IEnumerator InitAI()
	{
		yield return null;
		m_pathfindingCpt.StartPathfindingFromClosestNode();
		m_vehicleCommand = m_vehicleBehaviour.CarCommand;
	}

	void Update()
	{
		// A forced brake overrides all driving logic, including the immobility check.
		if (m_forceBrake)
		{
			m_vehicleCommand.throttle = 0.0f;
			m_vehicleCommand.isBraking = true;
			m_vehicleCommand.isMovingBack = false;
			m_vehicleCommand.steer = 0.0f;
		}
		else if (m_isDriving && Time.timeScale != 0.0f)
		{
			ManageCollisions();
			if (m_useProximityCheck)
			{
				CheckOtherVehiclesProximity();
			}
			// Throttled to one check per C_TIME_BETWEEN_DISTANCE_TO_PLAYER_CHECK seconds, four
			// times a second with 0.25.
			if (m_lateSpeedBonusPct != 1.0f && Time.time - m_lastPlayerDistanceCheckTime > C_TIME_BETWEEN_DISTANCE_TO_PLAYER_CHECK)
			{
				m_lastPlayerDistanceCheckTime = Time.time;
				CheckDistanceToPlayer();
			}
			
			if (m_turnStrategy == TurnStrategy.BRAKE_THEN_TURN)
			{
				FollowTrackTurnAfterBrake();
			}
			else
			{
				FollowTrack();
			}
			// Runs only while driving and not paused, so a stopped or force-braked car is never
			// respawned here.
			CheckIfImmobile();
		}
	}

	/// <summary>
	/// DRIFT strategy. Steers from the side coefficient of the target with a corridor dead zone,
	/// subtracts the collision and proximity pushes, delays steer reversals while drifting, and
	/// then picks the brake or throttle state from the first matching rule.
	/// </summary>
	private void FollowTrack()
	{
		//Player inputs
		//*******************************//
		m_currentTarget = m_pathfindingCpt.GetCurrentTargetPosition();
		
		// Moves halfway towards half the current waypoint's allowed distance each frame: last 10
		// with allowed 30 gives Lerp(10, 15, 0.5) = 12.5.
		float allowedHalfDistance = Mathf.Lerp(m_lastHalfAllowedDistance, m_pathfindingCpt.GetCurrentWaypointAllowedDistance() * 0.5f, 0.5f);
		m_lastHalfAllowedDistance = allowedHalfDistance;
		
		Vector3 secondTarget = m_pathfindingCpt.GetSecondNextTargetPosition();
		Vector3 currentPosition = m_transform.localPosition;
		
		Vector3 targetDifference = secondTarget - currentPosition;
		// The distance to the second target, used to
		// normalise targetDifference below.
		float distanceToSecondTarget = targetDifference.magnitude;
		
		m_vehicleCommand.throttle = 1.0f;
	
		Vector3 currentTargetDiff = m_currentTarget - currentPosition;
		float distanceToClosestTarget = currentTargetDiff.magnitude;

		// Cosine between the right axis and the target direction, in [-1, 1]; positive means the
		// target is on the right.
		float sideCoef = Vector3.Dot(m_transform.right, currentTargetDiff / distanceToClosestTarget);
		
		float projDirSideCoef = Vector3.Dot(m_transform.right, targetDifference / distanceToSecondTarget);
		
		float previousSteer = m_vehicleCommand.steer;
		
		// Turns the corridor half-width into a ratio comparable with sideCoef: 12.5 at 50 units
		// gives 0.25.
		allowedHalfDistance /= distanceToClosestTarget;
		
		// When the second target lies clearly on the opposite side, the car aims for it at once,
		// unless the current target is more than four times as far off-axis.
		if(Mathf.Sign(sideCoef) != Mathf.Sign(projDirSideCoef) && Mathf.Abs(projDirSideCoef) > m_minAngleCoefToBrake && Mathf.Abs(sideCoef) < Mathf.Abs(projDirSideCoef) * 4.0f )
		{
			m_currentTarget = secondTarget;
			sideCoef = projDirSideCoef;
		}
		
		// On a near-straight stretch with the target inside the corridor, steering is zeroed.
		if (m_pathfindingCpt.m_currentCumulatedAngle < m_minAnticipationAngleToBrake && Mathf.Abs(sideCoef) < allowedHalfDistance)
		{
			m_vehicleCommand.steer = 0.0f;
		}
		else if (sideCoef > m_minAngleCoefToTurn + allowedHalfDistance)
		{
			// Removes the dead zone: sideCoef 0.6, m_minAngleCoefToTurn 0.1 and corridor 0.25 give
			// 0.25, which becomes 0.5 after m_angleInfluence 2.
			m_vehicleCommand.steer = sideCoef - m_minAngleCoefToTurn - allowedHalfDistance;
		}
		else if (sideCoef < -m_minAngleCoefToTurn - allowedHalfDistance)
		{
			m_vehicleCommand.steer = sideCoef + m_minAngleCoefToTurn + allowedHalfDistance;
		}
		else
		{
			m_vehicleCommand.steer = 0.0f;
		}
		
		//Apply Turn Factor
		float angleInfluence = Mathf.Clamp(m_vehicleCommand.steer * m_angleInfluence, -m_maxAngleInfluence, m_maxAngleInfluence);
		// Subtracting the pushes turns the car away from contacts and nearby cars on its right,
		// and the other way for the left.
		m_vehicleCommand.steer =  angleInfluence - Mathf.Min(m_collisionForce.x, m_maxCollisionInfluence) - m_currentProximityInfluences.x;

		float time = Time.time;
		
		// While drifting, a steer sign flip is held back for m_minTimeToChangeDirection;
		// Mathf.Sign(0) is 1, so zero counts as positive.
		if(m_vehicleBehaviour.IsDrifting() && m_vehicleCommand.steer != 0 && Mathf.Sign(m_vehicleCommand.steer) != Mathf.Sign(previousSteer))
		{
			// Starts the timer on the first frame of the flip.
			if (m_directionChangeRequiredTime < 0.0f)
			{
				m_directionChangeRequiredTime = time;
			}
			if (time - m_directionChangeRequiredTime > m_minTimeToChangeDirection)
			{
				m_vehicleCommand.steer = Mathf.Clamp(m_vehicleCommand.steer, -1.0f, 1.0f);
				m_vehicleCommand.steer += m_vehicleCommand.steer * m_steeringLerp;
			}
			else if (m_vehicleCommand.steer == angleInfluence)
			{
				// A flip caused only by the track angle, with no collision or proximity push,
				// keeps the previous steer until the delay has passed.
				m_vehicleCommand.steer = previousSteer;
			}
			else
			{
				// A flip driven by a push is accepted at once, and the timer is backdated so later
				// frames already pass the delay check.
				m_directionChangeRequiredTime = time - m_minTimeToChangeDirection;
				m_vehicleCommand.steer = Mathf.Clamp(m_vehicleCommand.steer, -1.0f, 1.0f);
				m_vehicleCommand.steer += m_vehicleCommand.steer * m_steeringLerp;
			}
		}
		else
		{
			// No pending flip, so the delay timer is reset.
			if (m_directionChangeRequiredTime >= 0.0f)
			{
				m_directionChangeRequiredTime = -1.0f;
			}
			m_vehicleCommand.steer = Mathf.Clamp(m_vehicleCommand.steer, -1.0f, 1.0f);
			m_vehicleCommand.steer += m_vehicleCommand.steer * m_steeringLerp;
		}
		
		// Final clamp, since the boost can reach ±1 × (1 + m_steeringLerp).
		m_vehicleCommand.steer = Mathf.Clamp(m_vehicleCommand.steer, -1.0f, 1.0f);
		//*******************************//
		
		//Manage brake
		//*******************************//
		float sqrDistanceToTarget = (currentPosition - m_currentTarget).sqrMagnitude;

		bool doBrake = false;
		// Before m_minTimeToReverseGear only the throttle is forced; isBraking keeps its previous
		// value.
		if (time < m_minTimeToReverseGear)
		{
			m_vehicleCommand.throttle = 1.0f;
		}
		else if (m_pathfindingCpt.m_currentCumulatedAngle > m_minAnticipationAngleToBrake && sqrDistanceToTarget < m_minAnticipationSqrDistanceToBrake && Mathf.Abs(m_vehicleCommand.steer) > m_minSteerToBrake && m_rigidBody.velocity.sqrMagnitude > m_minSqrSpeedToBrakeSteering)
		{
			// A sharp curve that is close, fast and needs heavy steering: brake and turn at full
			// lock.
			doBrake = true;
			m_vehicleCommand.isBraking = true;
			m_vehicleCommand.steer = Mathf.Sign(m_vehicleCommand.steer);
			if (m_brakeStopRequiredTime > 0.0f)
			{
				m_brakeStopRequiredTime = -1.0f;
			}
		}
		else if (Mathf.Abs(sideCoef) > m_minAngleCoefToBrake + allowedHalfDistance && Mathf.Abs(m_vehicleCommand.steer) > m_minSteerToBrake && m_rigidBody.velocity.sqrMagnitude > 20.0f)
		{
			// Same reaction for a large side angle, with a fixed squared-speed floor of 20.
			doBrake = true;
			m_vehicleCommand.isBraking = true;
			m_vehicleCommand.steer = Mathf.Sign(m_vehicleCommand.steer);
			if (m_brakeStopRequiredTime > 0.0f)
			{
				m_brakeStopRequiredTime = -1.0f;
			}
		}
		else if (m_currentProximityInfluences.y > 0.0f && m_currentProximityInfluences.y > m_lastProximityInfluences.y)
		{
			// The obstacle ahead is growing: brake above the threshold, otherwise scale the
			// throttle down, so y 0.4 against 0.8 gives throttle 0.5.
			if (m_currentProximityInfluences.y > m_minFrontCoefToBrake)
			{
				m_vehicleCommand.isBraking = true;
				if (m_brakeStopRequiredTime > 0.0f)
				{
					m_brakeStopRequiredTime = -1.0f;
				}
			}
			else
			{
				m_vehicleCommand.throttle = Mathf.Clamp01(1.0f - m_currentProximityInfluences.y / m_minFrontCoefToBrake);
				if (m_brakeStopRequiredTime > 0.0f)
				{
					m_brakeStopRequiredTime = -1.0f;
				}
			}
		}
		else if (m_collisionForce.z < 0.0f)
		{
			// A negative z means at least one contact ahead.
			m_vehicleCommand.isBraking = true;
			if (m_brakeStopRequiredTime > 0.0f)
			{
				m_brakeStopRequiredTime = -1.0f;
			}
		}
		else
		{
			// Starts counting once no brake rule matches.
			if (m_brakeStopRequiredTime < 0.0f)
			{
				m_brakeStopRequiredTime = time;
			}
			// The brake is released after m_minTimeToStopBrake, or at once when steering is light.
			if (time - m_brakeStopRequiredTime > m_minTimeToStopBrake || Mathf.Abs(m_vehicleCommand.steer) < m_minSteerToBrake)
			{
				m_vehicleCommand.isBraking = false;
			}
		}
		
		//Manage drifting steering on direction change
		if (m_vehicleBehaviour.IsDrifting() && Mathf.Sign(previousSteer) != Mathf.Sign(m_vehicleCommand.steer))
		{
			// Lets go of the brake on a drift reversal so the car can swing the other way.
			m_vehicleCommand.isBraking = false;
		}
		//*******************************//
	}


	/// <summary>
	/// BRAKE_THEN_TURN strategy. The steer is not boosted or delayed, the straight test uses the
	/// target distance rather than the cumulated angle, and the two corner rules only set doBrake,
	/// which is then resolved from speed relative to top speed. When not braking, waypoints ahead
	/// are checked to brake early.
	/// </summary>
	private void FollowTrackTurnAfterBrake()
	{
		//Player inputs
		//*******************************//
		m_currentTarget = m_pathfindingCpt.GetCurrentTargetPosition();
		
		float allowedHalfDistance = Mathf.Lerp(m_lastHalfAllowedDistance, m_pathfindingCpt.GetCurrentWaypointAllowedDistance() * m_allowedDistanceCoef, 0.5f);
		m_lastHalfAllowedDistance = allowedHalfDistance;
		
		Vector3 secondTarget = m_pathfindingCpt.GetSecondNextTargetPosition();
		Vector3 currentPosition = m_transform.localPosition;
		
		Vector3 targetDifference = secondTarget - currentPosition;
		float distanceToSecondTarget = targetDifference.magnitude;
		
		m_vehicleCommand.throttle = 1.0f;
	
		Vector3 currentTargetDiff = m_currentTarget - currentPosition;
		float distanceToClosestTarget = currentTargetDiff.magnitude;

		Vector3 right = m_transform.right;
		float sideCoef = Vector3.Dot(right, currentTargetDiff / distanceToClosestTarget);
		
		float projDirSideCoef = Vector3.Dot(right, targetDifference / distanceToSecondTarget);
		
		float previousSteer = m_vehicleCommand.steer;
		
		allowedHalfDistance /= distanceToClosestTarget;
		
		if(Mathf.Sign(sideCoef) != Mathf.Sign(projDirSideCoef) && Mathf.Abs(projDirSideCoef) > m_minAngleCoefToBrake && Mathf.Abs(sideCoef) < Mathf.Abs(projDirSideCoef) * 4.0f )
		{
			m_currentTarget = secondTarget;
			sideCoef = projDirSideCoef;
		}
		// Stays 0 in the straight and dead-zone branches, so there the steer is made only of the
		// collision and proximity terms.
		float angleInfluence = 0.0f;
		float sqrDistanceToTarget = (currentPosition - m_currentTarget).sqrMagnitude;
		if (sqrDistanceToTarget < m_minAnticipationSqrDistanceToBrake && Mathf.Abs(sideCoef) < allowedHalfDistance)
		{
			m_vehicleCommand.steer = 0.0f;
		}
		else if (sideCoef > m_minAngleCoefToTurn + allowedHalfDistance)
		{
			angleInfluence = Mathf.Clamp((sideCoef - m_minAngleCoefToTurn - allowedHalfDistance) * m_angleInfluence, -m_maxAngleInfluence, m_maxAngleInfluence);
		}
		else if (sideCoef < -m_minAngleCoefToTurn - allowedHalfDistance)
		{
			angleInfluence = Mathf.Clamp((sideCoef + m_minAngleCoefToTurn + allowedHalfDistance) * m_angleInfluence, -m_maxAngleInfluence, m_maxAngleInfluence);
		}
		else
		{
			m_vehicleCommand.steer = 0.0f;
		}
		
		//Apply Turn Factor
		
		m_vehicleCommand.steer =  angleInfluence - Mathf.Min(m_collisionForce.x, m_maxCollisionInfluence) - m_currentProximityInfluences.x;
		
		m_vehicleCommand.steer = Mathf.Clamp(m_vehicleCommand.steer, -1.0f, 1.0f);
		//*******************************//
		
		//Manage brake
		//*******************************//
		bool doBrake = false;
		var time = Time.time;
		if (time < m_minTimeToReverseGear)
		{
			m_vehicleCommand.throttle = 1.0f;
		}
		else if (m_pathfindingCpt.m_currentCumulatedAngle > m_minAnticipationAngleToBrake && sqrDistanceToTarget < m_minAnticipationSqrDistanceToBrake && Mathf.Abs(m_vehicleCommand.steer) > m_minSteerToBrake && m_rigidBody.velocity.sqrMagnitude > m_minSqrSpeedToBrakeSteering)
		{
			// Decided later in the doBrake block from relative speed.
			doBrake = true;
		}
		else if (Mathf.Abs(sideCoef) > m_minAngleCoefToBrake + allowedHalfDistance && Mathf.Abs(m_vehicleCommand.steer) > m_minSteerToBrake && m_rigidBody.velocity.sqrMagnitude > 20.0f)
		{
			doBrake = true;
		}
		else if (m_currentProximityInfluences.y > 0.0f && m_currentProximityInfluences.y > m_lastProximityInfluences.y)
		{
			if (m_currentProximityInfluences.y > m_minFrontCoefToBrake)
			{
				m_vehicleCommand.isBraking = true;
				if (m_brakeStopRequiredTime > 0.0f)
				{
					m_brakeStopRequiredTime = -1.0f;
				}
			}
			else
			{
				m_vehicleCommand.throttle = Mathf.Clamp01(1.0f - m_currentProximityInfluences.y / m_minFrontCoefToBrake);
				if (m_brakeStopRequiredTime > 0.0f)
				{
					m_brakeStopRequiredTime = -1.0f;
				}
			}
		}
		else if (m_collisionForce.z < 0.0f)
		{
			m_vehicleCommand.isBraking = true;
			if (m_brakeStopRequiredTime > 0.0f)
			{
				m_brakeStopRequiredTime = -1.0f;
			}
		}
		else
		{
			if (m_brakeStopRequiredTime < 0.0f)
			{
				m_brakeStopRequiredTime = time;
			}
			if (time - m_brakeStopRequiredTime > m_minTimeToStopBrake || Mathf.Abs(m_vehicleCommand.steer) < m_minSteerToBrake)
			{
				m_vehicleCommand.isBraking = false;
			}
		}
		
		// Speed is measured as a fraction of top speed; the threshold is at least 0.4 and only
		// rises when |angleInfluence| exceeds 5.
		if (doBrake)
		{
			if (m_brakeStopRequiredTime > 0.0f)
			{
				m_brakeStopRequiredTime = -1.0f;
			}
			var relativeVelocity = m_vehicleBehaviour.GetLastRelativeVelocity() / m_vehicleBehaviour.GetTopSpeed();
			var speedThreshold = Mathf.Max(0.4f, Mathf.Abs(angleInfluence) * 0.08f);
			if (relativeVelocity > speedThreshold)
			{
				m_vehicleCommand.isBraking = true;
				m_vehicleCommand.throttle = 0.0f;
				// Strongly off-axis: brake with full lock.
				if (Mathf.Abs(sideCoef) > 0.4f)
				{
					m_vehicleCommand.steer = Mathf.Sign(m_vehicleCommand.steer);
				}
				else  if (relativeVelocity > Mathf.Max(0.5f, 0.8f - Mathf.Abs(angleInfluence) * 0.1f))
				{
					// Fast and only mildly off-axis: angleInfluence 2 gives max(0.5, 0.6) = 0.6,
					// and above that the car brakes straight.
					m_vehicleCommand.steer = 0.0f;
				}
				else
				{
					m_vehicleCommand.steer = Mathf.Sign(m_vehicleCommand.steer);
				}
			}
			else
			{
				// Slow enough: release the brake and turn at full lock.
				m_vehicleCommand.isBraking = false;
				m_vehicleCommand.steer = Mathf.Sign(m_vehicleCommand.steer);
			}
		}
		else if (!m_vehicleCommand.isBraking)
		{
			// Anticipatory braking, used only when no rule has already set the brake.
			var relativeVelocity = m_vehicleBehaviour.GetLastRelativeVelocity() / m_vehicleBehaviour.GetTopSpeed();
			bool doAnticipateBrake = false;
			// Above 80% of top speed one more waypoint ahead is also checked.
			if (relativeVelocity > 0.8f)
			{
				doAnticipateBrake = m_pathfindingCpt.GetWaypointAllowedDistance(m_brakePredictionOffset + 1) < m_minDistanceForNoBreak;
				if (!doAnticipateBrake)
				{
					doAnticipateBrake = m_pathfindingCpt.GetWaypointAllowedDistance(m_brakePredictionOffset) < m_minDistanceForNoBreak;
				}
			}
			else
			{
				doAnticipateBrake = m_pathfindingCpt.GetWaypointAllowedDistance(m_brakePredictionOffset) < m_minDistanceForNoBreak;
			}
			
			// Brakes only above half of top speed.
			if (doAnticipateBrake && relativeVelocity > 0.5f)
			{
				m_vehicleCommand.isBraking = true;
			}
		}
		//*******************************//
	}

	/// <summary>
	/// Rebuilds m_collisionForce from the stored contacts: with influence 0.2, two contacts ahead
	/// on the right give x = +0.4 and z = -0.4, while contacts behind add only a tenth of the
	/// influence to z.
	/// </summary>
	private void ManageCollisions()
	{
		m_collisionForce = Vector3.zero;
		
		Collision collision = null;
		var transFormRight = m_transform.right;
		var vehicleForward = m_transform.forward;
		var count = m_collisions.GetCount();
		
		if (count > 0)
		{
			for (int i = 0; i < count; ++i)
			{
				collision = m_collisions.Get(i);
				
				// Contacts without a rigidbody are skipped.
				if (collision.rigidbody == null)
				{
					continue;
				}
				
				var directionToOtherCar = collision.transform.position - m_transform.position;
				
				var sideCoef = Vector3.Dot(directionToOtherCar, transFormRight);
				
				var projWithForwardCoef = Vector3.Dot(directionToOtherCar, vehicleForward);
				
				// A contact whose position is exactly at the car's position adds nothing; a side
				// coefficient of zero counts as right.
				if (sideCoef != 0.0f || projWithForwardCoef != 0.0f)
				{
					if (projWithForwardCoef > 0.0f)
					{
						m_collisionForce.z -= m_collisionInfluence;
					}
					else if (projWithForwardCoef < 0.0f)
					{
						m_collisionForce.z += m_collisionInfluence * 0.1f;
					}
					
					if (sideCoef < 0.0f)
					{
						m_collisionForce.x -= m_collisionInfluence;
					}
					else
					{
						m_collisionForce.x += m_collisionInfluence;
					}
				}
			}
		}
	}

    /// <summary>
    /// Every collision goes to the behaviour, but only masked layers are stored.
    /// </summary>
    private void OnCollisionEnter(Collision col)
    {
        m_vehicleBehaviour.OnCollisionBegin(col);

        if ((m_collisionUsedLayers.value & (1 << col.gameObject.layer)) > 0)
		{
			m_collisions.Add(col);
		}
    }

	/// <summary>
	/// Removes every stored entry with the same collider; after a shifting removal, i and count
	/// step back so the shifted element is still checked.
	/// </summary>
	private void OnCollisionExit(Collision col)
    {
		if ((m_collisionUsedLayers.value & (1 << col.gameObject.layer)) > 0)
		{
	        var count = m_collisions.GetCount();
	        Collision collision = null;
	        for (int i = 0; i < count; ++i)
	        {
	            collision = m_collisions.Get(i);
	            if (collision.collider == col.collider)
	            {
	                m_collisions.RemoveWithShifting(i);
	                --i;
	                --count;
	            }
	        }
		}
    }

	/// <summary>
	/// Speed below √5 (about 2.24 units/s) for longer than m_immobileTimeBeforeRespawn asks the
	/// track manager to respawn the car; if that fails the timer keeps running, so the request
	/// repeats every frame.
	/// </summary>
	private void CheckIfImmobile()
	{
		if (m_rigidBody.velocity.sqrMagnitude < 5.0f)
		{
			if (m_immobileTimeBeginning < 0.0f)
			{
				m_immobileTimeBeginning = Time.time;
			}
			if (Time.time - m_immobileTimeBeginning > m_immobileTimeBeforeRespawn)
			{
				if (CETrackManager.Instance.TryRespawnCar(m_car))
				{
					m_immobileTimeBeginning = -1.0f;
					m_collisions.Clear();
				}
				
			}
		}
		else
		{
			m_immobileTimeBeginning = -1.0f;
		}
	}

	/// <summary>
	/// Restarts pathfinding from the closest node and forgets the contacts made before the respawn.
	/// </summary>
	public override void OnRespawn()
	{
		m_pathfindingCpt.StartPathfindingFromClosestNode();
		m_collisions.Clear();
	}

	/// <summary>
	/// Accumulates steering (x) and front (y) influences from cars within range. carPositions and
	/// s_carsInRace share indices. On the first call the stored distances are 0, so the
	/// closing-speed factor starts at its floor of 0.1.
	/// </summary>
	private void CheckOtherVehiclesProximity()
	{
		var carPositions = CETrackManager.Instance.m_carPositions;
		
		if (m_sqrDistanceToOtherCars == null)
		{
			m_sqrDistanceToOtherCars = new float[s_carsInRace.Length];
		}
		
		
		float sqrDeltaTime = Time.deltaTime * Time.deltaTime;
		
		Vector3 currentPos = m_transform.position;
		
		float sqrDistance = 0.0f;
		
		Vector3 transformRight = m_transform.right;
		
		Vector3 vectorToOtherCar = Vector3.zero;
		
		m_lastProximityInfluences = m_currentProximityInfluences;
		
		m_currentProximityInfluences = Vector2.zero;
		
		Vector3 transformForward = m_transform.forward;
		
		// Scales only the front term: squared speed 500 gives 0.5, with limits of 0.3 and 1.
		float speedInfluence = Mathf.Clamp(m_rigidBody.velocity.sqrMagnitude / 1000.0f, 0.3f, 1.0f);
		
		for (var i = 0; i < carPositions.Length; ++i)
		{
			if (s_carsInRace[i] != m_car)
			{
				vectorToOtherCar = carPositions[i] - currentPos;

				sqrDistance = vectorToOtherCar.sqrMagnitude;
				float deltaDist = m_sqrDistanceToOtherCars[i] - sqrDistance;
				float relativeSpeedInfluence = deltaDist / sqrDeltaTime;
				// A growing squared distance gives a negative value and falls to 0.1; fast
				// approaches are capped at 2.
				float speedInfluenceCoef = Mathf.Clamp(relativeSpeedInfluence, 0.1f, 2.0f);
				
				if (sqrDistance < m_proximityMinSqrDistance)
				{
					vectorToOtherCar.Normalize();
					
					var dirDot = Vector3.Dot(transformRight, vectorToOtherCar);
					
					var frontDot = Vector3.Dot(transformForward, vectorToOtherCar);
					
					var influence = 0.0f;
					
					var absDirDot = Mathf.Abs(dirDot);
					
					//Check for side collision
					if (frontDot > 0 && absDirDot > 0.2f)
					{
						// The divisor is the squared distance minus five squared widths, floored
						// at 1; a car on the right adds positive x, which the follow methods
						// subtract, turning the car left.
						influence = Mathf.Max(sqrDistance - m_carSize.x * 5.0f, 1.0f);
						m_currentProximityInfluences.x += dirDot * m_proximityInfluenceMultiplier * speedInfluenceCoef / influence;
					}
					
					//Check for front collision
					if (Mathf.Abs(frontDot) > 0.2f && absDirDot < m_carSize.x)
					{
						influence = Mathf.Max(1.0f, sqrDistance - m_carSize.y * 5.0f);
						// With m_carSize.x = 1, absDirDot 0.8 gives 1 - (1.6 - 1) = 0.4, so cars
						// more centred ahead weigh more.
						var centerCoef = Mathf.Clamp01(1.0f - (absDirDot / (m_carSize.x * 0.5f) - 1.0f));
						m_currentProximityInfluences.y += frontDot * m_proximityInfluenceMultiplier * speedInfluence * speedInfluenceCoef * centerCoef / influence;
					}
				}
				
				// Updated for every other car, in range or not, so the next closing speed has a
				// baseline.
				m_sqrDistanceToOtherCars[i] = sqrDistance;
			}
		}
		
		// With something ahead, the lateral push is amplified in its own direction: x 0.1, y 0.5
		// and multiplier 9 give 4.6 before the clamp; a zero x counts as positive.
		if (m_currentProximityInfluences.y > 0.0f)
		{
			var avoidInfluence = Mathf.Sign(m_currentProximityInfluences.x) * m_currentProximityInfluences.y * m_avoidInfluenceMultiplier;
			m_currentProximityInfluences.x += avoidInfluence;
		}
		
		m_currentProximityInfluences.x = Mathf.Clamp(m_currentProximityInfluences.x, -m_maxProximityInfluenceForSteering, m_maxProximityInfluenceForSteering);
	}

	private void CheckDistanceToPlayer()
	{
		// The bonus ramps linearly up to its full value
		// at m_minDistanceForBonus or m_minDistanceForMalus, and Lerp clamps it beyond that.
		var distance = (CEAIVehicleController.s_player.GetPosition() - m_car.GetPosition()).magnitude;
		
		// A smaller race position means the player is ahead, so this car gets the late bonus:
		// distance 10 of 20 with 1.1 gives 1.05.
		if (CEAIVehicleController.s_player.m_currentRacePosition < m_car.m_currentRacePosition)
		{
			m_vehicleBehaviour.m_lateSpeedBonus = Mathf.Lerp(1.0f, m_lateSpeedBonusPct, distance / m_minDistanceForBonus);
		}
		else
		{
			// Player behind: distance 75 of 150 with 0.9 gives 0.95.
			m_vehicleBehaviour.m_lateSpeedBonus = Mathf.Lerp(1.0f, m_earlySpeedBonusPct, distance / m_minDistanceForMalus);
			
		}
		if (m_car.m_currentLap == CEAIVehicleController.s_lapsNumber-1 &&  m_vehicleBehaviour.m_lateSpeedBonus > 1.0f)
		{
			m_vehicleBehaviour.m_lateSpeedBonus = 1.0f;
		} 
	}

	/// <summary>
	/// Shared by every AI controller; call after their InitializeComponent, which resets these
	/// fields.
	/// </summary>
	public static void Init(CEVehicle[] cars, CEVehicle player, float[] checkPointsDistances)
	{
		CEAIVehicleController.s_carsInRace = cars;
		CEAIVehicleController.s_player = player;
		CEAIVehicleController.s_checkPointDistances = checkPointsDistances;
	}
}
