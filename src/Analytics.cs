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
  /// Records an event; int.MinValue as value means the event has none. The event goes to the log
  /// as "Analytics: category/action/label", with "/value" when it has one.
  /// </summary>
  public void SendEvent(string category, string action, string label, int value)
  {
    string analyticsEvent = "Analytics: " + category + "/" + action + "/" + label;
    if (value != int.MinValue)
    {
      analyticsEvent += "/" + value;
    }
    Debug.Log(analyticsEvent);
  }

  #endregion
}
