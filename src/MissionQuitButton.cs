/*
 * Runs one in-mission button that either opens the abandon-battle menu or, once the mission counts
 * as complete, closes all menus and raises MissionEvents.MissionComplete. A private state field
 * makes that choice. It moves to complete on the pre-complete event, when a treasure mission
 * starts, or when a check finds a non-story Mission that is not active. The label is localized
 * from a separate flag and rewritten on every localization event while the button is enabled. On
 * pre-complete the button also starts a repeating pulse effect whose gap grows by ten seconds each
 * time; disabling the button kills the pending pulse.
 */
using UnityEngine;
using UnityEngine.Events;
using WelbeVel;
using DG.Tweening;
using I2.Loc;
using WelbeVel.UI;
using WelbeVel.Audio;

[RequireComponent(typeof(UIButton))]
public class MissionQuitButton : MonoBehaviour
{
    protected enum MissionState
    {
        MissionNotComplete,
        MissionComplete
    }

    public UnityEngine.UI.Image CompleteFx;
    public DOTweenAnimation DOTweenAnimation;
    public AudioClip QuitReadySound;

    protected UIButton _button;
    protected Tween _tween;
    protected int _tweenCount;
    /// <summary>
    /// _missionComplete only picks the label text, while _state picks the click action; a treasure
    /// mission start sets _state without this flag.
    /// </summary>
    protected bool _missionComplete;
    protected MissionState _state;

    [MenuName]
    public string AbandonBattleMenu = "AbandonBattle";

    [TermsPopup]
    [Header("Localization")]
    public string LeaveAreaLocalized = "AbandonBattle/Leave Area";

    [TermsPopup]
    public string AbandonBattleLocalization = "AbandonBattle/Abandon battle";


    protected virtual void Awake()
    {
        _button = GetComponent<UIButton>();
        _button.onClick.AddListener(OnClick);
        if (CompleteFx != null)
        {
            CompleteFx.gameObject.SetActive(false);
        }

        // These subscriptions last from Awake to OnDestroy, so they still fire while the button is
        // hidden, and CheckToBeActive can re-show it.
        EventManager.OnStartTreasureMission += EventManager_OnStartTreasureMission;
        EventManager.OnPreMissionComplete += EventManager_OnPreMissionComplete;
        EventManager.OnRegisterPlayer += CheckToBeActive;

        SetLocalizationText();
    }

    protected void SetLocalizationText()
    {
        if (_button.Text != null)
        {
            if (_missionComplete)
            {
                _button.Text.text = ScriptLocalization.Get(LeaveAreaLocalized);
            }
            else
            {
                _button.Text.text = ScriptLocalization.Get(AbandonBattleLocalization);
            }
        }
    }

    protected void CheckToBeActive(Transform trans)
    {
        if (_state == MissionState.MissionNotComplete)
        {
            Mission mission = FindObjectOfType<Mission>();
            // A non-story mission that is already inactive is treated as finished, so a click
            // completes the mission.
            if (mission != null && mission.GetType() != typeof(StoryMission) && !mission.IsActive)
            {
                _state = MissionState.MissionComplete;
                gameObject.SetActive(true);
            }
            else if (mission == null || mission is StoryMission)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }

        }
        else
        {
            // Once complete, the button stays visible and waits for the player to press it.
            gameObject.SetActive(true);
        }
    }

    protected void OnEnable()
    {
        LocalizationManager.OnLocalizeEvent += SetLocalizationText;
        // Passing null works because CheckToBeActive never reads its Transform argument.
        CheckToBeActive(null);
    }

    protected void OnDisable()
    {
        LocalizationManager.OnLocalizeEvent -= SetLocalizationText;
        if (_tween != null)       
        {
            _tween.Kill();
        }

        // Resetting the count restarts the pulse interval at ten seconds on the next completion.
        _tweenCount = 0;
    }

    protected virtual void OnDestroy()
    {
        EventManager.OnStartTreasureMission -= EventManager_OnStartTreasureMission;
        EventManager.OnPreMissionComplete -= EventManager_OnPreMissionComplete;

        EventManager.OnRegisterPlayer -= CheckToBeActive;
    }


    //////////////////
    // CONTROL FLOW //
    //////////////////

    protected virtual void OnClick()
    {
        switch (_state)
        {
            case MissionState.MissionNotComplete:
                MenuManager.Instance.OpenMenu(AbandonBattleMenu);
                break;

            case MissionState.MissionComplete:
                MenuManager.Instance.CloseAllMenus();
                MissionEvents.MissionComplete();
                break;
        }
    }

    protected void MissionFaild()
    {
        MissionEvents.MissionFail();
    }

    /// <summary>
    /// The object is activated first so OnEnable runs before the label and effects are set;
    /// OnEnable then sees the complete state and keeps the button visible.
    /// </summary>
    protected virtual void EventManager_OnPreMissionComplete()
    {
        _state = MissionState.MissionComplete;
        gameObject.SetActive(true);
        _missionComplete = true;

        SetLocalizationText();

        PlayPulseFx();

        if (DOTweenAnimation != null)
        {
            DOTweenAnimation.DOPlay();
        }
    }

    protected void PlayPulseFx()
    {
        if (CompleteFx != null)
        {
            Singleton<AudioManager>.Instance.PlayOneShot(QuitReadySound, 1f, SoundType.UI, 1f);


            CompleteFx.gameObject.SetActive(true);
            CompleteFx.transform.localScale = Vector3.one;
            CompleteFx.color = Color.white;

            // Each pulse grows the effect to 1.8 times its size while fading it out, both over one
            // second.
            CompleteFx.transform.DOScale(1.8f, 1f);
            CompleteFx.DOFade(0f, 1f);

            _tweenCount++;
            // The next pulse waits _tweenCount * 10 seconds: 10 after the first pulse, 20 after
            // the second, 30 after the third.
            _tween = DOVirtual.DelayedCall(_tweenCount * 10, PlayPulseFx).SetUpdate(false);
        }
    }

    protected virtual void EventManager_OnStartTreasureMission()
    {
        // Only the click action changes here; the label and the pulse are left as they were.
        _state = MissionState.MissionComplete;
    }
}
