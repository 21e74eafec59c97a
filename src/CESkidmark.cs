using UnityEngine;

/// <summary>
/// The skidmarks of one vehicle: marks laid on the ground, the oldest given up for the newest once
/// m_maxMarks are laid.
/// </summary>
public class CESkidmark : MonoBehaviour
{
  #region serialized data

  /// <summary>
  /// Number of marks kept.
  /// </summary>
  [SerializeField]
  private int m_maxMarks = 512;

  /// <summary>
  /// Height of the marks above the ground, along its normal.
  /// </summary>
  [SerializeField]
  private float m_groundOffset = 0.02f;

  #endregion

  #region variables

  /// <summary>
  /// Position of each mark.
  /// </summary>
  private Vector3[] m_positions;

  /// <summary>
  /// Intensity of each mark, from 0 to 1.
  /// </summary>
  private float[] m_intensities;

  /// <summary>
  /// Index the next mark takes.
  /// </summary>
  private int m_nextMark;

  #endregion

  #region messages

  private void Awake()
  {
    m_positions = new Vector3[m_maxMarks];
    m_intensities = new float[m_maxMarks];
  }

  private void OnDestroy()
  {
    m_positions = null;
    m_intensities = null;
  }

  #endregion

  #region public methods

  /// <summary>
  /// Adds a mark at pos on the ground of that normal, of that intensity, after the mark of index
  /// lastIndex (-1 for the first of a trail). Returns the new mark's index.
  /// </summary>
  public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex)
  {
    int index = m_nextMark;
    m_nextMark = (m_nextMark + 1) % m_maxMarks;

    m_positions[index] = pos + normal * m_groundOffset;
    m_intensities[index] = Mathf.Clamp01(intensity);

    return index;
  }

  #endregion
}
