/*
 * Picks one button layout from the serialized configs, using the input type stored by
 * CEOptionsManager as the index. Each listed button is activated or deactivated, enabled to match,
 * and optionally moved to a viewport position. The first layout change also sets the manager's x
 * position to 0. Initialization waits one frame so an earlier external ChangeConfig call takes
 * precedence. Update turns home-button clicks or Escape into a pause or a return home until
 * HideAll marks the race as ended.
 */
using UnityEngine;
using System.Collections;

/**
 * This Manager persists across scenes, you will be able to access
 * it from any script.
 * 
 * Responsability:
 * - Handle the buttons of the game. You will be able to assign to them any
 *   configuration you want.
 */
public class CEGameButtonsManager : Singleton<CEGameButtonsManager>
{
	/// <summary>
	/// One layout of buttons. Its position in m_configs must match the value
	/// CEOptionsManager.GetInputType returns for that input mode.
	/// </summary>
	[System.Serializable]
	public class ConfigInfo
	{
		public ButtonInfo[] buttons = null;
		
		~ConfigInfo()
		{
			if(buttons != null)
			{
				System.Array.Clear(buttons, 0, buttons.Length);
				buttons = null;
			}
		}
	}
	
	[System.Serializable]
	public class ButtonInfo
	{
		public GameObject button = null;
		public bool isEnabled = true;
		public bool rePositionButton = false;
		/// <summary>
		/// Used only when both rePositionButton and isEnabled are true.
		/// </summary>
		public Vector3 viewportPosition;
	
		~ButtonInfo()
		{
			button = null;
		}
	}
	
	/**
	 * Atributes
	 */
	[SerializeField]
	ConfigInfo[]		m_configs;

	[SerializeField]
	EZGuiInputZone		m_brakeButton;
	[SerializeField]
	EZGuiInputZone		m_homeButton;
	
	[SerializeField]
	EZGuiInputZone		m_leftButton2;
	[SerializeField]
	EZGuiInputZone		m_rightButton2;
	
	[SerializeField]
	EZGuiInputZone		m_leftButton3;
	[SerializeField]
	EZGuiInputZone		m_rightButton3;
	
	[SerializeField]
	AnalogicStick		m_analogicStick;
	
	[SerializeField]
	EZGuiInputZone		m_turboButton;
	
	[SerializeField]
	EZGuiInputZone		m_rearViewButton;
	
	[SerializeField]
	EZGuiInputZone		m_cameraViewButton;

	bool				m_wasInit = false;
	bool 				m_raceEnded = false;
	
	[SerializeField]
	bool				m_displayPausePopup = true;
	
	/**
	 * Initializer.
	 */
	public override void InitializeComponent()
	{
		StartCoroutine(DelayedStart());
	}
	
	IEnumerator DelayedStart()
	{
		// Waiting one frame lets other scripts call ChangeConfig first. If they do, m_wasInit is
		// already set and the layout is not applied a second time.
		yield return null;
		
		if(!m_wasInit)
		{
			ChangeConfig();
		}
	}
	
	/**
	 * Applies a new configuration of buttons.
	 */
	public void ChangeConfig()
	{
		// The x reset happens only on the first call. Later config changes leave the transform
		// where it is.
		if(!m_wasInit)
		{
			Transform myTransform = transform;
			Vector3 pos = myTransform.position;
			pos.x = 0;
			myTransform.position = pos;
		}
		
		m_wasInit = true;
		
		int configIdx = CEOptionsManager.GetInputType();
		// GetInputType must return an index from 0 to m_configs.Length - 1. For example, with two
		// configs, only 0 and 1 are valid.
		ConfigInfo config = m_configs[configIdx];
		ButtonInfo[] buttons = config.buttons;
			// Enable just the buttons in this mode of game

			for (int i = 0; i < buttons.Length; i++) 
			{
				if(buttons[i].button == null)
				{
					continue;
				}
				
				buttons[i].button.SetActive(buttons[i].isEnabled);
				// Every non-null button entry needs an IButton component, because SetEnabled is
				// called on it even when the entry is disabled.
				IButton button = buttons[i].button.GetComponent<IButton>();
				button.SetEnabled(buttons[i].isEnabled);
				if(buttons[i].isEnabled)
				{
					// move button position to viewport_position
					if (buttons[i].rePositionButton)
					{
						button.SetViewportPosition(buttons[i].viewportPosition, true);
					}
						
					// Runs after any repositioning, and only for enabled buttons.
					button.InitButton();
				}
			}
	}

	void OnDestroy()
	{
		m_brakeButton = null;
		m_homeButton = null;
		m_analogicStick = null;
		m_leftButton2 = null;
		m_rightButton2 = null;
		m_leftButton3 = null;
		m_rightButton3 = null;
		m_turboButton = null;
		m_rearViewButton = null;
		
		if (m_configs != null)
		{
			System.Array.Clear(m_configs, 0, m_configs.Length);
			m_configs = null;
		}
		
		m_cameraViewButton = null;
	}

	/**
	 * Getters
	 */
	public EZGuiInputZone RightButton2
	{
		get { return m_rightButton2; }
	}
	public EZGuiInputZone LeftButton2
	{
		get { return m_leftButton2; }
	}
	public EZGuiInputZone RightButton3
	{
		get { return m_rightButton3; }
	}
	public EZGuiInputZone LeftButton3
	{
		get { return m_leftButton3; }
	}
	public EZGuiInputZone BrakeButton
	{
		get { return m_brakeButton; }
	}
	public EZGuiInputZone HomeButton
	{
		get { return m_homeButton; }
	}
	public AnalogicStick Stick
	{
		get { return m_analogicStick; }
	}
	public EZGuiInputZone TurboButton
	{
		get { return m_turboButton; }
	}
	public EZGuiInputZone RearViewButton
	{
		get { return m_rearViewButton; }
	}
	public EZGuiInputZone CameraViewButton
	{
		get { return m_cameraViewButton; }
	}
	
	public void HideAll()
	{
		if(m_analogicStick != null) m_analogicStick.gameObject.SetActive(false);
		if(m_brakeButton != null) m_brakeButton.gameObject.SetActive(false);
		if(m_leftButton2 != null) m_leftButton2.gameObject.SetActive(false);
		if(m_rightButton2 != null) m_rightButton2.gameObject.SetActive(false);
		if(m_leftButton3 != null) m_leftButton3.gameObject.SetActive(false);
		if(m_rightButton3 != null) m_rightButton3.gameObject.SetActive(false);
		if(m_homeButton != null) m_homeButton.gameObject.SetActive(false);
		if(m_turboButton != null) m_turboButton.gameObject.SetActive(false);
		if(m_rearViewButton != null) m_rearViewButton.gameObject.SetActive(false);
		if(m_cameraViewButton != null) m_cameraViewButton.gameObject.SetActive(false);
		
		// Once this is set, Update ignores the home button and Escape. Nothing shown here clears
		// the flag again.
		m_raceEnded = true;
	}
	
	/**
	 * Some callbacks to handle the inputs of the buttons.
	 */
	void Update()
	{
		if(!m_raceEnded)
		{
			// The Escape key is handled the same as a click on the home button.
			if(m_homeButton.IsClicked() || Input.GetKeyDown(KeyCode.Escape))
			{
				// Chooses between opening the pause panel and loading the home scene directly.
				if(m_displayPausePopup)
				{
					CEPausePanel.Instance.OnPauseButtonClick();	
				}
				else
				{
					CESceneManager.Instance.LoadHomeScene(CEMenuManager.Panels.HOME);	
				}
			}
		}
	}
}
