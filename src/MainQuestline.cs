using UnityEngine;
using System;

/// <summary>
/// The steps of the main questline, in order (Account.CurrentMainQuestIndex points into them).
/// </summary>
[System.Serializable]
[CreateAssetMenu(fileName = "MainQuestline", menuName = "Warships/MainQuestline", order = 1)]
public class MainQuestline : ScriptableObject 
{
    public MainQuestProperties[] MainQuestLineProperties;

    public string GetQuestTitle(MainQuestID ID)
    {
        // The localization key is built from the enum name, as for the story questline.
        return I2.Loc.ScriptLocalization.Get("Main Quest Descriptions/" + ID.ToString() + "_Title");
    }

    public string GetQuestDescription(MainQuestID ID)
    {
        return I2.Loc.ScriptLocalization.Get("Main Quest Descriptions/" + ID.ToString() + "_Description");
    }

    /// <summary>
    /// The name of the enemy ship of that step: the ship type it fights, or empty when the id is
    /// not in the questline.
    /// </summary>
    public string GetEnemyName(MainQuestID ID)
    {
        if (MainQuestLineProperties != null)
        {
            MainQuestProperties properties = Array.Find(MainQuestLineProperties, a => a.ID == ID);
            if (properties != null)
            {
                return properties.Enemy.ToString();
            }
        }
        return string.Empty;
    }
}
