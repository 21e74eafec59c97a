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
}
