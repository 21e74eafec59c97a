/*
 * A third-person chase camera that follows a target rigidbody. FixedUpdate smooths the target's
 * velocity; LateUpdate uses that smoothed speed to shorten the follow distance, widen the field of
 * view and swing the camera toward the direction of travel. A button cycles through the configured
 * view parameter sets and stores the choice. Holding the rear-view button flips the focus
 * direction. Any orientation change skips smoothing for one frame and notifies the registered
 * speed effects. SetTarget must be called before the updates do anything, and it also supplies the
 * top speed that normalises speed.
 */
using System.Xml.Serialization;
using UnityEngine;

public class CEGameCamera : Singleton<CEGameCamera>
{
	[System.Serializable]
	public class CameraViewParameters
	{
		public float height = 1f;
		public float angle = 20f;
		public float distance = 4f;
		public float velocityDamping = 3f;
		public float rotationCoef = 0.5f;
		public float minFov = 55f;
		public float maxFov = 85f;
		public float maxSpeedDistanceCoef = 0.85f;
	}

	[System.Serializable]
	public class CameraDistances
	{
		public float closeDistance = 150f;
		public float mediumDistance = 300f;
		public float farDistance = 500f;
	}

	[SerializeField]
	private Transform m_target;
	[SerializeField]
	private CameraViewParameters[] m_viewsParameters;
	private CameraViewParameters m_currentCameraParameters;
	private int m_currentCameraParametersIdx = 0;

	private Vector3 m_v3LastOffset;
	/// <summary>
	/// Seconds spent above 2 units per second; during the first second this blends the sideways
	/// swing in.
	/// </summary>
	private float m_fTimeSinceHighSpeed;
	private float m_fLastFovMultiplier;
	private Vector3 m_v3LastTotalOffset;
	private float m_fLastDistance;

	private Transform m_transform;
	private Camera m_mainCamera;
	private Rigidbody m_targetRigidBody;

	private Vector3 m_v3PrevVelocity = Vector3.zero;
	private Vector3 m_v3CurrentVelocity = Vector3.zero;

	public bool m_useFog;

	private EZGuiInputZone m_rearViewButton;
	private bool m_wasLookingRear = false;

	/// <summary>
	/// Top speed from SetTarget; current speed divided by it gives the 0 to 1 speed coefficient.
	/// </summary>
	private float m_maxDistanceSpeed;

	public bool m_changeCameraDistance = false;
	[SerializeField]
	private CameraDistances m_cameraDistances;
	private bool m_hasChangedOrientation = false;

	[SerializeField]
	private CECarFxSpeed[] m_particlesToStopForRearview;

	private EZGuiInputZone m_cameraViewButton;

	[SerializeField]
	private float m_vibrationSpeed = 1f;
	[SerializeField]
	private float m_vibrationAmplitude = 1f;
	private float m_lastVibrationCoef = 0f;
	public bool m_mustVibrate = false;

	/// <summary>
	/// Restores the stored view index, which must be valid for m_viewsParameters. The far plane is
	/// set before fog, so fog uses the quality-chosen distance. Fog starts at half the far plane
	/// and ends at three quarters of it, for example 150 and 225 for a far plane of 300.
	/// </summary>
	public override void InitializeComponent()
	{
		m_mainCamera = camera;
		m_transform = transform;

		m_currentCameraParametersIdx = CEGameManager.GetPreferredCameraView();
		m_currentCameraParameters = m_viewsParameters[m_currentCameraParametersIdx];

		if(m_changeCameraDistance)
		{
			SetCameraDistance();
		}

		if(CEQualityManager.IsUsingEffects() && m_useFog)
		{
			RenderSettings.fog = true;
			RenderSettings.fogMode = FogMode.Linear;
			RenderSettings.fogStartDistance = m_mainCamera.farClipPlane * 0.5f;
			RenderSettings.fogEndDistance = m_mainCamera.farClipPlane * 0.75f;
		}
		else
		{
			RenderSettings.fog = false;
		}

		m_cameraViewButton = CEGameButtonsManager.Instance.CameraViewButton;
		if(m_cameraViewButton != null)
		{
			m_cameraViewButton.RegisterDelegate(ChangeCameraView);
		}
	}

	private void InitCamera()
	{
		m_targetRigidBody = m_target.rigidbody;

		// Starting at twice the view distance makes the first frames pull in from farther out, at
		// no more than 10 units per second.
		m_fLastDistance = m_currentCameraParameters.distance * 2.0f;
		m_v3LastTotalOffset = -m_target.forward;

		m_rearViewButton = CEGameButtonsManager.Instance.RearViewButton;
	}

	void OnDestroy()
	{
		m_targetRigidBody = null;

		m_mainCamera = null;
		m_transform = null;

		m_currentCameraParameters = null;
		System.Array.Clear(m_viewsParameters, 0, m_viewsParameters.Length);
		m_viewsParameters = null;

		m_rearViewButton = null;

		if(m_particlesToStopForRearview != null)
		{
			System.Array.Clear(m_particlesToStopForRearview, 0, m_particlesToStopForRearview.Length);
			m_particlesToStopForRearview = null;
		}

		m_cameraViewButton = null;
	}

	private void SetCameraDistance()
	{
		// Values other than 0, 1 or 2 leave the far clip plane unchanged.
		switch(CEQualityManager.GetCameraDistance())
		{
			case 0:
				m_mainCamera.farClipPlane = m_cameraDistances.closeDistance;
				break;
			case 1:
				m_mainCamera.farClipPlane = m_cameraDistances.mediumDistance;
				break;
			case 2:
				m_mainCamera.farClipPlane = m_cameraDistances.farDistance;
				break;
		}
	}

	void FixedUpdate()
	{
		if(m_target == null)
		{
			return;
		}

		// Each physics step moves the smoothed velocity a fraction velocityDamping × deltaTime
		// toward the rigidbody's velocity, for example 3 × 0.02 = 0.06 of the gap.
		m_v3CurrentVelocity = Vector3.Lerp(m_v3PrevVelocity, m_targetRigidBody.velocity, m_currentCameraParameters.velocityDamping * Time.deltaTime);
		m_v3PrevVelocity = m_v3CurrentVelocity;
	}

	void LateUpdate()
	{
		if(m_target == null)
		{
			return;
		}

		// Running in LateUpdate means the camera uses the target's pose after this frame's
		// movement.
		UpdateCamera();
	}

	private void ChangeCameraView(IButton clickedButton = null)
	{
		// The index wraps, so with three views index 2 goes back to 0.
		m_currentCameraParametersIdx = (m_currentCameraParametersIdx + 1) % m_viewsParameters.Length;
		m_currentCameraParameters = m_viewsParameters[m_currentCameraParametersIdx];

		CEGameManager.SetPreferredCameraView(m_currentCameraParametersIdx);

		m_hasChangedOrientation = true;
	}

	void UpdateCamera()
	{
		bool bIsLookingBehind = false;
		if(m_rearViewButton != null)
		{
			bIsLookingBehind = m_rearViewButton.IsClicked();
		}

		if(!m_hasChangedOrientation)
		{
			// Pressing or releasing rear view counts as an orientation change, just like a view
			// switch.
			if((bIsLookingBehind && !m_wasLookingRear) || (!bIsLookingBehind && m_wasLookingRear))
			{
				m_hasChangedOrientation = true;
			}
		}

		float deltaTime = Time.deltaTime;
		float projVelocity = m_v3CurrentVelocity.magnitude;

		// Distance
		float speedCoef = Mathf.Clamp(projVelocity / m_maxDistanceSpeed, 0.0f, 1.0f);
		// Distance shrinks linearly with speed; with distance 4, a coefficient of 0.85 and half of
		// top speed, the result is 3.7.
		float realCameraDistance = Mathf.Lerp(m_currentCameraParameters.distance, m_currentCameraParameters.distance * m_currentCameraParameters.maxSpeedDistanceCoef, speedCoef);

		if(m_hasChangedOrientation)
		{
			foreach(CECarFxSpeed particles in m_particlesToStopForRearview)
			{
				particles.OnRearViewEvent(bIsLookingBehind);
			}
		}
		else if(m_fLastDistance > realCameraDistance)
		{
			// Moving closer is limited to 10 units per second, while moving away happens at once;
			// orientation changes skip this limit.
			realCameraDistance = Mathf.Max(realCameraDistance, m_fLastDistance - (deltaTime * 10.0f));
		}

		// FOV
		if(m_fLastFovMultiplier > 1.0f)
		{
			m_fLastFovMultiplier = (m_fLastFovMultiplier - (deltaTime * 0.2f));
		}
		else
		{
			m_fLastFovMultiplier = Mathf.Max(m_fLastFovMultiplier - (deltaTime * 0.2f), 1.0f);
		}

		// With a min of 55, a max of 85, a multiplier of 1 and half of top speed, the FOV is 70.
		m_mainCamera.fieldOfView = Mathf.Lerp(m_currentCameraParameters.minFov, m_currentCameraParameters.maxFov * m_fLastFovMultiplier, speedCoef);

		Vector3 v3FocusDir = m_target.forward;

		if(bIsLookingBehind)
		{
			v3FocusDir = -v3FocusDir;
		}

		Vector3 v3Up = -m_target.up;

		// Position
		Vector3 v3CarCenterPosition = (-v3Up * m_currentCameraParameters.height);
		Vector3 v3FocusPoint = m_target.position + v3CarCenterPosition;

		// Horizontal rotation
		Vector3 v3Direction = v3FocusDir;
		Vector3 v3ProjectedDir = Vector3.zero;

		// The zero check avoids dividing by zero; at rest the direction stays zero.
		if(projVelocity != 0.0f)
		{
			v3ProjectedDir = m_v3CurrentVelocity / projVelocity;
		}

		// Above 2 units per second the camera leans by the sideways part of the velocity times
		// rotationCoef; velocity fully to the right with a coefficient of 0.5 adds half a right
		// vector before normalising.
		if(projVelocity > 2.0f)
		{
			float fDot = Vector3.Dot(v3ProjectedDir, m_target.right) * m_currentCameraParameters.rotationCoef;

			v3Direction = v3Direction + (m_target.right * fDot);
			v3Direction.Normalize();

			// During the first second above the threshold, the swing is blended in from last
			// frame's direction by the elapsed time.
			if(m_fTimeSinceHighSpeed < 1.0f)
			{
				v3Direction = Vector3.Lerp(m_v3LastOffset, v3Direction, m_fTimeSinceHighSpeed);
			}

			m_fTimeSinceHighSpeed += deltaTime;
		}
		else
		{
			// At low speed the camera still chases the direction at 20 × deltaTime per frame,
			// unless an orientation change asks for an immediate snap.
			if(!m_hasChangedOrientation)
			{
				v3Direction = Vector3.Lerp(m_v3LastOffset, v3Direction, deltaTime * 20.0f);
			}

			m_fTimeSinceHighSpeed = 0.0f;
		}

		// The lerp results may be shorter than unit length.
		if(v3Direction.sqrMagnitude != 1.0f)
		{
			v3Direction.Normalize();
		}

		// Switching back to rear view = direction filtering
		Vector3 v3TotalOffset = Vector3.Lerp(m_v3LastTotalOffset, -v3Direction, deltaTime * 10.0f);

		// A view switch or a rear-view toggle snaps the offset instead of blending it at 10 ×
		// deltaTime.
		if(m_hasChangedOrientation)
		{
			v3TotalOffset = -v3Direction;
		}

		Vector3 v3DesiredPosition = v3FocusPoint + v3TotalOffset * realCameraDistance;

		if(m_mustVibrate)
		{
			v3DesiredPosition += Vibrate(deltaTime, speedCoef);
		}

		m_transform.localPosition = v3DesiredPosition;

		// Vertical angle
		m_transform.LookAt(v3FocusPoint);

		// After LookAt, the pitch is replaced with the view's fixed angle, so only yaw and roll
		// follow the focus point.
		Vector3 v3TargetRotation = m_transform.eulerAngles;
		v3TargetRotation.x = m_currentCameraParameters.angle;
		m_transform.eulerAngles = v3TargetRotation;

		// This frame's values are stored for next frame's smoothing; the orientation flag is
		// cleared here, so it lasts only one frame.
		m_v3LastOffset = v3Direction;
		m_v3LastTotalOffset = v3TotalOffset;
		m_fLastDistance = realCameraDistance;
		m_wasLookingRear = bIsLookingBehind;
		m_hasChangedOrientation = false;
	}

	public void SetTarget(Transform target, float topSpeed)
	{
		m_maxDistanceSpeed = topSpeed;

		m_target = target;

		// The target needs a rigidbody, because FixedUpdate reads it every step.
		InitCamera();
	}

	public Transform GetTarget()
	{
		return m_target;
	}

	public void AddCarFx(CECarFxSpeed carFx)
	{
		// Each call grows the array by one and copies the existing entries across.
		CECarFxSpeed[] tmp = new CECarFxSpeed[m_particlesToStopForRearview.Length + 1];
		System.Array.Copy(m_particlesToStopForRearview, tmp, m_particlesToStopForRearview.Length);
		tmp[tmp.Length - 1] = carFx;

		m_particlesToStopForRearview = tmp;
	}

	private Vector3 Vibrate(float deltaTime, float speedCoef)
	{
		// This is a triangle wave: the coefficient climbs at vibrationSpeed × speedCoef per second
		// and wraps at twice the amplitude. The upward offset rises to the amplitude and then
		// falls back; with an amplitude of 1, a coefficient of 1.5 gives 0.5.
		m_lastVibrationCoef += deltaTime * m_vibrationSpeed * speedCoef;
		if(m_lastVibrationCoef > (m_vibrationAmplitude * 2f))
		{
			m_lastVibrationCoef -= m_vibrationAmplitude * 2f;
		}

		Vector3 vibrationVector;
		if(m_lastVibrationCoef <= m_vibrationAmplitude)
		{
			vibrationVector = Vector3.up * m_lastVibrationCoef;
		}
		else
		{
			vibrationVector = Vector3.up * ((2f * m_vibrationAmplitude) - m_lastVibrationCoef);
		}

		return vibrationVector;
	}

	public void BeginVibration()
	{
		m_mustVibrate = true;
		// The triangle wave restarts from zero.
		m_lastVibrationCoef = 0f;
	}

	public void StopVibration()
	{
		m_mustVibrate = false;
	}
}
