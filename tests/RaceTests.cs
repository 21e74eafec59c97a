/*
 * Drives level 1 through the shared race harness. Each test starts a race with an input type and
 * an optional set-up, then moves time and input forward with Run commands or with touches held
 * through EngineHost. It then checks the text dump from Run("show") and the player car's state.
 * The dump lists the scene, the cars in place order, the HUD buttons with their screen positions
 * and the speed needle, so most assertions match pieces of that text. A test that calls StartRace
 * again fetches Player() anew instead of keeping the earlier car.
 */
using System.Globalization;
using Example;
using UnityEngine;
using Xunit;

/// <summary>
/// Level 1 of the car game, started from the home menu and driven with the HUD's touches and the
/// tilt, as a player does.
/// </summary>
public class RaceTests : RaceTest
{
  [Fact]
  public void TheWorldTrackAndCarLoadOnTheGridAndNothingMovesBeforeTheCountdownEnds()
  {
    // NoOpponents as the set-up leaves the player's car as the only one listed, in place 1.
    StartRace(0, NoOpponents);
    string show = Run("show");
    Assert.Contains("scene 2\n", show);
    // The three clones must appear in this order and directly after one another in the dump.
    Assert.Contains("\n  World(Clone): \n  Track(Clone): TGTrackContainer\n  RaycastCar(Clone): ", show);
    Assert.Contains("\nrace: countdown 2.", show);
    Assert.Contains("\n  place 1: RaycastCar (player) at -3 -10: laps 0/2, checkpoint 0, 0 km/h\nhud: Home at 760 440, Brake at 700 100, Turbo: 10 at 300 80 grey\nspeed needle: 0 of 216 km/h", show);
    CEVehicle car = Player();
    Vector3 grid = car.GetPosition();
    // The car is compared with the first grid slot within 0.2 instead of by exact equality.
    Assert.InRange((grid - Track.s_grid[0]).magnitude, 0.0f, 0.2f);
    // Assert.Same checks identity: the track manager and the vehicle behaviour class must hold one
    // and the same list object, not two lists with equal contents.
    Assert.Same(Singleton<CETrackManager>.Instance.m_vehicles, CEIVehicleBehaviour.s_vehiclesInRace);

    // tilted and braking, it waits for the start
    Run("tilt 1");
    // The brake button at 700,100 is held for 2 s while the tilt would steer. The countdown goes
    // from 2 to 0 meanwhile, and the car must stay within 0.05 of the grid.
    Run("touch 700 100 2");
    Assert.Contains("\nrace: countdown 0.", Run("show"));
    Assert.InRange((car.GetPosition() - grid).magnitude, 0.0f, 0.05f);

    Run("tilt 0");
    // With no tilt and no touch, the car still passes 10 after these 3 s, so moving off needs no
    // input.
    Run("wait 3");
    Assert.Contains("\nrace: 2.", Run("show"));
    Assert.True(Speed(car) > 10.0f);
    // The needle text is Speed times 3.6, the m/s to km/h factor, formatted as F0 to a whole
    // number with the invariant culture so the text does not depend on the machine's locale.
    Assert.Contains("speed needle: " + (Speed(car) * 3.6f).ToString("F0", CultureInfo.InvariantCulture) + " of 216 km/h", Run("show"));
    AssertNoException();
  }

  /// <summary>
  /// Type 0 steers right by tilt, type 1 by touching right of the stick at 140,140, type 2 by the
  /// Right button. Types 3 and 4 use a TiltRight button placed at two different heights.
  /// </summary>
  [Theory]
  [InlineData(0, "Home at 760 440, Brake at 700 100, Turbo: 10 at 300 80 grey", "tilt 0.8; wait 1")]
  [InlineData(1, "Home at 760 440, Turbo: 10 at 300 80 grey, Stick at 140 140", "touch 220 140 1")]
  [InlineData(2, "Home at 760 440, Left at 100 100 red, Right at 700 100 red, Turbo: 10 at 300 80 grey", "touch 700 100 1")]
  [InlineData(3, "Home at 760 440, TiltLeft at 100 260 red, TiltRight at 700 260 red, Turbo: 10 at 300 80 grey", "touch 700 260 1")]
  [InlineData(4, "Home at 760 440, TiltLeft at 100 96 red, TiltRight at 700 96 red, Turbo: 10 at 300 80 grey", "touch 700 96 1")]
  public void EachInputTypeHasItsButtonsAndSteers(int inputType, string hud, string steerRight)
  {
    StartRace(inputType);
    Assert.Contains("\nhud: " + hud + "\n", Run("show"));
    // 4 s gets past the countdown and gives the car speed, so the heading change comes from the
    // steering.
    Run("wait 4");
    CEVehicle car = Player();
    float heading = Heading(car);
    // A steer string can hold several commands separated by ';'. Split does not trim, so " wait 1"
    // reaches Run with its leading space.
    foreach (string command in steerRight.Split(';'))
    {
      Run(command);
    }
    // Only a larger heading counts as a turn to the right, and it must grow by more than 5.
    Assert.True(Heading(car) > heading + 5.0f, "turns right");
    AssertNoException();
  }

  [Fact]
  public void TheBrakeButtonAndTheStickPulledDownSlowTheCar()
  {
    StartRace();
    Run("wait 5");
    CEVehicle car = Player();
    float speed = Speed(car);
    // The Brake button is held for one second, and the car must lose more than 2 of its speed
    // meanwhile.
    Run("touch 700 100 1");
    Assert.True(Speed(car) < speed - 2.0f, "slows");

    // without automatic drifts too, it brakes only while the button is held
    StartRace();
    car = Player();
    // The field is set by name before the wait, so it already applies when the brake is pressed.
    EngineHost.SetField(car.GetComponent<CEVehicleControllerPlayer>(), "m_driftAutomatically", false);
    Run("wait 5");
    Run("touch 700 100 0.5");
    // Speed is sampled only after the half-second press has ended, so the next half second must
    // show speed rising again.
    speed = Speed(car);
    Run("wait 0.5");
    Assert.True(Speed(car) > speed + 1.0f, "goes on");

    StartRace(1);
    Run("wait 5");
    car = Player();
    speed = Speed(car);
    // This touch is held directly rather than by a timed command, so it stays down until
    // ReleaseTouch. 140,30 is 110 below the stick's centre, and the stick reads 0.00 -0.92.
    EngineHost.SetTouch(0, new Vector2(140.0f, 30.0f));
    Run("wait 1");
    Assert.Contains("\nstick: 0.00 -0.92\n", Run("show"));
    Assert.True(Speed(car) < speed - 2.0f, "slows");
    EngineHost.ReleaseTouch(0);
    // After release, the stick must be back at zero within 0.1 s.
    Run("wait 0.1");
    Assert.Contains("\nstick: 0.00 0.00\n", Run("show"));
    AssertNoException();
  }

  [Fact]
  public void AButtonPressedAgainSoonAfterADriftBrakesIntoItAgainAtOnce()
  {
    // With input type 2, 700,100 is the Right button, not a brake.
    StartRace(2);
    CEVehicle car = Player();
    // The loop steps 0.02 s at a time until the car passes z 20. The 500-step bound, 10 s, keeps
    // it from running forever.
    for (int frame = 0; frame < 500 && car.GetPosition().z < 20.0f; frame++)
    {
      Run("wait 0.02");
    }
    // Right is held for 0.5 s and released for 0.08 s, then pressed again and kept down. The car
    // command must report braking on each of the next 8 frames, from the first one.
    Run("touch 700 100 0.5");
    Run("wait 0.08");
    EngineHost.SetTouch(0, new Vector2(700.0f, 100.0f));
    for (int frame = 0; frame < 8; frame++)
    {
      Run("wait 0.02");
      Assert.True(car.GetBehaviour().CarCommand.isBraking, "brakes at frame " + frame);
    }
    EngineHost.ReleaseTouch(0);
    AssertNoException();
  }

  [Fact]
  public void AHardTiltHeldAtSpeedDriftsAndTwoButtonsTogetherGoStraight()
  {
    StartRace();
    Run("wait 2.5");
    CEVehicle car = Player();
    DriveUntil(() => Speed(car) > 25.0f, 15.0f);
    // Tilt 1.1 at more than 25 of speed: after 0.3 s there is no drift yet, and after 0.6 s there
    // must be one.
    Run("tilt 1.1");
    Run("wait 0.3");
    Assert.False(car.GetBehaviour().IsDrifting());
    Run("wait 0.3");
    Assert.True(car.GetBehaviour().IsDrifting());

    StartRace(2);
    Run("wait 4");
    car = Player();
    // Left and Right are held together. After 0.3 s to settle, the heading must stay within 0.5
    // over the next half second.
    EngineHost.SetTouch(0, new Vector2(700.0f, 100.0f));
    EngineHost.SetTouch(1, new Vector2(100.0f, 100.0f));
    Run("wait 0.3");
    float heading = Heading(car);
    Run("wait 0.5");
    Assert.InRange(Heading(car), heading - 0.5f, heading + 0.5f);
    AssertNoException();
  }

  [Fact]
  public void TheTurboOverTheStickTakesItsTouchesWorksAfterTenSecondsAndStopsWithNoneLeft()
  {
    // The set-up leaves one turbo, so a single use empties the count.
    StartRace(1, () => CEGameManager.SetTurboCnt(1));

    // the turbo's corner of the stick's zone: the turbo has the touch, the stick stays put; held
    // through the start, it gives no turbo before its 10 s
    EngineHost.SetTouch(0, new Vector2(270.0f, 80.0f));
    Run("wait 3");
    Assert.Contains(", Turbo: 1 at 300 80 grey pressed, Stick at 140 140\nstick: 0.00 0.00\n", Run("show"));
    // The touch is now held for 9 s in all, still under the 10 s, so the count stays 1.
    Run("wait 6");
    Assert.Equal(1, CEGameManager.GetTurboCnt());
    EngineHost.ReleaseTouch(0);

    // One more second passes 10 s. The turbo loses its grey, and a 0.1 s tap spends the only
    // turbo, which also removes it from the HUD.
    Run("wait 1");
    Assert.Contains(", Turbo: 1 at 300 80, Stick", Run("show"));
    Run("touch 270 80 0.1");
    Assert.Equal(0, CEGameManager.GetTurboCnt());
    Assert.Contains("\nhud: Home at 760 440, Stick at 140 140\n", Run("show"));
    AssertNoException();
  }

  [Fact]
  public void LapsCountAtTheLineAfterTheLastCheckpointPlacesFollowProgressAndTheEndGetsThePlace()
  {
    StartRace(0, IdleOpponent);
    // The idle opponent has place 1 on the slot at -3 -10, and the player place 2 at 3 -16.
    Assert.Contains("\n  place 1: RaycastCar at -3 -10: laps 0/2, checkpoint 0, 0 km/h\n  place 2: RaycastCar (player) at 3 -16: laps 0/2, checkpoint 0, 0 km/h\n", Run("show"));
    CEVehicle car = Player();

    // over the line at the start, past the opponent
    Run("wait 5");
    // Crossing the line at z 0 at the start leaves the lap at 0, while passing the idle opponent
    // gives place 1.
    Assert.True(car.GetPosition().z > 0.0f);
    Assert.Equal(0, car.m_currentLap);
    Assert.Equal(1, car.m_currentRacePosition);

    // The last checkpoint has the id Length - 1. The lap becomes 1 only after it, and the crossing
    // sets the checkpoint back to 0.
    DriveUntil(() => car.m_currentCheckpoint.id == Track.Checkpoints().Length - 1, 30.0f);
    Assert.Equal(0, car.m_currentLap);
    DriveUntil(() => car.m_currentLap == 1, 5.0f);
    Assert.Equal(0, car.m_currentCheckpoint.id);
    AssertNoException();

    DriveUntil(() => car.m_currentLap == 2, 30.0f);
    Run("wait 4");
    // The regex accepts any position and speed but requires the player first with laps 2/2 and
    // finished, and the idle opponent still at 0 laps.
    Assert.Matches(@"\n  place 1: RaycastCar \(player\) at -?\d+ -?\d+: laps 2/2, checkpoint 0, \d+ km/h, finished\n  place 2: RaycastCar at -?\d+ -?\d+: laps 0/2, ", Run("show"));
    // Once the race ends the HUD is empty, and the results report place 1 of 2 cars.
    Assert.Contains("\nhud: \n", Run("show"));
    Assert.Equal(1, Results().carPosition);
    Assert.Equal(2, Results().carsTotalNumber);
  }

  [Fact]
  public void GoingBackwardsIsTheWrongWay()
  {
    StartRace();
    Run("wait 3");
    // Holding Brake from the start for 3 s has the car moving backwards, which must be flagged.
    // Releasing clears the flag within 2 s.
    EngineHost.SetTouch(0, new Vector2(700.0f, 100.0f));
    Run("wait 3");
    Assert.Contains(" km/h, wrong way\n", Run("show"));
    EngineHost.ReleaseTouch(0);
    Run("wait 2");
    Assert.DoesNotContain("wrong way", Run("show"));
    AssertNoException();
  }

  [Fact]
  public void OffTheRoadForThreeSecondsTheCarComesBackAtItsLastCheckpointFacingTheNext()
  {
    StartRace();
    Run("wait 2.5");
    CEVehicle car = Player();
    // The drive goes on until checkpoint 2 is the current one.
    DriveUntil(() => car.m_currentCheckpoint.id == 2, 10.0f);

    // inside the bend, off the road
    Run("tilt -1.2");
    Run("wait 1.5");
    Run("tilt 0");
    Vector3[] checkpoints = Track.Checkpoints();
    // The car is then more than 10 away from checkpoints[1], so arriving there later is a respawn
    // and not driving.
    Assert.True((car.GetPosition() - checkpoints[1]).magnitude > 10.0f);
    // The loop waits in 0.02 s frames for at most 250 of them, 5 s in all.
    for (int frame = 0; frame < 250 && (car.GetPosition() - checkpoints[1]).magnitude > 0.5f; frame++)
    {
      Run("wait 0.02");
    }
    Assert.True((car.GetPosition() - checkpoints[1]).magnitude < 0.01f, "at the checkpoint");
    Vector3 toNext = (checkpoints[2] - checkpoints[1]).normalized;
    // A dot product above 0.999 allows about 2.6 degrees between the car's forward direction and
    // the direction to checkpoints[2].
    Assert.True(Vector3.Dot(car.GetForwardDirection(), toNext) > 0.999f, "faces the next checkpoint");
    AssertNoException();
  }

  [Fact]
  public void EscapeOrTheHomeButtonPausesResumeGoesOnAndQuitGoesHome()
  {
    StartRace();
    Run("wait 4");
    CEVehicle car = Player();
    Run("key Escape");
    Run("wait 0.5");
    // The position sampled after 0.5 s must be exactly equal after another second, so nothing
    // moves while paused.
    Vector3 paused = car.GetPosition();
    Run("wait 1");
    Assert.Equal(paused, car.GetPosition());
    Assert.Contains(" s, paused\n", Run("show"));
    Assert.EndsWith("\npanel Pause\n  Resume\n  Quit", Run("show"));

    Run("click Resume");
    Run("wait 0.5");
    Assert.DoesNotContain("paused", Run("show"));
    // After Resume the car must cover more than 5 in half a second.
    Assert.True((car.GetPosition() - paused).magnitude > 5.0f);

    // Tapping Home at 760,440 opens the same Pause panel as Escape.
    Run("touch 760 440 0.1");
    Run("wait 0.5");
    Assert.EndsWith("\npanel Pause\n  Resume\n  Quit", Run("show"));
    Run("click Quit");
    Run("wait 0.5");
    Assert.Contains("scene 1\n", Run("show"));
    Assert.Contains("\npanel Home\n", Run("show"));
    // After Quit from the pause, Time.timeScale must be 1 again in the home scene.
    Assert.Equal(1.0f, Time.timeScale);
    AssertNoException();
  }
}
