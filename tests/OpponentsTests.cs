using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

/// <summary>
/// The level's opponents: AI drivers that follow the track's waypoint map, started from the home
/// menu as a player does.
/// </summary>
public class OpponentsTests : RaceTest
{
  static CEAIVehicleController Ai(CEVehicle opponent)
  {
    return opponent.GetComponent<CEAIVehicleController>();
  }

  static int FreeNodes(CEIPathfindingManager manager)
  {
    return ((IList)EngineHost.GetField(EngineHost.GetField(manager, "m_nodePool"), "m_availableObjects")).Count;
  }

  /// <summary>
  /// Whether the car goes into a turn: on the last half of a straight or the first quarter of the
  /// bend after it.
  /// </summary>
  static bool IntoATurn(Vector3 position)
  {
    if (Mathf.Abs(position.z) <= Track.C_STRAIGHT_END)
    {
      return position.x < Track.C_RADIUS ? position.z >= 0.0f : position.z <= 0.0f;
    }
    // the angle round the bend's centre from the back straight's side
    float angle = Mathf.Atan2(Mathf.Abs(position.z) - Track.C_STRAIGHT_END, position.x - Track.C_RADIUS) * Mathf.Rad2Deg;
    return position.z > 0.0f ? angle >= 135.0f : angle <= 45.0f;
  }

  [Fact]
  public void TheClosestNodeAndARoadFollowingTheMapsLinksRoundTheLoopFromThePool()
  {
    StartRace();
    Run("wait 0.1");
    CEIPathfindingManager manager = Singleton<CEIPathfindingManager>.Instance;

    // the pole's closest node is the one 10 m behind the line; among the nodes up to 10 (the bound
    // a respawned car gives, the node it was heading for), the line's
    Assert.Equal(new Vector3(0.0f, 0.0f, -10.0f), manager.GetClosestNode(Track.s_grid[0], 0).position);
    CEIPathfindingNode bounded = manager.GetClosestNode(Track.s_grid[0], 0, 10);
    Assert.Equal(0, bounded.id);
    Assert.Equal(Vector3.zero, bounded.position);

    // each of the three opponents holds a road of ten nodes out of the pool of 100
    Assert.Equal(70, FreeNodes(manager));
    CEAstarNodeSimple[] road = new CEAstarNodeSimple[4];
    int last = manager.GetClosestNode(new Vector3(0.0f, 0.0f, -20.0f), 0).id;
    Assert.True(manager.RequestPathSimple(last, road));
    Assert.Equal(66, FreeNodes(manager));
    Assert.Equal(new[] { -20.0f, -10.0f, 0.0f, 10.0f }, road.Select(node => node.position.z));
    Assert.All(road, node => Assert.Equal(0.0f, node.position.x));
    Assert.Equal(new[] { last, last + 1, 0, 1 }, road.Select(node => node.pathfindingNodeID));
    Assert.All(road, node => Assert.Equal(8.0f, node.allowedDistance));

    // a new road in the same buffer takes no more nodes: into the first bend, narrower
    CEAstarNodeSimple first = road[0];
    Assert.True(manager.RequestPathSimple(2, road));
    Assert.Equal(66, FreeNodes(manager));
    Assert.Same(first, road[0]);
    Assert.Equal(new[] { 2, 3, 4, 5 }, road.Select(node => node.pathfindingNodeID));
    Assert.Equal(20.0f, road[0].position.z);
    Assert.InRange((road[1].position - new Vector3(0.0f, 0.0f, Track.C_STRAIGHT_END)).magnitude, 0.0f, 0.01f);
    Assert.Equal(6.0f, road[1].allowedDistance);

    // on a map that does not loop, a road past its last node stays on that node
    EngineHost.SetField(EngineHost.GetField(manager, "m_map"), "m_isLooping", false);
    Assert.True(manager.RequestPathSimple(last, road));
    Assert.Equal(new[] { last, last + 1, last + 1, last + 1 }, road.Select(node => node.pathfindingNodeID));
    AssertNoException();
  }

  [Fact]
  public void OpponentsLeaveTheGridAtTheGoFollowTheRoadLapAfterLapAndBrakeIntoTheTurns()
  {
    StartRace();
    CEVehicle[] opponents = Opponents();
    Assert.Equal(3, opponents.Length);
    Run("wait 2");
    for (int i = 0; i < opponents.Length; i++)
    {
      Assert.InRange((opponents[i].GetPosition() - Track.s_grid[i]).magnitude, 0.0f, 0.2f);
    }
    Run("wait 1.5");
    for (int i = 0; i < opponents.Length; i++)
    {
      Assert.True(opponents[i].GetPosition().z > Track.s_grid[i].z + 2.0f, "leaves its slot");
    }

    // both turn strategies race; each brakes going into the turns
    bool[] finished = (bool[])EngineHost.GetField(Singleton<CETrackManager>.Instance, "m_hasFinished");
    HashSet<CEAIVehicleController.TurnStrategy> braked = new HashSet<CEAIVehicleController.TurnStrategy>();
    for (float time = 0.0f; time < 60.0f && finished.Take(opponents.Length).Contains(false); time += 0.1f)
    {
      Run("wait 0.1");
      foreach (CEVehicle opponent in opponents)
      {
        if (opponent.m_currentLap < 2 && opponent.GetBehaviour().CarCommand.isBraking && Speed(opponent) > 20.0f && IntoATurn(opponent.GetPosition()))
        {
          braked.Add((CEAIVehicleController.TurnStrategy)EngineHost.GetField(Ai(opponent), "m_turnStrategy"));
        }
      }
    }
    Assert.Equal(new[] { CEAIVehicleController.TurnStrategy.DRIFT, CEAIVehicleController.TurnStrategy.BRAKE_THEN_TURN }, braked.OrderBy(strategy => strategy));
    string show = Run("show");
    foreach (CEVehicle opponent in opponents)
    {
      Assert.Matches(@"\n  place \d: " + opponent.name.Replace("(Clone)", string.Empty) + @" at -?\d+ -?\d+: laps 2/2, checkpoint 0, -?\d+ km/h, finished\n", show);
    }
    AssertNoException();
  }

  [Fact]
  public void AnOpponentSteersRoundACarStoppedAheadOnTheRoad()
  {
    StartRace(0, () =>
    {
      Singleton<CEGameManager>.Instance.GetLevelInfo(1).opponents = new[] { new CEGameManager.OpponentInfo { opponentCarInfoIndex = 0 }, new CEGameManager.OpponentInfo { opponentCarInfoIndex = 1 }, new CEGameManager.OpponentInfo { opponentCarInfoIndex = 2 } };
      FirstAICarDrivenBy(typeof(Idle));
    });

    // the car of the pole, stopped 30 m further on, right in front of the third one
    CEVehicle parked = Opponents()[0];
    CEVehicle behind = Opponents()[2];
    Vector3 stopped = new Vector3(Track.s_grid[2].x, 0.0f, 20.0f);
    parked.transform.position = stopped;
    Run("wait 7.5");
    Assert.True(behind.GetPosition().z > stopped.z + 5.0f, "past it");
    Assert.InRange((parked.GetPosition() - stopped).magnitude, 0.0f, 0.5f);
    AssertNoException();
  }

  /// <summary>
  /// Level 1 with one opponent, the first AI car, at 100 km/h.
  /// </summary>
  static void OneSlowOpponent()
  {
    CEGameManager.LevelInfo level = Singleton<CEGameManager>.Instance.GetLevelInfo(1);
    level.opponents = new[] { new CEGameManager.OpponentInfo { opponentCarInfoIndex = 0 } };
    level.AICharacs = new[] { 100.0f, 1.0f };
  }

  [Fact]
  public void AnOpponentFarBehindThePlayerIsSpedUpButNotOnItsLastLapAndOneFarAheadIsSlowed()
  {
    StartRace(0, OneSlowOpponent);
    CEVehicle opponent = Opponents()[0];
    CEAIVehicleController ai = Ai(opponent);
    Run("wait 2.5");

    // the player drives past it: from m_minDistanceForBonus behind, it goes faster than its top
    // speed
    DriveUntil(() => Speed(opponent) * 3.6f > 105.0f, 20.0f);
    Assert.Equal(1, Player().m_currentRacePosition);
    Assert.True((Player().GetPosition() - opponent.GetPosition()).magnitude > ai.m_minDistanceForBonus);
    Assert.Equal(ai.m_lateSpeedBonusPct, opponent.GetBehaviour().m_lateSpeedBonus);

    // after a lap the player stops steering and leaves the road; once the opponent is ahead by
    // m_minDistanceForMalus, it is slowed to m_earlySpeedBonusPct of its top speed
    DriveUntil(() => Player().m_currentLap == 1, 20.0f);
    for (int i = 0; i < 300 && opponent.GetBehaviour().m_lateSpeedBonus != ai.m_earlySpeedBonusPct; i++)
    {
      Run("wait 0.1");
    }
    Assert.Equal(1, opponent.m_currentRacePosition);
    Assert.Equal(ai.m_earlySpeedBonusPct, opponent.GetBehaviour().m_lateSpeedBonus);
    Run("wait 1");
    Assert.InRange(Speed(opponent) * 3.6f, 80.0f, 91.0f);
    AssertNoException();

    // a one-lap race: far behind on its last lap, it gets no more than its top speed
    StartRace(0, () =>
    {
      OneSlowOpponent();
      OneLap();
    });
    opponent = Opponents()[0];
    Run("wait 2.5");
    DriveUntil(() => Player().m_currentRacePosition == 1 && (Player().GetPosition() - opponent.GetPosition()).magnitude > 2.0f * Ai(opponent).m_minDistanceForBonus, 20.0f);
    Run("wait 0.5");
    Assert.Equal(1.0f, opponent.GetBehaviour().m_lateSpeedBonus);
    Assert.InRange(Speed(opponent) * 3.6f, 90.0f, 100.5f);
    AssertNoException();
  }

  [Fact]
  public void AnOpponentStuckForItsImmobileTimeComesBackOnTheRoadAndGoesOn()
  {
    StartRace(0, OneSlowOpponent);
    CEVehicle opponent = Opponents()[0];
    GameObject wall = new GameObject("Wall");
    wall.transform.position = new Vector3(0.0f, 1.0f, 20.0f);
    BoxCollider box = wall.AddComponent<BoxCollider>();
    box.size = new Vector3(Track.C_ROAD_WIDTH, 2.0f, 1.0f);

    // a wall across the road: against it, the opponent is still there a second and a half later,
    // and comes back within its two seconds of standing still
    Run("wait 2.5");
    for (int i = 0; i < 100 && (Speed(opponent) > 1.0f || opponent.GetPosition().z < 10.0f); i++)
    {
      Run("wait 0.1");
    }
    Vector3 stuck = opponent.GetPosition();
    Assert.InRange(stuck.z, 15.0f, 20.0f);
    Run("wait 1.5");
    Assert.InRange((opponent.GetPosition() - stuck).magnitude, 0.0f, 0.5f);

    // back at the last checkpoint it reached, past the wall, facing the next; it drives on
    Vector3[] checkpoints = Track.Checkpoints();
    for (int i = 0; i < 20 && (opponent.GetPosition() - stuck).magnitude < 1.0f; i++)
    {
      Run("wait 0.1");
    }
    Assert.InRange((opponent.GetPosition() - checkpoints[0]).magnitude, 0.0f, 0.1f);
    Assert.True(Vector3.Dot(opponent.GetForwardDirection(), (checkpoints[1] - checkpoints[0]).normalized) > 0.999f, "faces the next");
    // its road starts again from the node closest to it: it aims two nodes past the next one
    Assert.InRange((opponent.GetComponent<CEPathfindingComponent>().GetCurrentTargetPosition() - opponent.GetPosition()).magnitude, 25.0f, 35.0f);
    Run("wait 6");
    Assert.True(opponent.m_currentCheckpoint.id >= 2, "drives on");
    AssertNoException();
  }

  [Fact]
  public void ThePlayerFinishesFirstAheadOfSlowOpponentsAndLastAfterWaitingForThemAndTheResultsTellThePlace()
  {
    // opponents at 100 km/h: the player drives its two laps first
    StartRace(0, () => Singleton<CEGameManager>.Instance.GetLevelInfo(1).AICharacs = new[] { 100.0f, 1.0f });
    Assert.Contains("\n  place 4: RaycastCar (player) at 3 -28: laps 0/2, ", Run("show"));
    Run("wait 2.5");
    DriveUntil(() => Player().m_currentLap == 2, 60.0f);
    Run("wait 0.1");
    Assert.Matches(@"\n  place 1: RaycastCar \(player\) at -?\d+ -?\d+: laps 2/2, checkpoint 0, -?\d+ km/h, finished\n  place 2: OpponentCar\d at -?\d+ -?\d+: laps 1/2, ", Run("show"));
    Assert.Equal(1, Results().carPosition);
    Assert.Equal(4, Results().carsTotalNumber);

    // after a lap, on the back straight, the player holds the brake until the three opponents
    // have done their two laps, then drives on to the line
    StartRace();
    Run("wait 2.5");
    DriveUntil(() => Player().m_currentLap == 1, 40.0f);
    DriveUntil(() => Player().m_currentCheckpoint.id == 8, 20.0f);
    Assert.InRange(Player().GetPosition().z, -Track.C_STRAIGHT_END, Track.C_STRAIGHT_END);
    bool[] finished = (bool[])EngineHost.GetField(Singleton<CETrackManager>.Instance, "m_hasFinished");
    EngineHost.SetTouch(0, new Vector2(700.0f, 100.0f));
    for (int i = 0; i < 900 && finished.Take(3).Contains(false); i++)
    {
      Run("wait 0.1");
    }
    EngineHost.ReleaseTouch(0);
    DriveUntil(() => Player().m_currentLap == 2, 60.0f);
    Run("wait 0.1");
    Assert.Contains(", finished\n  place 4: RaycastCar (player) at ", Run("show"));
    Assert.Equal(4, Results().carPosition);
    Assert.Equal(4, Results().carsTotalNumber);
    AssertNoException();
  }
}
