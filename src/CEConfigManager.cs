using UnityEngine;

/**
 * This Manager persists across scenes, you will be able to access
 * its public objects from any scene.
 */
public class CEConfigManager : Singleton<CEConfigManager> 
{
	/**
	 * Initializer.
	 */
	public override void InitializeComponent()
	{

	}
}
