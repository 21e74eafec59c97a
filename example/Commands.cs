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

        default:
          return "unknown command: " + words[0];
      }
    }

    /// <summary>
    /// The loaded scene and its live root objects with their scripts.
    /// </summary>
    static string Show()
    {
      StringBuilder text = new StringBuilder();
      text.Append("scene ").Append(Application.loadedLevel).AppendLine();
      foreach (GameObject root in EngineHost.SceneRoots)
      {
        string scripts = string.Join(", ", root.GetComponents<MonoBehaviour>().Select(script => script.GetType().Name));
        text.Append("  ").Append(root.name).Append(": ").Append(scripts).AppendLine();
      }
      text.Append(MenuScreen.Show());
      return text.ToString().TrimEnd();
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
  }
}
