/*
 * A pool of particle systems made from one prefab. Fill creates GetSize() instances and adds each
 * one's ParticleSystem to the base pool's available list.
 */
using UnityEngine;

public class CEParticleSystemPool : TObjectPool<ParticleSystem>
{
	private GameObject m_particleSystemPrefab;

	public CEParticleSystemPool(int size, GameObject prefab) : base(size)
	{
		m_particleSystemPrefab = prefab;
		SetSize(size);
	}

	protected override void Fill()
	{
		for(int i = 0; i < GetSize(); ++i)
		{
			GameObject newParticleSystem = Object.Instantiate(m_particleSystemPrefab) as GameObject;
			m_availableObjects.Add(newParticleSystem.GetComponent<ParticleSystem>());
		}
	}

	public override void Release(object entry)
	{
		base.Release(entry);
	}

	public void Destroy()
	{
		m_availableObjects.Clear();
		m_availableObjects = null;
	}
}
