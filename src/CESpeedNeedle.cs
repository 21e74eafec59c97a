using UnityEngine;

/// <summary>
/// The speedometer needle of the race screen: it turns from its zero angle to its end-stop angle
/// as the player's speed goes from 0 to the speed shown at the end stop.
/// </summary>
public class CESpeedNeedle : Singleton<CESpeedNeedle>
{
  #region serialized data

  /// <summary>
  /// The needle, turned about its z axis.
  /// </summary>
  [SerializeField]
  private Transform m_needle = null;

  /// <summary>
  /// The needle's angle at 0 km/h, in degrees.
  /// </summary>
  [SerializeField]
  private float m_zeroAngle = 120.0f;

  /// <summary>
  /// The needle's angle at the end stop, in degrees.
  /// </summary>
  [SerializeField]
  private float m_endStopAngle = -120.0f;

  #endregion

  #region variables

  /// <summary>
  /// The speed shown at the end stop, in km/h.
  /// </summary>
  private float m_maxDisplayedSpeed = 1.0f;

  /// <summary>
  /// The speed shown, in km/h.
  /// </summary>
  private float m_displayedSpeed;

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  /// <see cref="MonoBehaviour"/>
  void OnDestroy()
  {
    m_needle = null;
  }

  /// <summary>
  /// Shows the player's forward speed, scaled as the track manager shows speeds.
  /// </summary>
  void Update()
  {
    CETrackManager trackManager = Singleton<CETrackManager>.Instance;
    if (trackManager == null || trackManager.GetPlayerCar() == null)
    {
      return;
    }

    m_displayedSpeed = Mathf.Abs(trackManager.GetPlayerCar().GetLocalVelocity().z) * 3.6f * trackManager.m_showedSpeedMultiplicator;
    float angle = Mathf.Lerp(m_zeroAngle, m_endStopAngle, m_displayedSpeed / m_maxDisplayedSpeed);
    m_needle.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
  }

  #endregion

  #region public methods

  /// <summary>
  /// Sets the speed the needle shows at its end stop, in km/h.
  /// </summary>
  public void SetMaxDisplayedSpeed(float maxSpeed)
  {
    m_maxDisplayedSpeed = maxSpeed;
  }

  #endregion
}
