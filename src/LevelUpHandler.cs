/*
 * Drives the level-up popup, and Awake exposes it through a static field. LevelUp fills the
 * experience bar to full, then a chain of tween callbacks runs in order. It fades in the level
 * badge, plays sound and particles, pops the glow and swaps in the new level number. Close shows a
 * gem reward when the displayed level is a multiple of five, or else hides the popup. Hiding also
 * unregisters the escape entry that LevelUp added.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelUpHandler : MonoBehaviour
{
	public static LevelUpHandler instance;



    [SerializeField]
    private Image currentExp;
    [SerializeField]
    private Text currentLevel;
    [SerializeField]
    private CanvasGroup levelImage;
	[SerializeField]
	private GameObject frame;
    [SerializeField]
    private Image Glow;

	[SerializeField]
	private ParticleSystem UpgradeFX;

    public CanvasGroup Container;

	public Transform GemReward;

	private AudioSource LevelUpSound;


    private Account account;
    private int newLevel;
	private bool shownReward = false;
	// Use this for initialization
	void Awake ()
	{
		LevelUpSound = GetComponent<AudioSource>();
        instance = this;
        DOTween.Init();
		account = WelbeVel.Singleton<Account>.Instance;
        currentLevel.text = (account.Level + 1).ToString();
	}
	
	public void LevelUp(int exp, int newLevel, int expReq)
	{
		frame.SetActive(true);
		levelImage.gameObject.SetActive(false);
		Glow.gameObject.SetActive(false);
		currentExp.fillAmount = (float)exp / expReq;
		// One full bar takes two seconds, so exp 30 of 100 gives a fill of 0.3 and a 1.4 second
		// tween.
		var time = 1 - currentExp.fillAmount;
		// SetUpdate(true) makes the tween ignore Time.timeScale, so it plays while the game is
		// paused.
		currentExp.DOFillAmount(1f, 2 *time).OnComplete(ShowLevelUp).SetUpdate(true);
		this.newLevel = newLevel;

        // Registers DeactiveDisplay under key 5; DeactiveDisplay removes that same key.
        WelbeVel.Singleton<EscapeHandler>.Instance.Register(5, DeactiveDisplay);
	}

    private void ShowLevelUp()
    {
        levelImage.gameObject.SetActive(true);
        levelImage.alpha = 0;
        levelImage.DOFade(1, 0.2f);
		LevelUpSound.Play();

        UpgradeFX.Play();
        currentLevel.transform.DOScale(1.5f, 0.5f).OnComplete(DoScale).SetUpdate(true);
    }

    void DoScale()
    {
        Glow.gameObject.SetActive(true);
        Glow.color = new Color(Glow.color.r, Glow.color.g, Glow.color.b, 0);
        Glow.DOFade(1, 0.3f).OnComplete(ScaleComplete).SetUpdate(true);
        // Set in the same frame the fade starts, so the glow grows from 0.1 while fading in.
        Glow.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        Glow.transform.DOScale(1, 0.3f).SetUpdate(true);
    }


    void ScaleComplete()
    {
        currentLevel.text = newLevel.ToString();
        currentLevel.transform.DOScale(1, 1f).SetUpdate(true);
    }

	public void Close()
	{
		// Level 4 gives 5 and shows the reward. shownReward makes the next Close take the else
		// branch and hide the popup, and DeactiveDisplay clears the flag.
		if(!shownReward && (account.Level + 1) % 5 == 0) // once every 5 levels show reward
		{
			shownReward = true;
			Container.DOFade(0, 0.3f);
			GemReward.localScale = Vector3.zero;
			GemReward.gameObject.SetActive(true);
			// Waits until the 0.3 second container fade is done.
			DOVirtual.DelayedCall(0.35f, () =>  GemReward.DOScale(1, 0.3f));

			WelbeVel.Singleton<Account>.Instance.IAPCurrency++;
		}
		else
		{
			Container.alpha = 1;
			GemReward.gameObject.SetActive(false);
			CloseLevelUpDisplay();			
		}
	}

    public void CloseLevelUpDisplay()
    {
        DeactiveDisplay();
    }

    private void DeactiveDisplay()
    {
		frame.SetActive(false);
		Container.alpha = 1;
		GemReward.gameObject.SetActive(false);
		shownReward = false;
		
        WelbeVel.Singleton<EscapeHandler>.Instance.UnRegister(5);
    }
}
