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

// The utilities' namespace, which CEMotoBehaviourRaycast names; they stand in the global one, where
// the other vehicle behaviours use them without it.
namespace CE.Utils
{
}
