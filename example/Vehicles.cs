using System;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// The vehicle prefabs, one per driving behaviour, the pilots of the formula cars and the
  /// motorbikes, and the grounds they drive on, as the games' asset files hold them, under the
  /// Resources folder C_PATH. Speeds are in m/s, the vehicles' fronts along +z, their pivots at the
  /// bottom.
  /// </summary>
  public static class Vehicles
  {
    public const string C_PATH = "Vehicles/";

    /// <summary>
    /// The car game's car, held up by a ray (CECarBehaviourRaycast).
    /// </summary>
    public const string C_RAYCAST_CAR = "RaycastCar";

    /// <summary>
    /// The formula game's car, on wheel colliders (CECarBehaviour).
    /// </summary>
    public const string C_WHEEL_COLLIDER_CAR = "WheelColliderCar";

    /// <summary>
    /// The motorbike game's motorbike, held up by a ray (CEMotoBehaviourRaycast); its rider comes
    /// apart (C_RIDER, C_FEMALE_RIDER).
    /// </summary>
    public const string C_MOTORBIKE = "Motorbike";

    /// <summary>
    /// The boat game's boat (CEBoatBehaviour), on water of the road layer.
    /// </summary>
    public const string C_BOAT = "Boat";

    /// <summary>
    /// The pilots (CEPilot, with their animations): the motorbike's male and female riders, the
    /// formula car's pilot and the one of the last formula car for sale.
    /// </summary>
    public const string C_RIDER = "Rider";
    public const string C_FEMALE_RIDER = "FemaleRider";
    public const string C_PILOT = "Pilot";
    public const string C_LAST_PILOT = "LastPilot";

    /// <summary>
    /// Flat grounds of the road layer, 200 m wide and 2000 m long, their tops at the pivot's
    /// height: the road, the water and the off-road grass.
    /// </summary>
    public const string C_ROAD = "Road";
    public const string C_WATER = "Water";
    public const string C_GRASS = "Grass";

    public const int C_ROAD_LAYER = 8;
    public const int C_START_TRIGGER_LAYER = 9;

    /// <summary>
    /// The riders' animations, in CEMotoBehaviourRaycast.AnimToPlay order.
    /// </summary>
    static readonly string[] s_riderAnimations = { "Sit", "Left", "LeftBack", "Right", "RightBack" };

    /// <summary>
    /// Registers the prefabs (the vehicles driven by the player, the pilots) and sets the layer
    /// collision matrix: the start trigger meets only the vehicles' start trigger detectors.
    /// </summary>
    public static void Register()
    {
      for (int layer = 0; layer < 32; layer++)
      {
        Physics.IgnoreLayerCollision(layer, C_START_TRIGGER_LAYER, layer != C_START_TRIGGER_LAYER);
      }
      EngineHost.RegisterResource(C_PATH + C_ROAD, Ground(C_ROAD, null));
      EngineHost.RegisterResource(C_PATH + C_WATER, Ground(C_WATER, null));
      EngineHost.RegisterResource(C_PATH + C_GRASS, Ground(C_GRASS, new PhysicMaterial(C_GRASS)));
      foreach (string name in new[] { C_RAYCAST_CAR, C_WHEEL_COLLIDER_CAR, C_MOTORBIKE, C_BOAT })
      {
        GameObject prefab = Vehicle(name, typeof(CEVehicleControllerPlayer), typeof(CEPlayerCollisionsManager));
        RaceExtras.SpeedFx(prefab);
        EngineHost.RegisterResource(C_PATH + name, prefab);
      }
      foreach (string name in new[] { C_RIDER, C_FEMALE_RIDER, C_PILOT, C_LAST_PILOT })
      {
        EngineHost.RegisterResource(C_PATH + name, Pilot(name));
      }
    }

    /// <summary>
    /// The off-road grounds, known by their physic materials' names (CEVehiclePhysicsManager).
    /// </summary>
    public static FieldType[] Fields()
    {
      return new[] { Build.Data<FieldType>("material", new PhysicMaterial(C_GRASS), "throttleHandicap", 0.4f, "steerHandicap", 0.7f, "brakeForce", 10.0f) };
    }

    /// <summary>
    /// A vehicle prefab of that name, with the controller's components given (CEVehicle takes
    /// its controller when it wakes, so the controller is part of the prefab).
    /// </summary>
    public static GameObject Vehicle(string name, params Type[] controllerComponents)
    {
      GameObject prefab = EngineHost.CreatePrefab(name);
      switch (name)
      {
        case C_RAYCAST_CAR:
          RaycastCar(prefab);
          break;
        case C_WHEEL_COLLIDER_CAR:
          WheelColliderCar(prefab);
          break;
        case C_MOTORBIKE:
          Motorbike(prefab);
          break;
        case C_BOAT:
          Boat(prefab);
          break;
        default:
          throw new ArgumentException("no vehicle " + name);
      }
      foreach (Type component in controllerComponents)
      {
        prefab.AddComponent(component);
      }
      return prefab;
    }

    static GameObject Ground(string name, PhysicMaterial material)
    {
      GameObject prefab = EngineHost.CreatePrefab(name);
      prefab.layer = C_ROAD_LAYER;
      Build.Add<BoxCollider>(prefab, "center", new Vector3(0.0f, -0.5f, 0.0f), "size", new Vector3(200.0f, 1.0f, 2000.0f)).sharedMaterial = material;
      Build.Add<MeshRenderer>(prefab);
      return prefab;
    }

    static void RaycastCar(GameObject car)
    {
      Parts parts = Body(car, 1000.0f, new Vector3(1.8f, 1.0f, 4.2f), 0.3f);
      // its ray's forces hold it up at its pivot, one metre either side: with its centre of mass
      // higher up it tips over in a long race
      parts.centerOfMass.localPosition = Vector3.zero;
      Transform[] front = { Wheel(car, "WheelFL", new Vector3(-0.8f, 0.35f, 1.4f)), Wheel(car, "WheelFR", new Vector3(0.8f, 0.35f, 1.4f)) };
      Transform[] rear = { Wheel(car, "WheelRL", new Vector3(-0.8f, 0.35f, -1.4f)), Wheel(car, "WheelRR", new Vector3(0.8f, 0.35f, -1.4f)) };
      CECarBehaviourRaycast behaviour = Build.Add<CECarBehaviourRaycast>(car,
        "m_carFxInfo", CarFx(front, rear),
        "m_centerOfMass", parts.centerOfMass,
        "m_wheelRadius", 0.35f);
      Common(behaviour, parts, front, rear, Gears(50.0f, -0.2f, 0.3f, 0.25f, 0.2f, 0.16f, 0.13f), Brakes(5.0f, 40.0f, 1.0f));
      Vehicle(car, parts);
    }

    static void WheelColliderCar(GameObject car)
    {
      Parts parts = Body(car, 400.0f, new Vector3(1.6f, 0.5f, 4.4f), 0.55f);
      Transform[] front = { Wheel(car, "WheelFL", new Vector3(-0.8f, 0.45f, 1.6f)), Wheel(car, "WheelFR", new Vector3(0.8f, 0.45f, 1.6f)) };
      Transform[] rear = { Wheel(car, "WheelRL", new Vector3(-0.8f, 0.45f, -1.6f)), Wheel(car, "WheelRR", new Vector3(0.8f, 0.45f, -1.6f)) };
      foreach (Transform wheel in front)
      {
        Build.Add<WheelCollider>(Build.Object(wheel.name + "Collider", car.transform), "radius", 0.35f);
      }
      foreach (Transform wheel in rear)
      {
        Build.Add<WheelCollider>(Build.Object(wheel.name + "Collider", car.transform), "radius", 0.35f);
      }
      CECarBehaviour behaviour = Build.Add<CECarBehaviour>(car,
        "m_carFxInfo", CarFx(front, rear),
        "m_centerOfMass", parts.centerOfMass,
        "m_suspensionInfo", Build.Data<CESuspensionInfo>("m_suspensionRange", 0.15f, "m_suspensionDamper", 1200.0f, "m_susprensionSpringFront", 20000.0f, "m_suspensionSpringRear", 20000.0f));
      // wheel torques in N·m; the stop speed and the drift speed in km/h (converted at start)
      Common(behaviour, parts, front, rear, Gears(55.0f, -300.0f, 315.0f, 270.0f, 225.0f, 180.0f, 150.0f), Brakes(300.0f, 30.0f, 5.0f));
      Build.Set(behaviour, "m_driftInfo", Drift(false, 70.0f));
      Vehicle(car, parts);
    }

    static void Motorbike(GameObject bike)
    {
      Parts parts = Body(bike, 250.0f, new Vector3(0.6f, 1.0f, 2.0f), 0.3f);
      Build.Set(bike.GetComponent<Rigidbody>(), "angularDrag", 0.0f);
      // held up by its ray like the car: with its centre of mass higher up it pitches over in a
      // bend
      parts.centerOfMass.localPosition = Vector3.zero;
      Transform[] front = { Wheel(bike, "WheelF", new Vector3(0.0f, 0.35f, 0.75f)) };
      Transform[] rear = { Wheel(bike, "WheelR", new Vector3(0.0f, 0.35f, -0.75f)) };
      CEMotoBehaviourRaycast behaviour = Build.Add<CEMotoBehaviourRaycast>(bike,
        "m_motoFxInfo", Build.Data<MotoFxInfo>(
          "skidmarkSmokeFront", front[0].parent.GetComponentInChildren<ParticleSystem>(),
          "skidmarkSmokeRear", rear[0].parent.GetComponentInChildren<ParticleSystem>(),
          "minSmokeParticlesSpeed", 1.0f, "maxSmokeParticlesSpeed", 5.0f, "minSpeedToSmokeSpeed", 10.0f, "minSmokeSize", 0.5f, "maxSmokeSize", 2.0f),
        "m_centerOfMass", parts.centerOfMass,
        "m_wheelRadius", 0.35f,
        "m_visualRotationSpeed", 40.0f);
      Common(behaviour, parts, front, rear, Gears(50.0f, -0.2f, 0.3f, 0.25f, 0.2f, 0.16f, 0.13f), Brakes(5.0f, 40.0f, 1.0f));
      Vehicle(bike, parts);
    }

    static void Boat(GameObject boat)
    {
      Parts parts = Body(boat, 800.0f, new Vector3(2.0f, 1.0f, 5.0f), 0.3f);
      // floated by its ray like the car: with its centre of mass higher up it tips over in a bend
      parts.centerOfMass.localPosition = Vector3.zero;
      GameObject wake = Build.Object("Wake", boat.transform);
      Build.Add<ParticleSystem>(wake, "playOnAwake", false);
      CEBoatBehaviour behaviour = Build.Add<CEBoatBehaviour>(boat,
        "m_centerOfMass", parts.centerOfMass,
        "m_velocityFX", new[] { Build.Add<CEVelocityFX>(wake, "m_particles", wake.GetComponent<ParticleSystem>()) },
        "m_rendererMoveInfo", Build.Data<BoatRendererMoveInfo>(
          "minSpeedCoefToJump", 0.3f, "chancesToJump", 0.02f,
          "maxRotationSpeed", new Vector3(20.0f, 0.0f, 10.0f), "rotationVelocityCoefs", new Vector3(1.0f, 0.0f, 1.0f),
          "upMoveAcceleration", 30.0f, "verticalCoef", 0.2f, "minVelocityToBounce", 5.0f,
          "lateralRotationFreq", 0.01f, "centerForce", 10.0f, "lateralBounceDecreaseCoef", 0.5f,
          "steerRotationSpeed", 20.0f, "maxSteerAngle", 10.0f, "lastLateralRotationSide", 1.0f));
      Common(behaviour, parts, new Transform[0], new Transform[0], Gears(45.0f, -0.2f, 0.3f, 0.25f, 0.2f, 0.16f, 0.13f), Brakes(5.0f, 40.0f, 1.0f));
      // it does not drift: a drift keeps its throttle on through a braked turn, off the water
      Build.Set(behaviour, "m_driftInfo", Drift(false, 20.0f));
      Vehicle(boat, parts);
    }

    /// <summary>
    /// The objects every vehicle has.
    /// </summary>
    struct Parts
    {
      public GameObject body;
      public Transform centerOfMass;
      public Transform renderers;
      public Renderer model;
    }

    /// <summary>
    /// The rigidbody, the main body's collider (its bottom that high above the pivot), the centre of
    /// mass, the models, and the detector that crosses the start line.
    /// </summary>
    static Parts Body(GameObject vehicle, float mass, Vector3 size, float bottom)
    {
      Parts parts = new Parts();
      Build.Add<Rigidbody>(vehicle, "mass", mass, "drag", 0.02f);
      // the vehicle's shadow: tells the behaviour when a camera sees it
      Build.Add<MeshRenderer>(vehicle);
      parts.body = Build.Object("Body", vehicle.transform);
      Build.Add<BoxCollider>(parts.body, "center", new Vector3(0.0f, bottom + size.y * 0.5f, 0.0f), "size", size);
      parts.centerOfMass = Build.Object("CenterOfMass", vehicle.transform).transform;
      parts.centerOfMass.localPosition = new Vector3(0.0f, bottom + size.y * 0.3f, 0.0f);
      parts.renderers = Build.Object("Renderers", vehicle.transform).transform;
      parts.model = Build.Add<MeshRenderer>(Build.Object("Model", parts.renderers));
      GameObject detector = Build.Object("StartTriggerDetector", vehicle.transform);
      Build.Add<SphereCollider>(detector, "isTrigger", true, "radius", 1.0f);
      Build.Add<CEStartTriggerDetector>(detector);
      return parts;
    }

    /// <summary>
    /// A wheel's model under a pivot that steers it, with its skid smoke.
    /// </summary>
    static Transform Wheel(GameObject vehicle, string name, Vector3 position)
    {
      Transform pivot = Build.Object(name + "Pivot", vehicle.transform).transform;
      GameObject wheel = Build.Object(name, pivot);
      Build.Add<MeshRenderer>(wheel);
      Build.Add<ParticleSystem>(Build.Object(name + "Smoke", pivot), "playOnAwake", false);
      pivot.localPosition = position;
      return wheel.transform;
    }

    static CarFxInfo CarFx(Transform[] front, Transform[] rear)
    {
      return Build.Data<CarFxInfo>(
        "skidmarkSmokeFL", front[0].parent.GetComponentInChildren<ParticleSystem>(),
        "skidmarkSmokeFR", front[1].parent.GetComponentInChildren<ParticleSystem>(),
        "skidmarkSmokeRL", rear[0].parent.GetComponentInChildren<ParticleSystem>(),
        "skidmarkSmokeRR", rear[1].parent.GetComponentInChildren<ParticleSystem>(),
        "minSmokeParticlesSpeed", 1.0f, "maxSmokeParticlesSpeed", 5.0f, "minSpeedToSmokeSpeed", 10.0f, "minSmokeSize", 0.5f, "maxSmokeSize", 2.0f);
    }

    /// <summary>
    /// The settings the behaviours share: gears, brakes, drift, turbo, steering along the speed.
    /// </summary>
    static void Common(CEIVehicleBehaviour behaviour, Parts parts, Transform[] front, Transform[] rear, GearsInfo gears, BrakeInfo brakes)
    {
      Build.Set(behaviour,
        "m_gearsInfo", gears,
        "m_brakeInfo", brakes,
        "m_driftInfo", Drift(true, 20.0f),
        "m_turboInfo", Build.Data<TurboInfo>("accelerationCoef", 1.5f, "maxSpeedCoef", 1.25f, "duration", 3.0f, "rechargeTime", 5.0f),
        "m_useAspiration", true,
        "m_aspirationDistance", 15.0f,
        "m_aspirationWidth", 2.0f,
        "m_aspirationMinSpeed", 10.0f,
        "m_aspirationCoef", 1.2f,
        "m_speedToTurnCurve", AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.4f),
        "m_frontWheels", front,
        "m_rearWheels", rear,
        "m_renderers", parts.renderers,
        "m_mainBodyCollider", parts.body,
        "m_lateSpeedBonus", 1.0f);
    }

    /// <summary>
    /// Neutral (up to 8 m/s, the reverse speed cap too) and five gears up to a bit above the top
    /// speed, each with its torque falling to 70% across its range.
    /// </summary>
    static GearsInfo Gears(float topSpeed, float reverseForce, params float[] torques)
    {
      float[] speeds = { 8.0f, 0.36f * topSpeed, 0.56f * topSpeed, 0.76f * topSpeed, 0.94f * topSpeed, 1.1f * topSpeed };
      GearInfo[] gears = new GearInfo[speeds.Length];
      for (int i = 0; i < gears.Length; i++)
      {
        gears[i] = Build.Data<GearInfo>("maxGearSpeed", speeds[i], "torque", AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.7f), "torqueMultiplier", torques[Math.Max(i - 1, 0)]);
      }
      return Build.Data<GearsInfo>(
        "m_topSpeed", topSpeed,
        "m_gears", gears,
        "m_gearsNumber", gears.Length,
        "m_maxSpeedPercentNextGear", 0.9f,
        "m_accelerationMultiplier", 1.0f,
        "m_accelerationAtStart", 0.0f,
        "m_reverseForce", reverseForce,
        "m_maxTurnDegrees", 30.0f);
    }

    static BrakeInfo Brakes(float minBrakeForce, float brakeForceMultiplier, float stopMovingSpeed)
    {
      return Build.Data<BrakeInfo>(
        "m_brakeBeginTime", -1.0f,
        "m_minBrakeForce", minBrakeForce,
        "m_brakeForceMultiplier", brakeForceMultiplier,
        "m_maxBrakeTime", 0.5f,
        "m_stopMovingSpeed", stopMovingSpeed,
        "m_timeBeforeReverse", 0.5f,
        "m_turnMuliplier", 1.2f);
    }

    static DriftInfo Drift(bool canDrift, float minSpeedToDrift)
    {
      return Build.Data<DriftInfo>(
        "m_canDrift", canDrift,
        "m_minSpeedToDrift", minSpeedToDrift,
        "m_currentDriftAngle", 0.0f,
        "m_maxDriftAngle", 40.0f,
        "m_driftRotationCoef", 0.5f,
        "m_driftingBrakeModifier", 0.2f,
        "m_driftMotorForceMultiplier", 1.0f,
        "m_longitudinalForceCoef", 0.0f,
        "m_driftLerpCoef", 2.0f,
        "m_steerAngleMultiplier", 1.3f);
    }

    /// <summary>
    /// CEVehicle, the material loader of the models, the sound FX manager with its sources and
    /// blank sounds, and the slipstream effect, shown while in another vehicle's wake.
    /// </summary>
    static void Vehicle(GameObject vehicle, Parts parts)
    {
      CEMaterialLoader materialLoader = Build.Add<CEMaterialLoader>(vehicle, "m_renderers", new[] { parts.model });
      CEVehicleSoundFxManager sounds = Build.Add<CEVehicleSoundFxManager>(vehicle,
        "m_fxSource", Build.Add<AudioSource>(vehicle, "playOnAwake", false),
        "m_skidSource", Build.Add<AudioSource>(vehicle, "playOnAwake", false, "clip", Build.Clip("Skid", 0.1f)),
        "m_engineSource", Build.Add<AudioSource>(vehicle, "loop", true, "clip", Build.Clip("Engine", 0.1f)),
        "m_sounds", new[] { Build.Clip("Collision", 0.1f) });
      GameObject aspiration = Build.Object("AspirationFx", parts.renderers);
      MeshRenderer aspirationRenderer = Build.Add<MeshRenderer>(aspiration);
      aspirationRenderer.enabled = false;
      Build.Set(vehicle.GetComponent<CEIVehicleBehaviour>(), "m_aspirationFX", Build.Add<CEAspirationFX>(aspiration, "m_renderer", aspirationRenderer));
      BoxCollider body = parts.body.GetComponent<BoxCollider>();
      Build.Add<CEVehicle>(vehicle,
        "m_materialLoader", materialLoader,
        "m_soundFxManager", sounds,
        "m_geometryInfo", Build.Data<GeometryInfo>("m_vehicleSize", body.size));
    }

    /// <summary>
    /// A pilot: its animator with blank clips of half a second, and the material loader of its
    /// model.
    /// </summary>
    static GameObject Pilot(string pilotName)
    {
      GameObject prefab = EngineHost.CreatePrefab(pilotName);
      Animation animation = Build.Add<Animation>(prefab);
      foreach (string name in s_riderAnimations)
      {
        AnimationClip clip = new AnimationClip();
        clip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", AnimationCurve.Linear(0.0f, 0.0f, 0.5f, 0.0f));
        animation.AddClip(clip, name);
      }
      Renderer model = Build.Add<MeshRenderer>(Build.Object("Model", prefab.transform));
      Build.Add<CEPilot>(prefab,
        "m_animator", Build.Add<CEVehicleAnimator>(prefab, "m_animation", animation, "m_animationsName", s_riderAnimations),
        "m_materialLoader", Build.Add<CEMaterialLoader>(prefab, "m_renderers", new[] { model }));
      return prefab;
    }
  }
}
