using UnityEngine;

namespace Example
{
  /// <summary>
  /// Scene 0 starts the game: the factory that creates the persistent GameManager from its
  /// prefab, which holds the game's settings.
  /// </summary>
  public static class StartScene
  {
    public static void Create()
    {
      CEGameManagerFactory factory = Build.Add<CEGameManagerFactory>(Build.Object("GameManagerFactory"));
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
        "m_playableVehiclesInfo", new[] { Vehicle("PlayerCar") },
        "m_opponentsVehiclesInfo", new[] { Vehicle("OpponentCar1"), Vehicle("OpponentCar2"), Vehicle("OpponentCar3"), Vehicle("OpponentCar4") },
        "m_countdownSettings", new CEGameManager.CountDownSettings { timeBeforeGo = 3.0f },
        "m_buyableVehicles", Settings.BuyableVehicles(),
        "m_itemsInfo", new[] { new CEGameManager.PurchasableItemInfo { name = "Turbo", maxItems = CEGameManager.C_MAX_TURBO_COUNT } },
        "m_collectiblePrefabNames", new[] { "Coin" },
        "m_vehicleMaterialsPath", "Materials/");
      return prefab;
    }

    static CEGameManager.VehicleInfo Vehicle(string prefabName)
    {
      return new CEGameManager.VehicleInfo { prefabName = prefabName, materialsName = new[] { "Red" } };
    }
  }
}
