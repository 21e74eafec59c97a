using System;
using UnityEngine;

namespace Example
{
  /// <summary>
  /// The home scene's promo parts, on the home panel: the autopromo button and its money badge
  /// (CEAutoPromoManager), the strip of promo icons the finger drags (CEAutopromoCarousel with its
  /// PanelDraggingManager, the money bar and the icon prefab) and the fixed promo buttons
  /// (CEFixedAutopromo); the menu camera the drags are seen through; and the bundled promo XML and
  /// pictures as Resources.
  /// </summary>
  public static class PromoScene
  {
    /// <summary>
    /// Where the bundled promo XML and pictures are (CEAutoPromoManager.m_texturesPath).
    /// </summary>
    public const string C_PROMO_PATH = "Promo/";

    /// <summary>
    /// The bundled promo: three made-up games, each with an Android store source (market 0) and
    /// some with sources the game skips (another OS or market).
    /// </summary>
    public const string C_BUNDLED_XML =
      "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
      "<Promo>\n" +
      "  <Game id=\"1\" name=\"Game A\">\n" +
      "    <Source os=\"Android\" market=\"0\" picture=\"gameA.png\" width=\"100\" height=\"100\" link=\"https://example.com/store/game-a\" money=\"1000\" />\n" +
      "    <Source os=\"iOS\" market=\"0\" picture=\"gameA.png\" width=\"100\" height=\"100\" link=\"https://example.com/apps/game-a\" money=\"1000\" />\n" +
      "  </Game>\n" +
      "  <Game id=\"2\" name=\"Game B\">\n" +
      "    <Source os=\"Android\" market=\"0\" picture=\"gameB.png\" width=\"100\" height=\"100\" link=\"https://example.com/store/game-b\" money=\"2000\" />\n" +
      "  </Game>\n" +
      "  <Game id=\"3\" name=\"Game C\">\n" +
      "    <Source os=\"Android\" market=\"2\" picture=\"gameC.png\" width=\"100\" height=\"100\" link=\"https://example.com/other-store/game-c\" money=\"3000\" />\n" +
      "    <Source os=\"Android\" market=\"0\" picture=\"gameC.png\" width=\"100\" height=\"100\" link=\"https://example.com/store/game-c\" money=\"3000\" />\n" +
      "  </Game>\n" +
      "</Promo>\n";

    /// <summary>
    /// The bundled pictures (the XML's picture names without extension).
    /// </summary>
    static readonly string[] s_pictures = { "gameA", "gameB", "gameC" };

    /// <summary>
    /// Builds the autopromo with m_loadFromInternet on, so that it downloads its promo from the
    /// promo server: on when the environment variable PROMO_DOWNLOAD is 1.
    /// </summary>
    public static bool LoadFromInternet = Environment.GetEnvironmentVariable("PROMO_DOWNLOAD") == "1";

    /// <summary>
    /// Builds the carousel infinite: three copies of the strip, which loops.
    /// </summary>
    public static bool InfiniteCarousel = true;

    public static void Create(UIPanel home)
    {
      string xmlPath = C_PROMO_PATH + CEAutoPromoManager.C_XML_NAME.Split('.')[0];
      if (Resources.Load(xmlPath) == null)
      {
        EngineHost.RegisterResource(xmlPath, new TextAsset(C_BUNDLED_XML));
        foreach (string picture in s_pictures)
        {
          EngineHost.RegisterResource(C_PROMO_PATH + picture, new Texture2D(100, 100) { name = picture });
        }
      }

      // An orthographic camera showing 100 pixels a unit at the default screen height.
      GameObject camera = Build.Object("MenuCamera");
      camera.tag = "MainCamera";
      camera.transform.position = new Vector3(0.0f, 0.0f, -10.0f);
      Build.Add<Camera>(camera, "orthographic", true, "orthographicSize", 2.4f);

      Transform t = home.transform;
      Build.Add<CEAutoPromoManager>(home.gameObject,
        "m_loadFromInternet", LoadFromInternet,
        "m_texturesPath", C_PROMO_PATH,
        "m_autopromoButton", Button("Autopromo", t, true, string.Empty),
        "m_moneyIcon", Button("AutopromoMoney", t, true, "+$"),
        "m_displayOnlyAutopromo", false);

      GameObject carousel = Build.Object("Carousel", t);
      carousel.transform.localPosition = new Vector3(0.0f, -1.5f, 0.0f);
      UIButton moneyBar = Button("MoneyBar", carousel.transform, false, string.Empty);
      Build.Add<PanelDraggingManager>(carousel);
      Build.Add<CEAutopromoCarousel>(carousel,
        "m_autopromoIconPrefab", IconPrefab(),
        "m_autopromoXmlPath", xmlPath,
        "m_autopromoImagesPath", C_PROMO_PATH,
        "m_carousel", carousel,
        "m_draggingPart", Build.Object("Strip", carousel.transform).transform,
        "m_panelRoot", home,
        "m_isInfinite", InfiniteCarousel,
        "m_moneyMessageBar", moneyBar);

      Transform fixedPromo = Build.Object("FixedPromo", t).transform;
      Build.Add<CEFixedAutopromo>(fixedPromo.gameObject, "m_autoPromoIcons", new[]
      {
        FixedIcon(fixedPromo, "1", "https://example.com/store/game-a", "https://example.com/play/game-a"),
        FixedIcon(fixedPromo, "2", "https://example.com/store/game-b", "https://example.com/play/game-b?from='home'"),
      });
    }

    /// <summary>
    /// The carousel icon: a button showing the game's picture, with its money badge, hidden until
    /// the game has been found not installed.
    /// </summary>
    static GameObject IconPrefab()
    {
      GameObject prefab = EngineHost.CreatePrefab("PromoIcon");
      Build.Add<UIButton>(prefab, "width", 3.0f, "height", 3.0f);
      UIButton money = Button("Money", prefab.transform, true, "$");
      money.transform.localPosition = new Vector3(1.0f, 1.0f, -0.1f);
      Build.Add<CEAutoPromoIcon>(prefab, "m_moneyIcon", money);
      return prefab;
    }

    static CEFixedAutopromo.AutoPromoIcon FixedIcon(Transform parent, string number, string androidLink, string webLink)
    {
      return Build.Data<CEFixedAutopromo.AutoPromoIcon>(
        "m_gameIcon", Button("Game" + number, parent, false, string.Empty),
        "m_androidLinkButton", Button("Android" + number, parent, false, string.Empty),
        "m_webLinkButton", Button("Web" + number, parent, false, string.Empty),
        "m_androidLink", androidLink,
        "m_webLink", webLink);
    }

    static UIButton Button(string name, Transform parent, bool hidden, string text)
    {
      return Build.Add<UIButton>(Build.Object(name, parent), "m_hidden", hidden, "m_text", text);
    }
  }
}
