using UnityEngine;

/// <summary>
/// The player's options and choices: difficulty, controls, sound, vibrations, and the vehicles
/// owned and selected.
/// </summary>
public class CEOptionsManager : Singleton<CEOptionsManager>
{
  #region consts

  /// <summary>
  /// Difficulty of a new save: 0 easy, 1 medium, 2 hard.
  /// </summary>
  public const int C_DEFAULT_DIFFICULTY = 0;

  /// <summary>
  /// Controls of a new save: tilt.
  /// </summary>
  public const int C_DEFAULT_INPUT_TYPE = 0;

  /// <summary>
  /// Tilt sensitivity of a new save.
  /// </summary>
  public const float C_DEFAULT_GYRO_SENSIBILITY = 1.0f;

  #endregion

  #region variables

  /// <summary>
  /// AI acceleration multiplier per difficulty (easy, medium, hard).
  /// </summary>
  [SerializeField]
  private float[] m_difficultyAccCoefs = new float[] { 0.9f, 1.0f, 1.1f };

  /// <summary>
  /// AI top speed multiplier per difficulty (easy, medium, hard).
  /// </summary>
  [SerializeField]
  private float[] m_difficultyMaxSpeedCoefs = new float[] { 0.9f, 1.0f, 1.1f };

  /// <summary>
  /// Race money multiplier per difficulty (easy, medium, hard).
  /// </summary>
  [SerializeField]
  private float[] m_difficultyMoneyCoefs = new float[] { 1.0f, 1.5f, 2.0f };

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  #endregion

  #region public methods

  /// <summary>
  /// The chosen difficulty.
  /// </summary>
  public static int GetDifficulty()
  {
    return PlayerPrefs.GetInt("Difficulty", C_DEFAULT_DIFFICULTY);
  }

  /// <summary>
  /// Chooses the difficulty: 0 easy, 1 medium, 2 hard.
  /// </summary>
  public static void SetDifficulty(int difficulty)
  {
    PlayerPrefs.SetInt("Difficulty", difficulty);
    PlayerPrefs.Save();
  }

  /// <summary>
  /// The AI acceleration multiplier of that difficulty.
  /// </summary>
  public float GetDifficultyAccCoef(int difficulty)
  {
    return m_difficultyAccCoefs[difficulty];
  }

  /// <summary>
  /// The AI top speed multiplier of that difficulty.
  /// </summary>
  public float GetDifficultyMaxSpeedCoef(int difficulty)
  {
    return m_difficultyMaxSpeedCoefs[difficulty];
  }

  /// <summary>
  /// The money multiplier of the chosen difficulty.
  /// </summary>
  public float GetMoneyCoefCurrentDifficulty()
  {
    return m_difficultyMoneyCoefs[GetDifficulty()];
  }

  /// <summary>
  /// The tilt sensitivity.
  /// </summary>
  public float GetGyroSensibility()
  {
    return PlayerPrefs.GetFloat("GyroSensibility", C_DEFAULT_GYRO_SENSIBILITY);
  }

  /// <summary>
  /// Sets the tilt sensitivity.
  /// </summary>
  public void SetGyroSensibility(float sensibility)
  {
    PlayerPrefs.SetFloat("GyroSensibility", sensibility);
    PlayerPrefs.Save();
  }

  /// <summary>
  /// The chosen controls: 0 tilt, 1 stick, 2 two buttons, 3 and 4 tilt with buttons.
  /// </summary>
  public static int GetInputType()
  {
    return PlayerPrefs.GetInt("InputType", C_DEFAULT_INPUT_TYPE);
  }

  /// <summary>
  /// Chooses the controls (see GetInputType).
  /// </summary>
  public static void SetInputType(int inputType)
  {
    PlayerPrefs.SetInt("InputType", inputType);
    PlayerPrefs.Save();
  }

  /// <summary>
  /// Whether the sound is off.
  /// </summary>
  public static bool IsSoundMute()
  {
    return PlayerPrefs.GetInt("SoundMute", 0) == 1;
  }

  /// <summary>
  /// Turns the sound off or on, at once and for the next starts.
  /// </summary>
  public static void SetSoundMute(bool isMute)
  {
    PlayerPrefs.SetInt("SoundMute", isMute ? 1 : 0);
    PlayerPrefs.Save();
    AudioListener.volume = isMute ? 0.0f : 1.0f;
  }

  /// <summary>
  /// Whether the device vibrates on shocks.
  /// </summary>
  public static bool IsUsingVibrations()
  {
    return PlayerPrefs.GetInt("Vibrations", 1) == 1;
  }

  /// <summary>
  /// Turns the vibrations on shocks on or off.
  /// </summary>
  public static void SetUsingVibrations(bool isUsingVibrations)
  {
    PlayerPrefs.SetInt("Vibrations", isUsingVibrations ? 1 : 0);
    PlayerPrefs.Save();
  }

  /// <summary>
  /// The index of the selected vehicle.
  /// </summary>
  public static int GetSelectedVehicle()
  {
    return PlayerPrefs.GetInt("SelectedVehicle", 0);
  }

  /// <summary>
  /// Selects the vehicle of that index.
  /// </summary>
  public static void SetSelectedVehicle(int vehicleIdx)
  {
    PlayerPrefs.SetInt("SelectedVehicle", vehicleIdx);
    PlayerPrefs.Save();
  }

  /// <summary>
  /// Whether the player owns the vehicle of that index; the first vehicle is owned from the start.
  /// </summary>
  public static bool IsVehicleAvailable(int vehicleIdx)
  {
    return PlayerPrefs.GetInt("VehicleAvailable-" + vehicleIdx, vehicleIdx == 0 ? 1 : 0) == 1;
  }

  /// <summary>
  /// Gives the player the vehicle of that index.
  /// </summary>
  public static void SetCarAvailable(int vehicleIdx)
  {
    PlayerPrefs.SetInt("VehicleAvailable-" + vehicleIdx, 1);
    PlayerPrefs.Save();
  }

  #endregion
}
