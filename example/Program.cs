using System;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// The start: does the engine's part for the game (its scenes and prefabs are built in code),
  /// then runs frames and takes the player's input as typed commands, one a line, until quit or
  /// the end of the input.
  /// </summary>
  public static class Program
  {
    public static int Main(string[] args)
    {
      Game.Boot(args.Length > 0 ? args[0] : Game.C_DEFAULT_GAME);

      string line;
      while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
      {
        string output = Commands.Execute(line);
        if (output == null)
        {
          break;
        }
        if (output.Length > 0)
        {
          Console.WriteLine(output);
        }
      }
      return 0;
    }
  }
}
