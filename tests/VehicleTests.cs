/*
 * Each test boots the game, lays a flat track with Track, then places vehicles with Spawn; Spawn
 * does not start them, so the test calls BeginRace or sets a driving state itself. The vehicle's
 * controller is a Driver, so a test drives by writing Driver's public fields, and each Update
 * copies them into the command the vehicle reads. Run("wait …") lets game time pass, and the
 * asserts then read speed, gear, heading, turbo, air time, body constraints or rider animation.
 */
using Example;
using UnityEngine;
using Xunit;

/// <summary>
/// The four vehicles on the flat road, driven through CEVehicle and the command its controller
/// fills.
/// </summary>
public class VehicleTests : GameTest
{
  const float C_TOP_SPEED_KMH = 180.0f;
  /// <summary>
  /// The speed the asserts compare against: 180 / 3.6 = 50, the km/h figure in metres per second.
  /// </summary>
  const float C_TOP_SPEED = C_TOP_SPEED_KMH / 3.6f;

  /// <summary>
  /// The four vehicles, one per driving behaviour.
  /// </summary>
  public static readonly TheoryData<string> s_vehicles = new TheoryData<string> { Vehicles.C_RAYCAST_CAR, Vehicles.C_WHEEL_COLLIDER_CAR, Vehicles.C_MOTORBIKE, Vehicles.C_BOAT };

  /// <summary>
  /// Fills the vehicle's command each frame as the controllers do: what the test asks for, or a
  /// full brake once the race's end forces it.
  /// </summary>
  class Driver : CEIVehicleController
  {
    public float throttle;
    public float steer;
    public bool brake;

    /// <summary>
    /// Update reads CarCommand from this behaviour every frame.
    /// </summary>
    public override void InitializeComponent()
    {
      m_vehicleBehaviour = GetComponent<CEIVehicleBehaviour>();
    }

    void Update()
    {
      // Starting from the behaviour's own command keeps any field not set below at the behaviour's
      // value.
      m_vehicleCommand = m_vehicleBehaviour.CarCommand;
      // Once m_forceBrake is set, the test's throttle and steer are ignored and the brake is held,
      // whatever the test wrote.
      m_vehicleCommand.throttle = m_forceBrake ? 0.0f : throttle;
      m_vehicleCommand.steer = m_forceBrake ? 0.0f : steer;
      m_vehicleCommand.isBraking = m_forceBrake || brake;
    }

    /// <summary>
    /// Nothing needs resetting on respawn: the fields hold only what the test last wrote.
    /// </summary>
    public override void OnRespawn()
    {
    }
  }

  /// <summary>
  /// Boots the game and lays a track: the road (x from -100 to 100, z from -1000 to 1000), the
  /// grass beside it (x from 200 to 400), one checkpoint and the track manager.
  /// </summary>
  void Track()
  {
    Boot();
    EngineHost.Build(() =>
    {
      Object.Instantiate(Resources.Load(Vehicles.C_PATH + Vehicles.C_ROAD));
      // The grass is centred on x = 300, which is why the grass test spawns there.
      Object.Instantiate(Resources.Load(Vehicles.C_PATH + Vehicles.C_GRASS), new Vector3(300.0f, 0.0f, 0.0f), Quaternion.identity);
      // The single checkpoint at the origin is where the air-time test expects the track manager
      // to bring the vehicle back.
      Build.Add<CECheckpointsContainer>(Build.Object("Checkpoints"), "m_checkpointsPosition", new[] { new CECheckpointsContainer.RunTimeCheckpoint(0, Vector3.zero) });
      Build.Add<CETrackManager>(Build.Object("TrackManager"));
    });
  }

  /// <summary>
  /// The vehicle, built with a Driver for controller, at that position with its top speed set as
  /// the loaders set it; the motorbike gets its rider as its loader gives it.
  /// </summary>
  static CEVehicle Spawn(string name, Vector3 position)
  {
    GameObject prefab = Vehicles.Vehicle(name, typeof(Driver));
    CEVehicle vehicle = ((GameObject)Object.Instantiate(prefab, position, Quaternion.identity)).GetComponent<CEVehicle>();
    // Only the motorbike's behaviour has this type, so the other vehicles skip the rider.
    CEMotoBehaviourRaycast motorbike = vehicle.GetBehaviour() as CEMotoBehaviourRaycast;
    if (motorbike != null)
    {
      CEPilot rider = ((GameObject)Object.Instantiate(Resources.Load(Vehicles.C_PATH + Vehicles.C_RIDER))).GetComponent<CEPilot>();
      rider.transform.parent = motorbike.GetRenderersParent();
      motorbike.SetPilotAnimator(rider.m_animator);
    }
    vehicle.SetTopSpeed(C_TOP_SPEED_KMH, 1.0f);
    return vehicle;
  }

  static Driver DriverOf(CEVehicle vehicle)
  {
    return vehicle.GetComponent<Driver>();
  }

  /// <summary>
  /// The track, and the vehicle at the start of its straight, racing with the throttle held down.
  /// </summary>
  CEVehicle RacingAtFullThrottle(string name)
  {
    Track();
    // z = -900 is near one end of the road, leaving about 1900 units of straight ahead.
    CEVehicle vehicle = Spawn(name, new Vector3(0.0f, 0.0f, -900.0f));
    vehicle.BeginRace();
    DriverOf(vehicle).throttle = 1.0f;
    return vehicle;
  }

  [Theory]
  [MemberData(nameof(s_vehicles))]
  public void ThrottleTakesItThroughItsGearsToTopSpeedItTurnsBrakesAndReverses(string name)
  {
    CEVehicle vehicle = RacingAtFullThrottle(name);
    Driver driver = DriverOf(vehicle);
    Run("wait 2");
    // Gear 1 or 2 after 2 s; after 15 s in all it must be in the last gear, whose index is the
    // count minus one. Speed must then lie between 45 and 51.
    Assert.InRange(vehicle.GetCurrentGear(), 1, 2);
    Run("wait 13");
    Assert.Equal(vehicle.GetGearsNumber() - 1, vehicle.GetCurrentGear());
    Assert.InRange(Speed(vehicle), 0.9f * C_TOP_SPEED, 1.02f * C_TOP_SPEED);

    float heading = Heading(vehicle);
    driver.steer = -1.0f;
    Run("wait 1");
    // Full left steer must lower the heading by more than 5 degrees in a second, and full right
    // must raise it by as much.
    Assert.True(Heading(vehicle) < heading - 5.0f, "turns left");
    heading = Heading(vehicle);
    driver.steer = 1.0f;
    Run("wait 1");
    Assert.True(Heading(vehicle) > heading + 5.0f, "turns right");

    driver.steer = 0.0f;
    driver.throttle = 0.0f;
    driver.brake = true;
    float slowest = Speed(vehicle);
    // Up to 400 frames of 0.02 s, so 8 s at most. The minimum is kept because, with the brake
    // still held, the speed passes zero and goes on into reverse, so a single reading could miss
    // the stop.
    for (int frame = 0; frame < 400 && slowest > 0.5f; frame++)
    {
      Run("wait 0.02");
      slowest = Mathf.Min(slowest, Speed(vehicle));
    }
    Assert.True(slowest < 0.5f, "stops");
    Run("wait 3");
    // The brake is still held here, and after 3 s more the speed must be below -2: held long
    // enough, the brake reverses.
    Assert.True(Speed(vehicle) < -2.0f, "reverses");
    AssertNoException();
  }

  [Theory]
  [InlineData(Vehicles.C_RAYCAST_CAR)]
  [InlineData(Vehicles.C_MOTORBIKE)]
  [InlineData(Vehicles.C_BOAT)]
  public void LetGoOfTheSteerAfterATurnItGoesOnWhereItHeads(string name)
  {
    CEVehicle vehicle = RacingAtFullThrottle(name);
    Driver driver = DriverOf(vehicle);
    Run("wait 6");
    driver.steer = 0.5f;
    Run("wait 0.5");
    driver.steer = 0.0f;
    Run("wait 3");
    // The sideways part of the local velocity must be within 0.05 of zero, so the vehicle moves
    // along its heading without drifting.
    Assert.InRange(vehicle.GetLocalVelocity().x, -0.05f, 0.05f);
    AssertNoException();
  }

  [Theory]
  [InlineData(Vehicles.C_RAYCAST_CAR)]
  [InlineData(Vehicles.C_MOTORBIKE)]
  public void SteeredAgainJustAfterLettingGoItTurnsOnWithoutFaltering(string name)
  {
    CEVehicle vehicle = RacingAtFullThrottle(name);
    Driver driver = DriverOf(vehicle);
    Run("wait 6");
    driver.steer = 1.0f;
    Run("wait 0.5");
    driver.steer = 0.0f;
    Run("wait 0.1");
    driver.steer = 1.0f;
    Run("wait 0.06");
    // degrees a frame
    float turn = 0.0f;
    // Each frame's turn may not fall below the previous frame's by more than 0.01 degrees. For
    // example, 1.2 then 1.5 passes, but 1.5 then 1.4 fails. On the first frame the bound is -0.01.
    for (int frame = 0; frame < 20; frame++)
    {
      float heading = Heading(vehicle);
      Run("wait 0.02");
      Assert.True(Heading(vehicle) - heading > turn - 0.01f, "falters at frame " + frame);
      turn = Heading(vehicle) - heading;
    }
    AssertNoException();
  }

  [Theory]
  [InlineData(Vehicles.C_RAYCAST_CAR)]
  [InlineData(Vehicles.C_MOTORBIKE)]
  [InlineData(Vehicles.C_BOAT)]
  public void TheTurboLiftsItPastTopSpeedForItsTimeThenRecharges(string name)
  {
    CEVehicle vehicle = RacingAtFullThrottle(name);
    CEIVehicleBehaviour behaviour = vehicle.GetBehaviour();
    Run("wait 14");
    Assert.True(behaviour.TryActivateTurbo());
    // 2.9 s into the turbo, just before its 3 s end, the speed must exceed 52.5, which is 1.05 ×
    // 50.
    Run("wait 2.9");
    float turboSpeed = Speed(vehicle);
    Assert.True(turboSpeed > 1.05f * C_TOP_SPEED, "past top speed");
    // While the turbo runs, a second activation is refused.
    Assert.False(behaviour.TryActivateTurbo());

    // over after 3 s, it slows down and recharges for 5 s
    Run("wait 1");
    Assert.True(Speed(vehicle) < turboSpeed);
    Assert.False(behaviour.TryActivateTurbo());
    // 1 + 4.2 s after the check above gives 8.1 s since activation, just past the 3 s of turbo
    // plus 5 s of recharge.
    Run("wait 4.2");
    Assert.True(behaviour.TryActivateTurbo());
    AssertNoException();
  }

  [Theory]
  [MemberData(nameof(s_vehicles))]
  public void ItWaitsForTheStartUnderThrottleThenRacesAndIsBrakedAtTheEnd(string name)
  {
    Track();
    CEVehicle vehicle = Spawn(name, new Vector3(0.0f, 0.0f, -900.0f));
    // In RACE_BEGIN the throttle is held, yet the vehicle must stay within 0.5 of its start for 2
    // s.
    vehicle.SetDrivingState(CEIVehicleBehaviour.DrivingState.RACE_BEGIN);
    DriverOf(vehicle).throttle = 1.0f;
    Run("wait 2");
    Assert.InRange(vehicle.GetPosition().z, -900.5f, -899.5f);

    vehicle.BeginRace();
    Run("wait 5");
    Assert.True(Speed(vehicle) > 20.0f);

    vehicle.OnEndRace();
    Run("wait 10");
    // Unlike the held brake in the first test, the end-of-race brake must leave it stopped within
    // ±0.5, not reversing.
    Assert.InRange(Speed(vehicle), -0.5f, 0.5f);
    AssertNoException();
  }

  [Fact]
  public void WithoutASoundFxManagerItIsBrakedAtTheEndAllTheSame()
  {
    Track();
    CEVehicle vehicle = Spawn(Vehicles.C_RAYCAST_CAR, new Vector3(0.0f, 0.0f, -900.0f));
    // With the sound manager cleared, the end-of-race braking must still stop the car, and no
    // exception may be raised.
    EngineHost.SetField(vehicle, "m_soundFxManager", null);
    vehicle.BeginRace();
    DriverOf(vehicle).throttle = 1.0f;
    Run("wait 5");
    vehicle.OnEndRace();
    Run("wait 10");
    Assert.InRange(Speed(vehicle), -0.5f, 0.5f);
    AssertNoException();
  }

  [Theory]
  [MemberData(nameof(s_vehicles))]
  public void InTheAirForThreeSecondsItAsksForARespawnAndLandsWithItsConstraintsBack(string name)
  {
    Track();
    // past the end of the road: nothing under it
    CEVehicle vehicle = Spawn(name, new Vector3(0.0f, 1.0f, 1100.0f));
    CEIVehicleBehaviour behaviour = vehicle.GetBehaviour();
    vehicle.BeginRace();
    Run("wait 2.8");
    Assert.InRange(behaviour.GetAirTime(), 2.5f, 2.8f);

    Rigidbody body = vehicle.GetComponent<Rigidbody>();
    // Rotation locks are set before the respawn so the test can see them cleared and later put
    // back.
    RigidbodyConstraints upright = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
    body.constraints = upright;
    vehicle.RespawnCar(new Vector3(10.0f, 1.0f, 0.0f), new Vector3(20.0f, 1.0f, 0.0f));
    Assert.Equal(new Vector3(10.0f, 1.0f, 0.0f), vehicle.GetPosition());
    // It faces from the first point to the second: (20,1,0) − (10,1,0) points along +x.
    Assert.True(vehicle.GetForwardDirection() == Vector3.right, "faces the target");
    Run("wait 0.1");
    // By 0.1 s after the respawn the constraints are cleared and the speed is below 1.5.
    Assert.Equal(RigidbodyConstraints.None, body.constraints);
    Assert.True(body.velocity.magnitude < 1.5f);
    // a second respawn before it lands keeps the constraints it had
    vehicle.RespawnCar(new Vector3(10.0f, 1.0f, 0.0f), new Vector3(20.0f, 1.0f, 0.0f));
    // It gets up to 100 frames, 2 s, to land.
    for (int frame = 0; frame < 100 && !behaviour.IsOnTheGround(); frame++)
    {
      Run("wait 0.02");
    }
    Assert.True(behaviour.IsOnTheGround());
    // Landing restores the locks held before the first respawn, not None, and resets the air time
    // to zero.
    Assert.Equal(upright, body.constraints);
    Assert.Equal(0.0f, behaviour.GetAirTime());

    // past the road again: after 3 s in the air the track manager brings it back to the track's
    // only checkpoint
    vehicle.RespawnCar(new Vector3(0.0f, 1.0f, 1100.0f), new Vector3(0.0f, 1.0f, 1200.0f));
    // 3.5 s is past the 3 s in the air after which the track manager respawns it.
    Run("wait 3.5");
    Assert.True(vehicle.GetPosition().magnitude < 1.0f, "back at the checkpoint");
  }

  [Theory]
  [MemberData(nameof(s_vehicles))]
  public void OnTheGrassItsFieldHandicapSlowsItAnotherMaterialDoesNot(string name)
  {
    Track();
    GameObject asphalt = (GameObject)Object.Instantiate(Resources.Load(Vehicles.C_PATH + Vehicles.C_ROAD), new Vector3(600.0f, 0.0f, 0.0f), Quaternion.identity);
    // A new material that is not the grass's, so this road must drive like the first one.
    asphalt.GetComponent<Collider>().sharedMaterial = new PhysicMaterial("Asphalt");
    CEVehicle onRoad = Spawn(name, new Vector3(0.0f, 0.0f, -900.0f));
    CEVehicle onGrass = Spawn(name, new Vector3(300.0f, 0.0f, -900.0f));
    CEVehicle onAsphalt = Spawn(name, new Vector3(600.0f, 0.0f, -900.0f));
    foreach (CEVehicle vehicle in new[] { onRoad, onGrass, onAsphalt })
    {
      vehicle.BeginRace();
      DriverOf(vehicle).throttle = 1.0f;
    }
    Run("wait 8");
    // On grass the speed must be under 75% of the road speed; the second argument is the message
    // shown on failure.
    Assert.True(Speed(onGrass) < 0.75f * Speed(onRoad), Speed(onGrass) + " on grass, " + Speed(onRoad) + " on the road");
    Assert.InRange(Speed(onAsphalt), Speed(onRoad) - 0.1f, Speed(onRoad) + 0.1f);
    // the grass keeps the material it shares with the other grounds of grass
    Assert.Same(((GameObject)Resources.Load(Vehicles.C_PATH + Vehicles.C_GRASS)).GetComponent<Collider>().sharedMaterial, GameObject.Find("Grass(Clone)").GetComponent<Collider>().sharedMaterial);
    AssertNoException();
  }

  [Fact]
  public void TheRiderSitsDownAtTheStartLeansIntoTheTurnsAndGetsUpAtTheEnd()
  {
    Track();
    CEVehicle motorbike = Spawn(Vehicles.C_MOTORBIKE, new Vector3(0.0f, 0.0f, -900.0f));
    Animation rider = motorbike.GetComponentInChildren<Animation>();
    CEVehicleAnimator animator = motorbike.GetComponentInChildren<CEVehicleAnimator>();
    EngineHost.Build(() => Build.Add<Camera>(Build.Object("Camera", motorbike.transform)).transform.localPosition = new Vector3(0.0f, 3.0f, -10.0f));

    // each of its clips lasts half a second
    motorbike.BeginRace();
    // Each clip takes half a second, so Sit is playing at 0.2 s and has finished by 0.7 s.
    Run("wait 0.2");
    Assert.True(rider["Sit"].enabled);
    Run("wait 0.5");
    Assert.False(rider.isPlaying);

    DriverOf(motorbike).throttle = 1.0f;
    Run("wait 3");
    DriverOf(motorbike).steer = 1.0f;
    Run("wait 1");
    // Steering right for a second plays RIGHT; letting go plays RIGHT_BACK.
    Assert.Equal((int)CEMotoBehaviourRaycast.AnimToPlay.RIGHT, animator.m_lastAnimationPlayed);
    DriverOf(motorbike).steer = 0.0f;
    Run("wait 1");
    Assert.Equal((int)CEMotoBehaviourRaycast.AnimToPlay.RIGHT_BACK, animator.m_lastAnimationPlayed);

    motorbike.OnEndRace();
    Run("wait 0.7");
    Assert.True(rider["Sit"].enabled);
    // At the end Sit is played backwards (speed -1), so the rider gets up.
    Assert.Equal(-1.0f, rider["Sit"].speed);

    // played again, the clip runs forwards whichever way it ran last
    Run("wait 0.5");
    // After that backward run, each call here must start Sit playing again.
    animator.TryPlayAnimationWithLastAnimCompletion((int)CEMotoBehaviourRaycast.AnimToPlay.SIT, true);
    Run("wait 0.2");
    Assert.True(rider["Sit"].enabled);
    animator.PlayAnimationReversed((int)CEMotoBehaviourRaycast.AnimToPlay.SIT);
    Run("wait 0.7");
    animator.TryPlayAnimation((int)CEMotoBehaviourRaycast.AnimToPlay.SIT, true);
    Run("wait 0.2");
    Assert.True(rider["Sit"].enabled);
    AssertNoException();
  }
}
