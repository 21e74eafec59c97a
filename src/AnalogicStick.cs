using UnityEngine;

/// <summary>
/// The on-screen stick of the race screen: a touch zone on its base sprite (a UIButton) that the
/// inputs manager hands touches to like any button. The finger that took it moves the stick, even
/// off the base, until it lifts; the stick then goes back to the centre.
/// </summary>
public class AnalogicStick : EZGuiInputZone
{
  #region variables

  /// <summary>
  /// The stick's position, from -1 to 1 on each axis: x steers, y below 0 brakes. The edge of the
  /// base sprite is 1.
  /// </summary>
  public Vector2 m_stickPosition;

  #endregion

  #region IButton

  /// <see cref="IButton"/>
  protected override void OnClickBeginSpecific(InputInfo inputInfo)
  {
    base.OnClickBeginSpecific(inputInfo);
    SetStickPosition(inputInfo.position);
  }

  /// <see cref="IButton"/>
  protected override void OnClickEndSpecific()
  {
    base.OnClickEndSpecific();
    m_stickPosition = Vector2.zero;
  }

  /// <summary>
  /// Follows the finger wherever it goes, and lets go when it lifts.
  /// </summary>
  protected override bool UpdateWhenClicked(InputInfo inputInfo, bool onEndClick, bool onBeginClick)
  {
    if (onEndClick)
    {
      OnClickEnd();
      return true;
    }

    m_currentInputInfo.Set(inputInfo);
    SetStickPosition(inputInfo.position);
    return true;
  }

  #endregion

  #region private methods

  /// <summary>
  /// The stick's position for a finger at that screen point: its offset from the base's centre
  /// over the base's radius, at most 1 long.
  /// </summary>
  private void SetStickPosition(Vector2 screenPosition)
  {
    UIButton stickBase = GetComponent<UIButton>();
    Camera guiCamera = stickBase.RenderCamera;
    Vector3 center = guiCamera.WorldToScreenPoint(transform.position);
    float radius = guiCamera.WorldToScreenPoint(transform.position + transform.right * stickBase.width * 0.5f).x - center.x;

    Vector2 stickPosition = (screenPosition - (Vector2)center) / radius;
    if (stickPosition.magnitude > 1.0f)
    {
      stickPosition.Normalize();
    }
    m_stickPosition = stickPosition;
  }

  #endregion
}
