using UnityEngine;

/// <summary>
/// Plane helpers.
/// </summary>
public static class PlaneUtils
{
  #region public methods

  /// <summary>
  /// The part of vector that lies in the plane of planeNormal through planePoint: vector less its
  /// component along the normal. As vector is a direction, the plane's point does not change it.
  /// </summary>
  public static Vector3 ProjectVectorOnPlane(Vector3 planeNormal, Vector3 planePoint, Vector3 vector)
  {
    return vector - planeNormal * (Vector3.Dot(vector, planeNormal) / Vector3.Dot(planeNormal, planeNormal));
  }

  #endregion
}
