/*
 * Shows a treasure-quest prompt and passes the player's choice on through the OnAcceptMission and
 * OnDeclineMission events. ShowMainMission opens the panel, shows the treasure info in place of
 * the combat info and fills the description from a localization term built from the current
 * treasure's name. A language-change handler rebuilds the same text. Disabling the object restores
 * the default layout, with combat info shown and treasure info hidden.
 */
using UnityEngine;
using WelbeVel.UI;
using UnityEngine.UI;
using WelbeVel;
using I2.Loc;
using UnityEngine.Events;

public class MissionMapHiddenTreasureUI : MonoBehaviour
{
    [SerializeField]
    private UIButton EscapeButton;
    [SerializeField]
    private UIButton BattleButton;
    [SerializeField]
    private GameObject TreasurePanel;
    [SerializeField]
    private GameObject TreasureInfo;
    [SerializeField]
    private GameObject CombatInfo;
    [SerializeField]
    private Text TreasureDescription;

    public EventManager.Event OnAcceptMission;
    public EventManager.Event OnDeclineMission;


    private void Awake()
    {
        BattleButton.onClick.AddListener(OnBattleClick);
        EscapeButton.onClick.AddListener(OnEscapeClick);
        // Subscribed here and removed only in OnDestroy, so the description is still rewritten on
        // a language change while the object is disabled.
        EventManager.OnLanguageChanged += EventManager_OnLanguageChanged;
    }

    private void OnDestroy()
    {
        EventManager.OnLanguageChanged -= EventManager_OnLanguageChanged;
    }

    private void OnDisable()
    {
        TreasureInfo.SetActive(false);
        CombatInfo.SetActive(true);
    }

    public void ShowMainMission()
    {
        TreasurePanel.SetActive(true);

        TreasureInfo.SetActive(true);
        CombatInfo.SetActive(false);

        // The term is "Treasure/" + name + " Quest Description"; a name of Ruby gives
        // "Treasure/Ruby Quest Description".
        TreasureDescription.text = ScriptLocalization.Get("Treasure/" + Singleton<Database>.Instance.GetTreasureQuest(PlayerData.CurrentTreasureID).TreasureData.TreasureName + " Quest Description");
    }

    private void EventManager_OnLanguageChanged()
    {
        TreasureDescription.text = ScriptLocalization.Get("Treasure/" + Singleton<Database>.Instance.GetTreasureQuest(PlayerData.CurrentTreasureID).TreasureData.TreasureName + " Quest Description");
    }

    private void OnBattleClick()
    {
        if(OnAcceptMission != null)
        {
            OnAcceptMission();
        }
    }

    private void OnEscapeClick()
    {
        TreasurePanel.SetActive(false);
        TreasureInfo.SetActive(false);
        if(OnDeclineMission != null)
        {
            OnDeclineMission();
        }
    }
}
