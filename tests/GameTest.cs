using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the program does, on saves of its own that go with the test.
/// </summary>
public abstract class GameTest : IDisposable
{
  readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

  protected GameTest()
  {
    EngineHost.DataPath = m_dataPath;
  }

  /// <summary>
  /// Starts (or restarts) the program and runs its first frames.
  /// </summary>
  protected void Boot(string game = Game.C_DEFAULT_GAME)
  {
    Game.Boot(game);
    Run("wait 1");
  }

  /// <summary>
  /// A typed command, as the player gives it.
  /// </summary>
  protected static string Run(string command)
  {
    return Commands.Execute(command);
  }

  /// <summary>
  /// No script threw: the engine logs what a message or coroutine throws and goes on.
  /// </summary>
  protected static void AssertNoException()
  {
    Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("Exception:"));
  }

  /// <summary>
  /// The vehicle's speed along its forward.
  /// </summary>
  protected static float Speed(CEVehicle vehicle)
  {
    return vehicle.GetLocalVelocity().z;
  }

  /// <summary>
  /// The vehicle's heading in degrees, clockwise from +z seen from above.
  /// </summary>
  protected static float Heading(CEVehicle vehicle)
  {
    Vector3 forward = vehicle.GetForwardDirection();
    return Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
  }

  protected static T[] Live<T>() where T : Component
  {
    return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
  }

  public virtual void Dispose()
  {
    EngineHost.Reset();
    if (Directory.Exists(m_dataPath))
    {
      Directory.Delete(m_dataPath, true);
    }
  }
}
