// Stand-in for the UI package's (EZ GUI) UIPanelManager: switches between the panels under it.
using UnityEngine;

/// <summary>
/// Its panels are the UIPanelBase components of its direct children, in child order: that order
/// gives the index BringIn(int) takes. Brings one panel in at a time and tracks it as the current
/// panel until it is dismissed.
/// </summary>
public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION
	{
		Forwards,
		Backwards,
	}

	/// <summary>The manager of the loaded scene.</summary>
	public static UIPanelManager instance;

	UIPanelBase m_currentPanel;

	/// <summary>The panel last brought in, null once it is dismissed.</summary>
	public UIPanelBase CurrentPanel
	{
		get { return m_currentPanel; }
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>The panel at an index of the child order.</summary>
	public UIPanelBase GetPanel(int index)
	{
		int panelIndex = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			UIPanelBase panel = transform.GetChild(i).GetComponent<UIPanelBase>();
			if (panel != null)
			{
				if (panelIndex == index)
				{
					return panel;
				}
				panelIndex++;
			}
		}
		return null;
	}

	/// <summary>Puts a panel's object under the manager, last; nothing when it already is.</summary>
	public void AddChild(GameObject go)
	{
		go.transform.parent = transform;
	}

	public void MakeChild(GameObject go)
	{
		AddChild(go);
	}

	public void BringIn(int panelIndex, MENU_DIRECTION dir)
	{
		BringIn(GetPanel(panelIndex), dir);
	}

	public void BringIn(UIPanelBase panel, MENU_DIRECTION dir)
	{
		m_currentPanel = panel;
		panel.StartBringIn(false);
	}

	public void BringInImmediate(int panelIndex)
	{
		UIPanelBase panel = GetPanel(panelIndex);
		m_currentPanel = panel;
		panel.StartBringIn(true);
	}

	/// <summary>Dismisses the current panel, which leaves no current panel.</summary>
	public void Dismiss(MENU_DIRECTION dir)
	{
		UIPanelBase panel = m_currentPanel;
		m_currentPanel = null;
		panel.StartDismiss(dir);
	}
}
