/*
 * Stores pilot-gender flags per vehicle and the two pilot prefabs, clearing them on destroy.
 */
using UnityEngine;

public class TMVehiclesAddtionalData : CEIVehiclesAdditionalData {
	
	[SerializeField]
	private bool[] m_areOpponentsPilotsMale;
	[SerializeField]
	private bool[] m_arePlayablePilotsMale;
	public GameObject m_malePrefab;
	public GameObject m_femalePrefab;
	
	void OnDestroy()
	{
		m_areOpponentsPilotsMale = null;
		m_arePlayablePilotsMale = null;
		m_malePrefab = null;
		m_femalePrefab = null;
	}
	
	public override void InitializeComponent()
	{}
	
	/// <summary>
	/// isOpponent picks the table; an id outside it throws IndexOutOfRangeException.
	/// </summary>
	public bool IsPilotMale(int vehicleId, bool isOpponent)
	{
		if(isOpponent)
			return m_areOpponentsPilotsMale[vehicleId];
		else
			return m_arePlayablePilotsMale[vehicleId];
	}
}
