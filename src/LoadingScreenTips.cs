/*
 * On enable, shows a randomly chosen localized loading tip that differs from the last tip picked.
 * lastTip is static, so the no-repeat rule holds across every instance and across GetTip, which
 * returns the English text from Tips instead of a localized one.
 */
using UnityEngine.UI;
using UnityEngine;
using I2.Loc;

public class LoadingScreenTips : MonoBehaviour
{

	public Text text;
	private int adCounter;

	#region Tips

	private static string[] Tips = new string[]
	{
		"Upgrading your Port buildings gives you access to more options and perks.",
		"You get a Daily Reward and a Daily Spin every time you log in on a new day!",
		"You can double your reward in the Result Screen by watching a video ad!",
		"Use the side guns of your ship to maximize damage against your opponent.",
		"Remember to hire a First Mate and fill up on crew in the Tavern to increase your ship's power!",
		"You can customize your own unique ships with flags and sail designs in the Atelier!",
		"Store your goods in the Warehouse to make sure that your ship can take on new looted cargo.",
		"Visit the Blacksmith for Cannon Upgrades and unique Ammo types.",
		"If you are missing some resources for a Quest, you can always use the Market to find what you need.",
		"Starter Packs are available for purchase to boost new players.",
		"Check out the Headquarters for new available Quests and Daily Missions.",
		"Remember to upgrade your ships in the Shipyard to reach their full potential!",
		"Some ships come with unique bonuses that gives you more loot in the game. Check them out!",
		"The Chain Shot ammo damages the opponent's sails, reducing their speed",
		"Flaming Shots grants additional bonus damage to enemies."
	};

	#endregion
	private static int lastTip = -1;

	void OnEnable()
	{
		string text = string.Empty;

		int index = -1;
		// Redraws until the index differs from lastTip; Random.Range with int arguments excludes
		// the maximum, so 15 tips give indices 0 to 14.
		while (index == -1 || index == lastTip)
		{
			index = Random.Range(0, Tips.Length);
		}

		lastTip = index;
		// Needs localization keys "Loading Screen/Tip 0" to "Loading Screen/Tip 14" to exist, one
		// for each array entry.
		text = ScriptLocalization.Get("Loading Screen/Tip " + index);

		this.text.text = text;
	}

	public static string GetTip()
	{
		int index = -1;
		while (index == -1 || index == lastTip)
		{
			index = Random.Range(0, Tips.Length);
		}

		lastTip = index;

		return Tips[index];
	}
}
