/*
 * Drives a rate-the-game popup and keeps its state in PlayerPrefs. OnDisplay binds the buttons.
 * Each click handler plays a click sound, asks CEMenuManager to hide the popup, sends an analytics
 * event and sets the canRate flag that CanDisplayRateGamePanel reads. Rating opens the store page
 * and clears the flag, declining also clears it, and rating later leaves it set.
 */
using UnityEngine;

public class CEGameRatingManager : Singleton<CEGameRatingManager>
{
  [SerializeField]
  private UIButton m_noRateButton;
  [SerializeField]
  private UIButton m_rateButton;
  [SerializeField]
  private UIButton m_rateLaterButton;

  public string m_ratingLinkGooglePlay = "https://play.google.com/store/apps/details?id=com.example.racinggame";

  public override void InitializeComponent()
  {
    
  }

  private void OnDestroy()
  {
    m_noRateButton    = null;
    m_rateButton      = null;
    m_rateLaterButton = null;
  }

  /// <summary>
  /// Must run before any button is pressed, since it binds all three click handlers. Only the
  /// no-rate button may be left unassigned; the other two are used without a null check.
  /// </summary>
  public void OnDisplay()
  {
    m_rateButton.SetValueChangedDelegate(OnRateGameClick);
    if (m_noRateButton != null)
    {
      m_noRateButton.SetValueChangedDelegate(OnNotRateGameClick);
    }
    m_rateLaterButton.SetValueChangedDelegate(OnRateGameLaterClick);

    Singleton<Analytics>.Instance.SendEvent("RatePopup", "Displayed", "", int.MinValue);
  }

  private void OnRateGameClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);

    Application.OpenURL(m_ratingLinkGooglePlay);
    SetCanDisplayRateGamePanel(false);

    Singleton<CEMenuManager>.Instance.HideRatePopup();
    Singleton<Analytics>.Instance.SendEvent("RatePopup", "rating", "", int.MinValue);
  }

  private void OnRateGameLaterClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);

    Singleton<CEMenuManager>.Instance.HideRatePopup();
    // Writes 1, so the popup may be offered again later.
    SetCanDisplayRateGamePanel(true);
    Singleton<Analytics>.Instance.SendEvent("RatePopup", "rateLater", "", int.MinValue);
  }

  private void OnNotRateGameClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);

    SetCanDisplayRateGamePanel(false);
    Singleton<CEMenuManager>.Instance.HideRatePopup();
    Singleton<Analytics>.Instance.SendEvent("RatePopup", "noRating", "", int.MinValue);
  }

  public void OnHide()
  {
    Destroy(gameObject, 10.0f); // wait for animation on close
  }

  public static string GetLastRateGameDate()
  {
    // Returns an empty string when no date has been stored yet.
    return PlayerPrefs.GetString("rateDate", string.Empty);
  }

  public static void SetLastRateGameDate(string date)
  {
    PlayerPrefs.SetString("rateDate", date);
    PlayerPrefs.Save();
  }

  public static bool CanDisplayRateGamePanel()
  {
    // Defaults to 1, so the panel may show until a click writes 0.
    return PlayerPrefs.GetInt("canRate", 1) == 1;
  }

  public static void SetCanDisplayRateGamePanel(bool canDisplay)
  {
    PlayerPrefs.SetInt("canRate", canDisplay ? 1 : 0);
    PlayerPrefs.Save();
  }

}
