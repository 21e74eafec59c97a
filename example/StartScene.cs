using UnityEngine;

namespace Example
{
  /// <summary>
  /// Scene 0 starts the game: the factory that creates the persistent GameManager from its
  /// prefab, which holds the game's settings and the persistent managers; then goes to the home
  /// scene.
  /// </summary>
  public static class StartScene
  {
    public static void Create()
    {
      CEGameManagerFactory factory = Build.Add<CEGameManagerFactory>(Build.Object("GameManagerFactory"));
      Build.Add<HomeSceneLoader>(Build.Object("HomeSceneLoader"));
      if (Resources.Load(factory.m_gameManagerPath) == null)
      {
        EngineHost.RegisterResource(factory.m_gameManagerPath, GameManagerPrefab());
      }
    }

    /// <summary>
    /// The GameManager prefab with the game's settings.
    /// </summary>
    static GameObject GameManagerPrefab()
    {
      GameObject prefab = EngineHost.CreatePrefab("GameManager");
      Build.Add<CEGameManager>(prefab,
        "m_levelsInfo", Settings.Levels(),
        "m_playableVehiclesInfo", new[] { Vehicle(Game.Vehicle()) },
        "m_opponentsVehiclesInfo", Opponents(),
        "m_countdownSettings", new CEGameManager.CountDownSettings { timeBeforeGo = 3.0f },
        "m_buyableVehicles", Settings.BuyableVehicles(),
        "m_itemsInfo", new[] { new CEGameManager.PurchasableItemInfo { name = "Turbo", maxItems = CEGameManager.C_MAX_TURBO_COUNT } },
        "m_collectiblePrefabNames", new[] { "Coin" },
        "m_vehicleMaterialsPath", "Materials/");
      Build.Add<CESceneManager>(prefab);
      Build.Add<CEQualityManager>(prefab);
      Build.Add<CEVehiclePhysicsManager>(prefab, "m_roadLayer", Vehicles.C_ROAD_LAYER, "m_startTriggerLayer", Vehicles.C_START_TRIGGER_LAYER, "m_minimumWheelsToBeInField", 2, "m_fields", Vehicles.Fields());
      Build.Add<CEOptionsManager>(prefab);
      Build.Add<CEAdsManager>(prefab,
        "m_publisherID", "publisher-id",
        "m_androidInterstitialID", "android-interstitial-id",
        "m_iOSInterstitialID", "ios-interstitial-id",
        "m_androidBannerID", "android-banner-id",
        "m_iOSBannerID", "ios-banner-id");
      Build.Add<Analytics>(prefab);
      Build.Add<CEClickSoundManager>(prefab,
        "m_audioSource", Build.Add<AudioSource>(prefab, "playOnAwake", false),
        "m_validClickSound", Build.Clip("Click", 0.1f),
        "m_refusedClickSound", Build.Clip("Refused", 0.1f));
      return prefab;
    }

    static CEGameManager.VehicleInfo Vehicle(string prefabName)
    {
      return new CEGameManager.VehicleInfo { prefabName = prefabName, materialsName = Settings.Skins("Red", "Blue") };
    }

    /// <summary>
    /// The AI vehicle infos: OpponentCar1 to OpponentCar4 in the car game, OpponentBoat1... in the
    /// boat game, and so on.
    /// </summary>
    static CEGameManager.VehicleInfo[] Opponents()
    {
      CEGameManager.VehicleInfo[] opponents = new CEGameManager.VehicleInfo[4];
      for (int i = 0; i < opponents.Length; i++)
      {
        opponents[i] = Vehicle("Opponent" + Game.VehicleKind() + (i + 1));
      }
      return opponents;
    }
  }
}
