/*
 * Kinds of analytics event; None is 0 and so the default value, leaving ten named kinds.
 */
namespace WelbeVel.Analytics
{
    public enum AnalyticsEventType
    {
        None,
        LevelUp,
        EarnCurrency,
        SpendCurrency,
        RewardVideo,
        TutorialBegin,
        TutorialComplete,
        DailySpin,
        NewGame,
        ContinueGame,
        PresentOffer
    }
}
