using UnityEngine;

/// <summary>
/// Loading screen panel that shows a rotating wheel while a track loads.
/// </summary>
public class CELoadingPopup : Singleton<CELoadingPopup> 
{
	// The texture display on a HUD button (loading wheel)
	[SerializeField]
	CERotatingButton m_rotatingButton = null;

	#region Unity API
	//////////////////////////////////////////////////////////////////////////////
	/// <see cref="MonoBehaviour"/>
	void OnDestroy()
	{
        m_rotatingButton = null;
	}
	#endregion

    #region FlashReadyMonoBehaviour

    //////////////////////////////////////////////////////////////////////////////
    /// <see cref="FlashReadyMonoBehaviour"/>
    public override void InitializeComponent()
    {
    }

    #endregion

    #region Public Methods
    //////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Called when the loading is displayed on the screen. It must reset the postion of this menu panel
	/// </summary>	
	public void Display()
	{
        // Reset the position in case the vertical screen rendering adjust the panel position
        Transform loadingPanel = transform;
        // Only x is zeroed; y and z keep their current values.
        Vector3 panelPosition = loadingPanel.position;
        panelPosition.x = 0;
        loadingPanel.position = panelPosition;

		// The wheel is shown again each time the popup is displayed.
		m_rotatingButton.Hide(false);
	}
    #endregion



}
