using System;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// The race scene (the levels' sceneIdx): the race's managers (track manager, the game's vehicle
  /// loader, characteristics order and race ending, sounds, the opponents' route finding), the
  /// formula game's backdrop, the game camera, the HUD seen by its own orthographic camera (the
  /// buttons of every input type, the stick, the speed needle, the
  /// buttons manager and the inputs manager), the pause panel and the loading wheel. The game
  /// manager then loads the world and the track under its paths, and the track manager the
  /// vehicles.
  /// </summary>
  public static class RaceScene
  {
    /// <summary>
    /// Where the HUD and its camera stand, away from the track.
    /// </summary>
    static readonly Vector3 s_hudPosition = new Vector3(0.0f, -1000.0f, 0.0f);

    public static void Create()
    {
      RegisterAssets();
      Results.Register();

      GameObject race = Build.Object("Race");
      Build.Add<CETrackManager>(race, "m_vehicleResourcesPath", Vehicles.C_PATH);
      Game.Loader(race);
      Game.TrackInfo(race);
      TFVehicleLoader formulaLoader = race.GetComponent<TFVehicleLoader>();
      if (formulaLoader != null)
      {
        Backdrop(formulaLoader);
      }
      Opponents.Manager(race);
      Build.Add<CESoundManager>(race,
        "m_audioSource", Build.Add<AudioSource>(race, "playOnAwake", false),
        "m_sounds", new[] { Build.Clip("MoneyGain", 0.5f), Build.Clip("OpenPanel", 0.5f) });

      // seen from above, the whole track in view, until the track manager hands its CEGameCamera
      // (RaceExtras) the player's car
      GameObject gameCamera = Build.Object("GameCamera");
      gameCamera.tag = "MainCamera";
      gameCamera.transform.position = new Vector3(Track.C_RADIUS, 250.0f, 0.0f);
      gameCamera.transform.rotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
      Build.Add<Camera>(gameCamera);

      Hud();
      Panels();
      RaceExtras.Create(gameCamera);
    }

    /// <summary>
    /// Registers, where missing, the world and the track under the game manager's paths, the
    /// opponents' vehicles under their AI vehicle infos (Opponents) and the vehicles' skins.
    /// </summary>
    static void RegisterAssets()
    {
      CEGameManager gameManager = Singleton<CEGameManager>.Instance;
      Register(gameManager.m_pathToWorldPrefab + "/" + Track.C_WORLD, Track.WorldPrefab);
      Register(gameManager.m_pathToTracksPrefab + "/" + Track.C_TRACK, Track.TrackPrefab);
      Opponents.Register(gameManager);

      for (int i = 0; i < gameManager.GetBuyableVehicleCnt(); i++)
      {
        RegisterMaterials(gameManager.GetBuyableVehicle(i).materialsName);
      }
      for (int i = 0; i < gameManager.GetAICarCount(); i++)
      {
        RegisterMaterials(gameManager.GetAICarInfo(i).materialsName);
      }
    }

    static void Register(string path, Func<GameObject> prefab)
    {
      if (Resources.Load(path) == null)
      {
        EngineHost.RegisterResource(path, prefab());
      }
    }

    /// <summary>
    /// Registers, where missing, the skins of a vehicle's materialsName under the game manager's
    /// m_vehicleMaterialsPath, in the folder of each quality level and there in the game's folder
    /// of each (Game.SkinFolders).
    /// </summary>
    public static void RegisterMaterials(string[] names)
    {
      string[] folders = Game.SkinFolders();
      foreach (CEQualityManager.QualityType quality in Enum.GetValues(typeof(CEQualityManager.QualityType)))
      {
        for (int i = 0; i < names.Length; i++)
        {
          string path = Singleton<CEGameManager>.Instance.m_vehicleMaterialsPath + (int)quality + "/" + folders[i] + names[i];
          if (Resources.Load(path) == null)
          {
            Material material = new Material(Shader.Find("Diffuse"));
            material.name = names[i];
            EngineHost.RegisterResource(path, material);
          }
        }
      }
    }

    /// <summary>
    /// The formula game's backdrop, whose material the loader hands the texture of the track's
    /// world (its textures registered where missing, blank pictures).
    /// </summary>
    static void Backdrop(TFVehicleLoader loader)
    {
      for (int i = 0; i < Game.s_backdrops.Length; i++)
      {
        if (Resources.Load(Game.s_backdrops[i]) == null)
        {
          Texture2D texture = new Texture2D(4, 4);
          texture.name = Game.s_backdrops[i].Substring(Game.s_backdrops[i].LastIndexOf('/') + 1);
          EngineHost.RegisterResource(Game.s_backdrops[i], texture);
        }
      }
      Material material = new Material(Shader.Find("Diffuse"));
      material.name = "Backdrop";
      Build.Add<MeshRenderer>(Build.Object("Backdrop")).sharedMaterial = material;
      Build.Set(loader, "m_materialToChange", material);
    }

    /// <summary>
    /// The HUD: its camera maps a pixel of the screen to a world unit, so a button's local
    /// position is its screen position less half the screen.
    /// </summary>
    static void Hud()
    {
      GameObject hud = Build.Object("HUD");
      hud.transform.position = s_hudPosition;
      GameObject guiCameraObject = Build.Object("GUICamera", hud.transform);
      guiCameraObject.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
      Camera guiCamera = Build.Add<Camera>(guiCameraObject, "orthographic", true, "orthographicSize", Screen.height * 0.5f);

      EZGuiInputZone home = Button("Home", hud, guiCamera, 760, 440, 60, 0);
      EZGuiInputZone brake = Button("Brake", hud, guiCamera, 700, 100, 140, 1);
      EZGuiInputZone left2 = Button("Left", hud, guiCamera, 100, 100, 140, 1);
      EZGuiInputZone right2 = Button("Right", hud, guiCamera, 700, 100, 140, 1);
      EZGuiInputZone left3 = Button("TiltLeft", hud, guiCamera, 100, 260, 140, 1);
      EZGuiInputZone right3 = Button("TiltRight", hud, guiCamera, 700, 260, 140, 1);
      EZGuiInputZone turbo = Button("Turbo", hud, guiCamera, 300, 80, 100, 1);
      // the stick's zone reaches under the turbo button, which has the touches first
      AnalogicStick stick = Build.Add<AnalogicStick>(Sprite("Stick", hud, guiCamera, 140, 140, 240).gameObject, "m_clickPriority", 2);

      GameObject needle = Build.Object("SpeedNeedle", hud.transform);
      needle.transform.localPosition = Local(400, 60);
      Build.Add<CESpeedNeedle>(needle, "m_needle", Build.Object("Needle", needle.transform).transform);

      GameObject[] all = { home.gameObject, brake.gameObject, left2.gameObject, right2.gameObject, left3.gameObject, right3.gameObject, turbo.gameObject, stick.gameObject };
      CEGameButtonsManager.ConfigInfo[] configs =
      {
        Config(all, home, brake, turbo),
        Config(all, home, stick, turbo),
        Config(all, home, left2, right2, turbo),
        Config(all, home, left3, right3, turbo),
        Config(all, home, left3, right3, turbo),
      };
      // tilt with buttons, second layout: the two buttons down in the corners
      configs[4].buttons[4].rePositionButton = true;
      configs[4].buttons[4].viewportPosition = new Vector3(0.125f, 0.2f, 0.0f);
      configs[4].buttons[5].rePositionButton = true;
      configs[4].buttons[5].viewportPosition = new Vector3(0.875f, 0.2f, 0.0f);
      Build.Add<CEGameButtonsManager>(hud,
        "m_configs", configs,
        "m_brakeButton", brake,
        "m_homeButton", home,
        "m_leftButton2", left2,
        "m_rightButton2", right2,
        "m_leftButton3", left3,
        "m_rightButton3", right3,
        "m_analogicStick", stick,
        "m_turboButton", turbo);

      // by priority, as the editor's sort leaves them
      Build.Add<InputsManager>(hud, "m_buttons", new IButton[] { home, brake, left2, right2, left3, right3, turbo, stick });
    }

    /// <summary>
    /// A HUD button at that screen position, of that size in pixels, with its touch zone.
    /// </summary>
    public static EZGuiInputZone Button(string name, GameObject hud, Camera guiCamera, int x, int y, int size, int priority)
    {
      return Build.Add<EZGuiInputZone>(Sprite(name, hud, guiCamera, x, y, size).gameObject, "m_clickPriority", priority);
    }

    static UIButton Sprite(string name, GameObject hud, Camera guiCamera, int x, int y, int size)
    {
      GameObject button = Build.Object(name, hud.transform);
      button.transform.localPosition = Local(x, y);
      return Build.Add<UIButton>(button, "renderCamera", guiCamera, "width", (float)size, "height", (float)size);
    }

    static Vector3 Local(int x, int y)
    {
      return new Vector3(x - Screen.width * 0.5f, y - Screen.height * 0.5f, 0.0f);
    }

    /// <summary>
    /// A configuration of the buttons: those given are on, the others off.
    /// </summary>
    static CEGameButtonsManager.ConfigInfo Config(GameObject[] all, params Component[] enabled)
    {
      CEGameButtonsManager.ButtonInfo[] buttons = new CEGameButtonsManager.ButtonInfo[all.Length];
      for (int i = 0; i < all.Length; i++)
      {
        buttons[i] = new CEGameButtonsManager.ButtonInfo { button = all[i], isEnabled = Array.Exists(enabled, button => button.gameObject == all[i]) };
      }
      return new CEGameButtonsManager.ConfigInfo { buttons = buttons };
    }

    /// <summary>
    /// The panel manager with the pause panel (its script on the manager's object, which stays
    /// active), and the loading wheel shown while the home menu loads.
    /// </summary>
    static void Panels()
    {
      UIPanelManager panelManager = Build.Add<UIPanelManager>(Build.Object("Panels"));
      Transform panels = panelManager.transform;

      UIPanel pause = Panel("Pause", panels);
      Build.Add<CEPausePanel>(panels.gameObject,
        "m_panel", pause,
        "m_resumeButton", Build.Button("Resume", pause.transform),
        "m_quitButton", Build.Button("Quit", pause.transform));

      GameObject loading = Build.Object("Loading");
      CERotatingButton loadingWheel = Build.Add<CERotatingButton>(Build.Object("LoadingWheel", loading.transform), "m_hidden", true);
      Build.Add<CELoadingPopup>(loading, "m_rotatingButton", loadingWheel);
    }

    static UIPanel Panel(string name, Transform panels)
    {
      GameObject panel = Build.Object(name, panels);
      panel.SetActive(false);
      return Build.Add<UIPanel>(panel);
    }
  }
}
