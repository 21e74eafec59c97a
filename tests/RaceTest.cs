using System.Collections.Generic;
using System.Globalization;
using Example;
using UnityEngine;

/// <summary>
/// Level 1 of a game (the car game unless given), started from the home menu and driven with the
/// tilt, as a player does.
/// </summary>
public abstract class RaceTest : GameTest
{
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

  protected static CEVehicle Player()
  {
    return Singleton<CETrackManager>.Instance.GetPlayerCar();
  }

  protected static float Speed(CEVehicle vehicle)
  {
    return vehicle.GetLocalVelocity().z;
  }

  protected static string Tilt(float x)
  {
    return "tilt " + x.ToString(CultureInfo.InvariantCulture);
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
      Run(Tilt(Mathf.Sign(steer) * (0.1f + Mathf.Sqrt(0.01f + 4.0f * Mathf.Abs(steer))) * 0.5f));
      Run("wait 0.1");
    }
    Run("tilt 0");
  }
}
