using System.Collections.Generic;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// The track and world prefabs. The track is a stadium loop of road boxes on the road layer (of
  /// water for the boats), driven clockwise seen from above: the home straight goes along +z at x = 0
  /// from z = -C_STRAIGHT_END to C_STRAIGHT_END, a half circle of radius C_RADIUS turns right to the
  /// back straight at x = 2 C_RADIUS, which comes back along -z, and a second half circle leads to
  /// the home straight again. The start line crosses the home straight at z = 0, the grid is behind
  /// it and the checkpoints go round from the end of the home straight to its beginning, a metre
  /// above the road (where a respawned car drops from). The world is the ground around, a metre under
  /// the road and off the road layer: a car there is off the road.
  /// </summary>
  public static class Track
  {
    public const string C_TRACK = "Track";
    public const string C_WORLD = "World";

    public const float C_ROAD_WIDTH = 16.0f;
    public const float C_STRAIGHT_END = 30.0f;
    public const float C_RADIUS = 60.0f;

    /// <summary>
    /// The grid slots, pole first; cars face +z.
    /// </summary>
    public static readonly Vector3[] s_grid =
    {
      new Vector3(-3.0f, 0.0f, -10.0f), new Vector3(3.0f, 0.0f, -16.0f), new Vector3(-3.0f, 0.0f, -22.0f), new Vector3(3.0f, 0.0f, -28.0f),
    };

    /// <summary>
    /// The road's centre line, a closed loop: the home straight, then every 30 degrees round the
    /// half circles.
    /// </summary>
    public static List<Vector3> CentreLine()
    {
      List<Vector3> points = new List<Vector3>();
      points.Add(new Vector3(0.0f, 0.0f, -C_STRAIGHT_END));
      for (int angle = 180; angle >= 0; angle -= 30)
      {
        points.Add(Arc(C_STRAIGHT_END, angle));
      }
      for (int angle = 0; angle > -180; angle -= 30)
      {
        points.Add(Arc(-C_STRAIGHT_END, angle));
      }
      return points;
    }

    /// <summary>
    /// The checkpoints, in driving order: the centre line's points from the end of the home
    /// straight round to its beginning, with the middle of the back straight.
    /// </summary>
    public static Vector3[] Checkpoints()
    {
      List<Vector3> line = CentreLine();
      List<Vector3> checkpoints = new List<Vector3>();
      for (int i = 1; i < line.Count; i++)
      {
        checkpoints.Add(line[i] + Vector3.up);
        if (line[i].x == 2.0f * C_RADIUS && line[i].z > 0.0f)
        {
          checkpoints.Add(new Vector3(2.0f * C_RADIUS, 1.0f, 0.0f));
        }
      }
      checkpoints.Add(line[0] + Vector3.up);
      return checkpoints.ToArray();
    }

    /// <summary>
    /// The point of a half circle (its centre at x = C_RADIUS, z = centreZ) at that angle from +x
    /// towards +z.
    /// </summary>
    public static Vector3 Arc(float centreZ, int angle)
    {
      float radians = angle * Mathf.Deg2Rad;
      return new Vector3(C_RADIUS + C_RADIUS * Mathf.Cos(radians), 0.0f, centreZ + C_RADIUS * Mathf.Sin(radians));
    }

    /// <summary>
    /// The track prefab: the container with its checkpoints, its grid, its start line, its road and
    /// the opponents' waypoint map.
    /// </summary>
    public static GameObject TrackPrefab()
    {
      GameObject prefab = EngineHost.CreatePrefab(C_TRACK);
      Transform t = prefab.transform;

      Vector3[] checkpoints = Checkpoints();
      CECheckpointsContainer.RunTimeCheckpoint[] runTimeCheckpoints = new CECheckpointsContainer.RunTimeCheckpoint[checkpoints.Length];
      for (int i = 0; i < checkpoints.Length; i++)
      {
        runTimeCheckpoints[i] = new CECheckpointsContainer.RunTimeCheckpoint(i, checkpoints[i]);
      }
      Build.Add<CECheckpointsContainer>(Build.Object("Checkpoints", t), "m_checkpointsPosition", runTimeCheckpoints);

      GameObject grid = Build.Object("StartingPositions", t);
      CEStartingPosition[] slots = new CEStartingPosition[s_grid.Length];
      for (int i = 0; i < s_grid.Length; i++)
      {
        GameObject slot = Build.Object("Slot" + (i + 1), grid.transform);
        slot.transform.localPosition = s_grid[i];
        slots[i] = Build.Add<CEStartingPosition>(slot);
      }
      CEStartingPositionsContainer startingPositions = Build.Add<CEStartingPositionsContainer>(grid, "m_startingPositions", slots);

      GameObject startLine = Build.Object("StartLine", t);
      startLine.transform.localPosition = new Vector3(0.0f, 1.0f, 0.0f);
      Build.Add<BoxCollider>(startLine, "isTrigger", true, "size", new Vector3(C_ROAD_WIDTH, 2.0f, 1.0f));
      Build.Add<CEStartTrigger>(startLine);

      // the boats race on water
      string surface = Game.Current == Game.C_BOAT ? Vehicles.C_WATER : Vehicles.C_ROAD;
      List<Vector3> centreLine = CentreLine();
      for (int i = 0; i < centreLine.Count; i++)
      {
        Road(t, surface + (i + 1), centreLine[i], centreLine[(i + 1) % centreLine.Count]);
      }

      Opponents.Map(t);
      Build.Add<TGTrackContainer>(prefab, "m_startingPositions", startingPositions);
      return prefab;
    }

    /// <summary>
    /// A road box (or water) from one point of the centre line to the next, its top at the points'
    /// height, lengthened at both ends to close the joints.
    /// </summary>
    static void Road(Transform track, string name, Vector3 from, Vector3 to)
    {
      GameObject road = Build.Object(name, track);
      road.layer = Vehicles.C_ROAD_LAYER;
      road.transform.localPosition = (from + to) * 0.5f;
      road.transform.localRotation = Quaternion.LookRotation(to - from);
      Build.Add<BoxCollider>(road, "center", new Vector3(0.0f, -0.5f, 0.0f), "size", new Vector3(C_ROAD_WIDTH, 1.0f, (to - from).magnitude + 0.5f * C_ROAD_WIDTH));
      Build.Add<MeshRenderer>(road);
    }

    /// <summary>
    /// The world prefab: the ground around the track, its top a metre under the road; for the cars
    /// on wheel colliders, which could not climb back, grass just under the road.
    /// </summary>
    public static GameObject WorldPrefab()
    {
      GameObject prefab = EngineHost.CreatePrefab(C_WORLD);
      GameObject ground = Build.Object("Ground", prefab.transform);
      ground.transform.localPosition = new Vector3(C_RADIUS, -1.0f, 0.0f);
      BoxCollider collider = Build.Add<BoxCollider>(ground, "center", new Vector3(0.0f, -0.5f, 0.0f), "size", new Vector3(600.0f, 1.0f, 600.0f));
      Build.Add<MeshRenderer>(ground);
      if (Game.Vehicle() == Vehicles.C_WHEEL_COLLIDER_CAR)
      {
        ground.transform.localPosition = new Vector3(C_RADIUS, -0.05f, 0.0f);
        collider.sharedMaterial = new PhysicMaterial(Vehicles.C_GRASS);
      }
      return prefab;
    }
  }
}
