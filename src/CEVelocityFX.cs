using UnityEngine;

/// <summary>
/// A boat's speed effect: particles whose emission follows the boat's speed.
/// </summary>
public class CEVelocityFX : MonoBehaviour
{
  #region variables

  /// <summary>
  /// Whether the effect is shown at the current quality.
  /// </summary>
  public bool m_canBeDisplayed;

  #endregion

  #region public methods

  /// <summary>
  /// Prepares the effect for the quality level given (CEQualityManager.GetQualitySettings()).
  /// </summary>
  public void Init(int quality)
  {
    throw new System.NotImplementedException("step 4");
  }

  /// <summary>
  /// Updates the effect for the speed given as a share of top speed.
  /// </summary>
  public void UpdateFx(float velocityCoef)
  {
    throw new System.NotImplementedException("step 4");
  }

  #endregion
}
