using UnityEngine;

/// <summary>
/// Loads the home scene and the track scenes, and keeps which track is played and which menu panel
/// the home scene opens on.
/// </summary>
public class CESceneManager : Singleton<CESceneManager>
{
  #region enums

  /// <summary>
  /// Scene indices.
  /// </summary>
  public enum Scenes
  {
    /// <summary>
    /// The home menu.
    /// </summary>
    HOME = 1
  }

  #endregion

  #region variables

  /// <summary>
  /// The panel the home menu shows first.
  /// </summary>
  public CEMenuManager.Panels m_panelToDisplay = CEMenuManager.Panels.HOME;

  /// <summary>
  /// The number (from 1) of the level last sent to load; 0 before any.
  /// </summary>
  private int m_trackIdx = 0;

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  #endregion

  #region public methods

  /// <summary>
  /// Loads the home scene, which then shows that panel first.
  /// </summary>
  public void LoadHomeScene(CEMenuManager.Panels panelToDisplay)
  {
    m_panelToDisplay = panelToDisplay;
    DisplayLoading();
    Application.LoadLevel((int)Scenes.HOME);
  }

  /// <summary>
  /// Loads the scene of the level of that number (from 1).
  /// </summary>
  public void LoadTrackScene(int levelNumber)
  {
    CEGameManager gameManager = Singleton<CEGameManager>.Instance;
    m_trackIdx = levelNumber;
    // The game manager counts its levels from 0.
    gameManager.SetTrackToLoad(levelNumber - 1);
    DisplayLoading();
    Application.LoadLevel(gameManager.GetLevelInfo(levelNumber).sceneIdx);
  }

  /// <summary>
  /// The number (from 1) of the level being played.
  /// </summary>
  public int GetTrackIdx()
  {
    return m_trackIdx;
  }

  /// <summary>
  /// Whether the level being played is the last one.
  /// </summary>
  public bool IsLastLevel()
  {
    return m_trackIdx == Singleton<CEGameManager>.Instance.GetLevelsNumber();
  }

  #endregion

  #region private methods

  /// <summary>
  /// Shows the loading panel of the menu, or the loading popup of the scene when it has no menu.
  /// </summary>
  private void DisplayLoading()
  {
    CEMenuManager menuManager = Singleton<CEMenuManager>.Instance;
    if (menuManager != null)
    {
      menuManager.DisplayPanel(CEMenuManager.Panels.LOADING);
      return;
    }

    CELoadingPopup loadingPopup = Singleton<CELoadingPopup>.Instance;
    if (loadingPopup != null)
    {
      loadingPopup.Display();
    }
  }

  #endregion
}
