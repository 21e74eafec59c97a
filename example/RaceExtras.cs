using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// What the race scene holds beside the race itself: the game camera that follows the player's
  /// car (CEGameCamera on the scene's main camera, CEGameCameraUI on the HUD's camera) with the
  /// camera-view and rear-view buttons, the collectibles manager with the level's coins and the
  /// coin prefab, the skidmark manager, fireworks over the start line played at a quality that
  /// allows them, the crowd's ambient sound, the frame and speed counters, and a balloon held at
  /// its height by a CustomConstraintPlane. The track manager hands the camera, the coins and the
  /// speed counter what they wait for once the cars are loaded.
  /// </summary>
  public static class RaceExtras
  {
    /// <summary>
    /// The coins: two on the home straight, a metre left of its centre (the pole is 3 m left),
    /// then every other point of the road's centre line round the loop.
    /// </summary>
    public static Vector3[] CoinPositions()
    {
      List<Vector3> positions = new List<Vector3> { new Vector3(-1.0f, 0.0f, 20.0f), new Vector3(-1.0f, 0.0f, 45.0f) };
      List<Vector3> line = Track.CentreLine();
      for (int i = 2; i < line.Count; i += 2)
      {
        positions.Add(line[i]);
      }
      return positions.ToArray();
    }

    /// <summary>
    /// Where the balloon is held, over the infield.
    /// </summary>
    public static readonly Vector3 s_balloonPosition = new Vector3(Track.C_RADIUS, 10.0f, 0.0f);

    /// <summary>
    /// Builds the parts into the race scene; the HUD and the scene's main camera are there.
    /// </summary>
    public static void Create(GameObject gameCamera)
    {
      GameObject hud = GameObject.Find("HUD");
      Camera guiCamera = hud.transform.Find("GUICamera").GetComponent<Camera>();
      Build.Add<CEGameCameraUI>(guiCamera.gameObject);

      EZGuiInputZone view = RaceScene.Button("View", hud, guiCamera, 40, 440, 60, 1);
      EZGuiInputZone rear = RaceScene.Button("Rear", hud, guiCamera, 120, 440, 60, 1);
      Build.Set(hud.GetComponent<CEGameButtonsManager>(), "m_cameraViewButton", view, "m_rearViewButton", rear);
      InputsManager inputs = hud.GetComponent<InputsManager>();
      Build.Set(inputs, "m_buttons", ((IButton[])EngineHost.GetField(inputs, "m_buttons")).Concat(new IButton[] { view, rear }).ToArray());

      Build.Add<CEGameCamera>(gameCamera,
        "m_viewsParameters", new[] { View(1.0f, 15.0f, 5.0f), View(2.0f, 20.0f, 8.0f), View(5.0f, 35.0f, 14.0f) },
        "m_changeCameraDistance", true,
        "m_cameraDistances", new CEGameCamera.CameraDistances(),
        "m_useFog", true,
        "m_particlesToStopForRearview", new CECarFxSpeed[0]);

      string coinPath = Singleton<CEGameManager>.Instance.m_collectiblePrefabNames[0];
      if (Resources.Load(coinPath) == null)
      {
        EngineHost.RegisterResource(coinPath, CoinPrefab(coinPath));
      }
      Build.Add<CECollectiblesManager>(Build.Object("Collectibles"), "m_collectiblePositions", CoinPositions(), "m_collectibleFXPrefab", CoinFxPrefab());

      GameObject skidmark = EngineHost.CreatePrefab("Skidmark");
      Build.Add<CESkidmark>(skidmark);
      Build.Add<CESkidmarkManager>(Build.Object("Skidmarks"), "m_skidmarkPrefab", skidmark);

      GameObject fireworks = Build.Object("Fireworks");
      fireworks.transform.position = new Vector3(0.0f, 15.0f, 0.0f);
      Build.Add<ParticleSystem>(fireworks, "playOnAwake", false);
      Build.Add<CEFxPlayer>(fireworks);

      GameObject crowd = Build.Object("Crowd");
      crowd.transform.position = new Vector3(-15.0f, 0.0f, 0.0f);
      Build.Add<AudioSource>(crowd, "playOnAwake", false, "clip", Build.Clip("Crowd", 2.0f));
      Build.Add<CEAmbientSound>(crowd);

      GameObject fps = Build.Object("FPS");
      fps.transform.position = new Vector3(0.02f, 0.98f, 0.0f);
      Build.Add<GUIText>(fps);
      Build.Add<FPSDebugScript>(fps);
      GameObject speed = Build.Object("SpeedCounter");
      speed.transform.position = new Vector3(0.02f, 0.93f, 0.0f);
      Build.Add<GUIText>(speed);
      Build.Add<SpeedCounterDebug>(speed);

      GameObject balloon = Build.Object("Balloon");
      balloon.transform.position = s_balloonPosition;
      Build.Add<MeshRenderer>(balloon);
      Build.Add<Rigidbody>(balloon, "mass", 20.0f);
      Build.Add<CustomConstraintPlane>(balloon, "Y", true);
    }

    /// <summary>
    /// The speed effect of the player's car (the camera takes it when the car wakes): its particles
    /// start above 20 m/s.
    /// </summary>
    public static void SpeedFx(GameObject vehicle)
    {
      GameObject fx = Build.Object("SpeedFx", vehicle.transform);
      ParticleSystem particles = Build.Add<ParticleSystem>(fx, "playOnAwake", false);
      Build.Set(vehicle.GetComponent<CEIVehicleBehaviour>(), "m_speedFx", Build.Add<CECarFxSpeed>(fx, "m_particles", particles, "m_minSpeedToPlay", 20.0f, "m_maxParticles", 100));
    }

    static CEGameCamera.CameraViewParameters View(float height, float angle, float distance)
    {
      return new CEGameCamera.CameraViewParameters { height = height, angle = angle, distance = distance };
    }

    /// <summary>
    /// A coin: its trigger, and its mesh a metre up, which spins while a camera sees it.
    /// </summary>
    static GameObject CoinPrefab(string name)
    {
      GameObject prefab = EngineHost.CreatePrefab(name);
      Build.Add<SphereCollider>(prefab, "isTrigger", true, "radius", 1.5f, "center", Vector3.up);
      GameObject mesh = Build.Object("Mesh", prefab.transform);
      mesh.transform.localPosition = Vector3.up;
      Build.Add<MeshRenderer>(mesh);
      Build.Add<CECollectibleMesh>(mesh, "m_parentCollectible", Build.Add<CECollectible>(prefab, "m_meshTransform", mesh.transform));
      return prefab;
    }

    /// <summary>
    /// The sparkle of a coin picked up: half a second of particles.
    /// </summary>
    static GameObject CoinFxPrefab()
    {
      GameObject prefab = EngineHost.CreatePrefab("CoinFx");
      Build.Add<ParticleSystem>(prefab, "playOnAwake", false, "loop", false, "duration", 0.5f, "startLifetime", 0.5f);
      return prefab;
    }

    public static bool IsCameraButton(IButton button)
    {
      CEGameButtonsManager buttons = Singleton<CEGameButtonsManager>.Instance;
      return button == buttons.CameraViewButton || button == buttons.RearViewButton;
    }

    /// <summary>
    /// The lines of the race's extras, each after a line break: "camera: view V of N following NAME
    /// at D m, field of view F, sees S m[, fog][, looking back]" then its buttons as the HUD line
    /// shows them; "coins: C of N picked up[, left at X Z[ spinning], ...]" (spinning while a camera
    /// sees it); "effects: " what shows of the
    /// player's car and the scene ("speed P" particles, "skidmarks M" laid, "smoke W" wheels,
    /// "aspiration", "fog", the scene's effects playing) or none; "heard: " the clips playing
    /// ("pitch P", "volume V" when not 1) or nothing; "overlays: " the frame and speed counters'
    /// texts; the formula game's "backdrop: TEXTURE at X Y" (its offset); "balloon at X Y Z".
    /// </summary>
    public static string Show()
    {
      StringBuilder text = new StringBuilder();
      CEGameCamera camera = CEGameCamera.Instance;
      CEVehicle player = Singleton<CETrackManager>.Instance.GetPlayerCar();
      if (camera != null && camera.GetTarget() != null)
      {
        CEGameCamera.CameraViewParameters[] views = (CEGameCamera.CameraViewParameters[])EngineHost.GetField(camera, "m_viewsParameters");
        text.Append("\ncamera: view ").Append((int)EngineHost.GetField(camera, "m_currentCameraParametersIdx") + 1).Append(" of ").Append(views.Length);
        text.Append(" following ").Append(Name(camera.GetTarget().gameObject));
        text.Append(" at ").Append(RaceScreen.Number((float)EngineHost.GetField(camera, "m_fLastDistance"), "F1")).Append(" m");
        text.Append(", field of view ").Append(RaceScreen.Number(camera.camera.fieldOfView, "F0"));
        text.Append(", sees ").Append(RaceScreen.Number(camera.camera.farClipPlane, "F0")).Append(" m");
        if (RenderSettings.fog)
        {
          text.Append(", fog");
        }
        if ((bool)EngineHost.GetField(camera, "m_wasLookingRear"))
        {
          text.Append(", looking back");
        }
        foreach (IButton button in RaceScreen.HudButtons().Where(IsCameraButton))
        {
          text.Append(", ").Append(button.name).Append(" at ").Append(Position(button));
          if (button.IsClicked())
          {
            text.Append(" pressed");
          }
        }
      }

      CECollectiblesManager collectibles = CECollectiblesManager.Instance;
      CECollectible[] coins = collectibles != null ? (CECollectible[])EngineHost.GetField(collectibles, "m_collectibles") : null;
      if (coins != null)
      {
        CECollectible[] left = coins.Where(coin => !coin.m_wasCollected).ToArray();
        text.Append("\ncoins: ").Append(coins.Length - left.Length).Append(" of ").Append(coins.Length).Append(" picked up");
        if (left.Length > 0)
        {
          text.Append(", left at ").Append(string.Join(", ", left.Select(coin => RaceScreen.Number(coin.transform.position.x, "F0") + " " + RaceScreen.Number(coin.transform.position.z, "F0") + (coin.m_isVisible ? " spinning" : string.Empty))));
        }
      }

      text.Append("\neffects: ").Append(Effects(player));
      text.Append("\nheard: ").Append(Heard());

      List<string> overlays = new List<string>();
      foreach (FPSDebugScript fps in Object.FindObjectsOfType<FPSDebugScript>())
      {
        overlays.Add("frames " + fps.guiText.text);
      }
      foreach (SpeedCounterDebug speed in Object.FindObjectsOfType<SpeedCounterDebug>())
      {
        overlays.Add("speed " + speed.guiText.text);
      }
      if (overlays.Count > 0)
      {
        text.Append("\noverlays: ").Append(string.Join(", ", overlays));
      }

      GameObject backdrop = GameObject.Find("Backdrop");
      if (backdrop != null)
      {
        Material material = backdrop.renderer.sharedMaterial;
        text.Append("\nbackdrop: ").Append(material.mainTexture == null ? "blank" : material.mainTexture.name);
        text.Append(" at ").Append(RaceScreen.Number(material.mainTextureOffset.x, "F2")).Append(' ').Append(RaceScreen.Number(material.mainTextureOffset.y, "F2"));
      }

      foreach (CustomConstraintPlane held in Object.FindObjectsOfType<CustomConstraintPlane>())
      {
        Vector3 position = held.transform.position;
        text.Append('\n').Append(held.name.ToLowerInvariant()).Append(" at ").Append(RaceScreen.Number(position.x, "F1")).Append(' ').Append(RaceScreen.Number(position.y, "F1")).Append(' ').Append(RaceScreen.Number(position.z, "F1"));
      }
      return text.ToString();
    }

    static string Effects(CEVehicle player)
    {
      List<string> effects = new List<string>();
      if (player != null)
      {
        CEIVehicleBehaviour behaviour = player.GetBehaviour();
        CECarFxSpeed speedFx = (CECarFxSpeed)EngineHost.GetField(behaviour, "m_speedFx");
        ParticleSystem speedParticles = speedFx != null ? (ParticleSystem)EngineHost.GetField(speedFx, "m_particles") : null;
        if (speedParticles != null && speedParticles.isPlaying)
        {
          effects.Add("speed " + speedParticles.maxParticles);
        }
        CESkidmark skidmarks = (CESkidmark)EngineHost.GetField(behaviour, "m_skidmarks");
        if (skidmarks != null)
        {
          effects.Add("skidmarks " + ((float[])EngineHost.GetField(skidmarks, "m_intensities")).Count(intensity => intensity > 0.0f));
        }
        int smoking = player.GetComponentsInChildren<ParticleSystem>().Count(smoke => smoke.name.EndsWith("Smoke") && smoke.isPlaying);
        if (smoking > 0)
        {
          effects.Add("smoke " + smoking);
        }
        CEAspirationFX aspiration = (CEAspirationFX)EngineHost.GetField(behaviour, "m_aspirationFX");
        if (aspiration != null && aspiration.m_isPlaying)
        {
          effects.Add("aspiration");
        }
      }
      if (RenderSettings.fog)
      {
        effects.Add("fog");
      }
      foreach (CEFxPlayer fx in Object.FindObjectsOfType<CEFxPlayer>())
      {
        if (fx.GetComponent<ParticleSystem>().isPlaying)
        {
          effects.Add(fx.name);
        }
      }
      return effects.Count > 0 ? string.Join(", ", effects) : "none";
    }

    /// <summary>
    /// The clips playing, with their pitch and volume when not 1; nothing when the listener's
    /// volume is 0.
    /// </summary>
    static string Heard()
    {
      List<string> clips = new List<string>();
      foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>().Where(source => source.isPlaying))
      {
        string clip = source.clip.name;
        if (source.pitch != 1.0f)
        {
          clip += " pitch " + RaceScreen.Number(source.pitch, "F2");
        }
        if (source.volume != 1.0f)
        {
          clip += " volume " + RaceScreen.Number(source.volume, "F2");
        }
        clips.Add(clip);
      }
      return AudioListener.volume <= 0.0f || clips.Count == 0 ? "nothing" : string.Join(", ", clips);
    }

    static string Name(GameObject go)
    {
      return go.name.Replace("(Clone)", string.Empty);
    }

    static string Position(IButton button)
    {
      Vector3 position = RaceScreen.ScreenPosition(button);
      return RaceScreen.Number(position.x, "F0") + " " + RaceScreen.Number(position.y, "F0");
    }
  }
}
