/*
 * Holds the track's checkpoints as an inspector-set array and, at initialisation, builds a
 * parallel array of cumulative distances along the path they form. Other code reads the
 * checkpoints and the looping flag through the accessors.
 */
using UnityEngine;
using System.Xml.Serialization;

public class CECheckpointsContainer : Singleton<CECheckpointsContainer>
{
	[System.Serializable]
	public class RunTimeCheckpoint
	{
		public Vector3 position;
		public int id;

		public RunTimeCheckpoint(int id, Vector3 position)
		{
			this.id = id;
			this.position = position;
		}
	}


	[SerializeField]
	private RunTimeCheckpoint[] m_checkpointsPosition;
	public float[] m_checkPointDistances;

	// We need to know if we're in a looping circuit (circuit) or in a single run race
	[SerializeField]
	private bool m_isTrackLooping = true;


	public override void InitializeComponent()
	{
		InitCheckPointDistances();
	}

	private void InitCheckPointDistances()
	{
		// Entry i is the summed straight-line length from checkpoint 0 to checkpoint i;
		// checkpoints at x = 0, 3 and 7 give 0, 3 and 7. At least one checkpoint is needed,
		// because index 0 is written directly. The segment from the last checkpoint back to the
		// first is not counted.
		m_checkPointDistances = new float[ (m_checkpointsPosition.Length) ];
		m_checkPointDistances[0] = 0.0f;

		Vector3 lastPosition = m_checkpointsPosition[0].position;
		Vector3 currentPosition = Vector3.zero;
		int count = m_checkPointDistances.Length;

		for(int i = 1; i < count; ++i)
		{
			currentPosition = m_checkpointsPosition[i].position;
			m_checkPointDistances[i] = m_checkPointDistances[i - 1] + (currentPosition - lastPosition).magnitude;
			lastPosition = currentPosition;
		}
	}

	void OnDestroy()
	{
		m_checkPointDistances = null;

		int count = m_checkpointsPosition.Length;
		for(int i = 0; i < count; ++i)
		{
			m_checkpointsPosition[i] = null;
		}

		m_checkpointsPosition = null;
	}

	public RunTimeCheckpoint GetFirstCheckpoint()
	{
		return m_checkpointsPosition[0];
	}

	public RunTimeCheckpoint[] GetCheckpointsArray()
	{
		return m_checkpointsPosition;
	}

	public bool IsTrackLooping()
	{
		return m_isTrackLooping;
	}
}
