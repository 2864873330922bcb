/*
 * Asset holding the help menu's content: topics, each with its own questions and answers; every
 * text has a plain version and a localization key.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Data", menuName = "HelpMenuData", order = 1)]
public class HelpMenuObject : ScriptableObject
{
    public List<Topics> topics;

    [System.Serializable]
    public class Topics
    {
        public string topicName;
        public string topicLocalizationID;
        /// <summary>
        /// Questions start as an empty list, so a new topic has zero questions rather than null.
        /// </summary>
        public List<Questions> questions = new List<Questions>();
    }

    [System.Serializable]
    public class Questions
    {
        public string question;
        public string awnser;
        public string questionLocalizationID;
        public string awnserLocalizationID;
    }
}
