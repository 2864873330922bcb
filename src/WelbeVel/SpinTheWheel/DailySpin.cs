/*
 * A reward wheel. SpinWheel picks an item, computes a final angle inside that item's slice and
 * starts a DOTween rotation. When the rotation ends, OnSpinWheelComplete plays the item's win
 * effect and grants its reward, then eases the wheel to the slice centre, records the claim, saves
 * and refreshes the spin counter. SpinChanged keeps the button usable only while the base class's
 * SpinCount is above 0. OnDisable clears the effects and tweens and logs an analytics event with
 * the number of spins started since Awake. The tweens use SetUpdate(true), so they run on unscaled
 * time.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelbeVel.Analytics;
using WelbeVel.ShaderFx;
using DG.Tweening;

namespace WelbeVel.SpinTheWheel {

	/// <summary>
	/// A wheel you can spin!
	/// </summary>
	[RequireComponent(typeof(AudioSource))]
	public class DailySpin : SpinTheWheelBase
	{
        #region debug
        [Header("Debug")]        
        public bool DebugWheel;
	    /// <summary>
	    /// Index into WheelItems; SpinWheel overwrites it unless DebugWheel is set, which lets a
	    /// fixed item be tested.
	    /// </summary>
	    public int CurrentItem;
        #endregion

	    #region serializable variables
	    [Header("Settings")]
	    public Ease EaseType;
        public bool UseAnimationCurve;
        public AnimationCurve SpinCurve;
        /// <summary>
        /// Length in seconds of the main spin tween.
        /// </summary>
        public float duration;
        public Ease ScaleEase;

        public float StartScaleDelay;
        public float EndScaleDelay;

        [Header("Objects")]
        public GameObject Wheel;
        public Image WheelImage;
        public UI.UIButton Button;
        public GameObject SpinEffect;
        public WaveFx WaveFx;
        public WelbeVel.Effects.TextShakeEffect TextShakeEffect;
        public Text SpinCounterText;
        [Header("Audio")]
        public AudioClip StartWheelSound;

        protected AudioSource audioSource;
        [Header("Unity Events")]
        // Callbacks	
        public UnityEvent SpinWheelStarted;
        public UnityEvent SpinWheelComplete;
		#endregion

		#region private references
        /// <summary>
        /// Reset only in Awake, so the analytics message in OnDisable counts every spin since then.
        /// </summary>
        int spinCounter;
		#endregion



        /// <summary>
        /// Full turns subtracted from the target angle, so the wheel turns about this many times
        /// before stopping.
        /// </summary>
        public int totalSpins = 60;
        [Space]
        public float StartScale = 0.9f;
        [Space]
        public float EndScale = 1.3f;
        /// <summary>
        /// Only slot 0 is assigned in this class; Reset kills every non-null slot.
        /// </summary>
        protected Tween[] wheeltween = new Tween[5];

        /// <summary>
        /// Width of one slice in degrees; for example, 8 items give 45.
        /// </summary>
        public float ItemAngle { get { return 360f / WheelItems.Length; } }

        #region monobehaviour hooks
        protected override void Awake()
		{
            // base.Awake runs first, so the base-class state is set before anything here uses it.
            base.Awake();
            spinCounter = 0;
			if(Button != null)
				Button.onClick.AddListener(SpinWheel);

			audioSource = GetComponent<AudioSource>();

			audioSource.clip = StartWheelSound;

			if(Wheel != null)
			{
                Wheel.transform.localScale = Vector3.one * StartScale;
                // The integer Range gives a whole-degree start angle from 2 to 357.
                Wheel.transform.eulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(2, 358));
            }
			else
			{
				Debug.LogError("Wheel GameObject is missing");
			}

			if(SpinEffect != null)
			{
				SpinEffect.SetActive(false);
			}        
            
            if(TextShakeEffect != null)
            {
				TextShakeEffect.gameObject.SetActive(false);
            }
		}
        
        /// <summary>
        /// Called on enable and after each completed spin; the button stays disabled while
        /// SpinCount is 0.
        /// </summary>
        protected override void SpinChanged()
        {
            base.SpinChanged();
            if (SpinCounterText != null)
            {
                SpinCounterText.text = SpinCount.ToString();
            }
            if (Button != null)
                Button.Interactable = SpinCount > 0;
        }

        protected virtual void OnEnable()
        {
            SpinChanged();
        }

		/// <summary>
		/// Reset kills the spin tween without completing it, so a wheel disabled mid-spin never
		/// reaches OnSpinWheelComplete and grants nothing for that spin.
		/// </summary>
		protected virtual void OnDisable()
		{
			Reset();
			if(SpinWheelComplete != null)
				SpinWheelComplete.Invoke();
			AnalyticsManager.CreateEvent("DailySpin", "Spun " + spinCounter + " times in a row");
		}
        #endregion

        #region SpinWheel methodes
		/// <summary>
		/// Call this to start the wheel spinning.  The item is generated and then the wheel is spun
		/// to that position, with random variance.
		/// </summary>
		public virtual void SpinWheel()
		{
			if(Wheel == null)
			{
				Debug.LogWarning("Wheel GameObject is missing");
				return;
			}            
            ResetAllItemEffects();
            if (Button != null)
            {
                Button.Interactable = false;
            }
            
            // With DebugWheel set, the inspector's CurrentItem is kept.
            if (!DebugWheel)
            {
                CurrentItem = GetGenerateItem();
            }

            // Example with 8 items and CurrentItem 3: 135 plus a random value below 45 gives, say,
            // 150. Subtracting 60 × 360 gives -21450, and subtracting a start angle of 100 gives
            // -21550. Turning from 100 by -21550 ends at -21450, which is 150 degrees, inside
            // slice 3.
            float wheelAngle = ItemAngle * CurrentItem + UnityEngine.Random.Range(0f, ItemAngle);
			wheelAngle = wheelAngle - 360f * totalSpins;
			// LocalAxisAdd turns from the current angle, so the start angle is taken off.
			wheelAngle -= Wheel.transform.localEulerAngles.z;
			PlaySpinEffect(wheelAngle);
            if(WaveFx != null)
            {
                WaveFx.Fade(1f, 100f);
                WaveFx.FadeAlpha(1f, 5f).SetDelay(2);
            }
			audioSource.Play();
            if(SpinWheelStarted != null)
				SpinWheelStarted.Invoke();
            // Counted when the spin starts, not when it completes.
            spinCounter++;
        }

        /// <summary>
        /// An absolute rotation to the slice centre after a one-second delay, for example 3 × 45 +
        /// 22.5 = 157.5 degrees. It replaces the finished spin tween in slot 0.
        /// </summary>
        protected void TweenWheelToMidPoint()
        {
            float wheelAngle = ItemAngle * CurrentItem + ItemAngle/2;
            wheeltween[0] = Wheel.transform.DORotate(new Vector3(0, 0, wheelAngle), 1f).SetDelay(1f).SetUpdate(true);
        }

        /// <summary>
        /// The same relative rotation either way; UseAnimationCurve only chooses between SpinCurve
        /// and EaseType for its easing.
        /// </summary>
        protected virtual void PlaySpinEffect(float wheelAngle)
        {
            if (UseAnimationCurve)
            {
                wheeltween[0] = Wheel.transform.DORotate(new Vector3(0f, 0f, wheelAngle), duration, RotateMode.LocalAxisAdd).SetEase(SpinCurve).OnComplete(OnSpinWheelComplete).SetUpdate(true);
            }
            else
            {
                wheeltween[0] = Wheel.transform.DORotate(new Vector3(0f, 0f, wheelAngle), duration, RotateMode.LocalAxisAdd).SetEase(EaseType).OnComplete(OnSpinWheelComplete).SetUpdate(true);
            }
        }
        #endregion
        #region SpinWheel Methodes
        /// <summary>
        /// When active, shows SpinEffect and scales WaveFx up. When inactive, scales WaveFx down,
        /// fades to its default background and fades its alpha out after one second.
        /// </summary>
        protected virtual void OnSpinOverDriveEffect(bool active)
        {
            if (SpinEffect != null)
                SpinEffect.SetActive(active);

            if (active)
            {
                if (WaveFx != null)
                    WaveFx.TweenScale(.2f, 1f);
            }
            else
            if (WaveFx != null)
            {                
                WaveFx.TweenScale(0f, 2f);
                WaveFx.Fade(WaveFx.DefaultBackground.a, 500);
                WaveFx.FadeAlpha(0f, 2f).SetDelay(1f);
            }
        }		

		/// <summary>
		/// SpinChanged runs last, after ItemClaimed and Save, so the counter and button show
		/// SpinCount as those calls leave it.
		/// </summary>
		protected virtual void OnSpinWheelComplete()
		{
            WheelItems[CurrentItem].PlayWinningEffect();
            WheelItems[CurrentItem].GetReward();
            if (TextShakeEffect != null)
            {
                TextShakeEffect.gameObject.SetActive(true);

                TextShakeEffect.SetTextValue(WheelItems[CurrentItem].PopupMessage);
            }
            TweenWheelToMidPoint();
            ItemClaimed(CurrentItem);

			if(SpinWheelComplete != null)
				SpinWheelComplete.Invoke();
            
            Save();
            SpinChanged();
        }
        #endregion

        #region private methodes
        protected void ResetAllItemEffects()
        {
            foreach (var item in WheelItems)
            {
                if (item != null)
                    item.ResetEffect();
            }
        }

		/// <summary>
		/// Wheel and WheelImage must be assigned, since they are used here without the null checks
		/// given to the other objects. Kill(false) stops the tweens where they are without running
		/// their OnComplete.
		/// </summary>
		protected void Reset()
		{
			if(SpinEffect != null)
			{
				SpinEffect.SetActive(false);
			}

            if (TextShakeEffect != null)
            {				
				TextShakeEffect.gameObject.SetActive(false);
            }

            if (audioSource != null)
            {
                audioSource.Stop();
            }

            ResetAllItemEffects();
            Wheel.transform.localScale = Vector3.one * StartScale;
            WheelImage.color = Color.white;

            if (Button != null)
                Button.Interactable = SpinCount > 0;

            if (WaveFx != null)
            {
                WaveFx.Reset();
            }

            foreach (var tween in wheeltween)
            {
                if (tween != null)
                    tween.Kill(false);
            }
        }
        #endregion
    }
}
