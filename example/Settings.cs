namespace Example
{
  /// <summary>
  /// The game's levels and vehicles for sale, as the GameManager prefab holds them.
  /// </summary>
  public static class Settings
  {
    public const int C_LEVELS_COUNT = 10;

    public static CEGameManager.LevelInfo[] Levels()
    {
      CEGameManager.LevelInfo[] levels = new CEGameManager.LevelInfo[C_LEVELS_COUNT];
      for (int i = 0; i < levels.Length; i++)
      {
        levels[i] = Build.Data<CEGameManager.LevelInfo>(
          "sceneIdx", 2,
          "worldPrefabName", "World",
          "environmentTexturesToLoad", string.Empty,
          "trackPrefabName", "Track",
          "lapsToWin", 2,
          "opponents", new[] { Opponent(i % 4), Opponent(-1), Opponent(-1) },
          "playerCharacs", new[] { 180.0f, 1.0f },
          "AICharacs", new[] { 160.0f + 10.0f * i, 1.0f },
          "minPosToWin", 1,
          "awardLevel1", 500.0f * (i + 1),
          "awardLevel2", 1000.0f * (i + 1),
          "awardLevel3", 2000.0f * (i + 1),
          "collectibleValue", 10.0f,
          "itemsPrices", new[] { 100.0f });
      }
      return levels;
    }

    /// <summary>
    /// An opponent driving the AI vehicle info of that index (-1: a random one, which the car
    /// loader draws among those not yet in the race), at the level's AI speed and
    /// acceleration. Every level has three: the pole's fixed, the two behind random.
    /// </summary>
    static CEGameManager.OpponentInfo Opponent(int aiIndex)
    {
      return new CEGameManager.OpponentInfo { opponentCarInfoIndex = aiIndex, useMaxSpeed = true };
    }

    /// <summary>
    /// The vehicles for sale, their previews CarPreview1 to CarPreview3 in the car game,
    /// BoatPreview1... in the boat game, and so on.
    /// </summary>
    public static CEGameManager.BuyableVehicle[] BuyableVehicles()
    {
      string preview = Game.VehicleKind() + "Preview";
      return new[]
      {
        Vehicle(preview + 1, "Roadster", 0.0f, 180.0f, 1.0f),
        Vehicle(preview + 2, "Coupe", 3000.0f, 200.0f, 1.2f),
        Vehicle(preview + 3, "Racer", 10000.0f, 230.0f, 1.5f),
      };
    }

    /// <summary>
    /// A vehicle's materialsName: its skin, then its pilot's in the games that seat one.
    /// </summary>
    public static string[] Skins(string vehicle, string pilot)
    {
      return Game.SkinFolders().Length > 1 ? new[] { vehicle, pilot } : new[] { vehicle };
    }

    static CEGameManager.BuyableVehicle Vehicle(string preview, string name, float price, float speed, float acceleration)
    {
      return new CEGameManager.BuyableVehicle
      {
        previewPrefabName = preview,
        vehicleName = name,
        materialsName = Skins("Red", "White"),
        moneyToBuy = price,
        characteristics = new[] { speed, acceleration },
      };
    }
  }
}
