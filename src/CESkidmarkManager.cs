/*
 * Hands out a fresh skidmark instance on each call, or null when no prefab is set or after
 * destruction clears it.
 */
using UnityEngine;

public class CESkidmarkManager : Singleton<CESkidmarkManager>
{
	public GameObject m_skidmarkPrefab;

	public override void InitializeComponent()
	{
	}

	void OnDestroy()
	{
		m_skidmarkPrefab = null;
	}

	public CESkidmark GetSkidmark()
	{
		if(m_skidmarkPrefab != null)
		{
			GameObject newSkidMarkInstance = Instantiate(m_skidmarkPrefab) as GameObject;
			return newSkidMarkInstance.GetComponent<CESkidmark>();
		}

		return null;
	}
}
