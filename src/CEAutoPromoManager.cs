using System.Collections;
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.IO;

/**
 * Singleton class for autopromo system in Neon Race. It checks if there are any
 * autopromo available in the servers, and if so, it downloads its image and
 * routes.
 */
public class CEAutoPromoManager : Singleton<CEAutoPromoManager>
{
	/**
	 * MARKETS
	 * Only used for Android
	 */
	public enum AndroidMarket
	{
		GOOGLE = 0,
		AMAZON = 1,
		SAMSUNG = 2
	};
	
	/**
	 * Struct for store all the info downloded from the xml.
	 */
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
	
	
	/**
	 * CONSTANTS
	 */
	public	const	float	C_RETRY_DOWNLOAD_DELAY	=	120f;
	public	const	AndroidMarket		C_MARKET_USED		=	AndroidMarket.GOOGLE;
	public	const	string	C_AUTOPROMO_URL			=	"http://autopromo.example/autopromo/";
	public	const	string	C_IMAGES_DIRECTORY		=	"/Promo/";
	/// <summary>
	/// Used as the URL suffix and, without its extension, as the Resources asset name.
	/// </summary>
	public	const	string	C_XML_NAME			= 	"AlvinoPromo-1.xml";
	/**
	 * Attributes
	 */
	[SerializeField]
	bool					m_loadFromInternet;
	[SerializeField]
	string					m_texturesPath;
	
	// Other attributes
	bool					m_isTryingToDownloadXml		= false;
	PromoInfo[]				m_promoInfos;
	bool					m_isDownloadingImage		= false;
	
	// Callback for downloading images
	bool					m_lastImageDownloadedSuccessfully;
	
	// Autopromo component
	[SerializeField]
	UIButton				m_autopromoButton			= null;
	[SerializeField]
	UIButton				m_moneyIcon					= null;
	
	// Used for store the promo displayed
	int						m_selectedAutopromo;
	
	/// <summary>
	/// When false and loading from Resources, launches alternate between the banner and the bundled
	/// promo, using the "autoPromoShowed" pref.
	/// </summary>
	public bool m_displayOnlyAutopromo = true;

	/**
	 * INITIALIZER METHOD
	 */
	public override void InitializeComponent()
	{
		if (m_loadFromInternet)
		{
			// If we haven't tried to download the xml yet today
			if(GetLastXmlDownloadDate() != System.DateTime.Today.ToString())
			{
				StartCoroutine(TryDownloadXml());
			}
			else
			{
				StartCoroutine(ParseXml(GetLastDownloadedXml()));
			}
			
			// Start the loop for try update the xml once per the time defined in the method
			StartCoroutine(UpdateRoutine());
		}
		else
		{		
			if (WasAutoPromoShowedLastTime() && m_displayOnlyAutopromo == false)
			{
				CEAdsManager.Instance.CreateBanner(AdMobBanner.JUNGLE, AdMobLocation.BOTTOM_RIGHT);
				SetWasAutoPromoShowed(false);
			}
			else
			{
				StartCoroutine(ParseXml(Resources.Load<TextAsset>(m_texturesPath + C_XML_NAME.Split('.')[0]).text));
				SetWasAutoPromoShowed(true);
			}
		}
	}

	void OnDestroy()
	{
		m_promoInfos = null;
		m_autopromoButton = null;
		m_moneyIcon = null;
		
		StopAllCoroutines();
	}

	/**
	 * ROUTINES
	 */
	IEnumerator UpdateRoutine()
	{
		// 10 minutes
		while(true)
		{
			yield return new WaitForSeconds(600);
			
			if(GetLastXmlDownloadDate() != System.DateTime.Today.ToString())
			{
				StartCoroutine(TryDownloadXml());
			}
		}
	}
	
	public void DisplayAutopromo()
	{
		// m_promoInfos stays null until a parse yields at least one entry, so nothing is shown
		// before then.
		if(m_promoInfos == null)
		{
			return;
		}
		
		// Select random image from list of available autopromos
		m_selectedAutopromo = Random.Range(0, m_promoInfos.Length);
		// Random.Range with ints excludes the max, giving 0..Length-1; the Min also keeps the
		// index inside the array.
		m_selectedAutopromo = Mathf.Min(m_selectedAutopromo, m_promoInfos.Length-1);
		
		// Create texture if was not done before, and leave
		// the object in m_promoInfos[m_selectedAutopromo].texture
		CreateTexture(m_selectedAutopromo);
		
		if(m_promoInfos[m_selectedAutopromo].texture != null)
		{
			m_autopromoButton.Hide(false);
			
			// Put texture in the main menu autopromo window
			m_autopromoButton.SetUVs(new Rect(0, 0, 1, 1));
			m_autopromoButton.SetTexture(m_promoInfos[m_selectedAutopromo].texture);
			
			// Show it
			m_autopromoButton.Hide(false);
			
			if(WasGameInstalled(m_promoInfos[m_selectedAutopromo].gameId))
			{
				m_moneyIcon.Hide(true);
			}
			else
			{
				// Fills the "$" placeholder in the label with this promo's money amount.
				m_moneyIcon.Text = m_moneyIcon.Text.Replace("$", m_promoInfos[m_selectedAutopromo].money.ToString());
				m_moneyIcon.Hide(false);
			}
			
			// Set click callback
			m_autopromoButton.SetValueChangedDelegate(OnAutoPromoClick);
		}
	}
	
	/**
	 * COROUTINES
	 */
	IEnumerator TryDownloadXml()
	{
		m_isTryingToDownloadXml = true;
		
		WWW xmlFromWeb = new WWW(C_AUTOPROMO_URL + C_XML_NAME);
		
		yield return xmlFromWeb;

		if(xmlFromWeb.error != null)
		{
			// The flag is cleared before the retry is scheduled, so RetryDownloadXml does not
			// mistake this failed attempt for one still running.
			m_isTryingToDownloadXml = false;
			StartCoroutine(RetryDownloadXml());
			yield break;
		}
		m_isTryingToDownloadXml = false;
	
		// Save succesful download date
		SetLastDownloadedXml(xmlFromWeb.text);
		// The date is stored as DateTime.Today.ToString() and compared as a string. After a
		// success, no new download happens until the day changes.
		SetLastXmlDownloadedDate(System.DateTime.Today.ToString());

		// Parse / save / download content
		StartCoroutine(ParseXml(xmlFromWeb.text));
	}

	IEnumerator RetryDownloadXml()
	{
		// Wait certain time
		yield return new WaitForSeconds(C_RETRY_DOWNLOAD_DELAY);
		
		// If someone's already trying to download, wait to next iteration
		if(m_isTryingToDownloadXml)
		{
			// A download already in progress schedules its own retry if it fails.
			yield break;
		}
		
		// Else start download again
		StartCoroutine(TryDownloadXml());
	}
	
	IEnumerator ParseXml(string xml)
	{
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(xml);
		
		List<PromoInfo> promoInfos = new List<PromoInfo>();
		
		int gameIdx = 0;
		
		// Get elements with tag Source
		
		XmlNodeList sourceList = xmlDoc.GetElementsByTagName("Source");
		
		foreach(XmlNode source in sourceList)
		{
			XmlAttributeCollection attributes = source.Attributes;
			
			// Attributes are read by position: 0 OS, 1 market index, 2 picture name, 3 and 4 width
			// and height, 5 market link, 6 money. A non-numeric value makes int.Parse throw, which
			// ends this parse and leaves m_promoInfos unchanged.
			string os = attributes[0].Value;
			if(os != "Android")
			{
				continue;
			}
			
			/**
			 * PARSE xmlDoc
			 */
			int marketIdx = -1;
			// Only entries whose market index equals C_MARKET_USED (0 for GOOGLE) are kept.
			if((!int.TryParse(attributes[1].Value, out marketIdx)) || (marketIdx != (int)C_MARKET_USED))
			{
				continue;
			}
			
			PromoInfo newPromoInfo = new PromoInfo();
			
			newPromoInfo.pictureName = attributes[2].Value;
			newPromoInfo.imageSize = new Vector2(int.Parse(attributes[3].Value), int.Parse(attributes[4].Value));
			newPromoInfo.marketLink = attributes[5].Value;
			newPromoInfo.money = int.Parse(attributes[6].Value);
			
			// Save the gameId for unlock methods
			newPromoInfo.gameId = int.Parse(source.ParentNode.Attributes[0].Value);
			newPromoInfo.gameName = source.ParentNode.Attributes[1].Value;
		
			/**
			 * DOWNLOAD images.
			 */
			if(m_loadFromInternet)
			{
				// Images are stored only inside the promo images directory
				if(!IsInsideImagesDirectory(newPromoInfo.pictureName))
				{
					// The picture name comes from the downloaded XML and becomes part of a file
					// path, so names that resolve outside the promo folder are skipped.
					continue;
				}
				
				// If image is already stored in device, don't download
				if(!IsImageAlreadyStored(newPromoInfo.pictureName))
				{
					// StartCoroutine runs TryDownloadImage up to its first yield right away, so
					// m_isDownloadingImage is already true when the wait loop below checks it.
					StartCoroutine(TryDownloadImage(newPromoInfo.pictureName));

					// Wait until image is totally downloaded to start downloading the
					// next image
					
					while(m_isDownloadingImage)
					{
						yield return null;
					}
									
					// A failed download drops this entry; TryDownloadImage schedules its own retry
					// on a network error.
					if(m_lastImageDownloadedSuccessfully)
					{
						promoInfos.Add(newPromoInfo);
					}
					gameIdx++;
				}
				else
				{
					promoInfos.Add(newPromoInfo);
					gameIdx++;
				}
			}
			else
			{
				promoInfos.Add(newPromoInfo);
				gameIdx++;
			}
		}
	   
		// An empty result keeps the previous list instead of clearing it.
		if(promoInfos.Count != 0)
		{
			m_promoInfos = promoInfos.ToArray();
		}
		
		// If the autopromo button was not null (we are in main menu!) display autopromos.
		if(m_autopromoButton != null && Application.loadedLevel == (int)CESceneManager.Scenes.HOME && m_autopromoButton.IsHidden())
		{
			DisplayAutopromo();
		}
	}
		
	IEnumerator RetryDownloadImage()
	{
		// Wait certain time
		yield return new WaitForSeconds(C_RETRY_DOWNLOAD_DELAY);
		
		// WE can download more than one picture at the same time, another one could be at the second 0.
		// If someone's already trying to download, wait to next iteration
		if(m_isTryingToDownloadXml || m_isDownloadingImage)
		{
			yield break;
		}
		
		// Else try download the xml (cause we probably have another images to download).
		// We don't want download more old images, cause we can has new images in the new xml.
		if(GetLastXmlDownloadDate() != System.DateTime.Today.ToString())
		{
			StartCoroutine(TryDownloadXml());
		}
		else
		{
			StartCoroutine(ParseXml(GetLastDownloadedXml()));
		}
	}
	
	/**
	 * DOWNLOAD & LOAD IMAGES
	 */
	bool IsImageAlreadyStored(string imageName)
	{
		return File.Exists(Application.persistentDataPath + C_IMAGES_DIRECTORY + imageName);
	}
	
	bool IsInsideImagesDirectory(string imageName)
	{
		if(string.IsNullOrEmpty(imageName))
		{
			return false;
		}
		
		try
		{
			string baseDir = Path.GetFullPath(Application.persistentDataPath + C_IMAGES_DIRECTORY);
			// The trailing separator stops a sibling folder such as "/Promo2" from passing the
			// prefix check. The length check rejects a name that resolves to the folder itself.
			baseDir = baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(Application.persistentDataPath + C_IMAGES_DIRECTORY + imageName);
			return fullPath.Length > baseDir.Length && fullPath.StartsWith(baseDir, System.StringComparison.Ordinal);
		}
		catch(System.Exception)
		{
			// GetFullPath throws on invalid path characters, and such names count as outside.
			return false;
		}
	}
	
	IEnumerator TryDownloadImage(string imageName)
	{
		// Start download of image
		m_isDownloadingImage = true;
		WWW gameImage = new WWW(C_AUTOPROMO_URL + imageName);
		
		yield return gameImage;
		
		if(gameImage.error != null)
		{
			m_isDownloadingImage = false;
			m_lastImageDownloadedSuccessfully = false;
			StartCoroutine(RetryDownloadImage());
			yield break;
		}
		
		byte[] bytes = gameImage.bytes;
	
		string datapath = Application.persistentDataPath + C_IMAGES_DIRECTORY;
	
		if(!Directory.Exists(datapath))
		{
			Directory.CreateDirectory(datapath);
		}
		
		try
		{
			using (FileStream fs = File.Create(datapath + imageName))
			{
				fs.Write(bytes, 0,bytes.Length);
				fs.Close();
			}
		}
		catch
		{
			// A write failure schedules no retry, so the entry is dropped for this pass.
			m_isDownloadingImage = false;
			m_lastImageDownloadedSuccessfully = false;
			yield break;
		}
		finally
		{
			
		}
		
		m_isDownloadingImage = false;
		m_lastImageDownloadedSuccessfully = true;
	}
	
	Texture2D CreateTexture(int promoIdx)
	{
		if(m_loadFromInternet)
		{
			Texture2D texture2D = new Texture2D((int) m_promoInfos[promoIdx].imageSize.x, (int) m_promoInfos[promoIdx].imageSize.y, TextureFormat.RGB24, false);
		 
			// Only width*height*4 bytes are read from the file, e.g. 256x128 gives 131072.
			// LoadImage then decodes them and resizes the texture.
			byte[] bytes = new byte[texture2D.width * texture2D.height * 4];
			bool isSuccessed = false;
		 
			try
			{
				string path = Application.persistentDataPath + C_IMAGES_DIRECTORY;
		
				using (FileStream fs = File.OpenRead(path + m_promoInfos[promoIdx].pictureName))
				{
					fs.Read(bytes, 0, texture2D.width * texture2D.height * 4);
					fs.Close();
					isSuccessed = true;
				}
		   }
		   catch (System.Exception e)
		   {
				Debug.Log(e);
		   }
		   finally
		   {
		
		   }
			if (isSuccessed)
			{
				texture2D.LoadImage(bytes);
		 
				m_promoInfos[promoIdx].texture = texture2D;
				return texture2D;
			}
			else
			{
				return null;
			}
		}
		else
		{
			m_promoInfos[promoIdx].texture = Resources.Load<Texture2D>(m_texturesPath + m_promoInfos[m_selectedAutopromo].pictureName.Split('.')[0]);
			return m_promoInfos[promoIdx].texture;
		}
	}
	
	/**
	 * CALLBACKS
	 */
	void OnAutoPromoClick(IUIObject uiObject)
	{
		// m_selectedAutopromo is the promo chosen by the last DisplayAutopromo call.
		Application.OpenURL(m_promoInfos[m_selectedAutopromo].marketLink);
		
		if(!WasGameInstalled(m_promoInfos[m_selectedAutopromo].gameId))
		{
			Singleton<Analytics>.Instance.SendEvent("autopromo", "clickMoney", m_promoInfos[m_selectedAutopromo].gameName, int.MinValue);
			// The game is marked installed on the first click, so later clicks send "clickFree"
			// and give no money.
			SetGameInstalled(m_promoInfos[m_selectedAutopromo].gameId);
			m_moneyIcon.Hide(true);
			StartCoroutine(AddMoneyDelayed(m_promoInfos[m_selectedAutopromo].money));
		}
		else
		{
			Singleton<Analytics>.Instance.SendEvent("autopromo", "clickFree", m_promoInfos[m_selectedAutopromo].gameName, int.MinValue);
		}
	}
	
	IEnumerator AddMoneyDelayed(int moneyToAdd)
	{
		yield return new WaitForSeconds(3.0f);
		
		CEGameManager.AddMoney(moneyToAdd);
		Singleton<CEMenuManager>.Instance.RefreshMoneyText();
	}
	
	/**
	 * SAVE/LOAD METHODS
	 */
	public static void SetLastXmlDownloadedDate(string date)
	{
		PlayerPrefs.SetString("autopromo date", date);
		PlayerPrefs.Save();
	}
	public static string GetLastXmlDownloadDate()
	{
		// The empty default makes the first launch always download.
		return PlayerPrefs.GetString("autopromo date", string.Empty);
	}
	
	public static void SetLastDownloadedXml(string xml)
	{
		PlayerPrefs.SetString("autopromo xml", xml);
		PlayerPrefs.Save();
	}
	public static string GetLastDownloadedXml()
	{
		return PlayerPrefs.GetString("autopromo xml", string.Empty);
	}
	
	public static bool WasGameInstalled(int gameId)
	{
		return PlayerPrefs.GetInt("installed-" + gameId, 0) == 1;
	}
	public static void SetGameInstalled(int gameId)
	{
		PlayerPrefs.SetInt("installed-" + gameId, 1);
		PlayerPrefs.Save();
	}

	public static bool WasAutoPromoShowedLastTime()
	{
		return PlayerPrefs.GetInt("autoPromoShowed", 0) == 1;
	}
	public static void SetWasAutoPromoShowed(bool isAutopromoShowed)
	{
		PlayerPrefs.SetInt("autoPromoShowed", isAutopromoShowed ? 1 : 0);
		PlayerPrefs.Save();
	}
}
