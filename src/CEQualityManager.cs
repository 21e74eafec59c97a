using UnityEngine;

/// <summary>
/// The graphics quality: which effects run, which shaders the materials use and how far the camera
/// sees.
/// </summary>
public class CEQualityManager : Singleton<CEQualityManager>
{
  #region enums

  /// <summary>
  /// The quality levels, lowest first; their int values are what GetQualitySettings returns.
  /// </summary>
  public enum QualityType
  {
    LOW,
    MEDIUM,
    HIGH
  }

  #endregion

  #region nested types

  /// <summary>
  /// One shader's name for each quality level, indexed by GetQualitySettings().
  /// </summary>
  [System.Serializable]
  public class ShadersPerQuality
  {
    /// <summary>
    /// Shader name per quality level.
    /// </summary>
    public string[] shaderNamePerQuality;
  }

  #endregion

  #region serialized data

  /// <summary>
  /// The shaders a CEMaterialLoader may ask for, by index.
  /// </summary>
  public ShadersPerQuality[] m_shadersPerQuality;

  /// <summary>
  /// The quality level.
  /// </summary>
  [SerializeField]
  private QualityType m_quality = QualityType.MEDIUM;

  /// <summary>
  /// How far the camera sees: 0 close, 1 medium, 2 far.
  /// </summary>
  [SerializeField]
  private int m_cameraDistance = 1;

  /// <summary>
  /// Whether effects such as smoke, skidmarks and fog are shown.
  /// </summary>
  [SerializeField]
  private bool m_useEffects = true;

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  #endregion

  #region public methods

  /// <summary>
  /// The current quality level, as the int value of a QualityType.
  /// </summary>
  public static int GetQualitySettings()
  {
    return (int)Instance.m_quality;
  }

  /// <summary>
  /// Whether effects such as smoke and skidmarks are shown.
  /// </summary>
  public static bool IsUsingEffects()
  {
    return Instance.m_useEffects;
  }

  /// <summary>
  /// How far the camera sees: 0 close, 1 medium, 2 far.
  /// </summary>
  public static int GetCameraDistance()
  {
    return Instance.m_cameraDistance;
  }

  #endregion
}
