using System.Linq;
using Example;
using UnityEngine;
using Xunit;

/// <summary>
/// What the race scene holds beside the race: the game camera and its buttons, the coins, the
/// effects and sounds, the debug overlays and the balloon held by its constraint planes, in level 1
/// started from the home menu.
/// </summary>
public class RaceExtrasTests : RaceTest
{
  static T Field<T>(object target, string name)
  {
    return (T)EngineHost.GetField(target, name);
  }

  /// <summary>
  /// Where the camera stands from the car along the car's forward (negative behind it).
  /// </summary>
  static float CameraAlongCar(CEVehicle car)
  {
    return Vector3.Dot(Camera.main.transform.position - car.GetPosition(), car.GetForwardDirection());
  }

  [Fact]
  public void TheCameraFollowsThePlayerItsViewButtonCyclesTheSavedViewsAndTheRearViewLooksBackWhileHeld()
  {
    StartRace(0, NoOpponents);
    CEVehicle car = Player();
    Camera camera = Camera.main;
    Assert.Same(camera, CEGameCamera.Instance.camera);
    Assert.Same(car.transform, CEGameCamera.Instance.GetTarget());
    Assert.Matches(@"\ncamera: view 1 of 3 following RaycastCar at \d+\.\d m, field of view 55, sees 300 m, fog, View at 40 440, Rear at 120 440\n", Run("show"));
    Assert.InRange(CameraAlongCar(car), -5.5f, -4.5f);
    Assert.Equal(150.0f, RenderSettings.fogStartDistance);

    Run("wait 5");
    Assert.True(car.GetPosition().z > 0.0f);
    Assert.InRange(CameraAlongCar(car), -5.5f, -4.0f);
    Assert.True(camera.fieldOfView > 55.0f, "wider with speed");

    Run("touch 40 440 0.1");
    Assert.Equal(1, CEGameManager.GetPreferredCameraView());
    Assert.Contains("\ncamera: view 2 of 3 ", Run("show"));
    Assert.InRange(CameraAlongCar(car), -8.5f, -6.5f);

    // held, the rear view looks back; let go, the camera is behind again
    EngineHost.SetTouch(0, new Vector2(120.0f, 440.0f));
    Run("wait 0.1");
    Assert.True(CameraAlongCar(car) > 6.5f, "in front of the car");
    Assert.Contains(", looking back, View at 40 440, Rear at 120 440 pressed\n", Run("show"));
    EngineHost.ReleaseTouch(0);
    Run("wait 0.1");
    Assert.True(CameraAlongCar(car) < -6.5f, "behind the car");

    // once the view has turned, the camera follows the car's turns smoothly again
    Run("tilt 1");
    Run("wait 0.5");
    Run("tilt 0");
    Assert.True(Vector3.Angle(-Field<Vector3>(CEGameCamera.Instance, "m_v3LastOffset"), Field<Vector3>(CEGameCamera.Instance, "m_v3LastTotalOffset")) > 0.5f, "lags in the turn");
    AssertNoException();

    // the next race starts on the saved view, the close camera distance sees 150 m
    Run("touch 40 440 0.1");
    Run("touch 40 440 0.1");
    Assert.Equal(0, CEGameManager.GetPreferredCameraView());
    Run("touch 40 440 0.1");
    StartRace(0, () =>
    {
      NoOpponents();
      EngineHost.SetField(Singleton<CEQualityManager>.Instance, "m_cameraDistance", 0);
    });
    Assert.Contains("\ncamera: view 2 of 3 following RaycastCar at ", Run("show"));
    Assert.Contains(", sees 150 m, fog, ", Run("show"));
    Assert.Equal(75.0f, RenderSettings.fogStartDistance);
    AssertNoException();
  }

  [Fact]
  public void TheCoinsSpinWhereTheLevelPutsThemAndOnlyThePlayersCarTakesThemWithTheirEffectAndSound()
  {
    StartRace(0, () =>
    {
      IdleOpponent();
      OneLap();
    });
    CECollectible[] coins = Field<CECollectible[]>(CECollectiblesManager.Instance, "m_collectibles");
    Assert.Equal(RaceExtras.CoinPositions(), coins.Select(coin => coin.transform.position));
    Assert.Contains("\ncoins: 0 of 8 picked up, left at -1 20 spinning, -1 45 spinning, 8 60 spinning, 60 90 spinning, 112 60, 120 -30, 90 -82, 30 -82\n", Run("show"));

    // seen from the grid, the first coin spins; the last, behind the camera, does not
    Quaternion seen = coins[0].m_meshTransform.localRotation;
    Quaternion behind = coins[7].m_meshTransform.localRotation;
    Run("wait 0.1");
    Assert.NotEqual(seen, coins[0].m_meshTransform.localRotation);
    Assert.Equal(behind, coins[7].m_meshTransform.localRotation);

    // an opponent put on the first coin does not take it
    CEVehicle opponent = Opponents()[0];
    Vector3 grid = opponent.GetPosition();
    opponent.transform.position = coins[0].transform.position;
    Run("wait 0.1");
    opponent.transform.position = grid;
    Assert.False(coins[0].m_wasCollected);

    Run("wait 2.5");
    DriveUntil(() => coins[0].m_wasCollected, 10.0f);
    Assert.Equal(1, Singleton<CETrackManager>.Instance.GetCollectedCollectibles());
    Assert.False(coins[0].m_meshTransform.renderer.enabled);
    Assert.True(coins[0].m_collectedFX.isPlaying);
    Assert.Same(coins[0].m_meshTransform, coins[0].m_collectedFX.transform.parent);
    Assert.Contains("MoneyGain", Run("show"));
    Assert.Contains("\ncoins: 1 of 8 picked up, left at -1 45 spinning, ", Run("show"));

    // its effect over, the coin goes and the effect is back in the pool
    Run("wait 1.1");
    Assert.False(coins[0].gameObject.activeSelf);
    Assert.Equal(40 - coins.Count(coin => coin.m_wasCollected && !coin.m_wasDeactivated), Field<System.Collections.Generic.List<ParticleSystem>>(Field<CEParticleSystemPool>(CECollectiblesManager.Instance, "m_particleSystemPool"), "m_availableObjects").Count);

    // with every effect in use, the next coin goes at once, without one
    while (CECollectiblesManager.Instance.GetCollectedFx() != null)
    {
    }
    CECollectible next = coins.First(coin => !coin.m_wasCollected);
    next.transform.position = Player().GetPosition() + Player().GetForwardDirection() * 10.0f;
    DriveUntil(() => next.m_wasCollected, 2.0f);
    Run("wait 0.1");
    Assert.False(next.gameObject.activeSelf);

    // the count reaches the results
    DriveUntil(() => Player().m_currentLap == 1, 40.0f);
    Run("wait 6");
    Assert.Contains("\n  Coins: +" + Singleton<CETrackManager>.Instance.GetCollectedCollectibles() + " x10\n", Run("show"));
    AssertNoException();
  }

  [Fact]
  public void SkidmarksSpeedAndSlipstreamEffectsShowAndTheEngineSkidAndCrowdSoundsFollowTheRace()
  {
    StartRace(0, () =>
    {
      IdleOpponent();
      OneLap();
    });
    CEVehicle car = Player();
    CEIVehicleBehaviour behaviour = car.GetBehaviour();
    AudioSource engine = Field<AudioSource>(car.GetComponent<CEVehicleSoundFxManager>(), "m_engineSource");
    AudioSource skid = Field<AudioSource>(car.GetComponent<CEVehicleSoundFxManager>(), "m_skidSource");
    ParticleSystem speedFx = Field<ParticleSystem>(Field<CECarFxSpeed>(behaviour, "m_speedFx"), "m_particles");
    CESkidmark skidmarks = Field<CESkidmark>(behaviour, "m_skidmarks");
    Assert.Contains("\neffects: skidmarks 0, fog, Fireworks\nheard: ", Run("show"));
    Assert.True(engine.isPlaying);
    Assert.Equal(0.6f, engine.pitch);

    // the engine's pitch climbs through a gear and falls when the next comes in; the speed effect
    // starts at 20 m/s and grows
    Run("wait 2.5");
    int gear = car.GetCurrentGear();
    float pitch = engine.pitch;
    int changes = 0;
    int particles = 0;
    for (int frame = 0; frame < 150; frame++)
    {
      Run("wait 0.02");
      if (car.GetCurrentGear() > gear && gear > 0)
      {
        Assert.True(engine.pitch < pitch, "falls at a gear change");
        changes++;
      }
      else if (car.GetCurrentGear() == gear)
      {
        Assert.True(engine.pitch >= pitch, "climbs through the gear");
      }
      gear = car.GetCurrentGear();
      pitch = engine.pitch;
      if (Speed(car) < 19.0f)
      {
        Assert.False(speedFx.isPlaying);
      }
      else if (Speed(car) > 21.0f)
      {
        Assert.True(speedFx.isPlaying && speedFx.maxParticles >= particles, "grows with the speed");
        particles = speedFx.maxParticles;
      }
    }
    Assert.True(changes >= 1 && particles > 0);

    // right behind a car, in its wake
    CEVehicle opponent = Opponents()[0];
    Vector3 grid = opponent.GetPosition();
    opponent.transform.position = car.GetPosition() + car.GetForwardDirection() * 10.0f;
    Run("wait 0.04");
    Assert.Contains(", aspiration, ", Run("show"));
    opponent.transform.position = grid;
    Run("wait 0.04");
    Assert.DoesNotContain("aspiration", Run("show"));

    // braking hard, then drifting, lays skidmarks under the wheels, with the skid sound, which
    // stops with the skid; the drift smokes
    EngineHost.SetTouch(0, new Vector2(700.0f, 100.0f));
    Run("wait 0.5");
    Assert.True(skid.isPlaying);
    Assert.Matches(@"\neffects: skidmarks [1-9]\d*, fog, Fireworks\nheard: .*Skid volume ", Run("show"));
    Vector3[] marks = Field<Vector3[]>(skidmarks, "m_positions");
    int last = (Field<int>(skidmarks, "m_nextMark") + marks.Length - 1) % marks.Length;
    Assert.InRange((marks[last] - car.GetPosition()).magnitude, 0.5f, 3.0f);
    EngineHost.ReleaseTouch(0);
    Run("wait 0.5");
    Assert.False(skid.isPlaying);
    int braked = Field<int>(skidmarks, "m_nextMark");
    DriveUntil(() => Speed(car) > 25.0f, 15.0f);
    Run("tilt 1.1");
    Run("wait 0.6");
    Assert.True(behaviour.IsDrifting());
    Assert.True(skid.isPlaying);
    Assert.True(Field<int>(skidmarks, "m_nextMark") > braked);
    Assert.Matches(@"\neffects: speed \d+, skidmarks [1-9]\d*, smoke [1-4], fog, Fireworks\n", Run("show"));
    Run("tilt 0");

    // the crowd, heard now and then, waits while the race is paused and stops at its end
    AudioSource crowd = GameObject.Find("Crowd").audio;
    for (int frame = 0; frame < 300 && !crowd.isPlaying; frame++)
    {
      Run("wait 0.02");
    }
    Assert.True(crowd.isPlaying);
    Run("key Escape");
    Assert.False(crowd.isPlaying);
    Run("wait 0.5");
    Run("click Resume");
    Assert.True(crowd.isPlaying);
    DriveUntil(() => car.m_currentLap == 1, 40.0f);
    Assert.False(crowd.isPlaying);
    Assert.False(engine.isPlaying);
    Run("wait 10");
    Assert.False(crowd.isPlaying);
    AssertNoException();
  }

  [Fact]
  public void ARaceLeftByTheHomeButtonWithoutThePausePopupLeavesItsCrowdOutOfTheNextRacesPause()
  {
    StartRace(0, NoOpponents);
    Build.Set(Singleton<CEGameButtonsManager>.Instance, "m_displayPausePopup", false);
    Run("key Escape");
    Run("wait 1");
    Assert.Contains("\npanel Home\n", Run("show"));
    Run("click Play");
    Run("wait 0.5");
    Run("click 1");
    Run("wait 1");
    Run("key Escape");
    Assert.Contains("\npanel Pause", Run("show"));
    Assert.False(GameObject.Find("Crowd").audio.isPlaying);
    AssertNoException();
  }

  [Fact]
  public void BrakedToAStopWhileSteeringItsSkidIsOverBeforeItStandsStill()
  {
    StartRace(0, NoOpponents);
    Run("wait 4");
    CEVehicle car = Player();
    Run("tilt 1");
    EngineHost.SetTouch(0, new Vector2(700.0f, 100.0f));
    Run("wait 0.5");
    Assert.Matches(@"\nheard: .*Skid", Run("show"));
    for (int frame = 0; frame < 100 && Speed(car) > 0.1f; frame++)
    {
      Run("wait 0.02");
    }
    Assert.DoesNotMatch(@"\nheard: .*Skid", Run("show"));
    EngineHost.ReleaseTouch(0);
    AssertNoException();
  }

  [Fact]
  public void AtLowQualityWithoutEffectsNoSkidmarksFogNorFireworksShow()
  {
    StartRace(0, () =>
    {
      NoOpponents();
      EngineHost.SetField(Singleton<CEQualityManager>.Instance, "m_quality", CEQualityManager.QualityType.LOW);
      EngineHost.SetField(Singleton<CEQualityManager>.Instance, "m_useEffects", false);
    });
    Assert.Null(Field<CESkidmark>(Player().GetBehaviour(), "m_skidmarks"));
    Assert.DoesNotContain("Skidmark(Clone)", Run("show"));
    Assert.Contains(", sees 300 m, View at ", Run("show"));
    Assert.Contains("\neffects: none\n", Run("show"));
    Assert.False(RenderSettings.fog);

    Run("wait 5");
    EngineHost.SetTouch(0, new Vector2(700.0f, 100.0f));
    Run("wait 0.5");
    Assert.Matches(@"\neffects: (speed \d+|none)\nheard: ", Run("show"));
    AssertNoException();
  }

  [Fact]
  public void TheFrameCounterAndTheSpeedCounterShowTheirNumbers()
  {
    StartRace(0, NoOpponents);
    Run("wait 4");
    GUIText frames = GameObject.Find("FPS").guiText;
    Assert.Contains("\noverlays: frames 50.00 FPS, speed " + (Player().rigidbody.velocity.magnitude * 3.6f).ToString() + "\n", Run("show"));
    Assert.Equal(Color.green, frames.material.color);

    // the frames of a pause count as none in the next reading
    Run("key Escape");
    Run("wait 1");
    Run("click Resume");
    Run("wait 0.5");
    Assert.Matches(@"^1\d\.\d\d FPS$", frames.text);
    Assert.Equal(Color.yellow, frames.material.color);
    Run("wait 0.5");
    Assert.Equal("50.00 FPS", frames.text);

    // without a GUIText to show on, the frame counter turns itself off
    FPSDebugScript bare = null;
    EngineHost.Build(() => bare = Build.Add<FPSDebugScript>(Build.Object("Bare")));
    Assert.False(bare.enabled);
    Assert.Contains(EngineHost.Log, line => line.Contains("UtilityFramesPerSecond needs a GUIText component!"));
    AssertNoException();
  }

  [Fact]
  public void TheBalloonStaysOnItsPlanesWhateverMovesIt()
  {
    StartRace(0, NoOpponents);
    Run("wait 2");
    Assert.Contains("\nballoon at 60.0 10.0 0.0", Run("show"));

    // pushed up and aside, it moves along its plane only
    Rigidbody balloon = GameObject.Find("Balloon").rigidbody;
    balloon.velocity = new Vector3(5.0f, 20.0f, 5.0f);
    Run("wait 1");
    Vector3 position = balloon.transform.position;
    Assert.Equal(10.0f, position.y);
    Assert.InRange(position.x, 62.0f, 68.0f);
    Assert.InRange(position.z, 2.0f, 8.0f);

    // locked along its depth as well, it keeps the depth it has when the lock comes on
    balloon.GetComponent<CustomConstraintPlane>().Z = true;
    Run("wait 0.02");
    position = balloon.transform.position;
    balloon.velocity = new Vector3(5.0f, -20.0f, 5.0f);
    Run("wait 1");
    Assert.Equal(10.0f, balloon.transform.position.y);
    Assert.Equal(position.z, balloon.transform.position.z, 3);
    Assert.True(balloon.transform.position.x > position.x + 2.0f);
    AssertNoException();
  }
}
