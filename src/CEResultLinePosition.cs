using UnityEngine;

/// <summary>
/// A result line of the result popup that shows a race objective, whether it was reached and the
/// money it is worth.
/// </summary>
public class CEResultLinePosition : MonoBehaviour
{
  #region nested types

  /// <summary>
  /// What an objective line shows.
  /// </summary>
  public class InitParams
  {
    /// <summary>
    /// Whether the objective was reached.
    /// </summary>
    public bool objectiveDone;

    /// <summary>
    /// The money the objective is worth.
    /// </summary>
    public float money;

    /// <summary>
    /// Keeps both values.
    /// </summary>
    public InitParams(bool objectiveDone, float money)
    {
      this.objectiveDone = objectiveDone;
      this.money = money;
    }
  }

  #endregion
}
