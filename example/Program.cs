using System;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// The start: does the engine's part for the game named by the argument (one of Game.s_games,
  /// the car game when none is given; its scenes and prefabs are built in code), then runs frames
  /// and takes the player's input as typed commands, one a line, until quit or the end of the
  /// input.
  /// </summary>
  public static class Program
  {
    public static int Main(string[] args)
    {
      string game = args.Length > 0 ? args[0] : Game.C_DEFAULT_GAME;
      if (Array.IndexOf(Game.s_games, game) < 0)
      {
        Console.Error.WriteLine("no game " + game + " (" + string.Join(", ", Game.s_games) + ")");
        return 1;
      }
      Game.Boot(game);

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
