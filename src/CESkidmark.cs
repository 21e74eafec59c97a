using UnityEngine;

/// <summary>
/// The skidmarks of one vehicle: chains of marks laid on the ground.
/// </summary>
public class CESkidmark : MonoBehaviour
{
  #region public methods

  /// <summary>
  /// Adds a mark at pos on the ground of that normal, of that intensity, joined to the mark of
  /// index lastIndex (-1 starts a new chain). Returns the new mark's index.
  /// </summary>
  public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex)
  {
    throw new System.NotImplementedException("step 4");
  }

  #endregion
}
