/*
 * Fills the mission description panel. A campaign event sets the localized episode title and shows
 * the first mission of that episode; a mission event shows the mission number, title, description
 * and the money and gold rewards for the difficulty stored in LoadInScenes. Enabling the panel
 * subscribes to both events and shows episode 1 at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

public class MissionDescriptions : MonoBehaviour
{
    [System.Serializable]
    public class MissionReward
    {
        public int moneyReward;
        public int goldReward;
    }

    [System.Serializable]
    public class missiondata
    {
        public string missionNumber;
        public string missionTitle;
        [TextArea]
        public string description;
        [TextArea]
        public string missionOverview;

        public MissionReward Normal;
        public MissionReward Hard;
        public MissionReward Veteran;
    }

    [System.Serializable]
    public class Components
    {
        public Text episodeTitle;

        public Text missionNumber;
        public Text missionTitle;
        public Text missionDescription;
        public Text missionOverview;
        public Text gold;
        public Text money;
    }

    [SerializeField]
    public Components DescriptionComponents; 

    private I2.Loc.Localize localise;

    [SerializeField]
    public List<string> episodeTitlesData = new List<string>();

    void OnEnable()
    {
        EventManager.OnSetCampaign += EventManager_SetCampaign;
        EventManager.OnSetMission += EventManager_SetMission;

        // Called directly so the panel opens on episode 1, mission 1, whatever page was shown
        // before.
        EventManager_SetCampaign(0);
    }

    void OnDisable()
    {
        EventManager.OnSetCampaign -= EventManager_SetCampaign;
        EventManager.OnSetMission -= EventManager_SetMission;
    }

    void Awake()
    {
        localise = GetComponent<I2.Loc.Localize>();
    }

    void EventManager_SetMission(int item)
    {
        // item is the 1-based mission number, as raised by the mission selection screen.
        MissionDataObject mission = Singleton<Database>.Instance.GetMission(item);

        DescriptionComponents.missionNumber.text = I2.Loc.ScriptLocalization.Get("Missions Screen/Mission Text").Replace("%", item.ToString());
        // A localisation ID, when set, wins over the mission's plain text; the same rule applies
        // to the description.
        if (string.IsNullOrEmpty(mission.TitleLocalisationID))
        {
            DescriptionComponents.missionTitle.text = mission.SubTitle;
        }
        else
        {
            DescriptionComponents.missionTitle.text = I2.Loc.ScriptLocalization.Get(mission.TitleLocalisationID);
        }

        if (string.IsNullOrEmpty(mission.DescriptionLocalisationID))
        {
            DescriptionComponents.missionDescription.text = mission.Description;
        }
        else
        {
            DescriptionComponents.missionDescription.text = I2.Loc.ScriptLocalization.Get(mission.DescriptionLocalisationID);
        }
        DescriptionComponents.missionOverview.text = string.Empty;

        int money = 0;
        int gold = 0;

        mission.GetReward(Singleton<LoadInScenes>.Instance.Difficulty, out money, out gold);

        // Replays of a mission already completed at this difficulty pay half the money, rounded
        // down by integer division (75 becomes 37), and no gold.
        if (LevelManager.IsLevelCompleted(item, Singleton<LoadInScenes>.Instance.Difficulty))
        {
            money = money / 2;
            gold = 0;
        }

        DescriptionComponents.gold.text = gold.ToString();

        DescriptionComponents.money.text = money.ToString();
    }

    void EventManager_SetCampaign(int item)
    {
        // Builds keys like "Episodes/Episode 01 Title" for item 0, with the leading zero fixed.
        DescriptionComponents.episodeTitle.text = I2.Loc.ScriptLocalization.Get("Episodes/Episode 0" + (item + 1) + " Title");

        // Missions 1, 4, 9, 14 and 19 start the five episodes, matching the page ranges of the
        // selection screen; any other item only changes the title.
        switch (item + 1)
        {
            case 1:
                EventManager_SetMission(1);
                break;
            case 2:
                EventManager_SetMission(4);
                break;
            case 3:
                EventManager_SetMission(9);
                break;
            case 4:
                EventManager_SetMission(14);
                break;
            case 5:
                EventManager_SetMission(19);
                break;
        }
    }
}
