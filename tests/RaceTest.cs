using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Example;
using UnityEngine;

/// <summary>
/// Level 1 of a game (the car game unless given), started from the home menu and driven with the
/// tilt, as a player does.
/// </summary>
public abstract class RaceTest : GameTest
{
  /// <summary>
  /// An opponent that stays where it is put.
  /// </summary>
  protected class Idle : CEIVehicleController
  {
    public override void InitializeComponent()
    {
    }

    public override void OnRespawn()
    {
    }
  }

  /// <summary>
  /// Starts the game, makes the changes given to it, chooses the input type in the options, then
  /// starts the level (1 unless given) from the level selection; returns while the countdown runs.
  /// </summary>
  protected void StartRace(int inputType = 0, System.Action setUp = null, int level = 1, string game = Game.C_DEFAULT_GAME)
  {
    Boot(game);
    if (setUp != null)
    {
      setUp();
    }
    Run("click Options");
    Run("wait 0.5");
    for (int i = 0; i < inputType; i++)
    {
      Run("click InputType");
    }
    Run("click Back");
    Run("wait 0.5");
    Run("click Play");
    Run("wait 0.5");
    Run("click " + level);
    Run("wait 0.5");
  }

  /// <summary>
  /// Level 1 without its opponents: the player alone on the grid's pole.
  /// </summary>
  protected static void NoOpponents()
  {
    Singleton<CEGameManager>.Instance.GetLevelInfo(1).opponents = new CEGameManager.OpponentInfo[0];
  }

  /// <summary>
  /// Level 1 is one lap.
  /// </summary>
  protected static void OneLap()
  {
    Singleton<CEGameManager>.Instance.GetLevelInfo(1).lapsToWin = 1;
  }

  /// <summary>
  /// The first AI car is the car game's car driven by that controller.
  /// </summary>
  protected static void FirstAICarDrivenBy(System.Type controller)
  {
    CEGameManager gameManager = Singleton<CEGameManager>.Instance;
    EngineHost.RegisterResource(Vehicles.C_PATH + gameManager.GetAICarInfo(0).prefabName, Vehicles.Vehicle(Vehicles.C_RAYCAST_CAR, controller));
  }

  /// <summary>
  /// Level 1 with one opponent on the pole, which never moves by itself.
  /// </summary>
  protected static void IdleOpponent()
  {
    Singleton<CEGameManager>.Instance.GetLevelInfo(1).opponents = new[] { new CEGameManager.OpponentInfo { opponentCarInfoIndex = 0, useMaxSpeed = false } };
    FirstAICarDrivenBy(typeof(Idle));
  }

  protected static CEVehicle Player()
  {
    return Singleton<CETrackManager>.Instance.GetPlayerCar();
  }

  protected static CEVehicle[] Opponents()
  {
    return Singleton<CETrackManager>.Instance.m_vehicles.Where(vehicle => vehicle != Player()).ToArray();
  }

  /// <summary>
  /// The seconds since the go.
  /// </summary>
  protected static float RaceTime()
  {
    return Time.time - (float)EngineHost.GetField(Singleton<CETrackManager>.Instance, "m_goTime");
  }

  /// <summary>
  /// The player's result, as the race's end hands it to the game's track info.
  /// </summary>
  protected static CETrackManager.ResultsInfo Results()
  {
    return (CETrackManager.ResultsInfo)EngineHost.GetField(Singleton<CEIGameSpecificInfo>.Instance, "m_resultsInfo");
  }

  /// <summary>
  /// What `show` prints from the panel shown over the race.
  /// </summary>
  protected static string Panel()
  {
    string show = Run("show");
    return show.Substring(show.IndexOf("\npanel ") + 1);
  }

  /// <summary>
  /// Tilts towards the road's centre line ahead (from the point after the nearest one), a tenth of
  /// a second at a time, until the player's car meets the condition or the time is up.
  /// </summary>
  protected static void DriveUntil(System.Func<bool> done, float seconds)
  {
    List<Vector3> line = Track.CentreLine();
    CEVehicle car = Player();
    int nearest = 0;
    for (int i = 1; i < line.Count; i++)
    {
      if ((line[i] - car.GetPosition()).magnitude < (line[nearest] - car.GetPosition()).magnitude)
      {
        nearest = i;
      }
    }
    int next = (nearest + 1) % line.Count;
    for (float time = 0.0f; time < seconds && !done(); time += 0.1f)
    {
      if ((line[next] - car.GetPosition()).magnitude < 15.0f)
      {
        next = (next + 1) % line.Count;
      }
      Vector3 forward = car.GetForwardDirection();
      Vector3 toTarget = line[next] - car.GetPosition();
      float angle = Mathf.Atan2(forward.z * toTarget.x - forward.x * toTarget.z, forward.x * toTarget.x + forward.z * toTarget.z) * Mathf.Rad2Deg;
      // the steer grows with the square of the tilt past a tenth
      float steer = Mathf.Clamp(angle / 10.0f, -1.0f, 1.0f);
      Run("tilt " + (Mathf.Sign(steer) * (0.1f + Mathf.Sqrt(0.01f + 4.0f * Mathf.Abs(steer))) * 0.5f).ToString(CultureInfo.InvariantCulture));
      Run("wait 0.1");
    }
    Run("tilt 0");
  }
}
