using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// The prefabs the race loads at its end, under the game manager's paths: the result popup (its
  /// top bar, its lines and its buttons) and the end-game screen; and what `show` prints of their
  /// lines.
  /// </summary>
  public static class Results
  {
    /// <summary>
    /// Registers, where missing, the result popup and the end-game screen at the game manager's
    /// m_pathToResultPopupPrefab and m_pathToResultEndGameScreenPrefab.
    /// </summary>
    public static void Register()
    {
      CEGameManager gameManager = Singleton<CEGameManager>.Instance;
      if (Resources.Load(gameManager.m_pathToResultPopupPrefab) == null)
      {
        EngineHost.RegisterResource(gameManager.m_pathToResultPopupPrefab, ResultPopupPrefab());
      }
      if (Resources.Load(gameManager.m_pathToResultEndGameScreenPrefab) == null)
      {
        EngineHost.RegisterResource(gameManager.m_pathToResultEndGameScreenPrefab, EndGameScreenPrefab());
      }
    }

    /// <summary>
    /// The popup's lines in the order of their indices: the result, the place, the three
    /// objectives (top 3, top 2, first), the award, the coins and the total.
    /// </summary>
    static GameObject ResultPopupPrefab()
    {
      GameObject prefab = EngineHost.CreatePrefab("ResultPopup");
      Transform t = prefab.transform;
      Build.Add<UIPanel>(prefab);
      GameObject[] lines =
      {
        TextLine("Result", t),
        TextLine("Place", t),
        PositionLine("Top3", "TOP 3", t),
        PositionLine("Top2", "TOP 2", t),
        PositionLine("First", "FIRST", t),
        TextLine("Award", t),
        TextLine("Coins", t),
        TextLine("Total", t),
      };
      Build.Add<CEResultPopup>(prefab,
        "m_timeBetweenLines", 0.5f,
        "m_resultLines", lines,
        "m_moneyText", Build.Add<SpriteText>(Build.Object("Money", t)),
        "m_nextButton", Build.Button("Next", t),
        "m_tryAgainButton", Build.Button("TryAgain", t),
        "m_levelsButton", Build.Button("Levels", t),
        "m_levelsLostButton", Build.Button("LevelsLost", t),
        "m_quitButton", Build.Button("Quit", t),
        "m_shopButton", Build.Button("Shop", t),
        "m_audioSource", Build.Add<AudioSource>(prefab, "playOnAwake", false),
        "m_levelCompletionSounds", new[] { Build.Clip("First", 0.5f), Build.Clip("Top2", 0.5f), Build.Clip("Top3", 0.5f) });
      return prefab;
    }

    static GameObject EndGameScreenPrefab()
    {
      GameObject prefab = EngineHost.CreatePrefab("EndGameScreen");
      Transform t = prefab.transform;
      Build.Add<UIPanel>(prefab);
      Build.Add<CEEndGameScreen>(prefab,
        "m_messageText", Build.Add<SpriteText>(Build.Object("Message", t)),
        "m_endGameMessage", "CONGRATULATIONS! EVERY LEVEL IS WON. THE LAST CAR IS YOURS: RACE THE LEVELS AGAIN WITH IT",
        "m_endGamePlusMessage", "CONGRATULATIONS! EVERY LEVEL IS WON WITH THE LAST CAR",
        "m_levelsButton", Build.Add<UIButton>(Build.Object("Levels", t), "m_text", "LEVELS"));
      return prefab;
    }

    static GameObject TextLine(string name, Transform parent)
    {
      GameObject line = Build.Object(name, parent);
      Build.Add<CEResultLineText>(line,
        "m_text", Build.Add<SpriteText>(Build.Object("Text", line.transform)),
        "m_secondText", Build.Add<SpriteText>(Build.Object("SecondText", line.transform)));
      return line;
    }

    static GameObject PositionLine(string name, string objective, Transform parent)
    {
      GameObject line = Build.Object(name, parent);
      Build.Add<CEResultLinePosition>(line,
        "m_objectiveText", Build.Add<SpriteText>(Build.Object("Objective", line.transform), "m_text", objective),
        "m_moneyText", Build.Add<SpriteText>(Build.Object("Money", line.transform)),
        "m_doneIcon", Build.Add<SpriteRoot>(Build.Object("done", line.transform)));
      return line;
    }

    /// <summary>
    /// One line for each shown part of the panel that is not a control: "  NAME: " its visible
    /// texts (without their colour tags) and the names of its visible icons; empty for a panel
    /// without such parts.
    /// </summary>
    public static string Show(UIPanelBase panel)
    {
      StringBuilder text = new StringBuilder();
      foreach (Transform child in panel.transform)
      {
        if (!child.gameObject.activeInHierarchy || child.GetComponent<AutoSpriteControlBase>() != null)
        {
          continue;
        }
        string[] texts = child.GetComponentsInChildren<SpriteText>().Where(part => !part.IsHidden() && part.Text != string.Empty).Select(part => Regex.Replace(part.Text, @"\[#[0-9A-Fa-f]{6}\]", string.Empty)).ToArray();
        string[] icons = child.GetComponentsInChildren<SpriteRoot>().Where(part => !(part is AutoSpriteControlBase) && !part.IsHidden()).Select(part => part.name).ToArray();
        if (texts.Length + icons.Length > 0)
        {
          text.AppendLine().Append("  ").Append(child.name).Append(": ").Append(string.Join(" ", texts.Concat(icons)));
        }
      }
      return text.ToString();
    }
  }
}
