/*
 * Drives one quest entry's UI: it wires the abandon-confirmation panel, passes claim and abandon
 * requests to QuestManager, and swaps the quest view for a countdown until the next quest.
 * SetQuest must run before the abandon button is used, because it caches the panel's tween and
 * rebinds every button. While OnTimerGoing has a subscriber, Update raises it each frame.
 * UpdateTimer counts waitTimeForNextQuest down, and once the value drops below zero it unhooks
 * that callback and calls SetQuest(true) to show the quest again. SaveQuestTimers stores the
 * remaining time and the save moment under keys built from the object name and an index.
 * SetQuestTimers reads them back and raises CheckTimers before showing the timer, so elapsed
 * wall-clock time can be subtracted first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contains the UI for a single quest.
/// </summary>
public class QuestObjectiveUIErik : MonoBehaviour {
	/// <summary>
	/// Raised by Claim just before the quest is handed to QuestManager.
	/// </summary>
	public EventManager.Event OnClaim;

	[SerializeField]
	private Image rewardIcon;
	[SerializeField]
	private Text rewardAmountText;
	[SerializeField]
	private Text questProgressText;
	[SerializeField]
	private Text questObjectiveText;
	[SerializeField]
	private Image questProgressBar;
	[SerializeField]
	private Color questProgressColor;
	[SerializeField]
	private Color questProgressCompleteColor;
	[SerializeField]
	private GameObject[] inventoryFullUI;
	[SerializeField]
	private GameObject[] questCompleteUI;
	[SerializeField]
	private GameObject abandonQuestPanel;
	[SerializeField]
	private Button abandonQuestButton;
	[SerializeField]
	private Button confirmAbandonButton;
	[SerializeField]
	private Button cancelAbandonButton;
	public GameObject questDisplay;
	public GameObject questWaitTimer;
	public GameObject questRewardsDisplay;

	[SerializeField]
	private Text timer;

	/// <summary>
	/// Cached from abandonQuestPanel in SetQuest; the toggle handler relies on it.
	/// </summary>
	DOTweenAnimation abandonQuestTween;

	bool abandonPanelActive;

	private Quest quest;

	public System.Action<QuestObjectiveUIErik> OnAbandoned;
	public System.Action<QuestObjectiveUIErik> OnTimerGoing;
	public System.Action<QuestObjectiveUIErik> SaveTimers;
	public System.Action<QuestObjectiveUIErik> SetTimers;
	public System.Action<QuestObjectiveUIErik> CheckTimers;

	bool claimable;

	/// <summary>
	/// Sets the quest for this UI entry.
	/// </summary>
	/// <param name="_claimable">Whether the quest can be claimed</param>
	public void SetQuest(bool _claimable) {
		SetTimerUnActive();
		claimable = _claimable;
		abandonQuestTween = abandonQuestPanel.GetComponent<DOTweenAnimation>();
		abandonQuestPanel.SetActive(false);
		// Listeners are cleared before adding, so repeated SetQuest calls, such as each expiry in
		// UpdateTimer, leave one handler per button instead of stacking them.
		confirmAbandonButton.onClick.RemoveAllListeners();
		confirmAbandonButton.onClick.AddListener(OnConfirmAbandonQuest);
		cancelAbandonButton.onClick.RemoveAllListeners();
		cancelAbandonButton.onClick.AddListener(OnToggleAbandonQuestPanel);
		abandonPanelActive = false;

		abandonQuestButton.onClick.RemoveAllListeners();
		abandonQuestButton.onClick.AddListener(OnToggleAbandonQuestPanel);


	}

	public void Claim() {

		if(OnClaim!= null) {
			OnClaim();
		}
		QuestManager.ClaimQuest(quest.QuestID, transform.position);
	}
	/// <summary>
	/// Toggles the abandon quest panel active state.
	/// </summary>
	void OnToggleAbandonQuestPanel() {
		abandonPanelActive = !abandonPanelActive;
		if(!abandonPanelActive) {
			abandonQuestPanel.SetActive(false);
		} else {
			abandonQuestPanel.SetActive(true);
			// Rewinding before playing restarts the opening animation from its first frame each
			// time the panel is shown.
			abandonQuestTween.DORewind();
			abandonQuestTween.DOPlayForward();
		}
	}

	/// <summary>
	/// Callback for the confirm abandon quest button
	/// </summary>
	void OnConfirmAbandonQuest() {
		// Resetting the flag makes the next abandon-button press take the opening branch of the
		// toggle.
		abandonPanelActive = false;
		if(quest != null) {
			QuestManager.AbandonQuest(quest.QuestID);
		}
		if (OnAbandoned != null) {
			OnAbandoned(this);
		}
	}

	void Update() {
		if (OnTimerGoing!= null) {
			OnTimerGoing(this);
		}
	}
	public void SetTimerActive(float TimeForNextQuest) {
		questDisplay.SetActive(false);
		questRewardsDisplay.SetActive(false);
		questWaitTimer.SetActive(true);
		waitTimeForNextQuest = TimeForNextQuest;


	}
	public void SetTimerUnActive() {
		questDisplay.SetActive(true);
		questRewardsDisplay.SetActive(true);
		questWaitTimer.SetActive(false);

	}

	public float waitTimeForNextQuest;

	public void UpdateTimer(float timePassed) {
		// For example, 4.5 s left with 0.5 s passed leaves 4.0; a further 4.2 s leaves -0.2, which
		// ends the wait.
		waitTimeForNextQuest -= timePassed;
		if (waitTimeForNextQuest < 0) {//クエストタイマー終了　クエスト受注可能
			OnTimerGoing = null;
			SetQuest(true);
		}
		timer.text = GetTime();
	}
	public void OnSetTimers() {
		if (SetTimers != null) {
			SetTimers(this);
		}
	}
	//保存するときに入る
	public void OnSaveQuestTimers () {
		if (SaveTimers!= null) {
			SaveTimers(this);
		}
	}

	public void SaveQuestTimers(int i) {
		// For an object named Slot and index 2 the key is Slot2; the save-time keys below add a
		// prefix to the same suffix.
		SecurePlayerPrefs.SetFloat((gameObject.name + i.ToString()), waitTimeForNextQuest);
		SaveCurrentTimne(i);
	}
	void SaveCurrentTimne(int i) {
		SecurePlayerPrefs.SetInt("Lastyear" + gameObject.name + i.ToString(), System.DateTime.Now.Year);
		SecurePlayerPrefs.SetInt("LastDay" + gameObject.name + i.ToString(), System.DateTime.Now.DayOfYear);
		SecurePlayerPrefs.SetInt("LastHour" + gameObject.name + i.ToString(), System.DateTime.Now.Hour);
		SecurePlayerPrefs.SetInt("LastMinute" + gameObject.name + i.ToString(), System.DateTime.Now.Minute);
		SecurePlayerPrefs.SetInt("LastSecond" + gameObject.name + i.ToString(), System.DateTime.Now.Second);
	}

	public void SetQuestTimers(int i) {
		
		// A missing key reads as 0, so only a positive stored time puts the entry back into its
		// waiting state.
		if(SecurePlayerPrefs.GetFloat((gameObject.name + i.ToString()),0) > 0) {

			waitTimeForNextQuest = SecurePlayerPrefs.GetFloat((gameObject.name + i.ToString()),0);
			if (CheckTimers != null) {
				CheckTimers(this);
			}
			SetTimerActive(waitTimeForNextQuest);
		} 
	}
	public void CheckDailyTimers(int i) {
		int yearsPassed = GetYearsPassed(i);
		int dayPassed = GetDaysPassed(i);
		int hoursPassed = GetHoursPassed(i);
		int minutesPassed = GetMinutesPassed(i);
		int secondsPassed = GetSecondsPassed(i);

		if (waitTimeForNextQuest > 0 ) {
			// Each part is a plain difference, so negative parts offset larger ones: saved on day
			// 100 at 23:00:00 and read on day 101 at 01:00:00 gives (1*24 - 22)*3600 = 7200 s;
			// years count as 365 days.
			float secondsElapsed = ((yearsPassed * 365f + dayPassed) * 24f + hoursPassed) * 3600f + minutesPassed * 60f + secondsPassed;
			// A non-positive total, as when the clock is earlier than the saved moment, leaves the
			// timer unchanged.
			if (secondsElapsed > 0) {
				waitTimeForNextQuest -= secondsElapsed;
			}
		}
	}
	string GetTime() {
		// 3725 s formats as 01:02:05; hours are not wrapped at 24, so 90000 s gives 25:00:00.
		return GetHours((int)waitTimeForNextQuest) + ":" + GetMinutes((int)waitTimeForNextQuest) + ":" + GetSeconds((int)waitTimeForNextQuest);
	}
	string GetHours(int seconds) {
		if (seconds / 3600 < 10) {
			return "0" + (seconds / 3600);
		}
		return (seconds / 3600) + "";
	}
	string GetMinutes(int seconds) {
		if (((seconds / 60) % 60) < 10) {
			return "0" + (((seconds / 60) % 60));
		}
		return ((seconds / 60) % 60) + "";
	}
	string GetSeconds(int seconds) {
		if ((seconds % 60) < 10) {
			return "0" + (seconds % 60);
		}
		return (seconds % 60) + "";
	}
	int GetYearsPassed(int i) {
		int timePassed = System.DateTime.Now.Year;
		return timePassed -= SecurePlayerPrefs.GetInt("Lastyear" + gameObject.name + i.ToString(),0);
	}
	int GetDaysPassed(int i) {
		int timePassed = System.DateTime.Now.DayOfYear;
		return timePassed -= SecurePlayerPrefs.GetInt("LastDay" + gameObject.name + i.ToString(),0);
	}
	int GetHoursPassed(int i) {
		int timePassed = System.DateTime.Now.Hour;
		return timePassed -= SecurePlayerPrefs.GetInt("LastHour" + gameObject.name + i.ToString(), 0);
	}
	int GetMinutesPassed(int i) {
		int timePassed = System.DateTime.Now.Minute;
		return timePassed -= SecurePlayerPrefs.GetInt("LastMinute" + gameObject.name + i.ToString(), 0);
	}
	int GetSecondsPassed(int i) {
		int timePassed = System.DateTime.Now.Second;
		return timePassed -= SecurePlayerPrefs.GetInt("LastSecond" + gameObject.name + i.ToString(), 0);
	}
}
