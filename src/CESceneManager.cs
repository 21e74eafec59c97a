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
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// Loads the scene of the level of that number (from 1).
  /// </summary>
  public void LoadTrackScene(int levelNumber)
  {
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// The number (from 1) of the level being played.
  /// </summary>
  public int GetTrackIdx()
  {
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// Whether the level being played is the last one.
  /// </summary>
  public bool IsLastLevel()
  {
    throw new System.NotImplementedException("step 2");
  }

  #endregion
}
