/*
 * Sends Awake, OnEnable and Start to InitializeComponent, with a flag so it runs once, on
 * whichever Unity calls first, normally Awake.
 */
using UnityEngine;

public abstract class FlashReadyMonoBehaviour : MonoBehaviour
{
	protected bool m_isInitialized;

	public void Start()
	{
		if(!m_isInitialized)
		{
			m_isInitialized = true;
	
			InitializeComponent();
		}
	}
	
	public void Awake()
	{
		if(!m_isInitialized)
		{
			m_isInitialized = true;
	
			InitializeComponent();
		}
	}
	
	public void OnEnable()
	{
		if(!m_isInitialized)
		{
			m_isInitialized = true;
	
			InitializeComponent();
		}
	}	
	
	public abstract void InitializeComponent();
}
