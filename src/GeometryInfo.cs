using UnityEngine;

/// <summary>
/// Dimensions of a vehicle.
/// </summary>
[System.Serializable]
public class GeometryInfo
{
  /// <summary>
  /// Width, height and length of the vehicle.
  /// </summary>
  public Vector3 m_vehicleSize;
}
