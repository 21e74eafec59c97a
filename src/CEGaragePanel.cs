using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The garage menu panel, where vehicles and items are bought and chosen. Its pages are the
/// vehicles appearing in the garage, in their order, then the items; previous and next move
/// between them.
/// </summary>
public class CEGaragePanel : Singleton<CEGaragePanel>
{
  #region variables

  /// <summary>
  /// Leads back to the panel the garage was opened from.
  /// </summary>
  [SerializeField]
  private UIButton m_backButton = null;

  /// <summary>
  /// Shows the previous page; hidden on the first.
  /// </summary>
  [SerializeField]
  private UIButton m_previousButton = null;

  /// <summary>
  /// Shows the next page; hidden on the last.
  /// </summary>
  [SerializeField]
  private UIButton m_nextButton = null;

  /// <summary>
  /// Buys the vehicle or the item shown; its text is the price. Hidden on an owned vehicle.
  /// </summary>
  [SerializeField]
  private UIButton m_buyButton = null;

  /// <summary>
  /// Selects the vehicle shown; shown on an owned vehicle that is not the selected one.
  /// </summary>
  [SerializeField]
  private UIButton m_selectButton = null;

  /// <summary>
  /// Shown on the selected vehicle.
  /// </summary>
  [SerializeField]
  private UIButton m_selectedIcon = null;

  /// <summary>
  /// The name of the vehicle or of the item shown.
  /// </summary>
  [SerializeField]
  private SpriteText m_nameText = null;

  /// <summary>
  /// The speed of the vehicle shown.
  /// </summary>
  [SerializeField]
  private SpriteText m_speedText = null;

  /// <summary>
  /// The acceleration of the vehicle shown.
  /// </summary>
  [SerializeField]
  private SpriteText m_accelerationText = null;

  /// <summary>
  /// How many of the item shown the player has, out of its maximum.
  /// </summary>
  [SerializeField]
  private SpriteText m_itemCountText = null;

  /// <summary>
  /// Height of the vehicle preview above the vehicle loader.
  /// </summary>
  [SerializeField]
  private float m_previewHeight = 0.0f;

  /// <summary>
  /// Angle around the vertical axis the vehicle preview is shown at.
  /// </summary>
  [SerializeField]
  private float m_previewAngle = 30.0f;

  /// <summary>
  /// The indices of the vehicles appearing in the garage, one page each.
  /// </summary>
  List<int> m_garageVehicles = new List<int>();

  /// <summary>
  /// The page shown: a vehicle of m_garageVehicles, then the items.
  /// </summary>
  int m_currentPage = 0;

  /// <summary>
  /// The item to open on at the next display, -1 for the selected vehicle.
  /// </summary>
  int m_itemToDisplay = -1;

  /// <summary>
  /// The panel the garage was opened from, where back leads.
  /// </summary>
  CEMenuManager.Panels m_previousPanel = CEMenuManager.Panels.HOME;

  /// <summary>
  /// The preview of the vehicle shown, null on an item.
  /// </summary>
  Transform m_vehiclePreview = null;

  #endregion

  #region FlashReadyMonoBehaviour

  /// <see cref="FlashReadyMonoBehaviour"/>
  public override void InitializeComponent()
  {
  }

  /// <see cref="MonoBehaviour"/>
  void OnDestroy()
  {
    m_backButton = null;
    m_previousButton = null;
    m_nextButton = null;
    m_buyButton = null;
    m_selectButton = null;
    m_selectedIcon = null;
    m_nameText = null;
    m_speedText = null;
    m_accelerationText = null;
    m_itemCountText = null;
    m_vehiclePreview = null;
  }

  #endregion

  #region public methods

  /// <summary>
  /// Called by CEMenuManager when the panel is shown, while the panel it comes from is still the
  /// panel manager's current one: opens on the prepared item, else on the selected vehicle.
  /// </summary>
  public void OnDisplay()
  {
    UIPanelBase previousPanel = UIPanelManager.instance.CurrentPanel;
    m_previousPanel = CEMenuManager.Panels.HOME;
    if (previousPanel != null && previousPanel.GetComponent<CELevelSelectionPanel>() != null)
    {
      m_previousPanel = CEMenuManager.Panels.LEVEL_SELECTION;
    }
    else if (previousPanel != null && previousPanel.GetComponent<CEOptionsPanel>() != null)
    {
      m_previousPanel = CEMenuManager.Panels.OPTIONS;
    }

    CEGameManager gameManager = Singleton<CEGameManager>.Instance;
    m_garageVehicles.Clear();
    for (int i = 0; i < gameManager.GetBuyableVehicleCnt(); i++)
    {
      if (gameManager.IsVehicleAppearingInGarage(i))
      {
        m_garageVehicles.Add(i);
      }
    }

    if (m_itemToDisplay >= 0)
    {
      m_currentPage = m_garageVehicles.Count + m_itemToDisplay;
      m_itemToDisplay = -1;
    }
    else
    {
      m_currentPage = Mathf.Max(m_garageVehicles.IndexOf(CEOptionsManager.GetSelectedVehicle()), 0);
    }

    m_backButton.SetValueChangedDelegate(OnBackClick);
    m_previousButton.SetValueChangedDelegate(OnPreviousClick);
    m_nextButton.SetValueChangedDelegate(OnNextClick);
    m_buyButton.SetValueChangedDelegate(OnBuyClick);
    m_selectButton.SetValueChangedDelegate(OnSelectClick);

    DisplayPage();
  }

  /// <summary>
  /// Called by CEMenuManager when the panel is hidden: its buttons stop answering and the vehicle
  /// preview goes.
  /// </summary>
  public void OnHide()
  {
    m_backButton.SetValueChangedDelegate(null);
    m_previousButton.SetValueChangedDelegate(null);
    m_nextButton.SetValueChangedDelegate(null);
    m_buyButton.SetValueChangedDelegate(null);
    m_selectButton.SetValueChangedDelegate(null);

    DestroyPreview();
  }

  /// <summary>
  /// Leaves the garage for the panel it was opened from; uiObject is the button pressed, or null.
  /// </summary>
  public void OnBackClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    Singleton<CEMenuManager>.Instance.DisplayPanel(m_previousPanel);
  }

  /// <summary>
  /// Makes the panel open on the item of that index (0 is the turbo) when it is next shown.
  /// </summary>
  public void PrepareToDisplayItem(int itemIdx)
  {
    m_itemToDisplay = itemIdx;
  }

  /// <summary>
  /// Shows the item of that index (0 is the turbo) at once, the panel being already shown.
  /// </summary>
  public void DisplayItemImmediatly(int itemIdx)
  {
    m_currentPage = m_garageVehicles.Count + itemIdx;
    DisplayPage();
  }

  #endregion

  #region private methods

  /// <summary>
  /// Whether the page shown is an item's.
  /// </summary>
  bool IsItemPage()
  {
    return m_currentPage >= m_garageVehicles.Count;
  }

  /// <summary>
  /// The price of an item, from the last unlocked level's prices.
  /// </summary>
  float GetItemPrice(int itemIdx)
  {
    return Singleton<CEGameManager>.Instance.GetLevelInfo(CEGameManager.GetLastUnlockedLevel()).itemsPrices[itemIdx];
  }

  /// <summary>
  /// Whether the vehicle may be bought now: when vehicles must be bought in order, every vehicle
  /// before it that is for sale must be owned.
  /// </summary>
  bool IsNextVehicleToBuy(int vehicleIdx)
  {
    CEGameManager gameManager = Singleton<CEGameManager>.Instance;
    if (!gameManager.m_mustBuyVehiclesInOrder)
    {
      return true;
    }
    for (int i = 0; i < vehicleIdx; i++)
    {
      if (gameManager.IsVehicleAppearingInGarage(i) && !CEOptionsManager.IsVehicleAvailable(i))
      {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Shows the current page: the navigation buttons, the vehicle preview, then the texts.
  /// </summary>
  void DisplayPage()
  {
    m_previousButton.Hide(m_currentPage == 0);
    m_nextButton.Hide(m_currentPage == m_garageVehicles.Count + Singleton<CEGameManager>.Instance.GetItemsCnt() - 1);

    DestroyPreview();
    if (!IsItemPage())
    {
      int vehicleIdx = m_garageVehicles[m_currentPage];
      Singleton<CEIVehicleLoader>.Instance.LoadVehiclePreview(Singleton<CEGameManager>.Instance.GetBuyableVehicle(vehicleIdx), m_previewHeight, ref m_vehiclePreview, m_previewAngle, vehicleIdx);
    }

    RefreshPage();
  }

  /// <summary>
  /// Shows the name, the price and the state of the vehicle or item of the current page.
  /// </summary>
  void RefreshPage()
  {
    CEGameManager gameManager = Singleton<CEGameManager>.Instance;
    bool isItemPage = IsItemPage();

    m_speedText.Hide(isItemPage);
    m_accelerationText.Hide(isItemPage);
    m_itemCountText.Hide(!isItemPage);

    if (isItemPage)
    {
      int itemIdx = m_currentPage - m_garageVehicles.Count;
      CEGameManager.PurchasableItemInfo item = gameManager.m_itemsInfo[itemIdx];
      m_nameText.Text = item.name;
      m_itemCountText.Text = CEGameManager.GetItemCnt(itemIdx) + "/" + item.maxItems;
      m_buyButton.Text = GetItemPrice(itemIdx).ToString();
      m_buyButton.Hide(false);
      m_selectButton.Hide(true);
      m_selectedIcon.Hide(true);
    }
    else
    {
      int vehicleIdx = m_garageVehicles[m_currentPage];
      CEGameManager.BuyableVehicle vehicle = gameManager.GetBuyableVehicle(vehicleIdx);
      CEICharacsCalculator characsCalculator = Singleton<CEICharacsCalculator>.Instance;
      bool isOwned = CEOptionsManager.IsVehicleAvailable(vehicleIdx);
      bool isSelected = CEOptionsManager.GetSelectedVehicle() == vehicleIdx;
      m_nameText.Text = vehicle.vehicleName;
      m_speedText.Text = vehicle.characteristics[characsCalculator.GetSpeedIdx()].ToString();
      m_accelerationText.Text = vehicle.characteristics[characsCalculator.GetAccIdx()].ToString();
      m_buyButton.Text = vehicle.moneyToBuy.ToString();
      m_buyButton.Hide(isOwned);
      m_selectButton.Hide(!isOwned || isSelected);
      m_selectedIcon.Hide(!isSelected);
    }
  }

  /// <summary>
  /// Removes the vehicle preview, if one is shown.
  /// </summary>
  void DestroyPreview()
  {
    if (m_vehiclePreview != null)
    {
      Destroy(m_vehiclePreview.gameObject);
      m_vehiclePreview = null;
    }
  }

  /// <summary>
  /// Shows the previous page.
  /// </summary>
  void OnPreviousClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    m_currentPage--;
    DisplayPage();
  }

  /// <summary>
  /// Shows the next page.
  /// </summary>
  void OnNextClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    m_currentPage++;
    DisplayPage();
  }

  /// <summary>
  /// Buys the vehicle or the item shown.
  /// </summary>
  void OnBuyClick(IUIObject uiObject)
  {
    if (IsItemPage())
    {
      BuyItem(m_currentPage - m_garageVehicles.Count);
    }
    else
    {
      BuyVehicle(m_garageVehicles[m_currentPage]);
    }
  }

  /// <summary>
  /// Buys the vehicle for its price; refused, with the refusal sound, without enough money or when
  /// it is not the next one to buy.
  /// </summary>
  void BuyVehicle(int vehicleIdx)
  {
    float price = Singleton<CEGameManager>.Instance.GetBuyableVehicle(vehicleIdx).moneyToBuy;
    if (!IsNextVehicleToBuy(vehicleIdx) || CEGameManager.GetMoney() < price)
    {
      Singleton<CEClickSoundManager>.Instance.PlaySound(false);
      return;
    }

    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    CEGameManager.AddMoney(-price);
    CEOptionsManager.SetCarAvailable(vehicleIdx);
    Singleton<CEMenuManager>.Instance.RefreshMoneyText();
    RefreshPage();
  }

  /// <summary>
  /// Buys one more of the item for its price; refused, with the refusal sound, without enough
  /// money or at the item's maximum.
  /// </summary>
  void BuyItem(int itemIdx)
  {
    float price = GetItemPrice(itemIdx);
    int itemCnt = CEGameManager.GetItemCnt(itemIdx);
    if (itemCnt >= Singleton<CEGameManager>.Instance.m_itemsInfo[itemIdx].maxItems || CEGameManager.GetMoney() < price)
    {
      Singleton<CEClickSoundManager>.Instance.PlaySound(false);
      return;
    }

    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    CEGameManager.AddMoney(-price);
    CEGameManager.SetItemCnt(itemIdx, itemCnt + 1);
    Singleton<CEMenuManager>.Instance.RefreshMoneyText();
    Singleton<CEMenuManager>.Instance.RefreshTurboText();
    RefreshPage();
  }

  /// <summary>
  /// Selects the vehicle shown for the next races; the last one puts the game in plus mode.
  /// </summary>
  void OnSelectClick(IUIObject uiObject)
  {
    Singleton<CEClickSoundManager>.Instance.PlaySound(true);
    CEOptionsManager.SetSelectedVehicle(m_garageVehicles[m_currentPage]);
    RefreshPage();
  }

  #endregion
}
