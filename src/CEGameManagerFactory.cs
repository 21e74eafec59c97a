using UnityEngine;

/// <summary>
/// Creates the GameManager prefab only when no CEGameManager instance exists and no object is found
/// by tag, or by name when the tag is empty.
/// </summary>
public class CEGameManagerFactory : FlashReadyMonoBehaviour
{
  #region variables

  /// <summary>
  /// GameManager prefab full path.
  /// </summary>
  [SerializeField]
  public string   m_gameManagerPath = "CarEngine/Prefabs/GameManager/GameManager";
  /// <summary>
  /// If the game manager object already exists, use this tag to get it.
  /// Otherwise, it will create it.
  /// Other option : if empty, the object will be found by its name.
  /// </summary>
  [SerializeField]
  private string  m_gameManagerTag = string.Empty;
  /// <summary>
  /// When the GameManager doesn't exist, it will be instantiated and take this name.
  /// </summary>
  [SerializeField]
  private string  m_gameManagerName = "GameManager";

  #endregion

  /// <summary>
  /// Create game manager if it doesn't exist.
  /// </summary>
  public override void InitializeComponent()
  {
    if (Singleton<CEGameManager>.Instance != null)
    {
      return; // Keep this object if it exists
    }

    GameObject gameManagerObject = null;

    if (string.IsNullOrEmpty(m_gameManagerTag))
    {
      gameManagerObject = GameObject.Find(m_gameManagerName);
    }
    else
    {
      gameManagerObject = GameObject.FindGameObjectWithTag(m_gameManagerTag);
    }

    if (gameManagerObject == null)
    {
      GameObject l_loadedPrefab = Resources.Load(m_gameManagerPath) as GameObject;
      GameObject l_instance = Instantiate(l_loadedPrefab) as GameObject;
      l_instance.name = l_loadedPrefab.name;
    }
  }

}
