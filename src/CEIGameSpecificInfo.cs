using UnityEngine;

/// <summary>
/// Base of the game-specific race ending: what a game shows after the race and at the end of the
/// game.
/// </summary>
public abstract class CEIGameSpecificInfo : Singleton<CEIGameSpecificInfo>
{
  #region variables

  /// <summary>
  /// The result popup of the race, once loaded.
  /// </summary>
  protected CEResultPopup m_resultPanel;

  /// <summary>
  /// The player's result of the race.
  /// </summary>
  protected CETrackManager.ResultsInfo m_resultsInfo;

  #endregion

  #region public methods

  /// <summary>
  /// Shows the race's result after delay seconds.
  /// </summary>
  public abstract void OnRaceEnd(CETrackManager.ResultsInfo resultsInfo, float delay = 0f);

  /// <summary>
  /// Called once every vehicle of the race is loaded.
  /// </summary>
  public abstract void OnCarsLoaded();

  /// <summary>
  /// Shows the end-game screen after delay seconds.
  /// </summary>
  public abstract void OnGameEnd(float delay = 0f);

  #endregion
}
