using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// What the player sees of a race: the countdown or the race time, each vehicle's place, laps,
  /// checkpoint and speed, the HUD's buttons where a touch reaches them, the speed needle, and the
  /// panel shown over the race.
  /// </summary>
  public static class RaceScreen
  {
    /// <summary>
    /// "race: countdown S s" or "race: S s" (", paused" when time stands still), then one line a
    /// vehicle by place ("  place P: NAME[ (player)] at X Z: laps L/N, checkpoint C, S km/h[, wrong
    /// way][, finished][, skin S, pilot PILOT in S]", X and Z its position on the ground, its skin
    /// and its pilot's when it seats one), "hud: " the buttons on ("NAME[: text] at X Y[ grey|
    /// red][ pressed]"), "stick: X Y" while it is on, "speed needle: S of M km/h", and the panel on top with its
    /// controls; empty without a race.
    /// </summary>
    public static string Show()
    {
      CETrackManager trackManager = Singleton<CETrackManager>.Instance;
      if (trackManager == null || trackManager.m_vehicles == null)
      {
        return string.Empty;
      }

      StringBuilder text = new StringBuilder();
      float raceTime = Time.time - (float)EngineHost.GetField(trackManager, "m_goTime");
      text.Append("race: ").Append(raceTime < 0.0f ? "countdown " + Number(-raceTime, "F2") : Number(raceTime, "F2")).Append(" s");
      if (Time.timeScale == 0.0f)
      {
        text.Append(", paused");
      }
      text.AppendLine();

      int laps = (int)EngineHost.GetField(trackManager, "m_lapsToWin");
      bool[] finished = (bool[])EngineHost.GetField(trackManager, "m_hasFinished");
      foreach (int i in Enumerable.Range(0, trackManager.m_vehicles.Length).OrderBy(i => trackManager.m_vehicles[i].m_currentRacePosition))
      {
        CEVehicle vehicle = trackManager.m_vehicles[i];
        text.Append("  place ").Append(vehicle.m_currentRacePosition).Append(": ").Append(vehicle.name.Replace("(Clone)", string.Empty));
        if (vehicle == trackManager.GetPlayerCar())
        {
          text.Append(" (player)");
        }
        Vector3 position = vehicle.GetPosition();
        text.Append(" at ").Append(Number(position.x, "F0")).Append(' ').Append(Number(position.z, "F0"));
        text.Append(": laps ").Append(vehicle.m_currentLap).Append('/').Append(laps);
        text.Append(", checkpoint ").Append(vehicle.m_currentCheckpoint.id);
        text.Append(", ").Append(Number(vehicle.GetLocalVelocity().z * 3.6f, "F0")).Append(" km/h");
        if (vehicle.m_isInWrongWay)
        {
          text.Append(", wrong way");
        }
        if (finished[i])
        {
          text.Append(", finished");
        }
        CEPilot pilot = vehicle.GetComponentInChildren<CEPilot>();
        if (pilot != null)
        {
          text.Append(", skin ").Append(GarageScene.Skin(vehicle.GetComponent<CEMaterialLoader>()));
          text.Append(", pilot ").Append(pilot.name.Replace("(Clone)", string.Empty)).Append(" in ").Append(GarageScene.Skin(pilot.m_materialLoader));
        }
        text.AppendLine();
      }

      text.Append("hud: ").Append(string.Join(", ", HudButtons().Where(button => !RaceExtras.IsCameraButton(button)).Select(Describe))).AppendLine();
      AnalogicStick stick = Singleton<CEGameButtonsManager>.Instance.Stick;
      if (stick.gameObject.activeInHierarchy)
      {
        text.Append("stick: ").Append(Number(stick.m_stickPosition.x, "F2")).Append(' ').Append(Number(stick.m_stickPosition.y, "F2")).AppendLine();
      }
      CESpeedNeedle needle = Singleton<CESpeedNeedle>.Instance;
      text.Append("speed needle: ").Append(Number((float)EngineHost.GetField(needle, "m_displayedSpeed"), "F0"));
      text.Append(" of ").Append(Number((float)EngineHost.GetField(needle, "m_maxDisplayedSpeed"), "F0")).Append(" km/h");
      text.Append(RaceExtras.Show());

      UIPanelBase panel = UIPanelManager.instance != null ? UIPanelManager.instance.CurrentPanel : null;
      if (panel != null && panel.gameObject.activeInHierarchy)
      {
        text.AppendLine().Append("panel ").Append(panel.name.Replace("(Clone)", string.Empty));
        text.Append(Results.Show(panel));
        foreach (AutoSpriteControlBase control in panel.GetComponentsInChildren<AutoSpriteControlBase>().Where(control => !control.IsHidden()))
        {
          text.AppendLine().Append("  ").Append(control.name);
          if (!string.IsNullOrEmpty(control.Text))
          {
            text.Append(": ").Append(control.Text);
          }
        }
      }
      return text.ToString();
    }

    /// <summary>
    /// The HUD buttons on (their objects active and taking touches), in the inputs manager's order.
    /// </summary>
    public static IButton[] HudButtons()
    {
      IButton[] buttons = (IButton[])EngineHost.GetField(Singleton<InputsManager>.Instance, "m_buttons");
      return buttons.Where(button => button != null && button.gameObject.activeInHierarchy && button.IsEnabled()).ToArray();
    }

    /// <summary>
    /// Where the button's centre is on the screen.
    /// </summary>
    public static Vector3 ScreenPosition(IButton button)
    {
      return button.GetComponent<UIButton>().RenderCamera.WorldToScreenPoint(button.transform.position);
    }

    static string Describe(IButton button)
    {
      UIButton sprite = button.GetComponent<UIButton>();
      Vector3 position = ScreenPosition(button);
      StringBuilder text = new StringBuilder(button.name);
      if (!string.IsNullOrEmpty(sprite.Text))
      {
        text.Append(": ").Append(sprite.Text);
      }
      text.Append(" at ").Append(Number(position.x, "F0")).Append(' ').Append(Number(position.y, "F0"));
      if (sprite.color == Color.grey)
      {
        text.Append(" grey");
      }
      else if (sprite.color == Color.red)
      {
        text.Append(" red");
      }
      if (button.IsClicked())
      {
        text.Append(" pressed");
      }
      return text.ToString();
    }

    /// <summary>
    /// The value in that format, with no sign when it shows as zero.
    /// </summary>
    public static string Number(float value, string format)
    {
      string text = value.ToString(format, CultureInfo.InvariantCulture);
      return float.Parse(text, CultureInfo.InvariantCulture) == 0.0f ? text.TrimStart('-') : text;
    }
  }
}
