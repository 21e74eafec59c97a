using UnityEngine;

/// <summary>
/// A result line of the result popup that shows a text and a second text beside it.
/// </summary>
public class CEResultLineText : MonoBehaviour
{
  #region nested types

  /// <summary>
  /// What a text line shows.
  /// </summary>
  public class InitParams
  {
    /// <summary>
    /// The line's main text.
    /// </summary>
    public string text;

    /// <summary>
    /// The text beside it, may be empty.
    /// </summary>
    public string secondText;

    /// <summary>
    /// Keeps both texts.
    /// </summary>
    public InitParams(string text, string secondText)
    {
      this.text = text;
      this.secondText = secondText;
    }
  }

  #endregion

  #region serialized data

  /// <summary>
  /// Shows the main text.
  /// </summary>
  [SerializeField]
  private SpriteText m_text = null;

  /// <summary>
  /// Shows the second text.
  /// </summary>
  [SerializeField]
  private SpriteText m_secondText = null;

  #endregion

  #region public methods

  /// <summary>
  /// Shows the line with those texts.
  /// </summary>
  public void Init(InitParams initParams)
  {
    m_text.Text = initParams.text;
    m_secondText.Text = initParams.secondText;
    gameObject.SetActive(true);
  }

  /// <summary>
  /// Empties the line.
  /// </summary>
  public void Clear()
  {
    m_text.Text = string.Empty;
    m_secondText.Text = string.Empty;
  }

  #endregion
}
