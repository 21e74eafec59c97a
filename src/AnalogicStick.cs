using UnityEngine;

/// <summary>
/// The on-screen stick of the race screen.
/// </summary>
public class AnalogicStick : MonoBehaviour
{
  #region variables

  /// <summary>
  /// The stick's position, from -1 to 1 on each axis: x steers, y below 0 brakes.
  /// </summary>
  public Vector2 m_stickPosition;

  #endregion
}
