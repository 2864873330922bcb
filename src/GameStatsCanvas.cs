/*
 * Fills a scroll list with one tile per configured stat each time the object is enabled, and
 * empties it again on disable. For each GameStatInfo it instantiates the Tile prefab and takes its
 * GameStatsDisplay parts. It sets the icon and the localized title, then writes the player's
 * stored value for the stat ID, either as a plain number or as hours, minutes and seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.SocialPlatforms;
using WelbeVel.Utility;

public class GameStatsCanvas : MonoBehaviour
{
    public GameObject Tile;
    public RectTransform ScrolableContent;
    public GameStatInfo[] StatDisplay;

    GameObject inst;
    GameStatsDisplay disp;

    void OnEnable()
    {
        foreach (GameStatInfo gameStats in StatDisplay)
        {
            inst = Instantiate(Tile);

            disp = inst.GetComponent<GameStatsDisplay>();

            disp.Icon.sprite = gameStats.Icon;
            disp.Title.text = I2.Loc.ScriptLocalization.Get("Game Stats/" + gameStats.Name); ;
            // The raw name is kept on the tile so it can look up its title again when the language
            // changes.
            disp.Name = gameStats.Name;

            switch (gameStats.ValueType)
            {
                case GameStatInfo.GameStatsValueType.Number:
                    disp.Stat.text = PlayerStatsManager.Instance.GetStat(gameStats.ID).ToString();
                    break;
                case GameStatInfo.GameStatsValueType.Time:
                    disp.Stat.text = ParseTime(PlayerStatsManager.Instance.GetStat(gameStats.ID));
                    break;
                default:
                    break;
            }

            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the scroll content.
            inst.transform.SetParent(ScrolableContent, false);
        }
    }

    string ParseTime(long v)
    {
        return UtilityFunctions.FormatToTime(v, TimeFormat.HHMMSS);
    }

    void OnDisable()
    {
        // Every child is destroyed, not only tiles made here. Counting down keeps indices valid
        // while children are removed, and the next enable rebuilds the list with current values.
        for (int i = ScrolableContent.childCount - 1; i >= 0; i--)
        {
            Destroy(ScrolableContent.GetChild(i).gameObject);
        }
    }
}
