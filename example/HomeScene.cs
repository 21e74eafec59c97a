using UnityEngine;

namespace Example
{
  /// <summary>
  /// Scene 1, the home menu: the menu manager with its panel manager and panels (in the order of
  /// CEMenuManager.Panels), the money text, the turbo button and the loading wheel; and the prefabs
  /// the menu makes objects from: the level button and the rate popup.
  /// </summary>
  public static class HomeScene
  {
    /// <summary>
    /// Where the menu loads the rate popup from (CEMenuManager.m_ratePopupPanelResourceName).
    /// </summary>
    public const string C_RATE_POPUP_PATH = "GUI/RatePopup";

    /// <summary>
    /// Level buttons on a page of the level selection, all in one row.
    /// </summary>
    public const int C_LEVELS_PER_PAGE = 5;

    public static void Create()
    {
      if (Resources.Load(C_RATE_POPUP_PATH) == null)
      {
        EngineHost.RegisterResource(C_RATE_POPUP_PATH, RatePopupPrefab());
      }

      GameObject menu = Build.Object("Menu");
      Build.Add<AudioSource>(menu, "clip", Build.Clip("MenuMusic", 30.0f), "loop", true, "playOnAwake", false);
      UIPanelManager panelManager = Build.Add<UIPanelManager>(Build.Object("Panels", menu.transform));
      Transform panels = panelManager.transform;

      UIPanel home = HomePanel(panels);
      UIPanel levelSelection = LevelSelectionPanel(panels);
      UIPanel options = OptionsPanel(panels);
      Panel("Static", panels);
      UIPanel garage = GaragePanel(panels);
      GarageScene.Loader();
      UIPanel loading = Panel("Loading", panels);
      CERotatingButton loadingWheel = Build.Add<CERotatingButton>(Build.Object("LoadingWheel", loading.transform), "m_hidden", true);
      Build.Add<CELoadingPopup>(loading.gameObject, "m_rotatingButton", loadingWheel);

      Build.Add<CEMenuManager>(menu,
        "m_panelManager", panelManager,
        "m_homePanel", home,
        "m_levelSelectionPanel", levelSelection,
        "m_optionsPanel", options,
        "m_garagePanel", garage,
        "m_loadingPanel", loading,
        "m_moneyText", Build.Add<SpriteText>(Build.Object("Money", menu.transform)),
        "m_buyItemButton", Build.Button("Turbo", menu.transform),
        "m_loadingWheel", loadingWheel,
        "m_ratePopupPanelResourceName", C_RATE_POPUP_PATH);
    }

    /// <summary>
    /// A panel under the panel manager, hidden until the menu brings it in. A popup may come over
    /// it: its Dismiss Back transition leaves it shown.
    /// </summary>
    static UIPanel Panel(string name, Transform panels)
    {
      GameObject panel = Build.Object(name, panels);
      panel.SetActive(false);
      return Build.Add<UIPanel>(panel, "dismissBackKeepsShown", true);
    }

    static UIPanel HomePanel(Transform panels)
    {
      UIPanel panel = Panel("Home", panels);
      Transform t = panel.transform;
      Build.Add<CEHomePanel>(panel.gameObject,
        "m_playButton", Build.Button("Play", t),
        "m_optionsButton", Build.Button("Options", t),
        "m_garageButton", Build.Button("Garage", t));
      PromoScene.Create(panel);
      return panel;
    }

    static UIPanel LevelSelectionPanel(Transform panels)
    {
      UIPanel panel = Panel("LevelSelection", panels);
      Transform t = panel.transform;
      Build.Add<CELevelSelectionPanel>(panel.gameObject,
        "m_backButton", Build.Button("Back", t),
        "m_garageButton", Build.Button("Garage", t),
        "m_previousButton", Toggle("Previous", t, 2),
        "m_nextButton", Toggle("Next", t, 2),
        "m_levelButton", LevelButtonPrefab(),
        "m_levelButtonsSettings", new CELevelSelectionPanel.LevelButtonsSettings { m_displayedButtonsCnt = C_LEVELS_PER_PAGE },
        "m_worldBackgroundsMaterialNames", new string[0]);
      return panel;
    }

    static UIPanel OptionsPanel(Transform panels)
    {
      UIPanel panel = Panel("Options", panels);
      Transform t = panel.transform;
      Build.Add<CEOptionsPanel>(panel.gameObject,
        "m_backButton", Build.Button("Back", t),
        "m_inputTypeButton", Toggle("InputType", t, 5),
        "m_soundButton", Toggle("Sound", t, 2),
        "m_vibrationsButton", Toggle("Vibrations", t, 2),
        "m_difficultyButton", Toggle("Difficulty", t, 3),
        "m_gyroSensibilityButton", Toggle("Sensibility", t, 4));
      return panel;
    }

    static UIPanel GaragePanel(Transform panels)
    {
      return GarageScene.Panel(Panel(GarageScene.C_PANEL_NAME, panels));
    }

    /// <summary>
    /// The level button: its background toggle (LevelState) carries the number text, then the lock
    /// and completed icons, the best time, the three medal toggles (CompletionState) and the
    /// plus-mode toggle.
    /// </summary>
    static GameObject LevelButtonPrefab()
    {
      GameObject prefab = EngineHost.CreatePrefab("LevelButton");
      Transform t = prefab.transform;
      SpriteText number = Build.Add<SpriteText>(Build.Object("Number", t));
      Build.Add<CELevelButton>(prefab,
        "m_background", Build.Add<UIStateToggleBtn>(Build.Object("Background", t), "stateCount", 3, "spriteText", number),
        "m_lockedIcon", Build.Button("Lock", t),
        "m_completedIcon", Build.Button("Completed", t),
        "m_levelNumberText", number,
        "m_bestTimeText", Build.Add<SpriteText>(Build.Object("Time", t)),
        "m_completionLevels", new[] { Toggle("Medal1", t, 4), Toggle("Medal2", t, 4), Toggle("Medal3", t, 4) },
        "m_gamePlusCompletion", Toggle("Plus", t, 4));
      return prefab;
    }

    static GameObject RatePopupPrefab()
    {
      GameObject prefab = EngineHost.CreatePrefab("RatePopup");
      Transform t = prefab.transform;
      Build.Add<UIPanel>(prefab);
      Build.Add<CEGameRatingManager>(prefab,
        "m_rateButton", Build.Button("Rate", t),
        "m_rateLaterButton", Build.Button("Later", t),
        "m_noRateButton", Build.Button("NoRate", t));
      return prefab;
    }

    static UIStateToggleBtn Toggle(string name, Transform parent, int stateCount)
    {
      return Build.Add<UIStateToggleBtn>(Build.Object(name, parent), "stateCount", stateCount);
    }
  }
}
