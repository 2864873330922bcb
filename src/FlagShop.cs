/*
 * Start loads the equipped flag, the default flag and the saved unlock set, then shows the
 * National category. Each category list gets the default flag appended and is split into pages of
 * Icons.Length slots. TurnPage fills the slots for the current page and marks each one as owned or
 * for sale. Purchase maps a slot back into the category list, saving the unlock set and the
 * equipped id.
 */
using UnityEngine;
using WelbeVel;
using UnityEngine.UI;
using System.Collections.Generic;
using WelbeVel.UI;
using WelbeVel.Analytics;
using WelbeVel.Utility;
using System.Linq;
using WelbeVel.Serialize;

/// <summary>
/// Pages through flags of one category, buys locked ones for 20 hard currency and equips owned
/// ones. Unlocks persist as an XML list of ids.
/// </summary>
public class FlagShop : MonoBehaviour
{
	/// <summary>
	/// Stores any flags that have been unlocked
	/// </summary>
	private HashSet<string> unlocked = new HashSet<string>();
	private int currentPageIndex;
	private int MaxPages;
	private List<Database.Flag> flags;
	private List<Database.Flag> CurrentFlags;
	private Database.Flag defaultFlag;

	public Image CurrentFlagImage;
	public Image[] Icons;
	public Text TextPageCount;
	public UIButton NextButton;
	public UIButton PreviousButton;

	/// <summary>
	/// Order matters: unlocks must be loaded before SetNewFlags draws the first page, and
	/// CurrentFlags must exist because SetNewFlags calls Clear on it.
	/// </summary>
	void Start()
	{
		GetDefault();
		GetCurrentFlag();
		DeSerializeLocks();

		if (Icons == null)
			Debug.LogWarning("Shit Dawg, your flag icon list is empty!");

		CurrentFlags = new List<Database.Flag>();
        flags = Singleton<Database>.Instance.Flags;
			SetNewFlags (FlagCategory.National);
	}

	/// <summary>
	/// Reads the equipped id, falling back to "Default" when none is stored, shows its icon and
	/// calls SetFlag on a Flag found in the scene, if there is one.
	/// </summary>
	private void GetCurrentFlag()
	{
		string currentFlag = SecurePlayerPrefs.GetString ("CurrentFlag", "Default");
		CurrentFlagImage.sprite = Singleton<Database>.Instance.GetFlag (currentFlag).Icon;
		Flag sceneFlag = FindObjectOfType<Flag> ();
		if (sceneFlag != null)
		{
			sceneFlag.SetFlag ();
		}
	}

	private void GetDefault()
	{
		// SingleOrDefault gives null when no flag has this id and throws if more than one does.
		defaultFlag = Singleton<Database>.Instance.Flags.Where (x => x.ID == "Default").SingleOrDefault();
	}

	private void DeSerializeLocks()
	{
		// Nothing stored (or unreadable) is the first-run case. The list is XML, as the flags page and chests store it.
		List<string> flags = SerializeToString.XmlDeserializeFromString<List<string>>(SecurePlayerPrefs.GetString("FlagUnlocks", string.Empty));
		if (flags != null) {
			for (int i = 0; i < flags.Count; i++)
				unlocked.Add (flags [i]);
		} else {
			// Seeds the default flag as owned and writes the set back, so later loads find a list.
			unlocked.Add("Default");
			Serialize ();
		}
	}

	void Serialize()
	{
		List<string> flags = new List<string>(unlocked);
		SecurePlayerPrefs.SetString ("FlagUnlocks", SerializeToString.XmlSerializeToString(flags));
	}

	/// <summary>
	/// Index is the slot on the current page. With 4 icons, slot 3 on the second page (index 1)
	/// maps to CurrentFlags[1 * 4 + 3] = 7. An owned flag is just equipped; a locked one is
	/// unlocked and equipped only if the purchase succeeds.
	/// </summary>
	public void Purchase(int Index)
	{
		Debug.Log (Index);
		string flagID = CurrentFlags[currentPageIndex * Icons.Length + Index].ID;
		if (!unlocked.Contains (CurrentFlags [currentPageIndex * Icons.Length + Index].ID)) 
		{
			if (Singleton<Account>.Instance.PurchaseItem (20, CurrencyType.HardCurrency))
			{
				Database.Flag f = CurrentFlags [currentPageIndex * Icons.Length + Index];

				unlocked.Add (f.ID);
				Serialize ();
				TurnPage (0);
				SecurePlayerPrefs.SetString ("CurrentFlag", flagID);
				GetCurrentFlag ();

				AnalyticsManager.CreateEvent("Flags", "Purchased " + flagID);
			}
		} else
		{
			SecurePlayerPrefs.SetString ("CurrentFlag", flagID);
			GetCurrentFlag();
		}
	}

	private void TurnPage(int direction)
	{
		currentPageIndex = ValidatePageIndex (currentPageIndex + direction);

		int maxIcons = Icons.Length;
		int displayedFlagsCount = maxIcons;
		// Only the last page can be partial. With 4 icons, 10 flags give 3 pages and 10 % 4 = 2
		// slots on the last page; 8 flags give 8 % 4 = 0, which means a full page of 4.
		if (currentPageIndex == MaxPages - 1)
		{
			//Display all flags because there are less flags than the maximum amount to display
			if (CurrentFlags.Count < maxIcons)
			{
				displayedFlagsCount = CurrentFlags.Count;
			}
			else
			{
				displayedFlagsCount = CurrentFlags.Count % maxIcons;
				if (displayedFlagsCount == 0)
				{
					displayedFlagsCount = maxIcons;
				}
			}
		}

		int count = (CurrentFlags.Count < Icons.Length) ? CurrentFlags.Count : Icons.Length;

		//Loops through all the Flag images we have
		for (int i = 0; i < Icons.Length; i++)
		{
			if (i < displayedFlagsCount && i < count) {
					bool b = unlocked.Contains (CurrentFlags[currentPageIndex * Icons.Length + i].ID);
			        string iconPath = CurrentFlags[currentPageIndex*Icons.Length + i].Path;
				Icons [i].sprite = UtilityFunctions.GetAsset<Sprite>(iconPath, iconPath);
					Icons [i].transform.parent.Find ("Purchase").gameObject.SetActive(!b);
					Icons [i].transform.parent.Find ("Owned").gameObject.SetActive(b);
				}
			//If the flag is set to show yet apparently doesn't exist, hide it.
			Icons[i].transform.parent.gameObject.SetActive (i < displayedFlagsCount);


		}

		SetUIText();
		HandleButtons(currentPageIndex);
	}

	public void Next()
	{
		TurnPage(1);
	}

	public void Previous()
	{
		TurnPage(-1);
	}

	/// <summary>
	/// Clamps to 0..MaxPages-1, so Next on the last page or Previous on the first page just redraws
	/// that page.
	/// </summary>
	private int ValidatePageIndex(int num)
	{
		if (num < 0)
		{
			return 0;
		}

		if (num > MaxPages - 1)
		{
			return MaxPages - 1;
		}

		return num;
	}

	private void SetUIText()
	{
		if (TextPageCount != null)
		{
			TextPageCount.text = (currentPageIndex+1) + " / " + MaxPages;
		}
	}

	public void ShowSpecial()
	{
		SetNewFlags(FlagCategory.Special);
	}

	public void ShowNational()
	{
		SetNewFlags(FlagCategory.National);
	}

	private void SetNewFlags(FlagCategory cat)
	{
		CurrentFlags.Clear();
		// FindAll returns a new list, so the Clear above empties the previous list rather than
		// this one. The default flag is appended last, so it fills the final slot of every
		// category.
		CurrentFlags = flags.FindAll(delegate(Database.Flag x) { return x.FlagCat == cat; });
		CurrentFlags.Add (defaultFlag);
		
		// The page count is rounded up; for example, 9 flags on 4 icons give 3 pages.
		MaxPages = Mathf.CeilToInt((float)(CurrentFlags.Count) / (float)(Icons.Length));
		currentPageIndex = 0;
		TurnPage(0);
	}

	private void HandleButtons(int num)
	{
		NextButton.Interactable = (MaxPages > 1) && (num < MaxPages - 1);
		PreviousButton.Interactable = (MaxPages > 1) && (num > 0);
	}
}
