/*
 * Shows a floating "+amount name" label whenever EventManager raises a pickup, moves it up a tenth
 * of the screen height over 3 seconds, then hides it and returns it to its starting height.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PickupMessage : MonoBehaviour
{
	public Text Message;
	
	private RectTransform rect;

	private float tweenHeight;

	private float startY;

	private Tween moveTween;

	private void OnEnable()
	{
		EventManager.OnPickup += EventManager_OnPickup;

		rect = Message.GetComponent<RectTransform>();
		// The baseline is captured on each enable, from wherever the label sits at that moment.
		startY = rect.localPosition.y;

		// Integer division: a 1080-pixel screen gives 108, and 1085 also gives 108.
		tweenHeight = Screen.height / 10;
		
		Message.gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		EventManager.OnPickup -= EventManager_OnPickup;
	}

	private void EventManager_OnPickup(PickupType type, float amount)
	{
		// Kills any running move and snaps the label back, so a new pickup during an old one
		// restarts from startY.
		TweenReset();
		
		var pickupName = type.ToString();

		// Types with an empty case or no case keep the enum name from ToString.
		switch (type)
		{
			case PickupType.Repair:
				pickupName = I2.Loc.ScriptLocalization.Get("Special Powers/Repair Label");
				break;
			case PickupType.DamageIncrease:
				break;
			case PickupType.Speed:
				break;
			case PickupType.Gold:
				pickupName = I2.Loc.ScriptLocalization.Get("Daily Spins/Gold Reward");
				break;
			case PickupType.Cash:
				pickupName = I2.Loc.ScriptLocalization.Get("Daily Spins/Cash Reward");
				break;
			case PickupType.Torpedo:
				pickupName = I2.Loc.ScriptLocalization.Get("Special Powers/Torpedo Label");
				break;
			case PickupType.Missile:
				break;
			case PickupType.Airstrike:
				pickupName = I2.Loc.ScriptLocalization.Get("Special Powers/Airstrike Label");
				break;
		}
		Message.text = "+" + amount + " " + pickupName;
		Message.gameObject.SetActive(true);		

		// TweenReset on completion hides the label again.
		moveTween = rect.DOLocalMoveY(startY + tweenHeight, 3, false).OnComplete(TweenReset);
	}
	
	void TweenReset()
	{
		if (moveTween != null)
		{
			moveTween.Kill();
		}

		Message.gameObject.SetActive(false);
		
		rect.localPosition = new Vector3(rect.localPosition.x, startY, 0);
	}
}
