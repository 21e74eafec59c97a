using UnityEngine;

/// <summary>
/// The player's options and choices: difficulty, controls, sound, vibrations, and the vehicles
/// owned and selected.
/// </summary>
public class CEOptionsManager : Singleton<CEOptionsManager>
{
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
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// The AI acceleration multiplier of that difficulty.
  /// </summary>
  public float GetDifficultyAccCoef(int difficulty)
  {
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// The AI top speed multiplier of that difficulty.
  /// </summary>
  public float GetDifficultyMaxSpeedCoef(int difficulty)
  {
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// The money multiplier of the chosen difficulty.
  /// </summary>
  public float GetMoneyCoefCurrentDifficulty()
  {
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// The tilt sensitivity.
  /// </summary>
  public float GetGyroSensibility()
  {
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// The chosen controls: 0 tilt, 1 stick, 2 two buttons, 3 and 4 tilt with buttons.
  /// </summary>
  public static int GetInputType()
  {
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// Whether the sound is off.
  /// </summary>
  public static bool IsSoundMute()
  {
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// Whether the device vibrates on shocks.
  /// </summary>
  public static bool IsUsingVibrations()
  {
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// The index of the selected vehicle.
  /// </summary>
  public static int GetSelectedVehicle()
  {
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// Selects the vehicle of that index.
  /// </summary>
  public static void SetSelectedVehicle(int vehicleIdx)
  {
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// Whether the player owns the vehicle of that index.
  /// </summary>
  public static bool IsVehicleAvailable(int vehicleIdx)
  {
    throw new System.NotImplementedException("step 2");
  }

  /// <summary>
  /// Gives the player the vehicle of that index.
  /// </summary>
  public static void SetCarAvailable(int vehicleIdx)
  {
    throw new System.NotImplementedException("step 2");
  }

  #endregion
}
