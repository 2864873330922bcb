/*
 * When enabled, finds the narrative whose ID matches the account's current story quest and
 * activates its tutorial chapter. Entries marked OnlyOnce are shown a single time, tracked in an
 * account list indexed by the ID's numeric value, where 1 means shown.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Tutorial;
using System.Linq;

/// <summary>
/// Selects Story Chapters to shown based on mission
/// </summary>
public class StoryNarrativeSelector : MonoBehaviour 
{
    [System.Serializable]
    public class Narrative
    {
        public StoryQuestID ID;
        public TutorialChapter Chapter;
        public bool OnlyOnce;
    }

	public Narrative[] Narratives;

    /// <summary>
    /// True when any non-null chapter reports an active tutorial.
    /// </summary>
    public bool IsTutorialIsActive()
    {
        foreach (var narrative in Narratives)
        {
            if (narrative.Chapter != null && narrative.Chapter.TutorialIsActive)
            {
                return true;
            }
        }
        return false;
    }

    void OnEnable()
    {
        // Past the end of the questline there is nothing to show.
        if (Singleton<Account>.Instance.CurrentStoryQuestIndex >= Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties.Length)
        {
            return;
        }
        StoryQuestProperties curStoryQuest = Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[Singleton<Account>.Instance.CurrentStoryQuestIndex];
        Narrative find = System.Array.Find(Narratives, x => x.ID == curStoryQuest.ID);

        if (find != null)
        {
            if (find.OnlyOnce)
            {
                int index = (int)find.ID;

                if (Singleton<Account>.Instance.ShownStoryLineReachedLevelNarrative.Property.Count <= index)
                {
                    // Grows the list up to and including index and marks every added entry as
                    // shown, skipped ones too: with 2 entries and index 5, four entries are added.
                    int remaining = index - Singleton<Account>.Instance.ShownStoryLineReachedLevelNarrative.Property.Count;
                    for (int i = 0; i <= remaining; i++)
                    {
                        Singleton<Account>.Instance.ShownStoryLineReachedLevelNarrative.Property.Add(1);
                    }

                    find.Chapter.gameObject.SetActive(true);
                }
                else if (Singleton<Account>.Instance.ShownStoryLineReachedLevelNarrative.Property[index] == 0)
                {
                    Singleton<Account>.Instance.ShownStoryLineReachedLevelNarrative.Property[index] = 1;
                    find.Chapter.gameObject.SetActive(true);
                }
            }
            else
            {
                    find.Chapter.gameObject.SetActive(true);
            }
        }
    }
}
