/*
 * Passes the mesh's visibility to the parent collectible, so only visible ones are spun.
 */
using UnityEngine;

public class CECollectibleMesh : MonoBehaviour
{
	[SerializeField]
	private CECollectible m_parentCollectible;

	void OnDestroy()
	{
		m_parentCollectible = null;
	}

	void OnBecameVisible()
	{
		m_parentCollectible.m_isVisible = true;
	}

	void OnBecameInvisible()
	{
		m_parentCollectible.m_isVisible = false;
	}
}
