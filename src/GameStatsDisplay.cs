/*
 * Tile parts that one stat row fills in, with the title refreshed from Name under the "Game
 * Stats/" key whenever the language changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStatsDisplay : MonoBehaviour
{
    public Image Icon;
    public Text Title;
    public Text Stat;
    public string Name;

    void Awake()
    {
        EventManager.OnLanguageChanged += OnLanguageChanged;
    }

    void OnDestroy()
    {
        // Unsubscribing here keeps a destroyed tile from being called after the list is cleared.
        EventManager.OnLanguageChanged -= OnLanguageChanged;

    }

    private void OnLanguageChanged()
    {
        Title.text = I2.Loc.ScriptLocalization.Get("Game Stats/" + Name);
    }
}
