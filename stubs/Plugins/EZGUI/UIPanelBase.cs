// Stand-in for the UI package's (EZ GUI) UIPanelBase: a group of controls brought in and
// dismissed as one.
using UnityEngine;

/// <summary>
/// A panel: its object is active while it is shown. Bringing it in or dismissing it plays a
/// transition of C_TRANSITION_DURATION seconds of unscaled time (so it runs while the game is paused);
/// at the end of a transition a dismissed panel's object is deactivated (unless its Dismiss Back
/// transition keeps it shown) and the temporary transition delegates are called once, then cleared.
/// </summary>
public class UIPanelBase : MonoBehaviour
{
	public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

	public const float C_TRANSITION_DURATION = 0.25f;

	/// <summary>
	/// What the panel's Dismiss Back transition does in the package's transition data: true when it
	/// leaves the panel shown in place (a popup then comes over it), false when it takes the panel off
	/// screen as the other dismiss transitions do.
	/// </summary>
	public bool dismissBackKeepsShown;

	TransitionCompleteDelegate m_tempTransitionDelegates;

	/// <summary>The transition playing, null when none.</summary>
	EZTransition m_transition;
	bool m_dismissing;
	bool m_keepShown;
	float m_transitionEndTime;

	public bool IsTransitioning
	{
		get { return m_transition != null; }
	}

	public void AddTempTransitionDelegate(TransitionCompleteDelegate del)
	{
		m_tempTransitionDelegates += del;
	}

	/// <summary>Activates the panel's object and starts bringing it in (at once when immediate).</summary>
	internal void StartBringIn(bool immediate)
	{
		gameObject.SetActive(true);
		StartTransition(false, immediate);
	}

	/// <summary>Starts dismissing the panel; a panel whose object is inactive is dismissed at once.</summary>
	internal void StartDismiss(UIPanelManager.MENU_DIRECTION dir)
	{
		m_keepShown = dir == UIPanelManager.MENU_DIRECTION.Backwards && dismissBackKeepsShown;
		StartTransition(true, !gameObject.activeInHierarchy);
	}

	void StartTransition(bool dismissing, bool immediate)
	{
		m_transition = new EZTransition();
		m_dismissing = dismissing;
		m_transitionEndTime = Time.realtimeSinceStartup + C_TRANSITION_DURATION;
		if (immediate)
		{
			EndTransition();
		}
	}

	protected virtual void Update()
	{
		if (m_transition != null && Time.realtimeSinceStartup >= m_transitionEndTime)
		{
			EndTransition();
		}
	}

	void EndTransition()
	{
		EZTransition transition = m_transition;
		m_transition = null;
		if (m_dismissing && !m_keepShown)
		{
			gameObject.SetActive(false);
		}

		TransitionCompleteDelegate delegates = m_tempTransitionDelegates;
		m_tempTransitionDelegates = null;
		if (delegates != null)
		{
			delegates(this, transition);
		}
	}
}
