using UnityEngine;

/// <summary>
/// Lets the player drag a part of a panel sideways within boundaries, looping if asked.
/// </summary>
public class PanelDraggingManager : MonoBehaviour
{
  #region variables

  /// <summary>
  /// The panel of the dragged part: drags are taken only while it is shown.
  /// </summary>
  private UIPanelBase m_panel = null;

  /// <summary>
  /// The part dragged; null when nothing is.
  /// </summary>
  private Transform m_draggingPart = null;

  /// <summary>
  /// The last part given, kept with its offset so that it goes on from where it was left.
  /// </summary>
  private Transform m_lastDraggingPart = null;

  /// <summary>
  /// The local position of the part at a zero offset.
  /// </summary>
  private Vector3 m_origin;

  /// <summary>
  /// How far the view has gone along the part: the part stands at m_origin - m_offset, so a finger
  /// moving left makes it grow.
  /// </summary>
  private Vector3 m_offset;

  /// <summary>
  /// A drag starts only on a touch within this distance, sideways, of the part's parent.
  /// </summary>
  private float m_halfVisibleWidth;

  private Vector3 m_minDragBoundary = Vector3.zero;
  private Vector3 m_maxDragBoundary = Vector3.zero;

  /// <summary>
  /// Sideways length after which the part repeats itself; 0 when it does not loop.
  /// </summary>
  private float m_loopLength = 0.0f;

  /// <summary>
  /// The finger dragging, -1 when none.
  /// </summary>
  private int m_fingerId = -1;

  /// <summary>
  /// Screen position of the dragging finger at the last frame.
  /// </summary>
  private Vector2 m_lastTouchPosition;

  #endregion

  #region MonoBehaviour

  /// <see cref="MonoBehaviour"/>
  void Update()
  {
    Camera camera = Camera.main;
    if (m_draggingPart == null || !m_panel.gameObject.activeInHierarchy)
    {
      m_fingerId = -1;
      return;
    }

    float depth = camera.WorldToScreenPoint(m_draggingPart.position).z;
    foreach (Touch touch in Input.touches)
    {
      if (m_fingerId == -1 && touch.phase == TouchPhase.Began)
      {
        Vector3 centre = m_draggingPart.parent.position;
        Vector3 touchPoint = camera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, depth));
        if (Mathf.Abs(touchPoint.x - centre.x) <= m_halfVisibleWidth)
        {
          m_fingerId = touch.fingerId;
          m_lastTouchPosition = touch.position;
        }
      }
      else if (touch.fingerId == m_fingerId)
      {
        Vector3 from = camera.ScreenToWorldPoint(new Vector3(m_lastTouchPosition.x, m_lastTouchPosition.y, depth));
        Vector3 to = camera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, depth));
        Drag(from - to);
        m_lastTouchPosition = touch.position;
        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
          m_fingerId = -1;
        }
      }
    }
  }

  /// <see cref="MonoBehaviour"/>
  void OnDestroy()
  {
    m_panel = null;
    m_draggingPart = null;
    m_lastDraggingPart = null;
  }

  #endregion

  #region public methods

  /// <summary>
  /// Makes draggingPart the dragged part of panel, a drag starting within halfVisibleWidth of its
  /// parent (anywhere when not given); a null part stops the dragging. The part given again goes on
  /// from the offset it had.
  /// </summary>
  public void ChangePanel(UIPanelBase panel, Transform draggingPart, float halfVisibleWidth = float.PositiveInfinity)
  {
    m_panel = panel;
    m_halfVisibleWidth = halfVisibleWidth;
    m_fingerId = -1;
    if (draggingPart != null && draggingPart != m_lastDraggingPart)
    {
      m_lastDraggingPart = draggingPart;
      m_origin = draggingPart.localPosition;
      m_offset = Vector3.zero;
    }
    m_draggingPart = draggingPart;
  }

  /// <summary>
  /// Sets the largest drag offset.
  /// </summary>
  public void SetMaxDragBoundary(Vector3 boundary)
  {
    m_maxDragBoundary = boundary;
  }

  /// <summary>
  /// Sets the smallest drag offset.
  /// </summary>
  public void SetMinDragBoundary(Vector3 boundary)
  {
    m_minDragBoundary = boundary;
  }

  /// <summary>
  /// Makes the dragged part wrap around every loopLength: an offset past a boundary comes back by
  /// that length.
  /// </summary>
  public void SetLoop(float loopLength)
  {
    m_loopLength = loopLength;
  }

  #endregion

  #region private methods

  /// <summary>
  /// Moves the view along the part by delta (world units), wrapped by the loop, then kept within
  /// the boundaries.
  /// </summary>
  void Drag(Vector3 delta)
  {
    m_offset += delta;
    if (m_loopLength > 0.0f)
    {
      while (m_offset.x > m_maxDragBoundary.x)
      {
        m_offset.x -= m_loopLength;
      }
      while (m_offset.x < m_minDragBoundary.x)
      {
        m_offset.x += m_loopLength;
      }
    }
    m_offset = Vector3.Max(m_minDragBoundary, Vector3.Min(m_maxDragBoundary, m_offset));
    m_draggingPart.localPosition = m_origin - m_offset;
  }

  #endregion
}
