/*
 * Drives the promo scene through Run commands and checks the shown text and EngineHost.Log. It
 * covers the bundled promo paying once and alternating with the ad banner across starts, a promo
 * downloaded from a local PromoServer reached through HTTP_PROXY, a retry after a failed download,
 * the carousel's dragging, looping and payouts, and the fixed buttons' links. PromoScene's flags
 * are static and HTTP_PROXY is process-wide, so the constructor and Dispose reset both to keep one
 * test from leaking into the next.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

public class PromoTests : GameTest
{
  /// <summary>
  /// Captured at construction so Dispose can put back whatever the tests overwrite.
  /// </summary>
  readonly string m_proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");

  public PromoTests()
  {
    // Each test starts offline with the three-copy carousel unless it changes this before Boot.
    PromoScene.LoadFromInternet = false;
    PromoScene.InfiniteCarousel = true;
  }

  public override void Dispose()
  {
    PromoScene.LoadFromInternet = false;
    PromoScene.InfiniteCarousel = true;
    Environment.SetEnvironmentVariable("HTTP_PROXY", m_proxy);
    base.Dispose();
  }

  /// <summary>
  /// Builds the promo to download through that server.
  /// </summary>
  static PromoServer Serve(PromoServer server)
  {
    // Must run before Boot so the scene downloads at start, with its requests sent to the server
    // on loopback.
    PromoScene.LoadFromInternet = true;
    Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + server.Port);
    return server;
  }

  static string WaitForPromo()
  {
    // Polls up to 50 times at 0.1 s (about 5 s). The last show is returned either way, so a failed
    // wait surfaces in the caller's assertion text.
    for (int i = 0; i < 50 && !Run("show").Contains("  Autopromo [picture"); i++)
    {
      Run("wait 0.1");
    }
    return Run("show");
  }

  static float StripX()
  {
    // Drags move this strip, so its local x is the carousel's scroll position.
    return Singleton<CEAutopromoCarousel>.Instance.m_draggingPart.localPosition.x;
  }

  [Fact]
  public void TheBundledPromoPaysOnceAndEveryOtherStartShowsTheBanner()
  {
    Boot();
    Assert.Contains("  Autopromo [picture gameA]\n  AutopromoMoney: +1000\n", Run("show"));
    Run("click Autopromo");
    Assert.Contains("OpenURL: https://example.com/store/game-a", EngineHost.Log);
    Assert.Contains("Analytics: autopromo/clickMoney/Game A", EngineHost.Log);
    Assert.DoesNotContain("AutopromoMoney", Run("show"));
    // The money arrives between 2.9 and 3.1 s after the click, going from 0 to 1000. The second
    // click, logged as clickFree, pays nothing more.
    Run("wait 2.9");
    Assert.Contains("money: 0,", Run("show"));
    Run("wait 0.2");
    Assert.Contains("money: 1000,", Run("show"));
    Run("click Autopromo");
    Run("wait 3.1");
    Assert.Contains("Analytics: autopromo/clickFree/Game A", EngineHost.Log);
    Assert.Contains("money: 1000,", Run("show"));

    // On alternating starts the banner replaces the promo, and the promo comes back on the start
    // after.
    Boot();
    Assert.DoesNotContain("Autopromo", Run("show"));
    Assert.True(AdMob.IsBannerCreated);
    Boot();
    Assert.Contains("  Autopromo [picture gameA]\n", Run("show"));
    Assert.False(AdMob.IsBannerCreated);
  }

  [Fact]
  public void TheDownloadedPromoComesOnceADayIntoThePromoFolderAndShowsFromThere()
  {
    using (PromoServer server = Serve(new PromoServer()))
    {
      server.Xml = server.Xml.Replace("</Promo>", "<Game id=\"6\" name=\"Game F\"><Source os=\"Android\" market=\"0\" picture=\"../outside.png\" width=\"100\" height=\"100\" link=\"https://example.com/store/game-f\" money=\"5000\" /></Game></Promo>");
      Boot();
      Assert.Contains("  Autopromo [picture 100x100]\n  AutopromoMoney: +", WaitForPromo());
      string xml = "/autopromo/" + CEAutoPromoManager.C_XML_NAME;
      Assert.Equal(new[] { xml, "/autopromo/gameD.png", "/autopromo/gameE.png" }, server.Requests);
      string folder = Path.Combine(Application.persistentDataPath, "Promo");
      Assert.True(File.Exists(Path.Combine(folder, "gameD.png")) && File.Exists(Path.Combine(folder, "gameE.png")));
      Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "outside.png")));

      Boot();
      Assert.Contains("  Autopromo [picture 100x100]\n", WaitForPromo());
      // A second start on the same day adds no requests, so the count stays at 3.
      Assert.Equal(3, server.Requests.Length);

      // Once the stored date no longer matches, only the XML is fetched again, because both
      // pictures are already in the folder.
      CEAutoPromoManager.SetLastXmlDownloadedDate("the day before");
      Boot();
      Assert.Contains("  Autopromo [picture 100x100]\n", WaitForPromo());
      Assert.Equal(new[] { xml }, server.Requests.Skip(3));
    }
  }

  [Fact]
  public void AFailedDownloadIsTriedAgainAfter120Seconds()
  {
    int closedPort;
    // Disposing the server at once leaves a port with no listener, so the first download fails.
    using (PromoServer closed = new PromoServer())
    {
      closedPort = closed.Port;
    }
    using (PromoServer server = Serve(new PromoServer()))
    {
      Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + closedPort);
      Boot();
      // The proxy is switched to the live server only after Boot, so the retry is the first
      // request it sees. It gets none within 118 s, and WaitForPromo's 5 s covers the retry at 120
      // s.
      Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + server.Port);
      Run("wait 118");
      Assert.Empty(server.Requests);
      Assert.Contains("  Autopromo [picture 100x100]\n", WaitForPromo());
      Assert.Equal(3, server.Requests.Length);
    }
  }

  [Fact]
  public void TheCarouselDragsLoopsAndPaysOnceForEachGame()
  {
    Boot();
    Assert.Equal(9, Live<CEAutoPromoIcon>().Length);
    Assert.Contains("  MoneyBar: Install these games to win [#FFB000]5000     \n  carousel Game A [money]\n  carousel Game C [money]\n", Run("show"));
    Run("click carousel Game A");
    Run("click carousel Game C");
    Run("wait 3.1");
    Assert.Contains("Analytics: autopromo/clickMoney/Game A", EngineHost.Log);
    Assert.Contains("  MoneyBar: Install these games to win [#FFB000]5000     \n  carousel Game A\n  carousel Game C\n", Run("show"));
    // Clicking Game A and Game C brings the money to 10000. Game B adds 5000 more, for 15000, and
    // once all three have paid the MoneyBar is gone.
    Assert.Contains("money: 10000,", Run("show"));

    Run("drag -350");
    Assert.Contains("  carousel Game B [money]\n  carousel Game A\n", Run("show"));
    Run("click carousel Game A");
    Run("click carousel Game B");
    Run("wait 3.1");
    Assert.Contains("Analytics: autopromo/clickFree/Game A", EngineHost.Log);
    Assert.Contains("money: 15000,", Run("show"));
    Assert.DoesNotContain("MoneyBar", Run("show"));

    // 10 units right from 3.5 goes past 0: back by the width of one copy (10.5).
    Run("drag 1000");
    Assert.Equal(-4.0f, StripX(), 3);
  }

  [Fact]
  public void AOneCopyCarouselStopsAtItsEnds()
  {
    // A single copy cannot loop, so drags clamp the strip between 0 and -3.
    PromoScene.InfiniteCarousel = false;
    Boot();
    Assert.Equal(3, Live<CEAutoPromoIcon>().Length);
    Run("drag 500");
    Assert.Equal(0.0f, StripX(), 3);
    Assert.Contains("  carousel Game B [money]\n  carousel Game A [money]\n", Run("show"));
    Run("drag -10000");
    Assert.Equal(-3.0f, StripX(), 3);
    Assert.Contains("  carousel Game C [money]\n  carousel Game B [money]\n", Run("show"));
  }

  [Fact]
  public void FixedPromoButtonsOpenTheirLinksThroughThePage()
  {
    Boot();
    Run("click Game1");
    Run("click Web2");
    Run("click Android2");
    // Every link goes through ExternalEval window.open, and the quotes in Web2's link appear
    // escaped as \'.
    Assert.Equal(new[]
    {
      "ExternalEval: window.open('https://example.com/store/game-a','_blank')",
      "ExternalEval: window.open('https://example.com/play/game-b?from=\\'home\\'','_blank')",
      "ExternalEval: window.open('https://example.com/store/game-b','_blank')",
    }, EngineHost.Log.Where(line => line.StartsWith("ExternalEval")));
  }
}
