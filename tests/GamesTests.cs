using System.Linq;
using Example;
using UnityEngine;
using Xunit;

/// <summary>
/// The boat, formula and motorbike games, each started with its argument and raced from the home
/// menu to the results, as a player does.
/// </summary>
public class GamesTests : RaceTest
{
  /// <summary>
  /// The skin of the quality in use, in that folder of the vehicles' materials.
  /// </summary>
  static Material Skin(string folder, string name)
  {
    return Resources.Load<Material>(Singleton<CEGameManager>.Instance.m_vehicleMaterialsPath + CEQualityManager.GetQualitySettings() + "/" + folder + name);
  }

  static Material SkinOf(CEMaterialLoader materialLoader)
  {
    return materialLoader.m_renderers[0].sharedMaterial;
  }

  [Fact]
  public void BoatsTakeTheGridAroundThePlayerAtTheDifficultysPaceFloatOnTheWaterAndRaceToTheResults()
  {
    StartRace(0, () =>
    {
      CEOptionsManager.SetDifficulty(2);
      OneLap();
    }, 1, Game.C_BOAT);
    CEVehicle[] boats = Singleton<CETrackManager>.Instance.m_vehicles;
    int player = System.Array.IndexOf(boats, Player());
    // a slot drawn at random, here the pole (the car and motorbike games put the player last)
    Assert.Equal(0, player);
    CEVehicle[] rivals = boats.Where(boat => boat != Player()).ToArray();
    // the level's opponents in the grid's order: the first fixed, then two others drawn
    Assert.Equal("OpponentBoat1(Clone)", rivals[0].name);
    Assert.Equal(3, rivals.Select(rival => rival.name).Distinct().Count());
    for (int i = 0; i < boats.Length; i++)
    {
      Assert.InRange((boats[i].GetPosition() - Track.s_grid[i]).magnitude, 0.0f, 0.5f);
      // the rivals at the level's 160 km/h times 1.1 on hard, their acceleration 1.1 times too
      // and 0.2% more on track 1
      GearsInfo gears = (GearsInfo)EngineHost.GetField(boats[i].GetBehaviour(), "m_gearsInfo");
      Assert.Equal(i == player ? 180.0f : 176.0f, boats[i].GetTopSpeed() * 3.6f, 2);
      Assert.Equal(i == player ? 1.0f : 1.1f * 1.002f, gears.m_accelerationMultiplier, 4);
    }

    Run("wait 5");
    foreach (CEVehicle boat in boats)
    {
      RaycastHit water = (RaycastHit)EngineHost.GetField(boat.GetBehaviour(), "m_lastRaycastHit");
      Assert.StartsWith(Vehicles.C_WATER, water.collider.name);
      Assert.True(boat.GetBehaviour().IsOnTheGround());
      Assert.InRange(boat.GetPosition().y, 0.0f, 0.3f);
    }
    DriveUntil(() => Player().m_currentLap >= 1, 40.0f);
    Run("wait 5");
    Assert.StartsWith("panel ResultPopup\n  Result: Success\n  Place: YOU ARE " + Player().m_currentRacePosition + "/4 !\n", Panel());
    Assert.EndsWith("\n  Shop: CARSHOP", Panel());
    AssertNoException();
  }

  [Fact]
  public void FormulaCarsSeatAPilotEachSkinnedFromTheQualitysFolderUnderTheWorldsBackdrop()
  {
    StartRace(0, () =>
    {
      Run("click Garage");
      Run("wait 0.6");
      Assert.Contains("\n  preview: FormulaPreview1 Red, pilot Pilot in White\n", Run("show"));
      Run("click Back");
      Run("wait 0.6");
      CEOptionsManager.SetDifficulty(1);
      OneLap();
    }, 1, Game.C_FORMULA);
    CEVehicle[] cars = Singleton<CETrackManager>.Instance.m_vehicles;
    Assert.Equal(4, cars.Length);
    foreach (CEVehicle car in cars)
    {
      CEPilot pilot = car.GetComponentInChildren<CEPilot>();
      Assert.Equal(Vehicles.C_PILOT + "(Clone)", pilot.name);
      Assert.Same(car.GetBehaviour().GetRenderersParent(), pilot.transform.parent);
      Assert.Same(Skin("Formula/", "Red"), SkinOf(car.GetComponent<CEMaterialLoader>()));
      // the player's pilot in the skin of its vehicle for sale, the opponents' in theirs
      Assert.Same(Skin("Pilots/", car == Player() ? "White" : "Blue"), SkinOf(pilot.m_materialLoader));
    }
    Assert.Contains("\nbackdrop: World1 at 0.00 0.10\n", Run("show"));

    DriveUntil(() => Player().m_currentLap >= 1, 60.0f);
    Run("wait 5");
    Assert.StartsWith("panel ResultPopup\n  Result: ", Panel());
    Assert.EndsWith("\n  Shop: SHOP", Panel());
    // the difficulty, medium, goes with the event
    Assert.Single(EngineHost.Log, line => line == "Analytics: RaceEnd-1/" + Player().m_currentRacePosition + "/0/1");
    AssertNoException();
  }

  /// <summary>
  /// The last formula car for sale (plus mode) seats its own pilot; the backdrop is the world's
  /// of twelve tracks.
  /// </summary>
  [Fact]
  public void TheLastFormulaCarHasItsOwnPilotAndTheBackdropChangesAfterTwelveTracks()
  {
    StartRace(0, () =>
    {
      CEOptionsManager.SetCarAvailable(2);
      CEOptionsManager.SetSelectedVehicle(2);
      Run("click Garage");
      Run("wait 0.6");
      Assert.Contains("\n  preview: FormulaPreview3 Red, pilot LastPilot in White\n", Run("show"));
      Run("click Back");
      Run("wait 0.6");
    }, 1, Game.C_FORMULA);
    foreach (CEVehicle car in Singleton<CETrackManager>.Instance.m_vehicles)
    {
      Assert.Equal((car == Player() ? Vehicles.C_LAST_PILOT : Vehicles.C_PILOT) + "(Clone)", car.GetComponentInChildren<CEPilot>().name);
    }

    CEIVehicleLoader loader = Singleton<CEIVehicleLoader>.Instance;
    loader.OnTrackLoaded(12);
    Assert.Contains("\nbackdrop: World1 at 0.00 0.10\n", Run("show"));
    loader.OnTrackLoaded(13);
    Assert.Contains("\nbackdrop: World2 at 0.50 0.10\n", Run("show"));
    AssertNoException();
  }

  [Fact]
  public void MotorbikesCarryARiderOfTheirRidersGenderWhoSitsAtTheGoAndGetsUpAtTheLineThenTheResultsPay()
  {
    StartRace(0, () =>
    {
      Run("click Garage");
      Run("wait 0.6");
      Run("click Next");
      Assert.Contains("\n  preview: MotoPreview2 Red, pilot FemaleRider in White\n", Run("show"));
      Run("click Back");
      Run("wait 0.6");
      OneLap();
    }, 1, Game.C_MOTO);
    CEVehicle[] bikes = Singleton<CETrackManager>.Instance.m_vehicles;
    Assert.Same(Player(), bikes[bikes.Length - 1]);
    Assert.InRange((Player().GetPosition() - Track.s_grid[3]).magnitude, 0.0f, 0.5f);
    foreach (CEVehicle bike in bikes)
    {
      // the opponents' riders by their AI vehicle info (OpponentMoto1 and 3 male, 2 and 4
      // female), the player's by its vehicle for sale (the first, male)
      string name = bike.name.Replace("(Clone)", string.Empty);
      bool isMale = bike == Player() || (name[name.Length - 1] - '0') % 2 == 1;
      Assert.Equal((isMale ? Vehicles.C_RIDER : Vehicles.C_FEMALE_RIDER) + "(Clone)", bike.GetComponentInChildren<CEPilot>().name);
    }
    // the random slots are drawn among every AI bike, the last too
    Assert.Contains(bikes, bike => bike.name == "OpponentMoto4(Clone)");

    Animation rider = Player().GetComponentInChildren<Animation>();
    Assert.False(rider.isPlaying);
    Run("wait 2.7");
    Assert.True(rider["Sit"].enabled, "sits down at the go");

    // the player waits on the grid: its turbo after 10 s, then the first opponent over the line,
    // whose rider gets up
    Run("wait " + (10.5f - RaceTime()).ToString(System.Globalization.CultureInfo.InvariantCulture));
    CEIVehicleBehaviour behaviour = Player().GetBehaviour();
    Assert.Equal(-1.0f, (float)EngineHost.GetField(behaviour, "m_currentWheelingAngle"));
    Run("touch 300 80 0.1");
    Assert.Equal(0.0f, (float)EngineHost.GetField(behaviour, "m_currentWheelingAngle"));
    CEVehicle first = null;
    for (int frame = 0; frame < 1000 && first == null; frame++)
    {
      Run("wait 0.02");
      first = bikes.FirstOrDefault(bike => bike.m_currentLap >= 1);
    }
    Animation firstRider = first.GetComponentInChildren<Animation>();
    Assert.Equal(1.0f, firstRider["Sit"].speed);
    Run("wait 0.7");
    Assert.Equal(-1.0f, firstRider["Sit"].speed);

    DriveUntil(() => Player().m_currentLap >= 1, 40.0f);
    Run("wait 5");
    int coins = Singleton<CETrackManager>.Instance.GetCollectedCollectibles();
    Assert.Equal("panel ResultPopup\n  Result: Failed\n  Place: YOU ARE 4/4 !\n  Top3: TOP 3 +500\n  Top2: TOP 2 +1000\n  First: FIRST +2000\n  Award: +0\n  Coins: +" + coins + " x10\n  Total: +" + coins * 10
      + "\n  Money: " + coins * 10 + "\n  Next: RETRY\n  LevelsLost: LEVELS\n  Quit: QUIT\n  Shop: SHOP", Panel());
    Assert.Equal(coins * 10, CEGameManager.GetMoney());
    AssertNoException();
  }
}
