using System.Collections.Generic;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// The opponents: their vehicle prefabs (the game's vehicle driven by CEAIVehicleController
  /// along the road that CEPathfindingComponent asks of the race's pathfinding manager), the
  /// track's waypoint map, which registers itself with that manager when the track is loaded, and
  /// the manager. The second and fourth AI vehicles turn by braking first
  /// (CEAIVehicleController.TurnStrategy.BRAKE_THEN_TURN), the first and third drift, but for a
  /// vehicle that cannot drift (the boat, the formula car), which all brake first.
  /// </summary>
  public static class Opponents
  {
    /// <summary>
    /// Waypoints every C_NODE_STEP metres along the straights and every C_NODE_ANGLE degrees round
    /// the bends.
    /// </summary>
    const float C_NODE_STEP = 10.0f;
    const int C_NODE_ANGLE = 10;

    /// <summary>
    /// The waypoints' allowed distances (half of it is the opponents' steering dead zone): half the
    /// road's width on the straights; in the bends under the 7 m below which the opponents that
    /// brake first brake ahead of a node.
    /// </summary>
    const float C_STRAIGHT_ALLOWED_DISTANCE = Track.C_ROAD_WIDTH * 0.5f;
    const float C_BEND_ALLOWED_DISTANCE = 6.0f;

    /// <summary>
    /// Registers, where missing, an opponent prefab under the Resources path of each AI vehicle
    /// info of the game manager.
    /// </summary>
    public static void Register(CEGameManager gameManager)
    {
      for (int i = 0; i < gameManager.GetAICarCount(); i++)
      {
        string name = gameManager.GetAICarInfo(i).prefabName;
        if (Resources.Load(Vehicles.C_PATH + name) == null)
        {
          EngineHost.RegisterResource(Vehicles.C_PATH + name, Prefab(name, i % 2 == 0 ? CEAIVehicleController.TurnStrategy.DRIFT : CEAIVehicleController.TurnStrategy.BRAKE_THEN_TURN));
        }
      }
    }

    /// <summary>
    /// The game's vehicle with the AI's controller and route follower instead of the player's
    /// controller. The settings fit the track's narrow road: a firm steer from a small angle on, an
    /// eye on the cars within 10 m (its collisions stored from the vehicles' layer), and a drifting
    /// opponent brakes into a turn only with the wheel near full lock, 45 degrees of turn and its
    /// target within 60 m ahead.
    /// </summary>
    static GameObject Prefab(string name, CEAIVehicleController.TurnStrategy turnStrategy)
    {
      GameObject prefab = Vehicles.Vehicle(Game.Vehicle(), typeof(CEAIVehicleController), typeof(CEPathfindingComponent));
      prefab.name = name;
      if (!((DriftInfo)EngineHost.GetField(prefab.GetComponent<CEIVehicleBehaviour>(), "m_driftInfo")).m_canDrift)
      {
        turnStrategy = CEAIVehicleController.TurnStrategy.BRAKE_THEN_TURN;
      }
      Build.Set(prefab.GetComponent<CEAIVehicleController>(),
        "m_turnStrategy", turnStrategy,
        "m_collisionUsedLayers", (LayerMask)1,
        "m_proximityMinSqrDistance", 100.0f,
        "m_minAngleCoefToTurn", 0.02f,
        "m_angleInfluence", 4.0f,
        "m_minSteerToBrake", 0.9f,
        "m_minAnticipationAngleToBrake", 45.0f,
        "m_minAnticipationSqrDistanceToBrake", 3600.0f);
      return prefab;
    }

    /// <summary>
    /// The pathfinding manager of the race.
    /// </summary>
    public static void Manager(GameObject race)
    {
      Build.Add<CEVehicleSimplePathfindingManager>(race);
    }

    /// <summary>
    /// The track's waypoint map: its nodes ring the road's middle in the driving order, from the
    /// start line, each linked to the next.
    /// </summary>
    public static void Map(Transform track)
    {
      Build.Add<CEVehicleSimplePathfindingMap>(Build.Object("PathfindingMap", track), "m_pathfindingNodes", Nodes().ToArray());
    }

    static List<CEVehicleSimpleWaypointNode> Nodes()
    {
      List<CEVehicleSimpleWaypointNode> nodes = new List<CEVehicleSimpleWaypointNode>();
      for (float z = 0.0f; z < Track.C_STRAIGHT_END; z += C_NODE_STEP)
      {
        Add(nodes, new Vector3(0.0f, 0.0f, z), C_STRAIGHT_ALLOWED_DISTANCE);
      }
      for (int angle = 180; angle > 0; angle -= C_NODE_ANGLE)
      {
        Add(nodes, Track.Arc(Track.C_STRAIGHT_END, angle), C_BEND_ALLOWED_DISTANCE);
      }
      for (float z = Track.C_STRAIGHT_END; z > -Track.C_STRAIGHT_END; z -= C_NODE_STEP)
      {
        Add(nodes, new Vector3(2.0f * Track.C_RADIUS, 0.0f, z), C_STRAIGHT_ALLOWED_DISTANCE);
      }
      for (int angle = 0; angle > -180; angle -= C_NODE_ANGLE)
      {
        Add(nodes, Track.Arc(-Track.C_STRAIGHT_END, angle), C_BEND_ALLOWED_DISTANCE);
      }
      for (float z = -Track.C_STRAIGHT_END; z < 0.0f; z += C_NODE_STEP)
      {
        Add(nodes, new Vector3(0.0f, 0.0f, z), C_STRAIGHT_ALLOWED_DISTANCE);
      }
      return nodes;
    }

    static void Add(List<CEVehicleSimpleWaypointNode> nodes, Vector3 position, float allowedDistance)
    {
      nodes.Add(new CEVehicleSimpleWaypointNode(nodes.Count, position, allowedDistance));
    }
  }
}
