using System;

/// <summary>
/// Scene names and paths of a single story level
/// </summary>
[Serializable]
public class StoryQuestProperties
{
    public StoryQuestID ID;
    public int LevelRequired;
    public string MissionSceneName;
    public string EnvironmentSceneName;
    public string MissionMapSceneName;
    public string HubSceneName;
    public string MissionScenePath;
    public string EnvironmentScenePath;
    public string MissionMapScenePath;
    public string HubScenePath;
    public int Reward;
}
