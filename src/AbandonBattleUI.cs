/*
 * Offers a choice when leaving a battle: pay a bribe of a tenth of the player's hard currency, or
 * watch a reward video that waives it. Enabling the component wires the buttons and then either
 * returns to the mission map at once, when no current enemy is set, or draws the UI. SetUI redraws
 * everything from the _bribePaid flag, which RemoveBribe sets after the video. Both leave buttons
 * share OnClickLeaveArea, which charges only while the bribe is unpaid.
 */
using WelbeVel;
using WelbeVel.IAP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelbeVel.UI;


public class AbandonBattleUI : MonoBehaviour
{
    public Text[] BribeCostText;
    public UIButton RemoveBribeButton;
    public GameObject RemoveBribeDisableButton;
    public GameObject GlowFx;
    public UIButton FreeLeaveAreaButton;
    public UIButton PayLeaveAreaButton;

    /// <summary>
    /// Set only by RemoveBribe and never cleared here, so a waived bribe stays waived while this
    /// component instance lives, even across disable and enable.
    /// </summary>
    protected bool _bribePaid;

    protected void OnEnable()
    {
        if (RemoveBribeButton != null)
        {
            RemoveBribeButton.onClick.AddListener(OnClickRemoveBribe);
        }

        if (FreeLeaveAreaButton != null)
        {
            FreeLeaveAreaButton.onClick.AddListener(OnClickLeaveArea);
        }

        if (PayLeaveAreaButton != null)
        {
            PayLeaveAreaButton.onClick.AddListener(OnClickLeaveArea);
        }

        // Reset if no last enemy is defined
        if (PlayerData.CurrentEnemy == null)
        {
            Singleton<LoadInScenes>.Instance.LoadMissionMap();
        }
        else
        {
            SetUI();
        }
    }

    protected void OnDisable()
    {
        if (RemoveBribeButton != null)
        {
            RemoveBribeButton.onClick.RemoveListener(OnClickRemoveBribe);
        }

        if (FreeLeaveAreaButton != null)
        {
            FreeLeaveAreaButton.onClick.RemoveListener(OnClickLeaveArea);
        }

        if (PayLeaveAreaButton != null)
        {
            PayLeaveAreaButton.onClick.RemoveListener(OnClickLeaveArea);
        }
    }

    protected void SetUI()
    {
        // The cost is recomputed from the current balance on every redraw.
        foreach (var item in BribeCostText)
        {
            if (item != null)
                item.text = _bribePaid ? "<Color=#F1DAA6FF>0</Color>" : "-" + CalcBribe().ToString();
        }

        // Exactly one of each pair is visible: the free leave button against the paid one, and the
        // disabled placeholder against the active remove button and its glow.
        if (FreeLeaveAreaButton != null)
        {
            FreeLeaveAreaButton.gameObject.SetActive(_bribePaid);
        }

        if (PayLeaveAreaButton != null)
        {
            PayLeaveAreaButton.gameObject.SetActive(!_bribePaid);
        }

        if (RemoveBribeButton != null)
        {
            RemoveBribeButton.gameObject.SetActive(!_bribePaid);
        }

        if (RemoveBribeDisableButton != null)
        {
            RemoveBribeDisableButton.SetActive(_bribePaid);
        }

        if (GlowFx != null)
        {
            GlowFx.SetActive(!_bribePaid);
        }
    }

    protected int CalcBribe()
    {
         // Integer division rounds down: 95 gives 9, and any balance under 10 gives a bribe of 0.
         return Account.Instance.HardCurrency / (10);
    }

    protected void OnClickRemoveBribe()
    {
        // RemoveBribe runs as the video's reward callback.
        VideoAdHandler.Instance.ShowRewardVideo(RemoveBribe);
    }

    protected void RemoveBribe()
    {
        _bribePaid = true;
        SetUI();
    }

    protected void OnClickLeaveArea()
    {
        // The charge uses the balance at click time, so it can differ from the cost shown if the
        // balance changed since the last SetUI.
        if (_bribePaid == false)
            Account.Instance.HardCurrencyProperty.SubtractCurrency(CalcBribe());

        Singleton<LoadInScenes>.Instance.LoadMissionMap();
    }
}
