using UnityEngine;

/// <summary>
/// Geometry helpers.
/// </summary>
public static class Utils
{
  #region public methods

  /// <summary>
  /// The angle in degrees, from -180 to 180, that turns from along to to around normal; positive
  /// when the turn is clockwise seen from the tip of normal (to the right of from for an up
  /// normal).
  /// </summary>
  public static float AngleSigned(Vector3 from, Vector3 to, Vector3 normal)
  {
    return Mathf.Atan2(Vector3.Dot(normal, Vector3.Cross(from, to)), Vector3.Dot(from, to)) * Mathf.Rad2Deg;
  }

  /// <summary>
  /// The distance of point from the line through start and end, seen from above (x and z only):
  /// positive when point lies to the left of the direction start to end, negative to the right.
  /// </summary>
  public static float GetLeftCoef2D(Vector3 start, Vector3 end, Vector3 point)
  {
    float dirX = end.x - start.x;
    float dirZ = end.z - start.z;
    float length = Mathf.Sqrt(dirX * dirX + dirZ * dirZ);
    if (length == 0.0f)
    {
      return 0.0f;
    }
    return (dirX * (point.z - start.z) - dirZ * (point.x - start.x)) / length;
  }

  #endregion
}
