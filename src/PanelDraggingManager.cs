using UnityEngine;

/// <summary>
/// Lets the player drag a part of a panel sideways within boundaries, looping if asked.
/// </summary>
public class PanelDraggingManager : MonoBehaviour
{
  #region public methods

  /// <summary>
  /// Makes draggingPart the dragged part of panel, halfVisibleWidth being half the width shown of
  /// it; a null part stops the dragging.
  /// </summary>
  public void ChangePanel(UIPanelBase panel, Transform draggingPart, float halfVisibleWidth = 0.0f)
  {
    throw new System.NotImplementedException("step 10");
  }

  /// <summary>
  /// Sets the largest drag offset.
  /// </summary>
  public void SetMaxDragBoundary(Vector3 boundary)
  {
    throw new System.NotImplementedException("step 10");
  }

  /// <summary>
  /// Sets the smallest drag offset.
  /// </summary>
  public void SetMinDragBoundary(Vector3 boundary)
  {
    throw new System.NotImplementedException("step 10");
  }

  /// <summary>
  /// Makes the dragged part wrap around every loopLength.
  /// </summary>
  public void SetLoop(float loopLength)
  {
    throw new System.NotImplementedException("step 10");
  }

  #endregion
}
