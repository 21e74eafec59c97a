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
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// Whether effects such as smoke and skidmarks are shown.
  /// </summary>
  public static bool IsUsingEffects()
  {
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// How far the camera sees: 0 close, 1 medium, 2 far.
  /// </summary>
  public static int GetCameraDistance()
  {
    throw new System.NotImplementedException("step 4");
  }

  #endregion
}
