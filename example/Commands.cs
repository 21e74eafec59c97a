using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// The typed commands a player gives the running game.
  /// </summary>
  public static class Commands
  {
    /// <summary>
    /// Runs one command line and returns what it prints; null once the run must end.
    /// </summary>
    public static string Execute(string line)
    {
      string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
      if (words.Length == 0)
      {
        return string.Empty;
      }

      switch (words[0])
      {
        case "quit":
          return null;

        case "wait":
          EngineHost.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
          return string.Empty;

        case "show":
          return Show();

        case "click":
          return Click(string.Join(" ", words.Skip(1)));

        case "key":
          return Key(words.Length > 1 ? words[1] : string.Empty);

        case "drag":
          return Drag(float.Parse(words[1], CultureInfo.InvariantCulture));

        case "touch":
          return words.Length == 4 ? Touch(words[1], words[2], words[3]) : "usage: touch X Y SECONDS";

        case "tilt":
          return words.Length == 2 ? Tilt(words[1]) : "usage: tilt X";

        default:
          return "unknown command: " + words[0];
      }
    }

    /// <summary>
    /// The loaded scene and its live root objects with their scripts (" xN" after the name of N
    /// alike in a row).
    /// </summary>
    static string Show()
    {
      StringBuilder text = new StringBuilder();
      text.Append("scene ").Append(Application.loadedLevel).AppendLine();
      GameObject[] roots = EngineHost.SceneRoots.ToArray();
      for (int i = 0; i < roots.Length; i++)
      {
        int count = 1;
        while (i + 1 < roots.Length && roots[i + 1].name == roots[i].name && Scripts(roots[i + 1]) == Scripts(roots[i]))
        {
          count++;
          i++;
        }
        text.Append("  ").Append(roots[i].name).Append(count > 1 ? " x" + count : string.Empty).Append(": ").Append(Scripts(roots[i])).AppendLine();
      }
      text.Append(MenuScreen.Show());
      text.Append(RaceScreen.Show());
      return text.ToString().TrimEnd();
    }

    static string Scripts(GameObject go)
    {
      return string.Join(", ", go.GetComponents<MonoBehaviour>().Select(script => script.GetType().Name));
    }

    /// <summary>
    /// Presses the visible control of that name (or text) where a touch reaches it; what the press
    /// starts (transitions, a level load) goes on with the next frames.
    /// </summary>
    static string Click(string name)
    {
      AutoSpriteControlBase control = MenuScreen.FindControl(name);
      if (control == null)
      {
        return "no control: " + name;
      }
      control.Press();
      return string.Empty;
    }

    /// <summary>
    /// Holds a finger on that screen point (pixels from the bottom left) for that many seconds of
    /// frames, then lifts it, which the next frame sees.
    /// </summary>
    static string Touch(string x, string y, string seconds)
    {
      EngineHost.SetTouch(0, new Vector2(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture)));
      EngineHost.Run(float.Parse(seconds, CultureInfo.InvariantCulture));
      EngineHost.ReleaseTouch(0);
      EngineHost.Step();
      return string.Empty;
    }

    /// <summary>
    /// Tilts the device sideways: the accelerometer's x (1 is a quarter turn to the right), the
    /// device otherwise lying flat. Runs no frame.
    /// </summary>
    static string Tilt(string x)
    {
      EngineHost.SetAcceleration(new Vector3(float.Parse(x, CultureInfo.InvariantCulture), 0.0f, -1.0f));
      return string.Empty;
    }

    /// <summary>
    /// Holds the key for one frame.
    /// </summary>
    static string Key(string name)
    {
      KeyCode key;
      if (!Enum.TryParse(name, true, out key))
      {
        return "unknown key: " + name;
      }
      EngineHost.SetKey(key, true);
      EngineHost.Step();
      EngineHost.SetKey(key, false);
      return string.Empty;
    }

    /// <summary>
    /// Puts a finger on the middle of the screen, moves it that many pixels sideways (left when
    /// negative) over five frames, then lifts it.
    /// </summary>
    static string Drag(float pixels)
    {
      Vector2 start = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
      EngineHost.SetTouch(0, start);
      EngineHost.Step();
      for (int i = 1; i <= 5; i++)
      {
        EngineHost.SetTouch(0, start + Vector2.right * pixels * i / 5.0f);
        EngineHost.Step();
      }
      EngineHost.ReleaseTouch(0);
      EngineHost.Step();
      return string.Empty;
    }
  }
}
