using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Mission;

/// <summary>
/// One quest row: objective, progress, reward, and the take, claim and abandon buttons. A row can
/// also wait out a cooldown, shown as a HH:MM:SS timer instead of the quest; the owner drives the
/// countdown through OnTimerGoing, which is raised every frame while it is set.
/// Based on QuestObjectiveUIErik.
/// </summary>
public class QuestObjectiveUI : MonoBehaviour
{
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
    private Color questProgressColor = Color.white;
    [SerializeField]
    private Color questProgressCompleteColor = Color.green;
    [SerializeField]
    private Button acceptQuestButton;
    [SerializeField]
    private Button claimQuestButton;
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

    public System.Action<QuestObjectiveUI> OnAbandoned;
    public System.Action<QuestObjectiveUI> OnAccept;
    public System.Action<QuestObjectiveUI> OnTimerGoing;

    /// <summary>
    /// Seconds left of the row's cooldown.
    /// </summary>
    public float waitTimeForNextQuest;

    private Quest quest;
    private bool claimable;
    private bool canAbandon = true;
    private bool abandonPanelActive;

    internal Quest Quest
    {
        get { return quest; }
    }

    /// <summary>
    /// True once the quest is in the player's quest list (taken), false while it is an offer.
    /// </summary>
    private bool IsTaken
    {
        get { return quest != null && QuestManager.GetQuestByID(quest.QuestID) != null; }
    }

    /// <summary>
    /// Shows the quest. claimable lets a taken quest be claimed once complete (or an offer be
    /// taken); canAbandon shows the abandon button.
    /// </summary>
    public void SetQuest(Quest quest, bool claimable, bool canAbandon)
    {
        this.quest = quest;
        this.canAbandon = canAbandon;
        SetQuest(claimable);
    }

    /// <summary>
    /// Shows the row's quest again (hiding the cooldown timer). A row whose offer is gone (taken
    /// or abandoned) gets a new offer from its quest giver.
    /// </summary>
    public void SetQuest(bool claimable)
    {
        SetTimerUnActive();
        this.claimable = claimable;

        QuestGiver giver = GetComponentInParent<QuestGiver>();
        if (giver != null && (quest == null || !quest.Actived || IsTaken))
        {
            quest = giver.NewQuest();
        }

        if (abandonQuestPanel != null)
        {
            abandonQuestPanel.SetActive(false);
        }
        abandonPanelActive = false;

        // Listeners are cleared before adding, so repeated calls leave one handler per button.
        SetListener(acceptQuestButton, Accept);
        SetListener(claimQuestButton, Claim);
        SetListener(abandonQuestButton, OnToggleAbandonQuestPanel);
        SetListener(confirmAbandonButton, OnConfirmAbandonQuest);
        SetListener(cancelAbandonButton, OnToggleAbandonQuestPanel);

        UpdateView();
    }

    private static void SetListener(Button button, UnityEngine.Events.UnityAction action)
    {
        if (button != null)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(action);
        }
    }

    private void UpdateView()
    {
        if (quest == null)
        {
            return;
        }

        // A taken quest shows the progress of the player's own copy in the quest list.
        Quest live = QuestManager.GetQuestByID(quest.QuestID);
        bool taken = live != null;
        Quest shown = taken ? live : quest;
        bool complete = shown.IsComplete;

        if (questObjectiveText != null)
        {
            questObjectiveText.text = shown.Description;
        }
        if (questProgressText != null)
        {
            questProgressText.text = shown.CurrentAmount + "/" + shown.Amount;
        }
        if (questProgressBar != null)
        {
            questProgressBar.fillAmount = shown.Amount == 0 ? 1f : Mathf.Clamp01((float)shown.CurrentAmount / shown.Amount);
            questProgressBar.color = complete ? questProgressCompleteColor : questProgressColor;
        }
        if (rewardAmountText != null)
        {
            rewardAmountText.text = quest.Reward.ToString();
        }
        if (rewardIcon != null)
        {
            Database.Item item = Singleton<Database>.Instance.GetItem(quest.RewardType);
            rewardIcon.sprite = item != null ? item.Icon : null;
        }

        if (acceptQuestButton != null)
        {
            acceptQuestButton.gameObject.SetActive(!taken);
            acceptQuestButton.interactable = claimable;
        }
        if (claimQuestButton != null)
        {
            claimQuestButton.gameObject.SetActive(taken);
            claimQuestButton.interactable = claimable && complete;
        }
        if (abandonQuestButton != null)
        {
            abandonQuestButton.gameObject.SetActive(canAbandon);
        }
    }

    /// <summary>
    /// Takes the offered quest into the player's quest list; nothing happens when the list is full.
    /// </summary>
    public void Accept()
    {
        if (quest == null || IsTaken || !claimable)
        {
            return;
        }

        if (QuestManager.CreateQuest(quest) == null)
        {
            return;
        }

        UpdateView();
        if (OnAccept != null)
        {
            OnAccept(this);
        }
    }

    /// <summary>
    /// Claims the reward of a completed quest; the row then leaves the page.
    /// </summary>
    public void Claim()
    {
        Quest live = quest != null ? QuestManager.GetQuestByID(quest.QuestID) : null;
        if (live == null || !live.IsComplete)
        {
            return;
        }

        QuestManager.ClaimQuest(quest.QuestID, transform.position);
        gameObject.SetActive(false);
    }

    private void OnToggleAbandonQuestPanel()
    {
        abandonPanelActive = !abandonPanelActive;
        if (abandonQuestPanel != null)
        {
            abandonQuestPanel.SetActive(abandonPanelActive);
        }
    }

    /// <summary>
    /// Drops the quest (or declines the offer) and tells the owner through OnAbandoned.
    /// </summary>
    private void OnConfirmAbandonQuest()
    {
        abandonPanelActive = false;
        if (abandonQuestPanel != null)
        {
            abandonQuestPanel.SetActive(false);
        }

        bool wasTaken = IsTaken;
        if (quest != null)
        {
            QuestManager.AbandonQuest(quest.QuestID);
            quest.RemoveQuest();
        }

        if (OnAbandoned != null)
        {
            OnAbandoned(this);
        }

        // A dropped quest leaves the page; a declined offer stays for its owner to handle.
        if (wasTaken)
        {
            gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (OnTimerGoing != null)
        {
            OnTimerGoing(this);
        }
    }

    /// <summary>
    /// Hides the quest and rewards and starts the cooldown from the given seconds.
    /// </summary>
    public void SetTimerActive(float TimeForNextQuest)
    {
        SetDisplay(false);
        waitTimeForNextQuest = TimeForNextQuest;
        if (timer != null)
        {
            timer.text = GetTime();
        }
    }

    private void SetTimerUnActive()
    {
        SetDisplay(true);
    }

    private void SetDisplay(bool showQuest)
    {
        if (questDisplay != null)
        {
            questDisplay.SetActive(showQuest);
        }
        if (questRewardsDisplay != null)
        {
            questRewardsDisplay.SetActive(showQuest);
        }
        if (questWaitTimer != null)
        {
            questWaitTimer.SetActive(!showQuest);
        }
    }

    /// <summary>
    /// Counts the cooldown down. When it runs out the tick callback is cleared and the row offers
    /// a quest again.
    /// </summary>
    public void UpdateTimer(float timePassed)
    {
        waitTimeForNextQuest -= timePassed;
        if (waitTimeForNextQuest <= 0)
        {
            waitTimeForNextQuest = 0;
            OnTimerGoing = null;
            SetQuest(true);
        }
        if (timer != null)
        {
            timer.text = GetTime();
        }
    }

    /// <summary>
    /// Shows the cooldown timer if the row in this slot is still cooling down; true when it is.
    /// </summary>
    public bool SetQuestTimers(int slot)
    {
        if (waitTimeForNextQuest > 0)
        {
            SetTimerActive(waitTimeForNextQuest);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The cooldown left after the time spent away: saved seconds minus the seconds passed.
    /// </summary>
    public void CheckDailyTimers(int secondsPassed, int savedSeconds)
    {
        waitTimeForNextQuest = Mathf.Max(0, savedSeconds - secondsPassed);
        if (waitTimeForNextQuest > 0)
        {
            SetTimerActive(waitTimeForNextQuest);
        }
    }

    /// <summary>
    /// The wait as HH:MM:SS; hours do not wrap.
    /// </summary>
    private string GetTime()
    {
        int seconds = Mathf.Max(0, (int)waitTimeForNextQuest);
        return (seconds / 3600).ToString("00") + ":" + ((seconds / 60) % 60).ToString("00") + ":" + (seconds % 60).ToString("00");
    }
}
