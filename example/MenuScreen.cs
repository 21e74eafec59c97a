using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// What the player sees of the menu and where a touch lands on it: the panel on top (the last
  /// shown panel of the panel manager), its controls, and the controls outside the panels (the
  /// turbo button).
  /// </summary>
  public static class MenuScreen
  {
    /// <summary>
    /// The panel on top, the panels it covers, its visible controls ("NAME: text [state N]"), one
    /// line per level button, then the money and turbo texts and what is heard; empty without a
    /// menu.
    /// </summary>
    public static string Show()
    {
      CEMenuManager menuManager = Singleton<CEMenuManager>.Instance;
      if (menuManager == null)
      {
        return string.Empty;
      }

      StringBuilder text = new StringBuilder();
      List<UIPanelBase> panels = ShownPanels();
      if (panels.Count > 0)
      {
        UIPanelBase top = panels[panels.Count - 1];
        text.Append("panel ").Append(Name(top));
        if (panels.Count > 1)
        {
          text.Append(" over ").Append(string.Join(", ", panels.Take(panels.Count - 1).Select(Name)));
        }
        text.AppendLine();
        AppendControls(text, top.transform);
        text.Append(GarageScene.Show(top));
      }

      SpriteText money = (SpriteText)EngineHost.GetField(menuManager, "m_moneyText");
      UIButton turbo = (UIButton)EngineHost.GetField(menuManager, "m_buyItemButton");
      text.Append("money: ").Append(money.Text).Append(", turbo: ").Append(turbo.Text).AppendLine();
      text.Append("heard: ").Append(Heard());
      return text.ToString();
    }

    /// <summary>
    /// The visible control of that name, or showing that text (a level button shows its number),
    /// on the top panel or outside the panels; null when none.
    /// </summary>
    public static AutoSpriteControlBase FindControl(string name)
    {
      List<UIPanelBase> panels = ShownPanels();
      List<AutoSpriteControlBase> reachable = new List<AutoSpriteControlBase>();
      if (panels.Count > 0)
      {
        reachable.AddRange(panels[panels.Count - 1].GetComponentsInChildren<AutoSpriteControlBase>());
      }
      reachable.AddRange(Object.FindObjectsOfType<AutoSpriteControlBase>().Where(control => !IsInPanel(control.transform)));
      return reachable.FirstOrDefault(control => IsVisible(control) && PromoScreen.InView(control) && (control.name == name || control.Text == name || PromoScreen.Label(control) == name));
    }

    /// <summary>
    /// The active panels of the panel manager, in its order.
    /// </summary>
    static List<UIPanelBase> ShownPanels()
    {
      List<UIPanelBase> panels = new List<UIPanelBase>();
      UIPanelManager manager = UIPanelManager.instance;
      if (manager == null)
      {
        return panels;
      }
      foreach (Transform child in manager.transform)
      {
        UIPanelBase panel = child.GetComponent<UIPanelBase>();
        if (panel != null && child.gameObject.activeInHierarchy)
        {
          panels.Add(panel);
        }
      }
      return panels;
    }

    static void AppendControls(StringBuilder text, Transform parent)
    {
      foreach (Transform child in parent)
      {
        if (!child.gameObject.activeInHierarchy)
        {
          continue;
        }
        CELevelButton levelButton = child.GetComponent<CELevelButton>();
        if (levelButton != null)
        {
          text.AppendLine(LevelLine(levelButton));
          continue;
        }
        if (PromoScreen.Append(text, child))
        {
          continue;
        }
        AutoSpriteControlBase control = child.GetComponent<AutoSpriteControlBase>();
        if (control != null && IsVisible(control))
        {
          text.Append("  ").Append(control.name);
          if (!string.IsNullOrEmpty(control.Text))
          {
            text.Append(": ").Append(control.Text);
          }
          UIStateToggleBtn toggle = control as UIStateToggleBtn;
          if (toggle != null)
          {
            text.Append(" [state ").Append(toggle.StateNum).Append(']');
          }
          text.AppendLine();
        }
        AppendControls(text, child);
      }
    }

    /// <summary>
    /// "  level N: COLOUR [state S]" then the visible parts: lock, completed, time, medals, plus.
    /// </summary>
    static string LevelLine(CELevelButton button)
    {
      SpriteText number = (SpriteText)EngineHost.GetField(button, "m_levelNumberText");
      UIStateToggleBtn background = (UIStateToggleBtn)EngineHost.GetField(button, "m_background");
      StringBuilder line = new StringBuilder("  level ");
      line.Append(number.Text).Append(": ").Append(ColorName(number.color)).Append(" [state ").Append(background.StateNum).Append(']');
      if (IsVisible((UIButton)EngineHost.GetField(button, "m_lockedIcon")))
      {
        line.Append(" lock");
      }
      if (IsVisible((UIButton)EngineHost.GetField(button, "m_completedIcon")))
      {
        line.Append(" completed");
      }
      SpriteText bestTime = (SpriteText)EngineHost.GetField(button, "m_bestTimeText");
      if (!bestTime.IsHidden())
      {
        line.Append(" time ").Append(bestTime.Text);
      }
      UIStateToggleBtn[] medals = (UIStateToggleBtn[])EngineHost.GetField(button, "m_completionLevels");
      line.Append(" medals ").Append(string.Join(" ", medals.Select(medal => medal.StateNum)));
      line.Append(" plus ").Append(((UIStateToggleBtn)EngineHost.GetField(button, "m_gamePlusCompletion")).StateNum);
      return line.ToString();
    }

    static bool IsInPanel(Transform t)
    {
      for (; t != null; t = t.parent)
      {
        if (t.GetComponent<UIPanelBase>() != null)
        {
          return true;
        }
      }
      return false;
    }

    static bool IsVisible(SpriteRoot sprite)
    {
      return sprite.gameObject.activeInHierarchy && !sprite.IsHidden();
    }

    static string Name(UIPanelBase panel)
    {
      return panel.name.Replace("(Clone)", string.Empty);
    }

    static string ColorName(Color color)
    {
      if (color == Color.white)
      {
        return "white";
      }
      if (color == CEMenuManager.C_GREY)
      {
        return "grey";
      }
      return color.ToString();
    }

    /// <summary>
    /// The clips playing, nothing when the listener's volume is 0.
    /// </summary>
    static string Heard()
    {
      string[] clips = Object.FindObjectsOfType<AudioSource>().Where(source => source.isPlaying).Select(source => source.clip.name).ToArray();
      if (AudioListener.volume <= 0.0f || clips.Length == 0)
      {
        return "nothing";
      }
      return string.Join(", ", clips);
    }
  }
}
