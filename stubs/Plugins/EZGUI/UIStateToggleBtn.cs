// Stand-in for the UI package's (EZ GUI) UIStateToggleBtn.
using UnityEngine;

/// <summary>
/// A button cycling through a number of states; a press moves it to the next one, wrapping.
/// </summary>
public class UIStateToggleBtn : AutoSpriteControlBase
{
	/// <summary>Number of states the button has.</summary>
	public int stateCount = 2;

	[SerializeField]
	int m_stateNum;

	public int StateNum
	{
		get { return m_stateNum; }
	}

	public void SetToggleState(int s)
	{
		m_stateNum = s;
	}

	public void SetToggleState(int s, bool suppressTransition)
	{
		m_stateNum = s;
	}

	public void SetState(int s)
	{
		m_stateNum = s;
	}

	protected override void OnPressed()
	{
		m_stateNum = (m_stateNum + 1) % stateCount;
	}
}
