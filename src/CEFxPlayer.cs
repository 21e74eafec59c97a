/*
 * Starts the attached particle system only when the quality setting is at least
 * m_minQualityToPlay, which is MEDIUM by default.
 */
using UnityEngine;

public class CEFxPlayer : MonoBehaviour 
{
	public CEQualityManager.QualityType m_minQualityToPlay = CEQualityManager.QualityType.MEDIUM;

	void Start () 
	{
		if(CEQualityManager.GetQualitySettings() >= (int)m_minQualityToPlay)
		{
			GetComponent<ParticleSystem>().Play();
		}
	}
}
