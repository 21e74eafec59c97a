/// <summary>
/// Unit conversions for vehicles and race times.
/// </summary>
public static class CEVehicleUTils
{
  #region public methods

  /// <summary>
  /// Converts a speed in km/h to m/s.
  /// </summary>
  public static float ConvertKmphToMeterPerSecond(float speedInKmph)
  {
    return speedInKmph / 3.6f;
  }

  /// <summary>
  /// Formats a race time given in milliseconds as minutes, seconds and hundredths: 83456 gives
  /// "1:23.45".
  /// </summary>
  public static string SecondsToTime(int timeInMilliseconds)
  {
    int hundredths = timeInMilliseconds / 10;
    return (hundredths / 6000) + ":" + (hundredths / 100 % 60).ToString("00") + "." + (hundredths % 100).ToString("00");
  }

  #endregion
}
