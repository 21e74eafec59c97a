/*
 * A singleton that returns the inspector-assigned starting positions array itself; after
 * destruction the array is cleared and set to null.
 */
using UnityEngine;

public class CEStartingPositionsContainer : Singleton<CEStartingPositionsContainer>
{
	[SerializeField]
	private CEStartingPosition[] m_startingPositions;

	public override void InitializeComponent()
	{
	}

	void OnDestroy()
	{
		if(m_startingPositions != null)
		{
			System.Array.Clear(m_startingPositions, 0, m_startingPositions.Length);
			m_startingPositions = null;
		}
	}

	public CEStartingPosition[] GetStartingPositions()
	{
		return m_startingPositions;
	}
}
