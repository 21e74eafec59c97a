using UnityEngine;

/// <summary>
/// Plays the game's interface and pickup sounds by index.
/// </summary>
public class CESoundManager : Singleton<CESoundManager>
{
  #region enums

  /// <summary>
  /// The sounds by name; each value is the sound's index.
  /// </summary>
  public enum Sounds
  {
    moneyGain,
    uiOpenPanel
  }

  /// <summary>
  /// Other names of the same sounds: money of an objective and total money.
  /// </summary>
  public enum eSound
  {
    MONEYGAINOBJAMOUNT = (int)Sounds.moneyGain,
    MONEYGAINTOTALAMOUNT = (int)Sounds.uiOpenPanel
  }

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  #endregion

  #region public methods

  /// <summary>
  /// Plays the sound of that index.
  /// </summary>
  public void PlaySound(int soundIdx)
  {
    throw new System.NotImplementedException("step 5");
  }

  /// <summary>
  /// Plays that sound.
  /// </summary>
  public void PlaySound(Sounds sound)
  {
    PlaySound((int)sound);
  }

  /// <summary>
  /// Plays that sound.
  /// </summary>
  public void PlaySound(eSound sound)
  {
    PlaySound((int)sound);
  }

  #endregion
}
