/*
 * Wires a fixed set of promo icons, each with a game icon, a store button and a web button, to
 * open links from the hosting web page. Each button's Data holds its icon index, so the shared
 * handlers can look up the right link, and the game icon and store button both open the Android
 * link. Links are escaped before they go into a single-quoted JavaScript string passed to
 * Application.ExternalEval.
 */
using UnityEngine;

public class CEFixedAutopromo : Singleton<CEFixedAutopromo>
{
	public struct PromoInfo
	{
		public int gameId;
		public string androidMarketLink;
		public string webLink;
		public string pictureName;
		public Vector2 imageSize;
		public Texture2D texture;
		public int money;
		public string gameName;
	}

	[SerializeField]
	private AutoPromoIcon[] m_autoPromoIcons;

	public override void InitializeComponent ()
	{
		for (int i = 0 ; i < m_autoPromoIcons.Length ; ++i)
		{
			m_autoPromoIcons[i].m_gameIcon.Data = i;
			m_autoPromoIcons[i].m_gameIcon.SetValueChangedDelegate(OnAndroidLinkClick);
			m_autoPromoIcons[i].m_androidLinkButton.Data = i;
			m_autoPromoIcons[i].m_androidLinkButton.SetValueChangedDelegate(OnAndroidLinkClick);
			m_autoPromoIcons[i].m_webLinkButton.Data = i;
			m_autoPromoIcons[i].m_webLinkButton.SetValueChangedDelegate(OnWebLinkClick);
		}
	}

	private void OnDestroy()
	{
		if(m_autoPromoIcons != null)
		{
			System.Array.Clear(m_autoPromoIcons, 0, m_autoPromoIcons.Length);
			m_autoPromoIcons = null;
		}
	}

	private void OnAndroidLinkClick(IUIObject uiObject)
	{
		string link = m_autoPromoIcons[(int)uiObject.Data].m_androidLink;
		Application.ExternalEval("window.open('" + EscapeJsString(link) + "','_blank')");
	}

	private void OnWebLinkClick(IUIObject uiObject)
	{
		string link = m_autoPromoIcons[(int)uiObject.Data].m_webLink;
		Application.ExternalEval("window.open('" + EscapeJsString(link) + "','_blank')");
	}

	private static string EscapeJsString(string value)
	{
		if(value == null)
		{
			// A null link becomes an empty string in the concatenation that follows.
			return value;
		}
		// Backslashes are doubled first, so the backslashes added by the later replacements are
		// not doubled again. For example, it's becomes it\'s.
		return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	[System.Serializable]
	public class AutoPromoIcon
	{
		public UIButton m_gameIcon;
		public UIButton m_androidLinkButton;
		public UIButton m_webLinkButton;
		public string m_androidLink;
		public string m_webLink;
		
		~AutoPromoIcon()
		{
			m_gameIcon = null;
			m_androidLinkButton = null;
			m_webLinkButton = null;
		}
	}	
}
