/*
 * Popup for the current main quest. Show toggles the window's TweenHeader. When it opens, Show
 * fills title, description and reward from Database using Account's current main-quest index and
 * registers Close with EscapeHandler under key 7. Close, Accept and a toggle to closed all
 * unregister that key. A language change refills the texts. Accept stores a flag, notifies
 * OnQuestAccept listeners, runs the story-quest check and closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainQuestAcceptUI : MonoBehaviour
{
    public TweenHeader windowTween;
    public Text Title;
    public Text DescriptionText;
    public Text Reward;
    public GameObject ClosePanel;

    /// <summary>
    /// Static, so listeners stay attached across instances. Accept invokes it only when it is
    /// non-null.
    /// </summary>
    public static Action OnQuestAccept;

    private void Awake()
    {
        EventManager.OnLanguageChanged += LanguageChanged;
    }

    private void OnDestroy()
    {
        EventManager.OnLanguageChanged -= LanguageChanged;
    }

    private void OnEnable()
    {
        // Falls back to a TweenHeader in the children when none is assigned.
        if (!windowTween)
        {
            windowTween = GetComponentInChildren<TweenHeader>();
        }
        ClosePanel.SetActive(false);
    }

    public void Show()
    {
        // The returned bool is treated as whether the window is now open.
        bool open = windowTween.ToggleHeader();
        
        if (open)
        {
            MainQuestProperties questData = Database.Instance.MainQuestline.MainQuestLineProperties[Account.Instance.CurrentMainQuestIndex];
            Title.text = Database.Instance.MainQuestline.GetQuestTitle(questData.ID);
            DescriptionText.text = Database.Instance.MainQuestline.GetQuestDescription(questData.ID);
            Reward.text = RewardManager.GetMainQuestReward(questData.LevelRequired).ToString();
            // Key 7 is the same key that Close and Accept unregister.
            EscapeHandler.Instance.Register(7, Close);
        }
        else
        {
            EscapeHandler.Instance.UnRegister(7);
        }

        ClosePanel.SetActive(open);
    }

    public void Close()
    {
        EscapeHandler.Instance.UnRegister(7);
        ClosePanel.SetActive(false);
        windowTween.ToggleHeader();
    }

    public void LanguageChanged()
    {
        // Repeats Show's lookups so the texts are fetched again after a language change.
        MainQuestProperties questData = Database.Instance.MainQuestline.MainQuestLineProperties[Account.Instance.CurrentMainQuestIndex];
        Title.text = Database.Instance.MainQuestline.GetQuestTitle(questData.ID);
        DescriptionText.text = Database.Instance.MainQuestline.GetQuestDescription(questData.ID);
        Reward.text = RewardManager.GetMainQuestReward(questData.LevelRequired).ToString();
    }
    public void Accept()
    {
        // Stored before listeners run.
        SecurePlayerPrefs.SetInt("AcceptedMainQuest", 1);
        if (OnQuestAccept != null)
        {
            OnQuestAccept.Invoke();
        }
        QuestManager.CheckStoryQuest();
        EscapeHandler.Instance.UnRegister(7);
        windowTween.ToggleHeader();
        ClosePanel.SetActive(false);
    }
}
