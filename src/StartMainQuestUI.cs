/*
 * Drives the pre-battle quest popup for the current main or story quest. ShowMainMission and
 * ShowStoryMission fill the title and description, switch from the combat info to the quest info,
 * raise the canvas sorting order, add a battle click listener and register an escape handler at
 * priority 9. The battle handlers build the enemy for the current quest and raise OnEngageCombat.
 * The escape path hides the panel and raises OnEscapeCombat. OnDisable clears the battle
 * listeners, so each Show call adds exactly one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using WelbeVel;
using WelbeVel.UI;

public class StartMainQuestUI : MonoBehaviour
{
    [SerializeField]
    private UIButton EscapeButton;
    [SerializeField]
    private UIButton BattleButton;
    [SerializeField]
    private Text QuestNameText;
    [SerializeField]
    private Text QuestDescriptionText;
    [SerializeField]
    private GameObject MainQuestPanel;
    [SerializeField]
    private GameObject QuestInfo;
    [SerializeField]
    private GameObject CombatInfo;
    public GameObject ShipImage; 

    public EventManager.Event OnEngageCombat;
    public EventManager.Event OnEscapeCombat;

    private Canvas canvas;

    public StoryQuestID MQID;

    void Awake()
    {
        EscapeButton.onClick.AddListener(OnEscapeClick);
        EventManager.OnLanguageChanged += LanguageChanged;
        // May be null if there is no parent Canvas; SetCanvasOrder checks for that.
        canvas = GetComponentInParent<Canvas>();
    }

    void OnDestroy()
    {
        EventManager.OnLanguageChanged -= LanguageChanged;
    }

    void OnDisable()
    {
        QuestInfo.SetActive(false);
        CombatInfo.SetActive(true);
        // Without this, listeners added by earlier Show calls would pile up and fire together.
        BattleButton.onClick.RemoveAllListeners();
    }

    void ShowImage()
    {
        // Shows the ship image only for StoryQuest1, and only once ever: the PlayerPrefs flag
        // defaults to 0 and is set to 1 the first time.
        if (MQID == StoryQuestID.StoryQuest1 && PlayerPrefs.GetInt("ShowImage") == 0)
        {
           ShipImage.SetActive(true);
            PlayerPrefs.SetInt("ShowImage", 1);
        }
        else
        {
            ShipImage.SetActive(false);
        }
    }
 
    public void ShowMainMission()
    {
        // With no main quest, the popup closes through the escape path, so OnEscapeCombat still
        // fires.
        if(QuestManager.MainQuest == null)
        {
            OnEscapeClick();
            return;
        }

        Quest quest = QuestManager.MainQuest;
        MainQuestline MQL = Database.Instance.MainQuestline;

        // The trailing space is removed one frame later by ScaleNameBorder, so the text changes
        // twice.
        QuestNameText.text = MQL.GetQuestTitle(quest.MainQuestID) + " ";

        StartCoroutine(ScaleNameBorder());

        QuestDescriptionText.text = MQL.GetQuestDescription(quest.MainQuestID);
        MainQuestPanel.SetActive(true);
        QuestInfo.SetActive(true);
        CombatInfo.SetActive(false);
        SetCanvasOrder(true);
        BattleButton.onClick.AddListener(OnMainQuestBattleClick);
        EscapeHandler.Instance.Register(9, OnEscapeClick);
    }

    public void ShowStoryMission()
    {
        if (QuestManager.StoryQuest == null)
        {
            OnEscapeClick();
            return;
        }

        Quest quest = QuestManager.StoryQuest;
        StoryQuestline MQL = Database.Instance.StoryQuestline;
        ShowImage();
        QuestNameText.text = MQL.GetQuestTitle(quest.StoryQuestID) + " ";

        StartCoroutine(ScaleNameBorder());

        QuestDescriptionText.text = MQL.GetQuestDescription(quest.StoryQuestID);
        MainQuestPanel.SetActive(true);
        QuestInfo.SetActive(true);
        CombatInfo.SetActive(false);
        SetCanvasOrder(true);
        BattleButton.onClick.AddListener(OnStoryBattleClick);
        EscapeHandler.Instance.Register(9, OnEscapeClick);
    }

    /// <summary>
    /// Refreshes texts from the main quest line only, and does nothing when there is no main quest.
    /// </summary>
    void LanguageChanged()
    {
        if (QuestManager.MainQuest == null)
        {
            return;
        }

        Quest quest = QuestManager.MainQuest;
        MainQuestline MQL = Database.Instance.MainQuestline;
        
        QuestNameText.text = MQL.GetQuestTitle(quest.MainQuestID) + " ";

        QuestDescriptionText.text = MQL.GetQuestDescription(quest.MainQuestID);
    }

    IEnumerator ScaleNameBorder()
    {
        yield return null;
        QuestNameText.text = QuestNameText.text.Remove(QuestNameText.text.Length-1); 
        // Kind of a hack. Background size of Questname will not Resize correctly so we need to trigger an update
    }

    void OnMainQuestBattleClick()
    {
        // Looks up the enemy by the account's current main quest index, not by the quest shown.
        MainQuestProperties quest = Database.Instance.MainQuestline.MainQuestLineProperties[Account.Instance.CurrentMainQuestIndex];
        PlayerData.CurrentEnemy = new global::MissionMap.EnemyShipData(quest);
        PlayerData.CurrentEnemy.MainQuestEnemy = true;

        if(OnEngageCombat != null)
        {
            OnEngageCombat();
        }

        // Releases the priority-9 escape handler registered by the Show methods.
        EscapeHandler.Instance.UnRegister(9);
    }

    void OnStoryBattleClick()
    {
        StoryQuestProperties quest = Database.Instance.StoryQuestline.StoryQuestLineProperties[Account.Instance.CurrentStoryQuestIndex];
        PlayerData.CurrentEnemy = new global::MissionMap.EnemyShipData(quest);
        PlayerData.CurrentEnemy.StoryQuestEnemy = true;

        if (OnEngageCombat != null)
        {
            OnEngageCombat();
        }

        EscapeHandler.Instance.UnRegister(9);
    }

    void OnEscapeClick()
    { 
        MainQuestPanel.SetActive(false);
        QuestInfo.SetActive(false);

        if (OnEscapeCombat != null)
        {
            OnEscapeCombat();
        }

        SetCanvasOrder(false);

        EscapeHandler.Instance.UnRegister(9);
    }

    private void SetCanvasOrder(bool active)
    {
        if (canvas != null)
        {
            canvas.overrideSorting = true;
            // Sorting override is switched on in both states; the order is 5 while the popup is
            // shown and 0 after it closes.
            canvas.sortingOrder = active ? 5 : 0;
        }
    }
}
