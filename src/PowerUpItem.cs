/*
 * Drives a UI row for a single power-up type. Initialize pulls runtime state from PowerUpsManager
 * and static data from Database, and Refresh uses both to set the amount, icon, button state and
 * timer. While the power-up is active, a coroutine refreshes the remaining time every second, and
 * clicking the button asks the manager to activate it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Utility;

public class PowerUpItem : MonoBehaviour
{


    public Image Icon;

    public Text Title;

    public Text Amount;

    public Text Timer;

    private PowerUpType PowerUpType;

    private UIButton Button;
    private PowerUp curPowerUp;
    private Database.PowerUp data;

    /// <summary>
    /// On the first enable both fields are null, so there is no refresh; Button is fetched only
    /// here, which means Initialize must run after this.
    /// </summary>
    void OnEnable()
    {
        if (this.curPowerUp != null || this.data != null)
        {
            Refresh();
        }

        Button = GetComponent<UIButton>();
    }

    void OnDisable()
    {
        StopCoroutine("RefreshTime");
    }

    public void Initialize(PowerUpType Type)
    {
        this.PowerUpType = Type;
        curPowerUp = Singleton<PowerUpsManager>.Instance.GetPowerUp(this.PowerUpType);
        data = Singleton<Database>.Instance.GetPowerUp(this.PowerUpType);
        Refresh();
    }

    public void Refresh()
    {
        if (curPowerUp == null)
            curPowerUp = Singleton<PowerUpsManager>.Instance.GetPowerUp(this.PowerUpType);

        if (data == null)
            data = Singleton<Database>.Instance.GetPowerUp(this.PowerUpType);

        Title.text = I2.Loc.ScriptLocalization.Get("PowerUps/" + this.PowerUpType);

        // With no runtime power-up, the row shows zero, the alternate icon and a disabled button,
        // and hides the timer.
        if (curPowerUp == null)
        {
            Amount.text = "0";
            Icon.sprite = data.Icon2;
            Timer.gameObject.SetActive(false);
            Button.Interactable = false;
            return;
        }

        Amount.text = curPowerUp.Amount.ToString();

        if (curPowerUp.Amount > 0)
        {
            // Removes any earlier listener first, so repeated refreshes register OnClick only
            // once.
            Button.onClick.RemoveListener(OnClick);
            Button.onClick.AddListener(OnClick);
            // Stock alone is not enough: the button stays off while the power-up is already
            // active.
            Button.Interactable = !curPowerUp.Active;

            Icon.sprite = data.Icon;
        }

        else
        {
            // With no stock left, the main icon still shows while an activation is running.
            Icon.sprite = curPowerUp.Active ? data.Icon : data.Icon2;
            Button.Interactable = false;
        }

        if (curPowerUp.Active)
        {
            // Sets the text immediately so the timer is not blank during the coroutine's first
            // one-second wait.
            SetTime();
            // Started by name, so the StopCoroutine("RefreshTime") calls can end it.
            StartCoroutine("RefreshTime");
        }
        else
        {
            StopCoroutine("RefreshTime");
        }

        Timer.gameObject.SetActive(curPowerUp.Active);
    }

    private IEnumerator RefreshTime()
    {
        var wfs = new WaitForSeconds(1);

        while (true)
        {
            yield return wfs;

            SetTime();
        }
    }

    private void SetTime()
    {
        Timer.text = UtilityFunctions.FormatToTime((float)curPowerUp.RemainingTime, TimeFormat.HHMMSS);
    }

    void OnClick()
    {
        Singleton<PowerUpsManager>.Instance.ActivatePowerUp(this.PowerUpType);
    }


}
