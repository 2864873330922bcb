using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// Used to perform a colors animation on all the children of this object.
/// </summary>
public class ChildAffector : MonoBehaviour 
{
	public bool PlayOnAwake;

	/// <summary>
	/// How long until the effect starts
	/// </summary>
	public float Delay;
	/// <summary>
	/// The delay in seconds between individual children affects
	/// </summary>
	public float ChildDelay = 1;
	/// <summary>
	/// The delay between when the last child has reach max level and the overall effect are finished.
	/// </summary>
	public float EndDelay = 1;

	/// <summary>
	/// The children in this object need to be scaled backward, so it will pop up one by one.
	/// </summary>
	public float ScaleFrom = 1;
	/// <summary>
	/// The color that the children start off with
	/// </summary>
	public Color StartingColor;
	/// <summary>
	/// The color that the child will transition to first
	/// </summary>
	public Color FlashToColor;
	/// <summary>
	/// The seconds it will take the color to flash
	/// </summary>
	public float FlashToDuration = 1;
	/// <summary>
	/// The color thart this effect will finish on
	/// </summary>
	public Color EndColor;
	/// <summary>
	/// The total time for the children to transition from FlashToColor to EndColor
	/// </summary>
	public float ToEndDuration = 1;
	/// <summary>
	/// When the full effect is complete.
	/// </summary>
	public UnityEvent OnComplete;


	// Use this for initialization
	void Awake () 
	{
		Init ();
		if (PlayOnAwake)
			Play ();
	}

	void Init()
	{
		// Every direct child must carry an Image, or the color assignment below throws.
		images = new Image[transform.childCount];

		for (int i = 0; i < transform.childCount; i++) 
		{
			images [i] = transform.GetChild (i).GetComponent<Image>();
			images [i].color = StartingColor;
		}
	}

	void SetInitColors()
	{
		for (int i = 0; i < images.Length; i++) 
		{
			images [i].color = StartingColor;
		}
	}

	void Play()
	{
		SetInitColors ();
		// Colors reset immediately; scaling and tweens start after Delay.
		DOVirtual.DelayedCall (Delay, Animate);
	}

	private Image[] images;

	void Animate()
	{
		for (int i = 0; i < images.Length; i++) 
		{
			RectTransform rect = images [i].transform as RectTransform;
			// Children start at ScaleFrom and grow to 1 with a staggered delay, so they pop in one
			// after another.
			rect.localScale = new Vector3 (ScaleFrom, ScaleFrom, 1);
			rect.DOScale (1, FlashToDuration).SetDelay (i * ChildDelay).SetEase(Ease.Linear);
			images [i].DOColor (FlashToColor, FlashToDuration).SetDelay (i * ChildDelay);
			// The second color tween starts after FlashToDuration + EndDelay × i. For example,
			// with 1 s each, child 2 starts turning to EndColor at 3 s.
			images [i].DOColor (EndColor, ToEndDuration).SetDelay (FlashToDuration + EndDelay * i);
		}

		// Completion waits EndDelay × count + ToEndDuration in real time. This wait starts after
		// Delay and does not include FlashToDuration, so it can run before the last child
		// finishes.
		StartCoroutine (AnimationComplete (EndDelay * images.Length + ToEndDuration));

	}

	IEnumerator AnimationComplete(float duration)
	{
		// Realtime wait, so a changed time scale does not stretch it.
		yield return new WaitForSecondsRealtime (duration);
		if (OnComplete != null)
			OnComplete.Invoke ();
	}

	// Update is called once per frame
	void Update () 
	{

	}



}
