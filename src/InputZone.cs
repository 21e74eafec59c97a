/*
 * Abstract touch zone with the same click state machine as IButton, driven through CheckPosition.
 * An idle, enabled zone starts a click when the position hits and either bOnBegin is set or
 * ClickType is Always. It then follows that finger id until the finger lifts or leaves the zone.
 * Unlike IButton, it ignores InputInfo.clickedButton, plays no audio and keeps no display state.
 */
using UnityEngine;

public abstract class InputZone : FlashReadyMonoBehaviour 
{
	public delegate void OnClickDelegate(InputZone clickedZone);

	public enum ClickType
	{
		OnTouchBegin,
		Always
	}
	
	[SerializeField] protected int m_clickPriority = 1;
	[SerializeField] protected bool m_isEnabled = true;
	[SerializeField] protected ClickType m_clickType;
	
	protected bool m_bIsClicked;
	protected bool m_bIsClickUp;
	protected InputInfo	m_currentInputInfo;
	
	protected OnClickDelegate m_dOnClickDelegate;
    
    public abstract bool CheckIfClickOnButton(Vector3 v3ScreenPosition);
    protected abstract void OnClickBeginSpecific(InputInfo inputInfo);
    protected abstract void OnClickEndSpecific();
		
	private void Start()
	{
		Reset();
	}
	
	public void Reset()
	{
		m_bIsClicked = false;
	}
	
	public bool IsClicked()
	{
		return m_bIsClicked;
	}
	
	public void OnClickBegin(InputInfo inputInfo)
	{	
		m_currentInputInfo.Set(inputInfo);
		
		m_bIsClicked = true;
		
		if (m_dOnClickDelegate != null)
		{
			m_dOnClickDelegate(this);
		}
		
		OnClickBeginSpecific(inputInfo);
	}

	public void OnClickEnd()
	{
		m_bIsClicked = false;
		m_bIsClickUp = true;
		OnClickEndSpecific();
	}

	public ClickType GetClickType()
	{
		return m_clickType;
	}

 	public int GetClickPriority()
	{
		return m_clickPriority;
	}

	
	/// <summary>
	/// Always returns true for the tracked finger. The click ends on a release inside the zone or
	/// on any position outside it.
	/// </summary>
	protected virtual bool UpdateWhenClicked(InputInfo inputInfo, bool onEndClick, bool onBeginClick)
	{
		if (CheckIfClickOnButton(InputsManager.TouchPositionToVector3(inputInfo.position)))
		{
			if (onEndClick)
			{
				OnClickEnd();
				return true;
			}
			
			m_currentInputInfo.Set(inputInfo);
			
			return true;
		}
		else
		{
			OnClickEnd();
			return true;
		}
	}
	
	public bool CheckPosition(InputInfo inputInfo, bool bOnEnd, bool bOnBegin)
	{
		m_bIsClickUp = false;
		if (!m_isEnabled)
			return false;
		
		
		if (m_bIsClicked)
		{
			// A touch from another finger falls through to false, so a clicked zone never claims a
			// second finger.
			if(m_currentInputInfo.id == inputInfo.id)
			{
				return UpdateWhenClicked(inputInfo, bOnEnd, bOnBegin);
			}
		}
		else if(bOnBegin || m_clickType == ClickType.Always)
		{
			if (CheckIfClickOnButton(InputsManager.TouchPositionToVector3(inputInfo.position)))
			{
				OnClickBegin(inputInfo);
				
				return true; // If true, the position keeped by is gone (not processed anymore by the IClickableManager).
			}
		}
		
		return false;
	}
	
	public bool IsEnabled()
	{
		return m_isEnabled;
	}
	
	public void SetEnabled(bool bIsEnabled)	{	m_isEnabled = bIsEnabled; 	}
}
