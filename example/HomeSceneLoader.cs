using UnityEngine;

namespace Example
{
  /// <summary>
  /// Scene 0's script that goes on to the home scene once the persistent managers exist.
  /// </summary>
  public class HomeSceneLoader : MonoBehaviour
  {
    void Start()
    {
      Singleton<CESceneManager>.Instance.LoadHomeScene(CEMenuManager.Panels.HOME);
    }
  }
}
