using UnityEngine;

/// <summary>
/// The popup shown after a race: result lines revealed one by one, then the buttons to go on.
/// </summary>
public class CEResultPopup : MonoBehaviour
{
  #region serialized data

  /// <summary>
  /// Seconds between two result lines.
  /// </summary>
  public float m_timeBetweenLines;

  #endregion

  #region public methods

  /// <summary>
  /// Empties the lines and hides the buttons before the popup is shown.
  /// </summary>
  public void ClearBeforeDisplay(bool display)
  {
    throw new System.NotImplementedException("step 6");
  }

  /// <summary>
  /// Shows the popup for a won or a lost race.
  /// </summary>
  public void Display(bool success)
  {
    throw new System.NotImplementedException("step 6");
  }

  /// <summary>
  /// Fills the text line of that index.
  /// </summary>
  public void InitResultLine(int lineIdx, CEResultLineText.InitParams initParams)
  {
    throw new System.NotImplementedException("step 6");
  }

  /// <summary>
  /// Fills the objective line of that index.
  /// </summary>
  public void InitResultLine(int lineIdx, CEResultLinePosition.InitParams initParams)
  {
    throw new System.NotImplementedException("step 6");
  }

  /// <summary>
  /// Fills the line of that index with a single text.
  /// </summary>
  public void InitResultLine(int lineIdx, string text)
  {
    throw new System.NotImplementedException("step 6");
  }

  /// <summary>
  /// Plays the sound of a reached objective, 3 for the first one down to 1 for the last.
  /// </summary>
  public void PlayLevelCompletionSound(int objectiveIdx)
  {
    throw new System.NotImplementedException("step 6");
  }

  /// <summary>
  /// Shows the player's money again after a gain.
  /// </summary>
  public void RefreshTopBar()
  {
    throw new System.NotImplementedException("step 6");
  }

  /// <summary>
  /// Shows the button to the next level (or to retry) with that label.
  /// </summary>
  public void DisplayNextButton(string label)
  {
    throw new System.NotImplementedException("step 6");
  }

  /// <summary>
  /// Shows the button to retry the level with that label.
  /// </summary>
  public void DisplayTryAgainButton(string label)
  {
    throw new System.NotImplementedException("step 6");
  }

  /// <summary>
  /// Shows the button to the level selection after a won race with that label.
  /// </summary>
  public void DisplayLevelsButtons(string label)
  {
    throw new System.NotImplementedException("step 6");
  }

  /// <summary>
  /// Shows the button to the level selection after a lost race with that label.
  /// </summary>
  public void DisplayLevelsLostButtons(string label)
  {
    throw new System.NotImplementedException("step 6");
  }

  /// <summary>
  /// Shows the button to the home menu with that label.
  /// </summary>
  public void DisplayQuitButton(string label)
  {
    throw new System.NotImplementedException("step 6");
  }

  /// <summary>
  /// Shows the button to the garage with that label.
  /// </summary>
  public void DisplayShopButton(string label)
  {
    throw new System.NotImplementedException("step 6");
  }

  #endregion
}
