/*
 * Plays a chest-opening reward reveal for a list of rewards. The static PlayTreasureAnim forwards
 * to the instance that most recently ran Awake, and that instance spawns a chest plus one card per
 * reward and shows the camera and canvas. It then schedules a chain of DOTween delayed calls: the
 * chest drops and opens, the cards appear one after another, and then either all cards open on
 * their own or an open-all button appears. Each card's OnCardOpen event increments a counter, and
 * once every card is open the close button appears. Closing either invokes OnComplete or resets
 * and closes the current menu.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelbeVel.Utility;
using WelbeVel.Audio;
using WelbeVel.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;

namespace WelbeVel.MiniGames.Treasury
{
	public class OpenTreasureAnimation : MonoBehaviour
	{

		public Camera Camera;
		public GameObject Canvas;

		[Header("Treasure")]
		public Transform TreasureSpawnPoint;
		public GameObject DefaultChestPrefab;
		public bool OpenCardsDirect;

		/// <summary>
		/// Spawned chest instance, hidden until the drop step; Reset and Cleanup destroy it.
		/// </summary>
		protected GameObject _treasure;

		public GameObject DefaultCardPrefab;
		public Transform CardSpawnParent;
		public Image CardBackGround;
		public UIButton OpenAllCardsButton;
		public UIButton CloseButton;

		/// <summary>
		/// One entry per spawned card; OnCardOpen compares its count against this array's length.
		/// </summary>
		protected CardInfo[] _cards;

		public Animator CameraAnim;

		[Header("Sounds")]
		public AudioClip ChestDrop;
		public AudioClip ChestOpen;

		protected int _cardCount;

		public float SpawnScale = 1f;
		/// <summary>
		/// Seconds added after the last card intro before the open-all button appears.
		/// </summary>
		public int OpenAllCardsDelay = 5;

		[Header("Card")]
		public float StartCardAnim = 2f;
		public float CardAnimDelay = .3f;

		[Header("Treasure")]
		public float TreasureDelay = .5f;

		/// <summary>
		/// Fixed slots: 0 chest delay, 1 and 2 sounds, 3 card start, 4 background fade, 5 card
		/// intros, 6 auto open, 7 open-all button reveal, 8 card opens, 9 and 10 close button.
		/// OnDisable kills every non-null slot.
		/// </summary>
		protected Tween[] _tweens = new Tween[11];

		public float OpenDelay = .2f;

		protected class CardInfo
		{
			public GameObject Obj;
			public Cardfx Cardfx;
		}

		/// <summary>
		/// Set in Awake and cleared in OnDestroy only if it still points at this object;
		/// PlayTreasureAnim does nothing while it is null.
		/// </summary>
		protected static OpenTreasureAnimation _instance;

		/// <summary>
		/// When set, the close button invokes this instead of resetting and closing the menu.
		/// </summary>
		public Action OnComplete;

		protected virtual void Awake()
		{
			_instance = this;
		}

		protected virtual void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
		}

		protected virtual void OnEnable()
		{
			Reset();

			// Added on each enable and removed in OnDisable, so it is registered once.
			if (OpenAllCardsButton != null)
				OpenAllCardsButton.onClick.AddListener(OpenAllCards);

			if (CloseButton != null)
				CloseButton.onClick.AddListener(OnCloseButton);
		}

		/// <summary>
		/// Tears down in a fixed order: it removes the listeners, kills the pending tweens, then
		/// calls Reset, which destroys the spawned objects and hides the camera and canvas.
		/// </summary>
		protected virtual void OnDisable()
		{

			if (CloseButton != null)
				CloseButton.onClick.RemoveListener(OnCloseButton);

			if (OpenAllCardsButton != null)
				OpenAllCardsButton.onClick.RemoveListener(OpenAllCards);

			foreach (Tween t in _tweens)
				if (t != null)
					t.Kill();

			Reset();
		}

		[ContextMenu("Play Open Treasure")]
		protected virtual void Debug_PlayOpenTreasure()
		{
			if (!FindObjectOfType<UnityEngine.EventSystems.EventSystem>())
			{
				GameObject go = new GameObject("EventSystem");
				go.AddComponent<UnityEngine.EventSystems.EventSystem>();
				go.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>().forceModuleActive = true;
			}

			//Setup
			_cards = new CardInfo[4];
			Camera.gameObject.SetActive(true);
			Canvas.gameObject.SetActive(true);

			//Cards
			for (int i = 0; i < 4; i++)
			{
				CardInfo info = new CardInfo();
				info.Obj = Instantiate(DefaultCardPrefab, CardSpawnParent);
				((RectTransform)info.Obj.transform).ResetLocalRectTransform();

				//Get fx card
				info.Cardfx = info.Obj.GetComponentInChildren<Cardfx>();
				info.Cardfx.gameObject.SetActive(false);
				info.Cardfx.OnCardOpen += OnCardOpen;

				_cards[i] = info;
			}

			//Treasure
			_treasure = Instantiate(DefaultChestPrefab, TreasureSpawnPoint);
			_treasure.transform.localPosition = Vector3.zero;
			_treasure.transform.localScale = Vector3.one * SpawnScale;
			_treasure.SetActive(false);

			PlayTreasureAnimation();
		}

		/// <summary>
		/// The callback replaces any earlier OnComplete, even when it is null, so passing none
		/// brings back the reset-and-close behaviour.
		/// </summary>
		public static void PlayTreasureAnim(TreasuryItemsData.TreasureInfo treasureInfo, List<TreasureItem> rewards, TreasuryItemsData data, Action callback = null)
		{
			if (_instance != null)
			{
				_instance.OnComplete = callback;
				_instance.PlayOpenTreasure(treasureInfo, rewards, data);
			}
		}

		/// <summary>
		/// Calls Cleanup first, so a replay destroys the previous chest and cards. The card count
		/// follows rewards.Count.
		/// </summary>
		public virtual void PlayOpenTreasure(TreasuryItemsData.TreasureInfo treasureInfo, List<TreasureItem> rewards, TreasuryItemsData data)
		{
			//Setup
			Cleanup();
			Camera.gameObject.SetActive(true);
			Canvas.gameObject.SetActive(true);

			//Treasure
			Renderer meshPrefab = data.GetTreasureChest(treasureInfo.TreasureChestIndex).MeshPrefab;
			GameObject treasureAsset = meshPrefab != null ? meshPrefab.gameObject : null;
			// Falls back to DefaultChestPrefab when the chest has no MeshPrefab.
			_treasure = Instantiate(treasureAsset != null ? treasureAsset : DefaultChestPrefab, TreasureSpawnPoint);
			_treasure.transform.localPosition = Vector3.zero;
			_treasure.transform.localScale = Vector3.one * SpawnScale;
			_treasure.SetActive(false);

			int count = rewards.Count;
			_cards = new CardInfo[count];

			for (int i = 0; i < count; i++)
			{
				TreasureItem reward = rewards[i];
				CardInfo info = new CardInfo();

				info.Obj = Instantiate(reward.CardPrefab != null ? reward.CardPrefab : DefaultCardPrefab, CardSpawnParent);
				((RectTransform)info.Obj.transform).ResetLocalRectTransform();

				//Get fx card
				info.Cardfx = info.Obj.GetComponentInChildren<Cardfx>();
				info.Cardfx.Camera = Camera;

				//Apply reward data
				info.Cardfx.SetCardColor(reward.CardHDRIColor);
				info.Cardfx.SetIcon(reward.Icon);

				// An Amount of zero shows the free text AmountText instead of a number.
				if (reward.Amount != 0)
					info.Cardfx.SetAmount(reward.Amount);
				else
					info.Cardfx.SetAmountText(reward.AmountText);

				info.Cardfx.SetTitle(reward.Name);
				info.Cardfx.gameObject.SetActive(false);
				// Each card's open event feeds the OnCardOpen counter.
				info.Cardfx.OnCardOpen += OnCardOpen;

				_cards[i] = info;
			}

			//Play animation
			PlayTreasureAnimation();
		}

		/// <summary>
		/// Example with TreasureDelay 0.5 and StartCardAnim 2: the chest appears and opens at 0.5s,
		/// its sounds play at 0.7s, and the cards start at 2s.
		/// </summary>
		protected virtual void PlayTreasureAnimation()
		{
			TreasureFX _treasureRenderer = _treasure.GetComponent<TreasureFX>();

			//Intro camera
			if (CameraAnim != null)
				CameraAnim.Play("CameraTreasuryIntro");

			//Chest drop
			_tweens[0] = DOVirtual.DelayedCall(TreasureDelay, delegate
			{
				if (ChestDrop != null)
				{
					_tweens[1] = DOVirtual.DelayedCall(.2f, delegate
					{
						AudioManager.Instance.PlayOneShot(ChestDrop, 1f, SoundType.FX);
					}).SetUpdate(true);
				}

				if (ChestOpen != null)
				{
					_tweens[2] = DOVirtual.DelayedCall(.2f, delegate
					{
						AudioManager.Instance.PlayOneShot(ChestOpen, 1f, SoundType.FX);
					}).SetUpdate(true);
				}

				// The chest was hidden when it was spawned, so it is shown just before its open
				// animation starts.
				_treasureRenderer.gameObject.SetActive(true);
				_treasureRenderer.OpenTreasure();
			});

			//Cards anim
			_tweens[3] = DOVirtual.DelayedCall(StartCardAnim, PlayCardAnimation).SetUpdate(true);
		}

		/// <summary>
		/// Example with 4 cards and CardAnimDelay 0.3: the intros start at 0, 0.3, 0.6 and 0.9s. An
		/// auto open follows at 4*0.3+0.3 = 1.5s; otherwise the button appears at 1.2+5 = 6.2s.
		/// </summary>
		public virtual void PlayCardAnimation()
		{
			//Background
			if (CardBackGround != null)
			{
				CardBackGround.gameObject.SetActive(true);
				_tweens[4] = CardBackGround.DOFade(.7f, .5f).SetUpdate(true);
			}

			//Cards
			for (int i = 0; i < _cards.Length; i++)
			{
				// A local copy is taken so each delegate captures its own card rather than the
				// shared loop variable.
				CardInfo card = _cards[i];

				//Card appear animation
				_tweens[5] = DOVirtual.DelayedCall(i * CardAnimDelay, delegate
				{
					card.Cardfx.gameObject.SetActive(true);
					card.Cardfx.PlayCardIntro();
				}).SetUpdate(true);
			}

			if (OpenCardsDirect)
			{
				_tweens[6] = DOVirtual.DelayedCall((_cards.Length * CardAnimDelay) + .3f, OpenAllCards).SetUpdate(true);
			}
			else if (OpenAllCardsButton != null)
			{
				// The button scales up from the zero scale that Reset gave it to full size, with a
				// bounce.
				_tweens[7] = DOVirtual.DelayedCall((_cards.Length * CardAnimDelay) + OpenAllCardsDelay, delegate
				{
					OpenAllCardsButton.gameObject.SetActive(true);
					OpenAllCardsButton.transform.DOScale(1f, 1f).SetEase(Ease.OutBounce);
				}).SetUpdate(true);
			}

			//Close intro camera
			if (CameraAnim != null)
				CameraAnim.SetBool("Intro", false);
		}

		/// <summary>
		/// Staggers only the cards that are still closed, by their order among closed cards. For
		/// example, if only cards 0 and 2 are closed they open at 0s and 0.3s. The close button
		/// timing uses the total card count plus 1 second.
		/// </summary>
		protected virtual void OpenAllCards()
		{
			int cardsToOpen = 0;

			for (int i = 0; i < _cards.Length; i++)
			{
				if (!_cards[i].Cardfx.IsOpen)
				{
					_tweens[8] = DOVirtual.DelayedCall(cardsToOpen * CardAnimDelay, _cards[i].Cardfx.OnOpenCard).SetUpdate(true);
					cardsToOpen++;
				}
			}

			if (OpenAllCardsButton != null)
				OpenAllCardsButton.gameObject.SetActive(false);

			if (CloseButton != null)
			{
				_tweens[9] = DOVirtual.DelayedCall(_cards.Length * CardAnimDelay + 1f, delegate
				{
					CloseButton.gameObject.SetActive(true);
					CloseButton.transform.DOScale(1f, 1f).SetEase(Ease.OutBounce);
					// Kills the pending open-all reveal so that button does not appear after the
					// close button.
					if (_tweens[7] != null)
						_tweens[7].Kill();
				}).SetUpdate(true);
			}
		}

		/// <summary>
		/// Called by each card's open event. Once the count reaches the card total, it hides the
		/// open-all button and shows the close button 0.3s later.
		/// </summary>
		protected void OnCardOpen()
		{
			_cardCount++;

			// _cardCount is zeroed by Reset and by Cleanup, so each run counts only its own cards.
			if (_cardCount >= _cards.Length)
			{
				if (OpenAllCardsButton != null)
					OpenAllCardsButton.gameObject.SetActive(false);

				//Close button
				_tweens[10] = DOVirtual.DelayedCall(.3f, delegate
				{
					CloseButton.gameObject.SetActive(true);
					CloseButton.transform.DOScale(1f, 1f).SetEase(Ease.OutBounce);
					if (_tweens[7] != null)
						_tweens[7].Kill();
				}).SetUpdate(true);
			}
		}

		/// <summary>
		/// Shows the close button at full size at once, without a scale tween.
		/// </summary>
		private void SkipCardAnimation() 
		{
			CloseButton.gameObject.SetActive(true);
			CloseButton.transform.localScale = Vector3.one;	
		}

		/// <summary>
		/// Plays the close step: it invokes OnComplete when one is set, otherwise it resets and
		/// closes the current menu.
		/// </summary>
		protected virtual void OnCloseButton()
		{
			if (OnComplete != null)
				OnComplete();
			else
			{
				Reset();
				MenuManager.Instance.CloseCurrentMenu();
			}
		}

		/// <summary>
		/// Used before a replay. Unlike Reset, it keeps the _cards reference and leaves the camera
		/// and canvas active. It also sets the camera animator's Reset flag.
		/// </summary>
		protected virtual void Cleanup()
		{
			//Reset vars
			_cardCount = 0;

			//Destroy things
			if (_treasure != null)
				Destroy(_treasure);

			if (_cards != null)
				for (int i = 0; i < _cards.Length; i++)
					if (_cards[i] != null)
						Destroy(_cards[i].Obj);

			//Reset ui
			if (CloseButton.transform != null)
			{
				CloseButton.transform.localScale = Vector3.zero;
				CloseButton.gameObject.SetActive(false);
			}

			if (OpenAllCardsButton != null)
				OpenAllCardsButton.gameObject.SetActive(false);

			if (CardBackGround != null)
			{
				CardBackGround.gameObject.SetActive(false);
				// The alpha is set to zero so the DOFade to 0.7 in PlayCardAnimation starts from
				// transparent.
				CardBackGround.color = new Color(0f, 0f, 0f, 0f);
			}

			if (CameraAnim != null)
			{
				CameraAnim.SetBool("Reset", true);
			}
		}

		/// <summary>
		/// Full teardown: it also nulls _cards, zeroes the open-all button's scale and deactivates
		/// the camera and canvas.
		/// </summary>
		protected virtual void Reset()
		{
			//Reset vars
			_cardCount = 0;

			//Destroy things
			if (_treasure != null)
				Destroy(_treasure);

			if (_cards != null)
			{
				for (int i = 0; i < _cards.Length; i++)
					if (_cards[i] != null)
						Destroy(_cards[i].Obj);

				_cards = null;
			}

			//Reset ui
			if (CloseButton.transform != null)
			{
				CloseButton.transform.localScale = Vector3.zero;
				CloseButton.gameObject.SetActive(false);
			}

			if (OpenAllCardsButton != null)
			{
				OpenAllCardsButton.transform.localScale = Vector3.zero;
				OpenAllCardsButton.gameObject.SetActive(false);
			}

			if (CardBackGround != null)
			{
				CardBackGround.gameObject.SetActive(false);
				CardBackGround.color = new Color(0f, 0f, 0f, 0f);
			}

			//Reset 3d
			Camera.gameObject.SetActive(false);
			Canvas.gameObject.SetActive(false);
		}

	}

}
