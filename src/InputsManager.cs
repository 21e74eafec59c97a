/*
 * Singleton that on each Update sorts Input.touches by phase into InputInfo entries in three
 * preallocated arrays: Began, Ended or Canceled, and everything else. Each entry goes through
 * UpdateClickableObjects to the buttons in m_buttons, in array order, with bOnBegin or bOnEnd
 * matching its phase. The array is filled from the editor context menu by GetAllButtons and then
 * ordered by SortClickableByPriority; the early stop in UpdateClickableObjects relies on that
 * ascending order. When no finger touches the screen, or on Disable, every clicked button is
 * released.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputsManager : Singleton<InputsManager>
{
	/// <summary>
	/// Each array holds 40 slots, but Update only adds an entry while a count is below 39, so each
	/// phase gets at most 39 entries per frame.
	/// </summary>
	private const int C_MAX_INPUT_INFO = 40;
	
	/// <summary>
	/// An id of -1 marks a slot as unused after ResetInputInfos.
	/// </summary>
	private const int C_DISABLED_INPUT = -1;
	private const int C_LEFT_CLICK_ID = 0;
	private const int C_RIGHT_CLICK_ID = 1;
	private const int C_MIDDLE_CLICK_ID = 2;
	
	private InputInfo[] m_aPersistentInputInfos;
	private int 		m_iPersistentInputInfosCount;
	
	private InputInfo[] m_aBeginningInputInfos;
	private int 		m_iBeginningInputInfosCount;
	
	private InputInfo[] m_aEndingInputInfos;
	private int 		m_iEndingInputInfosCount;
	
	[SerializeField] private IButton[] m_buttons;
	
	public override void InitializeComponent ()
	{
		Singleton<InputsManager>.Instance = this;
		m_aPersistentInputInfos = new InputInfo[C_MAX_INPUT_INFO];
		m_aBeginningInputInfos = new InputInfo[C_MAX_INPUT_INFO];
		m_aEndingInputInfos = new InputInfo[C_MAX_INPUT_INFO];
		InitInputInfos();
		ResetInputInfos();
	}
	
	void OnDestroy()
	{
		m_aPersistentInputInfos = null;
		m_aBeginningInputInfos = null;
		m_aEndingInputInfos = null;
		
		for (int i = 0 ;i < m_buttons.Length; ++i)
		{
			m_buttons[i] = null;
		}
		
		m_buttons = null;
	}
	
	protected void Update()
	{
		// Counts are zeroed every frame, so the arrays only ever describe the current frame's
		// touches.
		ResetInputInfos();
		
		Touch[] aTouches = Input.touches;
		
		for (int i = 0; i < aTouches.Length; ++i)
		{
			// When the Began or Ended array is full, the touch falls through to the last branch
			// and is handled as a persistent touch with both flags false.
			if(aTouches[i].phase == TouchPhase.Began
			&& m_iBeginningInputInfosCount < C_MAX_INPUT_INFO - 1)
			{
				m_aBeginningInputInfos[m_iBeginningInputInfosCount].InitInputFromTouch(aTouches[i]);
				UpdateClickableObjects(ref m_aBeginningInputInfos[m_iBeginningInputInfosCount], false, true);
				++m_iBeginningInputInfosCount;
			}
			else if( (aTouches[i].phase == TouchPhase.Ended || aTouches[i].phase == TouchPhase.Canceled)
				&& m_iEndingInputInfosCount < (C_MAX_INPUT_INFO - 1))
			{
				m_aEndingInputInfos[m_iEndingInputInfosCount].InitInputFromTouch(aTouches[i]);
				UpdateClickableObjects(ref m_aEndingInputInfos[m_iEndingInputInfosCount], true, false);
				++m_iEndingInputInfosCount;
			}
			else if(m_iPersistentInputInfosCount < (C_MAX_INPUT_INFO - 1))
			{
				m_aPersistentInputInfos[m_iPersistentInputInfosCount].InitInputFromTouch(aTouches[i]);
				UpdateClickableObjects(ref m_aPersistentInputInfos[m_iPersistentInputInfosCount], false, false);
				++m_iPersistentInputInfosCount;
			}
		}
		
		if(aTouches.Length == 0)
		{
			foreach (IButton button in m_buttons)
			{
				if(button != null
				&& button.IsClicked() )
				{
					button.OnClickEnd();
				}
			}
		}
	}
	
	[ContextMenu ("SortClickableByPriority")]
	public void SortClickableByPriority()
	{
		List<IButton> sortedButtons = new List<IButton>();
		IButton currentButton;
		
		for(int i = 0; i < m_buttons.Length ; ++i)
		{
			currentButton = m_buttons[i];
			
			if(sortedButtons.Count == 0)
			{
				sortedButtons.Add(currentButton);
			}
			else
			{
				bool found = false;
				
				for(int j = 0; j < sortedButtons.Count; ++ j)
				{
					if(currentButton.GetClickPriority() < sortedButtons[j].GetClickPriority())
					{
						sortedButtons.Insert(j, currentButton);
						found = true;
						break;
					}
				}
				
				if(found == false)
					sortedButtons.Add(currentButton);
			}
		}
		
		for(int i = 0; i < m_buttons.Length ; ++i)
		{
			m_buttons[i] = sortedButtons[i];
		}
	}
	
	[ContextMenu ("GetAllButtons")]
	public void GetAllButtons()
	{
		// Only root GameObjects are scanned, and GetComponentsInChildren then collects the
		// IButtons in their hierarchies, skipping duplicates. The resulting order follows the
		// scene, not priority.
		object[] aFindObjects = GameObject.FindObjectsOfType(typeof(GameObject));
		IButton[] aButtons = null;
		List<IButton> buttons = new List<IButton>();
		
		foreach(object foundObject in aFindObjects)
		{
			GameObject currentObject = (GameObject)foundObject;
			
			if (currentObject.transform.parent != null)
			{
				continue;
			}
			
			aButtons = currentObject.GetComponentsInChildren<IButton>();
			
			if(aButtons.Length != 0)
			{
				for(int i = 0; i < aButtons.Length; ++i)
				{
					if(!buttons.Contains(aButtons[i]))
					{
						buttons.Add(aButtons[i]);
					}
				}
			}
		}
		
		m_buttons = buttons.ToArray();
	}
	
	private void InitInputInfos()
	{
		for(int i = 0 ; i < C_MAX_INPUT_INFO ; ++i)
		{
			m_aPersistentInputInfos[i] = new InputInfo();
			m_aBeginningInputInfos[i] = new InputInfo();
			m_aEndingInputInfos[i] = new InputInfo();
		}
	}
	
	/// <summary>
	/// With resetPersistent false, the persistent slots and their count survive while the other two
	/// arrays are cleared.
	/// </summary>
	private void ResetInputInfos(bool resetPersistent = true)
	{
		for(int i = 0 ; i < C_MAX_INPUT_INFO ; ++i)
		{	
			if(resetPersistent)
			{
				m_aPersistentInputInfos[i].id = C_DISABLED_INPUT;
				m_iPersistentInputInfosCount = 0;
			}
			
			m_aBeginningInputInfos[i].id = C_DISABLED_INPUT;
			m_iBeginningInputInfosCount = 0;
			
			m_aEndingInputInfos[i].id = C_DISABLED_INPUT;
			m_iEndingInputInfosCount = 0;
		}
	}
	
	/// <summary>
	/// Walks m_buttons in order. After a button claims the touch, the walk stops at the first later
	/// non-null button with a strictly higher priority, so equal-priority buttons are still checked
	/// and the last of them to claim is returned. For example, with priorities 1,1,2 and the first
	/// button claiming, the second is still checked and the third is not.
	/// </summary>
	private IClickableObject UpdateClickableObjects(ref InputInfo inputInfo, bool bOnEnd, bool bOnBegin)
	{	
		IClickableObject topButton = null;
		int priority = -1;
		
		for (int i = 0; i < m_buttons.Length; i++)
		{
			if(topButton != null && m_buttons[i] != null && m_buttons[i].GetClickPriority() > priority)
				return topButton;
			
			if (m_buttons[i] != null
			&& m_buttons[i].CheckPosition(inputInfo, bOnEnd, bOnBegin))
			{
				topButton = m_buttons[i];
				priority = topButton.GetClickPriority();
			}
		}
		
		return topButton;
	}
	
	public void Disable()
	{
		ResetInputInfos();
		foreach (IButton button in m_buttons)
		{
			if(button != null
			&& button.IsClicked() )
			{
				button.OnClickEnd();
			}
		}

		// Disabling the component stops Update, so no touches are read until Enable is called.
		enabled = false;
	} 

 	public void Enable()
	{
		enabled = true;
	}
	
	public static Vector3 TouchPositionToVector3(Vector2 touchPosition)
	{
		return new Vector3(touchPosition.x, touchPosition.y, 0);
	}
}
