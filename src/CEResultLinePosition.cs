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

  #region serialized data

  /// <summary>
  /// Names the objective (its text is set in the prefab).
  /// </summary>
  [SerializeField]
  private SpriteText m_objectiveText = null;

  /// <summary>
  /// Shows the money the objective is worth.
  /// </summary>
  [SerializeField]
  private SpriteText m_moneyText = null;

  /// <summary>
  /// The mark shown when the objective is reached.
  /// </summary>
  [SerializeField]
  private SpriteRoot m_doneIcon = null;

  #endregion

  #region public methods

  /// <summary>
  /// Shows the line: the money, white with the mark when the objective is reached, grey without.
  /// </summary>
  public void Init(InitParams initParams)
  {
    Color color = initParams.objectiveDone ? Color.white : CEMenuManager.C_GREY;
    m_objectiveText.SetColor(color);
    m_moneyText.SetColor(color);
    m_moneyText.Text = "+" + initParams.money;
    m_doneIcon.Hide(!initParams.objectiveDone);
    gameObject.SetActive(true);
  }

  /// <summary>
  /// Empties the line.
  /// </summary>
  public void Clear()
  {
    m_moneyText.Text = string.Empty;
    m_doneIcon.Hide(true);
  }

  #endregion
}
