using UnityEngine;

/// <summary>
/// Base of the scripts that live once in a scene. Instance is found lazily among the live scene
/// scripts of type T or a subclass, and found again once the cached one has been destroyed.
/// </summary>
public abstract class Singleton<T> : FlashReadyMonoBehaviour where T : MonoBehaviour
{
  #region variables

  /// <summary>
  /// The last instance found or set; a destroyed one compares equal to null.
  /// </summary>
  private static T s_instance;

  #endregion

  #region properties

  /// <summary>
  /// The live instance of T, or null when the scene holds none. A subclass may set it to itself.
  /// </summary>
  public static T Instance
  {
    get
    {
      if (s_instance == null)
      {
        s_instance = Object.FindObjectOfType(typeof(T)) as T;
      }
      return s_instance;
    }
    protected set
    {
      s_instance = value;
    }
  }

  #endregion
}
