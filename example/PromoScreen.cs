using System.Text;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// What the player sees of the promo on the home panel: the picture on the autopromo button, and
  /// of the carousel only the icons within its visible width, each showing its game's picture (told
  /// by the game's name) and maybe its money badge.
  /// </summary>
  public static class PromoScreen
  {
    /// <summary>
    /// Appends the line of a promo control ("  Autopromo [picture P]", "  carousel GAME [money]",
    /// nothing for a carousel icon out of view) and returns true; false for any other object.
    /// </summary>
    public static bool Append(StringBuilder text, Transform t)
    {
      CEAutoPromoIcon icon = t.GetComponent<CEAutoPromoIcon>();
      if (icon != null)
      {
        if (InView(icon.GetComponent<UIButton>()))
        {
          text.Append("  ").Append(Label(icon.GetComponent<UIButton>()));
          if (!icon.m_moneyIcon.IsHidden())
          {
            text.Append(" [money]");
          }
          text.AppendLine();
        }
        return true;
      }

      CEAutoPromoManager manager = Singleton<CEAutoPromoManager>.Instance;
      if (manager != null && (UIButton)EngineHost.GetField(manager, "m_autopromoButton") == t.GetComponent<UIButton>())
      {
        UIButton button = t.GetComponent<UIButton>();
        if (!button.IsHidden())
        {
          Texture2D picture = button.texture;
          text.Append("  ").Append(button.name).Append(" [picture ");
          text.Append(string.IsNullOrEmpty(picture.name) ? picture.width + "x" + picture.height : picture.name).AppendLine("]");
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// "carousel GAME" for a carousel icon, which the player tells by its game's picture; null for
    /// any other control.
    /// </summary>
    public static string Label(AutoSpriteControlBase control)
    {
      CEAutoPromoIcon icon = control.GetComponent<CEAutoPromoIcon>();
      return icon != null ? "carousel " + icon.m_promoInfo.gameName : null;
    }

    /// <summary>
    /// False for a part of a carousel icon lying out of the carousel's visible width, where no
    /// touch reaches it.
    /// </summary>
    public static bool InView(AutoSpriteControlBase control)
    {
      CEAutopromoCarousel carousel = Singleton<CEAutopromoCarousel>.Instance;
      Transform t = control.transform;
      while (t != null && t.GetComponent<CEAutoPromoIcon>() == null)
      {
        t = t.parent;
      }
      if (carousel == null || t == null)
      {
        return true;
      }
      float x = t.position.x - carousel.m_carousel.transform.position.x;
      return Mathf.Abs(x) < carousel.m_carouselVisibleWidth * 0.5f + t.GetComponent<UIButton>().width * 0.5f;
    }
  }
}
