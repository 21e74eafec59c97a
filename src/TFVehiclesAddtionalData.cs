/*
 * Holds the common and last-vehicle pilot prefabs, clearing both on destroy.
 */
using UnityEngine;

public class TFVehiclesAddtionalData : CEIVehiclesAdditionalData {
	public GameObject m_pilotPrefab;
	public GameObject m_lastPilotPrefab;
	
	void OnDestroy()
	{
		m_pilotPrefab = null;
		m_lastPilotPrefab = null;
	}
	
	public override void InitializeComponent()
	{}
}
