/*
 * Spawns a collectible at each configured position. Every frame it spins the visible, uncollected
 * ones by one shared angle. Once a collected one's effect has stopped, it returns the effect to
 * the pool and deactivates the collectible. InitializeComponent builds the pool and must run
 * before any pickup. LoadCollectiblePrefabs must run before the first Update, which walks the
 * array without a null check.
 */
using UnityEngine;

public class CECollectiblesManager : Singleton<CECollectiblesManager>
{
	[SerializeField]
	private Vector3[] m_collectiblePositions;
	private CECollectible[] m_collectibles;

	[SerializeField]
	private float m_rotationSpeed = 120.0f;
	private float m_currentRotationAngle = 0.0f;

	public GameObject m_collectibleFXPrefab;

	[System.NonSerialized]
	public Vector3 m_fxOffset;

	private CEParticleSystemPool m_particleSystemPool;
	private bool m_wereCollectiblesLoaded = false;

	public override void InitializeComponent()
	{
		m_particleSystemPool = new CEParticleSystemPool(40, m_collectibleFXPrefab);
		m_fxOffset = Vector3.up;
	}

	void OnDestroy()
	{
		if(m_collectibles != null)
		{
			System.Array.Clear(m_collectibles, 0, m_collectibles.Length);
			m_collectibles = null;
		}

		m_collectibleFXPrefab = null;
		m_collectiblePositions = null;
		m_particleSystemPool.Destroy();
		m_particleSystemPool = null;
	}

	void Update()
	{
		// All collectibles share one angle, so they turn in step; at 120 degrees per second, a
		// 0.02 s frame adds 2.4 degrees.
		m_currentRotationAngle += m_rotationSpeed * Time.smoothDeltaTime;
		Quaternion rotation = Quaternion.Euler(0, m_currentRotationAngle, 0);

		foreach(CECollectible collectible in m_collectibles)
		{
			if(!collectible.m_wasDeactivated)
			{
				if(!collectible.m_wasCollected)
				{
					if(collectible.m_isVisible)
					{
						collectible.m_meshTransform.localRotation = rotation;
					}
				}
				else
				{
					// Once the effect has finished (or none was left in the pool), it goes back to
					// the pool and the collectible is disabled. The deactivated flag stops any
					// further checks.
					if(collectible.m_collectedFX == null || !collectible.m_collectedFX.isPlaying)
					{
						if(collectible.m_collectedFX != null)
						{
							m_particleSystemPool.Release(collectible.m_collectedFX);
						}
						collectible.gameObject.SetActive(false);
						collectible.m_wasDeactivated = true;
					}
				}
			}
		}
	}

	public ParticleSystem GetCollectedFx()
	{
		return m_particleSystemPool.Allocate();
	}

	public void LoadCollectiblePrefabs()
	{
		m_wereCollectiblesLoaded = true;

		// Only the first name in the game manager's list is used, for every position.
		GameObject collectiblePrefab = Resources.Load(CEGameManager.Instance.m_collectiblePrefabNames[0]) as GameObject;

		m_collectibles = new CECollectible[m_collectiblePositions.Length];
		for(int i = 0; i < m_collectiblePositions.Length; ++i)
		{
			GameObject newCollectible = Instantiate(collectiblePrefab, m_collectiblePositions[i], Quaternion.identity) as GameObject;
			CECollectible newCollectibleComponent = newCollectible.GetComponent<CECollectible>();

			m_collectibles[i] = newCollectibleComponent;
		}
	}
}
