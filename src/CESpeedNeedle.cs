using UnityEngine;

/// <summary>
/// The speedometer needle of the race screen.
/// </summary>
public class CESpeedNeedle : Singleton<CESpeedNeedle>
{
  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  #endregion

  #region public methods

  /// <summary>
  /// Sets the speed the needle shows at its end stop.
  /// </summary>
  public void SetMaxDisplayedSpeed(float maxSpeed)
  {
    throw new System.NotImplementedException("step 5");
  }

  #endregion
}
