/*
 * Builds a draggable carousel of promoted games. Initialization parses an XML resource into
 * PromoInfo entries for the configured Android market. DisplayAutopromo then creates one
 * CEAutoPromoIcon per entry, or three copies when looping is on, sets the PanelDraggingManager
 * bounds and loop, and reveals the icons after a short delay. The installed state of each game is
 * kept in PlayerPrefs and read both for the money badges and to hide the reward bar once no game
 * remains.
 */
using UnityEngine;
using System.Xml;

using System.Collections.Generic;

public class CEAutopromoCarousel : Singleton<CEAutopromoCarousel> 
{
	public enum AndroidMarket
	{
		GOOGLE,
		AMAZON,
		SAMSUNG
	}
	public const AndroidMarket C_MARKET_USED = AndroidMarket.GOOGLE;
	
	public GameObject m_autopromoIconPrefab;
	
	public string m_autopromoXmlPath;
	public string m_autopromoImagesPath;
	
	private PromoInfo[] m_promoInfos;
	
	public GameObject m_carousel;
	public Transform m_draggingPart;

	public float m_iconsLocalHeight = 1.1f;
	
	public float m_carouselVisibleWidth = 4f;
	public float m_spaceBetweenIcons = 3.5f;
	public UIPanelBase m_panelRoot;
	
	private CEAutoPromoIcon[] m_promoIcons;

	public bool m_isInfinite;
	private float m_maxLength;

	public UIButton m_moneyMessageBar;
	public int m_moneyPerInstall = 5000;

	public override void InitializeComponent()
	{
		ParseXml(Resources.Load<TextAsset>(m_autopromoXmlPath).text);
	}
	
	void OnDestroy()
	{
		m_autopromoIconPrefab = null;
		m_carousel = null;
		m_promoInfos = null;

		if(m_promoIcons != null)
		{
			System.Array.Clear(m_promoIcons, 0, m_promoIcons.Length);
			m_promoIcons = null;
		}
		
		m_draggingPart = null;
		m_panelRoot = null;

		m_moneyMessageBar = null;
	}
	
	private void ParseXml(string xml)
	{
		XmlDocument document = new XmlDocument();
		document.LoadXml(xml);
		
		List<PromoInfo> promoInfos = new List<PromoInfo>();
		int size = 0;
		
		XmlNodeList sources = document.GetElementsByTagName("Source");
		foreach(XmlNode source in sources)
		{
			XmlAttributeCollection attributes = source.Attributes;
			
			// Attributes are read by position: 0 is the platform, 1 the market id, 2 the picture
			// name, 3 and 4 the width and height, and 5 the store link. The parent element
			// supplies the game id, then the game name.
			string os = attributes[0].Value;
			if(os != "Android")
				continue;
			
			int marketId = -1;
			if(!int.TryParse(attributes[1].Value, out marketId))
				continue;
			
			// Only entries whose market id equals C_MARKET_USED as an int, 0 for GOOGLE, are kept.
			if(marketId != (int)C_MARKET_USED)
				continue;
			
			PromoInfo info = new PromoInfo();
			
			info.pictureName = attributes[2].Value;
			info.imageSize = new Vector2(int.Parse(attributes[3].Value), int.Parse(attributes[4].Value));
			info.marketLink = attributes[5].Value;
			info.money = m_moneyPerInstall;

			info.gameId = int.Parse(source.ParentNode.Attributes[0].Value);
			info.gameName = source.ParentNode.Attributes[1].Value;

			promoInfos.Add(info);
			size++;
		}
		
		// With no matching entry m_promoInfos stays null, and DisplayAutopromo returns without
		// doing anything.
		if(promoInfos.Count > 0)
		{
			m_promoInfos = promoInfos.ToArray();
		}		
	}

	public void DisplayAutopromo()
	{
		if(m_promoInfos == null)
		{
			return;
		}

		m_moneyMessageBar.Text = "Install these games to win [#FFB000]" + m_moneyPerInstall + "     ";

		// Create the icons for the first time
		int n = m_isInfinite ? 3 : 1;
		// Clamped to at least 1. For example, 4 games, spacing 3.5, one copy and visible width 4
		// give 3*3.5-4 = 6.5.
		float maxDistance = Mathf.Max( (m_promoInfos.Length - 1) * m_spaceBetweenIcons * n - m_carouselVisibleWidth, 1);
		// Icons are built on the first call only; later calls reuse them and redo just the drag
		// setup and the reveal.
		if(m_promoIcons == null)
		{
			m_promoIcons = new CEAutoPromoIcon[m_promoInfos.Length * n];
			// Placement runs from right to left starting here. With the numbers above x starts at
			// 10.5-2 = 8.5, so the last entry sits at 8.5 and the first at -2.
			float x = (m_promoInfos.Length - 1) * m_spaceBetweenIcons * n - m_carouselVisibleWidth * .5f;

			bool hasRemaining = false;

			for (int j = 0; j < n; ++j)
			{
				for(int i = m_promoInfos.Length - 1; i > -1; --i)
				{
					GameObject newPromoIcon = GameObject.Instantiate(m_autopromoIconPrefab) as GameObject;
					Transform t = newPromoIcon.transform;
					Vector3 localPosition = new Vector3(x, m_iconsLocalHeight, -.1f);
					
					t.parent = m_draggingPart;
					t.localPosition = localPosition;
					
					CEAutoPromoIcon c = newPromoIcon.GetComponent<CEAutoPromoIcon>();
					
					// Resources.Load takes paths without extensions, so the picture name is cut at
					// its first dot.
					m_promoInfos[i].texture = Resources.Load<Texture2D>(m_autopromoImagesPath + m_promoInfos[i].pictureName.Split('.')[0]);

					bool hasBeenInstalled = WasGameInstalled(m_promoInfos[i].gameId);
					if (!hasBeenInstalled)
					{
						hasRemaining = true;
					}
					c.Init(m_promoInfos[i], hasBeenInstalled);
					// The index i plus the copy offset keeps each copy in entry order even though
					// the loop runs backwards.
					m_promoIcons[i + j * m_promoInfos.Length] = c;
					
					x -= m_spaceBetweenIcons;
				}
				m_maxLength = x;
			}

			if (!hasRemaining)
			{
				m_moneyMessageBar.gameObject.SetActive(false);
			}
		}
		
		// Change the panel to have drag
		PanelDraggingManager p = GetComponent<PanelDraggingManager>();
		if(maxDistance > 0)
		{
			p.SetMaxDragBoundary(Vector3.right * maxDistance);
		}
		else
		{
			p.SetMinDragBoundary(Vector3.right * maxDistance);
		}

		if(m_isInfinite)
		{
			// The loop period is one copy's width; 4 games at spacing 3.5 give 14.
			p.SetLoop(m_promoInfos.Length * m_spaceBetweenIcons);
		}

		p.ChangePanel(m_panelRoot, m_draggingPart, m_carouselVisibleWidth * .5f);
		
		for (int i = 0; i < m_promoIcons.Length; ++i)
		{
			m_promoIcons[i].Display(false);
		}
		
		StartCoroutine(DisplayIconsDelayed(0.15f));
	}
	
	private System.Collections.IEnumerator DisplayIconsDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		for (int i = 0; i < m_promoIcons.Length; ++i)
		{
			m_promoIcons[i].Display(true);
		}
	}
	
	private System.Collections.IEnumerator HideIconsDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		for (int i = 0; i < m_promoIcons.Length; ++i)
		{
			m_promoIcons[i].Display(false);
		}
	}
	
	public void OnPanelHidden()
	{
		PanelDraggingManager p = GetComponent<PanelDraggingManager>();
		p.ChangePanel(m_panelRoot, null);
		
		StartCoroutine(HideIconsDelayed(0.15f));
	}

	public void OnGameIconClickedForMoney()
	{
		bool hasRemaining = false;
		// Needs the icons created by DisplayAutopromo. Stored state is read again for every icon,
		// so all copies of a game lose their badge together.
		for (int i = 0 ; i < m_promoIcons.Length ; ++i)
		{
			bool wasInstalled = WasGameInstalled( m_promoIcons[i].m_promoInfo.gameId);
			if (!wasInstalled)
			{
				hasRemaining = true;
			}
			m_promoIcons[i].m_moneyIcon.Hide(wasInstalled);
		}

		if (!hasRemaining)
		{
			m_moneyMessageBar.gameObject.SetActive(false);
		}
	}

	public static bool WasGameInstalled(int gameId)
	{
		// A game counts as installed only when its key holds 1; a missing key reads as 0.
		return PlayerPrefs.GetInt("installed-"+gameId, 0) == 1;
	}

	public static void SetGameInstalled(int gameId)
	{
		PlayerPrefs.SetInt("installed-"+gameId, 1);
		PlayerPrefs.Save();
	}

	#region internal classes
	/// <summary>
	/// Being a value type, Init receives a copy, so the texture is set on the array element before
	/// Init is called.
	/// </summary>
	public struct PromoInfo
	{
		public int gameId;
		public string marketLink;
		public string pictureName;
		public Vector2 imageSize;
		public Texture2D texture;
		public int money;
		public string gameName;
	}
	#endregion
}
