/*
 * Keeps a label in sync with one currency held by the Account singleton and animates gains and
 * losses. OnEnable binds to the matching currency property and refreshes at once, and OnDisable
 * unbinds. Each change rewrites the text with a scale pop, except the very first update. Add and
 * remove events fly pooled effect objects between a given world position and CurrencyFXPosition,
 * drawing from a pool of MaxSpawn objects built in Awake.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Tools;

namespace WelbeVel.Currency
{
	public class CurrencyUI : MonoBehaviour
	{
        /// <summary>
        /// -1 means no value has been shown yet, so the next refresh always writes the text.
        /// </summary>
        private int lastValue = -1;

		public CurrencyType Currency;

		public Text CurrencyText;

		protected Tween _tween;
		protected bool _init;

		[Header("Spawn fx")]
		public GameObject CurrencyFXPrefab;
		public Transform CurrencyFXPosition;
		public int MaxSpawn = 10;

		protected CurrencyAnim[] _currencyFX;

		protected CurrencyProperty _currencyProperty;

		protected void Awake()
		{
			if (CurrencyFXPrefab != null)
			{
				SpawnCurrencyItems();
			}
		}

		protected void OnEnable()
		{
			// Returns null for any CurrencyType other than the two handled here; such a label
			// is left as it is.
			_currencyProperty = GetCurrency(Currency);
			if (_currencyProperty == null) return;
			_currencyProperty.OnChanged += OnChanged;
			_currencyProperty.OnAddCurrencyFx += PlayAddCurrencyFx;
			_currencyProperty.OnRemoveCurrencyFx += PlayRemoveCurrencyFx;
            
			OnChanged();
		}

		protected void OnDisable()
		{
			if (_currencyProperty == null) return;
			_currencyProperty.OnChanged -= OnChanged;
			_currencyProperty.OnAddCurrencyFx -= PlayAddCurrencyFx;
			_currencyProperty.OnRemoveCurrencyFx -= PlayRemoveCurrencyFx;
		}

		protected void OnChanged()
		{
			if (CurrencyText != null && HasChanged())
			{
				// The first write only sets the text; later ones cut any running pop and scale
				// from 1.7 back to 1 over one second, independent of Time.timeScale.
				if (_init)
				{
					if (_tween != null)
					{
						_tween.Kill();
					}
                    
					CurrencyText.transform.localScale = new Vector3(1.7f, 1.7f, 1.7f);
					_tween = CurrencyText.transform.DOScale(1, 1).SetUpdate(true);
				}

				_init = true;

				CurrencyText.text = _currencyProperty.Property.ToString();

                lastValue = _currencyProperty.Property;
			}
		}

		protected void SpawnCurrencyItems()
		{
			if (CurrencyFXPrefab == null)
				return;

			Canvas canvas = GetComponentInParent<Canvas>();

			GameObject fxContainer = new GameObject("CurrencyFx");
			Transform fxTrans = fxContainer.transform;
			fxTrans.parent = canvas.transform;
			fxTrans.localPosition = Vector3.zero;
			fxTrans.localScale = Vector3.one;
			// The pool sits under the parent Canvas after its siblings, so the effects draw above
			// the other UI there.
			fxTrans.SetSiblingIndex(10000);

			_currencyFX = new CurrencyAnim[MaxSpawn];

			for (int i = 0; i < MaxSpawn; i++)
			{
				fxContainer = Instantiate(CurrencyFXPrefab.gameObject, fxTrans);

				_currencyFX[i] = fxContainer.GetComponent<CurrencyAnim>();
				fxContainer.SetActive(false);
			}
		}

		public void PlayAddCurrencyFx(int value, bool positionSpawn, Vector3 position)
		{
			if (positionSpawn && CurrencyFXPosition != null)
			{
				PlayCurrencyFx(position, CurrencyFXPosition.position, CalcMaxCurrencyFx(value));
			}
		}

		public void PlayRemoveCurrencyFx(int value, bool positionSpawn, Vector3 position)
		{
			if (positionSpawn && CurrencyFXPosition != null)
			{
				// Removal runs the same flight in reverse, from the label's effect point to the
				// given position, with offsets inverted.
				PlayCurrencyFx(CurrencyFXPosition.position, position, CalcMaxCurrencyFx(value), true);
			}
		}

		protected int CalcMaxCurrencyFx(int value)
		{
			switch (Currency)
			{
				case CurrencyType.HardCurrency:
					// Hard currency gives one effect per 150, kept within 2 to 7: 25 gives 2, 500
					// gives 4, 2000 gives 7. IAP currency gives one per unit, kept within 1 to 7.
					return Mathf.Clamp(Mathf.CeilToInt(value / 150f), 2, 7);
				case CurrencyType.IAPCurrency:
					return Mathf.Clamp(value, 1, 7);
			}

			return 1;

		}

		protected void PlayCurrencyFx(Vector3 startPos, Vector3 endPos, int maxCurrency, bool invertOffsets = false, float delay = 0.2f)
		{
			if (_currencyFX == null) return;

			int count = 0;

			for (int i = 0; i < MaxSpawn; i++)
			{
				// Only idle pool members are used, each started 0.2 seconds after the previous
				// one; if fewer are idle than requested, fewer fly.
				if (!_currencyFX[i].IsPlaying() && count < maxCurrency)
				{
					_currencyFX[i].Play(startPos, endPos, invertOffsets)
                    .SetDelay(count * delay);
					count++;
				}
			}
		}

        private bool HasChanged() 
        {
            if (lastValue == -1)
            {
                return true;
            }
            else 
            {
                return lastValue != _currencyProperty.Property;
            }
        }
		
        protected CurrencyProperty GetCurrency(CurrencyType currencyType)
		{
			CurrencyProperty property = null;

			switch (currencyType)
			{
				case CurrencyType.HardCurrency:
					property = Singleton<Account>.Instance.HardCurrencyProperty;
					break;
				case CurrencyType.IAPCurrency:
					property = Singleton<Account>.Instance.IapCurrencyProperty;
					break;
			}

			return property;
		}
	}
}
