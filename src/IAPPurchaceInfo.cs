/*
 * Drives a shop preview panel with five categories: a UISwitchMenu index change calls MenuChanged,
 * which recolours the header, swaps tab visibility and, on a category's first visit, takes a
 * starting product from StartIAP. UpdateMenu then casts the shared IAPProduct to that category's
 * type while updateIAPProduct is set, or otherwise restores the product last shown there, and
 * hands off to the matching Info method to fill the text, image or 3D preview. PurchaseObject
 * branches on CurrentPreview: gold and chests are paid with in-game IAP currency, while gems,
 * ships and packs go through IAPManager.BuyProduct.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Analytics;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.MiniGames.Treasury;
using WelbeVel.UI;
using System.Collections.Generic;
using WelbeVel.Utility;
using BattleShip.IAP;
using I2.Loc;

public class IAPPurchaceInfo : MonoBehaviour
{

	/// <summary>
	/// Values line up with the menu indices 0 to 4, so BookKeeperColors, BookKeeperTexts,
	/// BookKeeperTabs and StartIAP must follow this same order.
	/// </summary>
	public enum IAPInfo
	{
		Ships, Gems, Gold, Packs, Chests
	}

	public IAPInfo CurrentPreview;

	//Preview Data
	[Header("Preview Objects")]
	public Image PreviewImage;
	public RawImage PreviewRawImage;
	public Text PreviewText;
	public Text PreviewPrice;
	public Text PreviewTitle;
	public UIButton PurchaseBtn;
	public Spin3DObject Preview3D;

	//Preview Bonus data
	[Header("Preview Bonus Objects")]
	public Image PreviewBonusContainer;
	public Image PreviewBonusImage;
	public Text PreviewBonusText;
	public Text PreviewBonusOnlyText;

	//BookKeeper Data
	[Header("Book Objects")]
	public Image BookKeeper;
	public Text BookKeeperText;
	public List<Text> PackValues = new List<Text>();
	public List<int> PackItemsAmount = new List<int> ();

	//StarterPack objects
	[Header("StarterPack Objects")]
	public GameObject PackItems;

	//ShipStats
	[Header("Ship Stats")]
	public GameObject PreviewShipStatsObject;
	public List<Text> PreviewShipStats = new List<Text>();

	//Data
	[Header("Preview Data")]
	public List<Color32> BookKeeperColors = new List<Color32> ();
	public List<string> BookKeeperTexts = new List<string> ();
	public List<GameObject> BookKeeperTabs = new List<GameObject> ();
	public List<IAPProduct> StartIAP = new List<IAPProduct> ();

	public TreasuryItemsData TreasuryItemsData;

	/// <summary>
	/// Product most recently chosen by MenuChanged or OnShowIAPInfo; UpdateMenu casts it to
	/// whichever category is shown.
	/// </summary>
	private IAPProduct IAPProduct;

	private IAPCurrencyProduct IAPCurrenctyProduct;

	private HardCurrencyProduct HardCurrenctyProduct;

	private StarterPackProduct PackProduct;

	private ShipProduct ShipProduct;

	private TreasureChestProduct ChestProduct;

	/// <summary>
	/// Stays -1 until the first MenuChanged; OnShowIAPInfo uses it to know which category to
	/// refresh.
	/// </summary>
	private int lastBookKeeperTab = -1;

	/// <summary>
	/// Each Last* field holds what its Info method last displayed, so a revisit can restore it and
	/// PurchaseObject can buy the gold pack on screen.
	/// </summary>
	private IAPCurrencyProduct LastIAPCurrenctyProduct;

	private HardCurrencyProduct LastHardCurrenctyProduct;

	private StarterPackProduct LastPackProduct;

	private ShipProduct LastShipProduct;

	private TreasureChestProduct LastChestProduct;

	private Sprite lastImage;

	/// <summary>
	/// Holds a purchased chest's contents until the treasure scene finishes loading and the
	/// animation can play them.
	/// </summary>
	private TreasuryItemsData.TreasureInfo curInfo;
	private List<TreasureItem> curRewards;

	/// <summary>
	/// When true, the next UpdateMenu casts IAPProduct into the category field; when false, it
	/// restores the Last* value instead.
	/// </summary>
	private bool updateIAPProduct = true;

	void Awake()
	{
		UISwitchMenu switchMenu = GetComponent<UISwitchMenu>();
		switchMenu.OnIndexChanged.AddListener(MenuChanged);

		PurchaseBtn.onClick.AddListener(PurchaseObject);
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	/// <summary>
	/// Changes the diplayed IAPCategory
	/// </summary>
	public void MenuChanged(int num)
	{
		// The int maps straight onto the enum, e.g. 3 becomes Packs.
		CurrentPreview = (IAPInfo)num;

		BookKeeper.color = BookKeeperColors[num];
		BookKeeperText.text = BookKeeperTexts[num];

		// After the first call, the previous tab is shown again before the new one is hidden;
		// going from 1 to 3 reactivates tab 1 and hides tab 3. Picking the same index twice leaves
		// it hidden.
		if (lastBookKeeperTab >= 0)
		{
			BookKeeperTabs[lastBookKeeperTab].SetActive(true);
			BookKeeperTabs[num].SetActive(false);
			lastBookKeeperTab = num;
		}
		else
		{
			lastBookKeeperTab = num;
			BookKeeperTabs[num].SetActive(false);
		}


		// A starting product is only assigned when the category has none yet, so later visits keep
		// the product chosen earlier.
		switch (num)
		{
			case 0:
				if (ShipProduct == null)
				{
					// The cast in UpdateMenu needs StartIAP[0] to be a ShipProduct, [1] an
					// IAPCurrencyProduct, [2] a HardCurrencyProduct, [3] a StarterPackProduct and
					// [4] a TreasureChestProduct; any other type throws InvalidCastException.
					IAPProduct = StartIAP[0];
					updateIAPProduct = true;
				}
				break;

			case 1:
				if (IAPCurrenctyProduct == null)
				{
					IAPProduct = StartIAP[1];
					updateIAPProduct = true;
				}

				break;

			case 2:
				if (HardCurrenctyProduct == null)
				{
					IAPProduct = StartIAP[2];
					updateIAPProduct = true;
				}

				break;

			case 3:
				if (PackProduct == null)
				{
					IAPProduct = StartIAP[3];
					updateIAPProduct = true;
				}
				break;

			case 4:
				if (ChestProduct == null)
				{
					IAPProduct= StartIAP[4];
					updateIAPProduct = true;
				}
				break;
		}

		UpdateMenu(num);
	}

	/// <summary>
	/// Shows the product with this ID under the current tab, so it must be of that tab's type.
	/// Before any MenuChanged the tab is -1, no case matches, and nothing is displayed.
	/// </summary>
	void OnShowIAPInfo(string id)
	{	
		IAPProduct = Singleton<IAPManager>.Instance.GetProduct(id);
		updateIAPProduct = true;
		UpdateMenu(lastBookKeeperTab);
	}

	void UpdateMenu(int num)
	{
		switch (num)
		{
			case 0:

				if (IAPProduct != null)
				{
					// The flag is cleared whenever a product is present, so the next call without
					// a new product falls back to the one last displayed.
					if (updateIAPProduct)
						ShipProduct = (ShipProduct)IAPProduct;
					else
						ShipProduct = LastShipProduct;
					
					updateIAPProduct = false;
				}

				// Called even when IAPProduct is null; ShipInfo then does nothing if no ship has
				// been set.
				ShipInfo();

				break;

			case 1:

				if (IAPProduct != null)
				{
					if (updateIAPProduct)
						IAPCurrenctyProduct = (IAPCurrencyProduct)IAPProduct;
					else
					{
						IAPCurrenctyProduct = LastIAPCurrenctyProduct;
					}	
					updateIAPProduct = false;
				}

				GemsInfo();
				break;

			case 2:

				if (IAPProduct != null)
				{
					if (updateIAPProduct)
						HardCurrenctyProduct = (HardCurrencyProduct)IAPProduct;
					else
					{
						HardCurrenctyProduct = LastHardCurrenctyProduct;
					}

					updateIAPProduct = false;
				}

				GoldInfo();

				break;				

			case 3:
				if (IAPProduct != null)
				{
					if (updateIAPProduct)
						PackProduct = (StarterPackProduct)IAPProduct;
					else
					{
						PackProduct = LastPackProduct;
					}
					updateIAPProduct = false;
				}


				PacksInfo();

				break;

			case 4:
				if (IAPProduct != null)
				{
					if (updateIAPProduct)
						ChestProduct = (TreasureChestProduct)IAPProduct;
					else
					{
						ChestProduct = LastChestProduct;
					}
					updateIAPProduct = false;
				}
				ChestsInfo();

				break;
		}
	}

	public void PurchaseObject()
	{
		// PurchaseItem returns whether the IAP-currency payment succeeded; gold is credited only
		// then.
		if(CurrentPreview== IAPInfo.Gold)
		{
			if (Singleton<Account>.Instance.IapCurrencyProperty.PurchaseItem(LastHardCurrenctyProduct.IAPCurrencyPrice))
			{
				Singleton<Account>.Instance.HardCurrencyProperty.AddCurrency(LastHardCurrenctyProduct.Amount);

				// Analytics events are sent only from real builds outside IAPManager test mode;
				// the chest branch applies the same check.
				if (!Application.isEditor && !Singleton<IAPManager>.Instance.TestMode)
				{
					AnalyticsManager.CreateEvent("GoldPacks", AnalyticsFacilitator.IAPLocation + ": Purchased " + LastHardCurrenctyProduct.Amount + " Gold");
				}
			}
		}
		else if (CurrentPreview == IAPInfo.Gems)
		{
			Singleton<IAPManager>.Instance.BuyProduct(IAPCurrenctyProduct.ID);
		}
		else if (CurrentPreview == IAPInfo.Chests)
		{
			if (Singleton<Account>.Instance.IapCurrencyProperty.PurchaseItem(ChestProduct.IAPCurrencyPrice, transform.position))
			{

				// Rewards are rolled and opened right away; the treasure scene only presents the
				// stored curInfo and curRewards once loading completes.
				curInfo = TreasuryItemsData.GetNewFixed(ChestProduct.ChestIndex, false);
				curRewards = TreasuryItemsData.OpenTreasure(curInfo);
				if (TreasureSceneLoaderUI.Instance != null)
				{
					TreasureSceneLoaderUI.Instance.LoadingFinish.AddListener(OnTreasureSceneLoadingFinish);
					TreasureSceneLoaderUI.Instance.LoadScene();
				}

				string name = "";
				// ChestIndex 0 is logged as Normal, 1 as Epic, and any other value as Legendary.
				name = ChestProduct.ChestIndex == 0 ? "Normal" : ChestProduct.ChestIndex == 1 ? "Epic" : "Legendary";

				if (!Application.isEditor && !Singleton<IAPManager>.Instance.TestMode)
				{
					AnalyticsManager.CreateEvent("TreasureChests", AnalyticsFacilitator.IAPLocation + ": Purchased " + name);
				}

			}
		}
		else
		{
			// Only Ships or Packs reach this branch.
			IAPProduct product = CurrentPreview == IAPInfo.Ships ? (IAPProduct)ShipProduct : PackProduct;
			if (!product.IsPurchased)
			{
				Singleton<IAPManager>.Instance.BuyProduct(product.ID);
				// Disabled so the same non-consumable cannot be requested again from this screen.
				PurchaseBtn.Interactable = false;
			}
		}
	}

	void ShipInfo()
	{
		if (ShipProduct != null)
		{
			// Ships can be owned only once, so the button is live only while the ship is
			// unpurchased.
			if (!ShipProduct.IsPurchased)
			{
				PurchaseBtn.Interactable = true;
			}
			else
			{
				PurchaseBtn.Interactable = false;
			}


			Preview3D.gameObject.SetActive(true);
			LastShipProduct = ShipProduct;			
			// Ships use the 3D preview, so the price text and the flat image are hidden.
			PreviewScreen(true, true);
			BonusPreviewScreen(false, false);
			PreviewText.text = ShipProduct.Description;
			PreviewTitle.text = ShipProduct.Titel;
			PreviewShipStatsObject.SetActive(true);
			Preview3D.Show3DObject(ShipProduct);
		}
	}

	void GemsInfo()
	{
		if (IAPCurrenctyProduct != null)
		{
			PurchaseBtn.Interactable = true;
			LastIAPCurrenctyProduct = IAPCurrenctyProduct;
			PreviewScreen(true, false);
			BonusPreviewScreen(false, false);
			PreviewImage.sprite = IAPCurrenctyProduct.Sprite;
			PreviewText.text = IAPCurrenctyProduct.Description;
			PreviewPrice.text = IAPCurrenctyProduct.Price.ToString();
			PreviewTitle.text = IAPCurrenctyProduct.Titel;
		}
	}

	void GoldInfo()
	{
		if (HardCurrenctyProduct != null)
		{
			PurchaseBtn.Interactable = true;
			LastHardCurrenctyProduct = HardCurrenctyProduct;
			PreviewScreen(true, false);
			BonusPreviewScreen(false, false);
			PreviewImage.sprite = HardCurrenctyProduct.Sprite;
			PreviewText.text = HardCurrenctyProduct.Description;
			PreviewPrice.text = HardCurrenctyProduct.Price.ToString();
			PreviewTitle.text = HardCurrenctyProduct.Titel;
		}
	}

	void PacksInfo()
	{
		if (PackProduct != null)
		{
			if (!PackProduct.IsPurchased)
			{
				PurchaseBtn.Interactable = true;
			}
			else
			{
				PurchaseBtn.Interactable = false;
			}

			LastPackProduct = PackProduct;
			PreviewScreen(true, false);
			BonusPreviewScreen(true, true);
			PreviewImage.sprite = PackProduct.Sprite;
			PreviewText.text = PackProduct.Description;
			PreviewPrice.text = PackProduct.Price.ToString();
			PreviewTitle.text = PackProduct.Titel;

			// The list is reused in place when it already has three slots; otherwise it is rebuilt
			// to exactly gold, first ammo and second ammo, so Ammo needs at least two entries.
			if (PackItemsAmount.Count == 3)
			{
				PackItemsAmount[0] = PackProduct.HardCurrency;
				PackItemsAmount[1] = PackProduct.Ammo[0].Amount;
				PackItemsAmount[2] = PackProduct.Ammo[1].Amount;
			}
			else
			{
				if (PackItemsAmount.Count > 0)
				{
					PackItemsAmount.Clear();
				}
				PackItemsAmount.Add(PackProduct.HardCurrency);
				PackItemsAmount.Add(PackProduct.Ammo[0].Amount);
				PackItemsAmount.Add(PackProduct.Ammo[1].Amount);
			}
			// With 500 gold and ammo of 10 and 5, this reads "Contains:", "-500 Gold", "-10
			// Chainshot ammo", "-5 Firecannon ammo" on separate lines.
			PreviewBonusOnlyText.text = "Contains:" + "\n" + "-" + PackItemsAmount[0] + " Gold" + "\n" + "-" + PackItemsAmount[1]
				+ " Chainshot ammo" + "\n" + "-" + PackItemsAmount[2] + " Firecannon ammo";
			// Set after PreviewScreen, which switches PackItems off for any category other than
			// Packs.
			PackItems.SetActive(true);

			// Indexes PackItemsAmount, which has three entries, so PackValues can hold at most
			// three texts.
			for(int i = 0; i < PackValues.Count; i++)
			{
				PackValues[i].text = PackItemsAmount[i].ToString();
			}
		}
	}

	void ChestsInfo()
	{
		if(ChestProduct != null)
		{
			PurchaseBtn.Interactable = true;
			Preview3D.gameObject.SetActive(true);
			LastChestProduct = ChestProduct;
			PreviewScreen(true, true);
			BonusPreviewScreen(false, false);
			PreviewText.text = ChestProduct.Description;
			PreviewTitle.text = ChestProduct.Titel;
			Preview3D.Show3DObject(ChestProduct);
		}
	}

	#region Preview

	/// <summary>
	/// In 3D mode the RawImage replaces the sprite image and the price is hidden. Whatever is
	/// passed in, ship stats are hidden outside Ships and pack items outside Packs.
	/// </summary>
	void PreviewScreen(bool enable, bool show3DObject)
	{
		if (enable)
		{
			PreviewText.enabled = true;
			PreviewTitle.enabled = true;
			if (show3DObject)
			{
				PreviewImage.enabled = false;
				PreviewRawImage.enabled = true;
				PreviewPrice.enabled = false;
				Preview3D.gameObject.SetActive(true);
			}
			else
			{
				PreviewImage.enabled = true;
				PreviewRawImage.enabled = false;
				PreviewPrice.enabled = true;
				Preview3D.gameObject.SetActive(false);
			}
		}
		else
		{
			PreviewImage.enabled = false;
			PreviewText.enabled = false;
			PreviewPrice.enabled = false;
			PreviewTitle.enabled = false;

			PreviewRawImage.enabled = false;
		}

		if (CurrentPreview != IAPInfo.Ships)
		{
			PreviewShipStatsObject.SetActive(false);
		}

		if (CurrentPreview != IAPInfo.Packs)
		{
			PackItems.SetActive(false);
		}
	}

	/// <summary>
	/// textOnly shows only PreviewBonusOnlyText; otherwise the bonus image and text are shown
	/// instead.
	/// </summary>
	void BonusPreviewScreen(bool enable, bool textOnly)
	{
		if (enable)
		{
			PreviewBonusContainer.enabled = true;

			if (textOnly)
			{
				PreviewBonusOnlyText.enabled = true;
				PreviewBonusImage.enabled = false;
				PreviewBonusText.enabled = false;
			}
			else
			{
				PreviewBonusOnlyText.enabled = false;
				PreviewBonusImage.enabled = true;
				PreviewBonusText.enabled = true;
			}
		}
		else
		{
			PreviewBonusContainer.enabled = false;
			PreviewBonusImage.enabled = false;
			PreviewBonusText.enabled = false;
			PreviewBonusOnlyText.enabled = false;
		}
	}

	#endregion

	/// <summary>
	/// The listener is removed here so it fires once for each chest purchase that registered it.
	/// </summary>
	protected void OnTreasureSceneLoadingFinish()
	{
		MenuManager.Instance.OpenMenu("OpenTreasureAnimation", false, true);
		TreasureSceneLoaderUI.Instance.LoadingFinish.RemoveListener(OnTreasureSceneLoadingFinish);
		OpenTreasureAnimation.PlayTreasureAnim(curInfo, curRewards, TreasuryItemsData);
	}
}
