/*
 * One clickable icon in the promo carousel. Init binds a promo entry, its texture and a click
 * handler, and shows the money badge only for games not yet marked installed. A click opens the
 * store link, and the first click on an uninstalled game marks it installed and pays the reward
 * three seconds later.
 */
using UnityEngine;
using System.Collections;

public class CEAutoPromoIcon : MonoBehaviour 
{
	private UIButton m_autopromoButton;
	private string m_link;
	[System.NonSerialized]
	public CEAutopromoCarousel.PromoInfo m_promoInfo;
	public UIButton m_moneyIcon;
	
	public void Init(CEAutopromoCarousel.PromoInfo promoInfo, bool wasInstalled)
	{
		m_promoInfo = promoInfo;
		
		if(m_autopromoButton == null)
			m_autopromoButton = GetComponent<UIButton>();
		
		m_link = promoInfo.marketLink;
		
		m_autopromoButton.SetTexture(promoInfo.texture);
		// A full 0–1 UV rect shows the whole loaded texture.
		m_autopromoButton.SetUVs(new Rect(0,0,1,1));
		m_autopromoButton.SetValueChangedDelegate(OnIconClick);

		m_moneyIcon.Hide(wasInstalled);
	}
	
	void OnDestroy()
	{
		m_autopromoButton = null;
		m_moneyIcon = null;
	}
	
	void OnIconClick(IUIObject uiObject)
	{
		Application.OpenURL(m_promoInfo.marketLink);
		if (!CEAutopromoCarousel.WasGameInstalled(m_promoInfo.gameId))
		{
			Singleton<Analytics>.Instance.SendEvent("autopromo", "clickMoney", m_promoInfo.gameName, int.MinValue);
			// Marking the game installed before the delayed payout means the carousel refresh in
			// AddMoneyDelayed already counts it, and any later click is logged as free.
			CEAutopromoCarousel.SetGameInstalled(m_promoInfo.gameId);
			StartCoroutine(AddMoneyDelayed(m_promoInfo.money));
			m_moneyIcon.Hide(true);
		}
		else
		{
			Singleton<Analytics>.Instance.SendEvent("autopromo", "clickFree", m_promoInfo.gameName, int.MinValue);
		}
	}
	
	private IEnumerator AddMoneyDelayed(int moneyToAdd)
	{
		yield return new WaitForSeconds(3.0f);
		Singleton<CEAutopromoCarousel>.Instance.OnGameIconClickedForMoney();
		CEGameManager.AddMoney(moneyToAdd);
		Singleton<CEMenuManager>.Instance.RefreshMoneyText();
	}
	
	public void Display(bool displayIcon)
	{
		gameObject.SetActive(displayIcon);
	}
}
