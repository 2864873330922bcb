/*
 * Asset that holds the story quests in order, indexed by the account's current story quest index,
 * and looks up their text through I2 localization keys built from the quest ID's name.
 */
using UnityEngine;
using System;

/// <summary>
/// Contains scenepaths for all story levels 
/// </summary>
[System.Serializable]
[CreateAssetMenu(fileName = "StoryQuestline", menuName = "Warships/StoryQuestline", order = 1)]
public class StoryQuestline : ScriptableObject 
{
    public StoryQuestProperties[] StoryQuestLineProperties;

    public string GetQuestTitle(StoryQuestID ID)
    {
        // The key puts the ID name between the category prefix and the _Title suffix.
        return I2.Loc.ScriptLocalization.Get("Story Descriptions/" + ID.ToString() + "_Title");
    }

    public string GetQuestDescription(StoryQuestID ID)
    {
        return I2.Loc.ScriptLocalization.Get("Story Descriptions/" + ID.ToString() + "_Description");
    }


    public string GetEnemyName(StoryQuestID ID)
	{
		return string.Empty;
	}

}
