using UnityEngine;

/// <summary>
/// The loading wheel: a HUD button shown while a scene loads, turning while it is shown.
/// </summary>
public class CERotatingButton : UIButton
{
  #region variables

  /// <summary>
  /// Turning speed, in degrees per second, clockwise.
  /// </summary>
  [SerializeField]
  private float m_rotationSpeed = 360.0f;

  #endregion

  #region MonoBehaviour

  /// <see cref="MonoBehaviour"/>
  void Update()
  {
    if (!IsHidden())
    {
      transform.Rotate(0.0f, 0.0f, -m_rotationSpeed * Time.deltaTime);
    }
  }

  #endregion
}
