using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

/// <summary>
/// abstract. base class for commanders.
/// </summary>
public abstract class CommanderBase : MonoBehaviour 
{
    /// <summary>
    /// Applicable for editor.
    /// index of this commander's Database->Commanders index.
    /// </summary>
    public int index;

    /// <summary>
    /// if the commander's stats are not zero it will be activated.
    /// applicable for editor.
    /// </summary>
    public CommanderText[] CommandersText;

    /// <summary>
    /// getting the commander data from index
    /// </summary>
    public CommanderDataObject CommanderData { get { return Singleton<Database>.Instance.Commanders[index]; } }

    /// <summary>
    /// Applicable for editor.
    /// commander's name text field
    /// </summary>
    [Space]
    public Text Name;

    /// <summary>
    /// Applicable for editor.
    /// commander's image field
    /// </summary>
    public Image Avatar;

    /// <summary>
    /// Applicable for editor.
    /// commander's description text field
    /// </summary>
    public Text Description;

    /// <summary>
    /// Applicable for editor.
    /// commander's rank text field
    /// </summary>
    public Text Rank;

    /// <summary>
    /// class that contains commanders stats datas.
    /// </summary>
    [System.Serializable]
    public class CommanderText
    {
        /// <summary>
        /// upgrade slot type.
        /// </summary>
        public UpgradeSlotType UpgradeSlotType;

        /// <summary>
        /// text field of the commander stat.
        /// </summary>
        public Text Text;

        /// <summary>
        /// Game object of the commander stat.(reference to active game object)
        /// </summary>
        public GameObject Obj;
    }

    /// <summary>
    /// get the commander stats from the commander data.
    /// if the commander is not level up , commander stats will be base commander stats.
    /// </summary>
    /// <param name="commander">commander data</param>
    /// <param name="upgradeSlotType">upgrade slot type.</param>
    /// <returns>commander's stats</returns>
    protected float GetCommanderStats(CommanderDataObject commander, UpgradeSlotType upgradeSlotType)
    {
        // Displayed stat = boost value × the global CommanderBoost for that slot. For example, 0.5
        // × 20 gives 10.
        return commander.GetBoost(upgradeSlotType).Value * Singleton<Database>.Instance.GlobalStats.GetShipStats(upgradeSlotType).CommanderBoost;
    }

    /// <summary>
    /// sets all commanders ui elements.
    /// </summary>
    /// <param name="commanderData">commander data for UI elements.</param>
    protected virtual void SetCommanderUI(CommanderDataObject commanderData)
    {
        foreach (var commanderText in CommandersText)
        {
            int commanderStats = Mathf.RoundToInt(GetCommanderStats(commanderData, commanderText.UpgradeSlotType));
            commanderText.Text.text = commanderStats.ToString();
            // Stats that round to 0 are hidden.
            commanderText.Obj.SetActive(commanderStats != 0);
        }

        if (Name != null)
            Name.text = commanderData.Name;

        if (Avatar != null)
            Avatar.sprite = commanderData.Avatar;

        if (Rank != null)
            Rank.text = commanderData.Rank.ToString();
    }

    /// <summary>
    /// switching the between BW and Colored images.
    /// </summary>
    /// <param name="value">if the commander was locked or not.</param>
    /// <param name="commanderData">commander data for UI elements.</param>
    protected virtual void UnLocked(bool value, CommanderDataObject commanderData)
    {
        if (Avatar != null)
            Avatar.sprite = value ? commanderData.Avatar : commanderData.AvatarBW;
    }
}
