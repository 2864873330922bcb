/*
 * Turns a button into a rewarded-video offer: clicking shows a video, and only its completion
 * grants Amount of the chosen currency, logs analytics and opens a message menu showing what was
 * received.
 */
using UnityEngine;
using WelbeVel.Analytics;
using WelbeVel.UI;

[RequireComponent(typeof(UIButton))]
public class FreeMoneyButton : MonoBehaviour
{
    public CurrencyType currencyType;

    protected UIButton _button;
    [MenuName]
    public string MessageMenu;

    public int Amount = 25;
    protected void Awake()
    {
        _button = GetComponent<UIButton>();
        _button.onClick.AddListener(Onclick);
    }

    protected void Onclick()
    {
        AnalyticsManager.CreateEvent("VideoRewards", "Watch Free Gold in " + AnalyticsFacilitator.IAPLocation);
        VideoAdHandler.Instance.ShowRewardVideo(AddMoneyFreeMoney);
    }

    protected void AddMoneyFreeMoney()
    {
        // Currency types other than the two below grant nothing, yet the completion event is still
        // logged and the message menu still opens.
        switch (currencyType)
        {
            case CurrencyType.HardCurrency:
                WelbeVel.Singleton<Account>.Instance.HardCurrencyProperty.AddCurrency(Amount, transform.position);
                break;
            case CurrencyType.IAPCurrency:
                WelbeVel.Singleton<Account>.Instance.IapCurrencyProperty.AddCurrency(Amount, transform.position);
                break;
        }

        AnalyticsManager.CreateEvent("VideoRewards", "Complete Free Gold in " + AnalyticsFacilitator.IAPLocation);

        var menu = MenuManager.Instance.OpenMenu(MessageMenu, false, true);

        // The message component is looked up on the opened menu's rect and given the same type and
        // amount that were granted.
        if (menu != null && menu.MenuRect)
        {
            ReceivedCurrencyMessage receivedCurrencyMessage = menu.MenuRect.GetComponent<ReceivedCurrencyMessage>();
            receivedCurrencyMessage.SetCurrency(currencyType, Amount);
        }
    }
}
