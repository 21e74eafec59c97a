using UnityEngine;

/// <summary>
/// Records the game's analytics events.
/// </summary>
public class Analytics : Singleton<Analytics>
{
  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  #endregion

  #region public methods

  /// <summary>
  /// Records an event; int.MinValue as value means the event has none.
  /// </summary>
  public void SendEvent(string category, string action, string label, int value)
  {
    throw new System.NotImplementedException("step 2");
  }

  #endregion
}
