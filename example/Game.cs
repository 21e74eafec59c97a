using UnityEngine;

namespace Example
{
  /// <summary>
  /// Registers what the engine would load from the game's scenes and asset files, then starts the
  /// game at scene 0, as the player would. Four games share the framework: the game given to Boot
  /// chooses what the scenes' builders make of it (its vehicles, its vehicle loader, its results).
  /// </summary>
  public static class Game
  {
    public const string C_CAR = "car";
    public const string C_BOAT = "boat";
    public const string C_FORMULA = "formula";
    public const string C_MOTO = "moto";
    public const string C_DEFAULT_GAME = C_CAR;

    public static readonly string[] s_games = { C_CAR, C_BOAT, C_FORMULA, C_MOTO };

    /// <summary>
    /// The backdrop textures of the formula game's worlds (TFVehicleLoader.m_textureNamePerWorld),
    /// each with its offset.
    /// </summary>
    public static readonly string[] s_backdrops = { "Backdrops/World1", "Backdrops/World2" };
    public static readonly Vector2[] s_backdropOffsets = { new Vector2(0.0f, 0.1f), new Vector2(0.5f, 0.1f) };

    /// <summary>
    /// The riders' genders of the motorbike game (TMVehiclesAddtionalData): the opponents' by AI
    /// vehicle info, the player's by vehicle for sale.
    /// </summary>
    static readonly bool[] s_opponentsRidersMale = { true, false, true, false };
    static readonly bool[] s_playableRidersMale = { true, false, true };

    /// <summary>
    /// The game started.
    /// </summary>
    public static string Current { get; private set; }

    public static void Boot(string game)
    {
      Current = game;
      EngineHost.Reset();
      AdMob.Reset();
      Vehicles.Register();
      EngineHost.RegisterScene(0, StartScene.Create);
      EngineHost.RegisterScene((int)CESceneManager.Scenes.HOME, HomeScene.Create);
      // The race scene, the levels' sceneIdx.
      EngineHost.RegisterScene(2, RaceScene.Create);
      EngineHost.LoadLevel(0);
    }

    /// <summary>
    /// The vehicle prefab of the game (Vehicles), which the player drives and the opponents' are
    /// built from.
    /// </summary>
    public static string Vehicle()
    {
      switch (Current)
      {
        case C_BOAT:
          return Vehicles.C_BOAT;
        case C_FORMULA:
          return Vehicles.C_WHEEL_COLLIDER_CAR;
        case C_MOTO:
          return Vehicles.C_MOTORBIKE;
        default:
          return Vehicles.C_RAYCAST_CAR;
      }
    }

    /// <summary>
    /// What the game calls its vehicles in the names of the opponents' and the previews' prefabs.
    /// </summary>
    public static string VehicleKind()
    {
      switch (Current)
      {
        case C_BOAT:
          return "Boat";
        case C_FORMULA:
          return "Formula";
        case C_MOTO:
          return "Moto";
        default:
          return "Car";
      }
    }

    /// <summary>
    /// The folders under the quality's folder where the loader finds the skins of a vehicle's
    /// materialsName, by index: the vehicle's, then its pilot's.
    /// </summary>
    public static string[] SkinFolders()
    {
      switch (Current)
      {
        case C_FORMULA:
          return new[] { "Formula/", "Pilots/" };
        case C_MOTO:
          return new[] { "Moto/", "Pilots/" };
        default:
          return new[] { string.Empty };
      }
    }

    /// <summary>
    /// The game's vehicle loader with its additional data, and the characteristics' order, on the
    /// race's managers or the garage's preview stand. The pilots sit 0.4 m up, 0.3 m behind the
    /// vehicle's middle.
    /// </summary>
    public static void Loader(GameObject go)
    {
      string[] folders = SkinFolders();
      Vector3 pilotPosition = new Vector3(0.0f, 0.4f, -0.3f);
      switch (Current)
      {
        case C_BOAT:
          Build.Add<TBVehicleLoader>(go);
          break;
        case C_FORMULA:
          Build.Add<TFVehicleLoader>(go,
            "m_vehiclePath", folders[0],
            "m_pilotPath", folders[1],
            "m_pilotPosition", pilotPosition,
            "m_textureNamePerWorld", s_backdrops,
            "m_offsetPerWorld", s_backdropOffsets);
          Build.Add<TFVehiclesAddtionalData>(go,
            "m_pilotPrefab", Resources.Load(Vehicles.C_PATH + Vehicles.C_PILOT),
            "m_lastPilotPrefab", Resources.Load(Vehicles.C_PATH + Vehicles.C_LAST_PILOT));
          break;
        case C_MOTO:
          Build.Add<TMMotoLoader>(go, "m_motoPath", folders[0], "m_pilotPath", folders[1], "m_pilotPosition", pilotPosition);
          Build.Add<TMVehiclesAddtionalData>(go,
            "m_areOpponentsPilotsMale", s_opponentsRidersMale,
            "m_arePlayablePilotsMale", s_playableRidersMale,
            "m_malePrefab", Resources.Load(Vehicles.C_PATH + Vehicles.C_RIDER),
            "m_femalePrefab", Resources.Load(Vehicles.C_PATH + Vehicles.C_FEMALE_RIDER));
          break;
        default:
          Build.Add<TCCarLoader>(go);
          break;
      }
      Build.Add<TCCharacsCalculator>(go);
    }

    /// <summary>
    /// What ends the game's race (the results): the boats share the cars'.
    /// </summary>
    public static void TrackInfo(GameObject race)
    {
      switch (Current)
      {
        case C_FORMULA:
          Build.Add<TFTrackInfo>(race);
          break;
        case C_MOTO:
          Build.Add<TMTrackInfo>(race);
          break;
        default:
          Build.Add<TCTrackInfo>(race);
          break;
      }
    }
  }
}
