/*
 * Handles daily quest slots whose cooldowns survive between sessions through SecurePlayerPrefs. On
 * enable it reads the last save time and passes the elapsed real seconds and each slot's saved
 * wait to CheckDailyTimers. Each slot then either keeps a running timer, ticked through
 * UpdateTimers, or gets a new quest. Accepting or abandoning a quest starts a 24-hour cooldown and
 * saves right away. On disable it unhooks the timers and saves the remaining waits with the
 * current time.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Analytics;
using WelbeVel.Garage;
using WelbeVel.Mission;

namespace WelbeVel.Hub
{
    public class DailyQuestPage : QuestGiver
    {
        protected override bool isDaily {
            get {
                return true;
            }
        }

        /// <summary>
        /// Set to the most recently enabled page.
        /// </summary>
        public static DailyQuestPage DailyQuestPageInstance;
        private int lastSaveTime;

        protected override void OnEnable() {
            
            base.OnEnable();
            DailyQuestPageInstance = this;
            // Must be read before CheckQuestTimers, which measures elapsed time from this value.
            lastSaveTime = SecurePlayerPrefs.GetInt("TotalSecondsSinceLastSave", 0);
            int length = QuestSlots.Length;
            CheckQuestTimers();
            for(int i = 0; i < length; i++) {
                QuestSlots[i].OnAbandoned += OnQuestAbandoned;
                // Accepting goes to the same handler as abandoning, so either action puts the slot
                // on cooldown.
                QuestSlots[i].OnAccept += OnQuestAbandoned;
                CheckQuest(i, QuestSlots[i]);


                QuestSlots[i].gameObject.SetActive(true);
            }



        }
        protected override void OnDisable() {
            base.OnDisable();
            int length = QuestSlots.Length;
            for(int i = 0; i < length; i++) {
                if(QuestSlots[i].OnTimerGoing != null) {
                    QuestSlots[i].OnTimerGoing -= UpdateTimers;

                }
            }
            SaveCurrentTime();
        }


        private void CheckQuest(int i, QuestObjectiveUI quest) {

            // When the slot has a running timer, UpdateTimers is hooked only if no handler is
            // attached yet, so repeated enables do not add it twice.
            if(quest.SetQuestTimers(i)) {
                if(QuestSlots[i].OnTimerGoing == null) {
                    QuestSlots[i].OnTimerGoing += UpdateTimers;
                }

            } else {
                quest.SetQuest(true);
            }

        }

        private void OnQuestAbandoned(QuestObjectiveUI quest) {

            // Unhooks both handlers, so a slot that is cooling down ignores further accept or
            // abandon events until the next enable hooks them again.
            quest.OnAbandoned -= OnQuestAbandoned;
            quest.OnAccept -= OnQuestAbandoned;

            if(quest.OnTimerGoing == null) {
                quest.OnTimerGoing += UpdateTimers;
            }

            // 86400 seconds is 24 hours.
            quest.SetTimerActive(86400f);
            quest.gameObject.SetActive(true);

            SaveCurrentTime();
        }
        private void CheckQuestTimers() {
            int length = QuestSlots.Length;

            //save the time when the quest were last played and find the time that has passed
            int secondPassed = (int)(DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds - lastSaveTime;
            string time = SecurePlayerPrefs.GetString("AllDailyQuestTimers", string.Empty);

            // Entries are '%'-separated, one per slot in slot order.
            string[] intTimes = time.Split('%');
            for(int i = 0; i < length; i++) {
                int savedTime = 0;
                try {
                    // A missing or non-numeric entry leaves savedTime at 0. For example, the
                    // default empty string splits into a single empty entry, parsing fails and the
                    // exception is swallowed, and every later index is out of range.
                    savedTime = int.Parse(intTimes[i]);
                }catch {
                    
                }
                
                QuestSlots[i].CheckDailyTimers(secondPassed, savedTime);
            }


        }

        private void UpdateTimers(QuestObjectiveUI quest) {
            // Runs once per frame for each slot that has UpdateTimers hooked, passing the frame's
            // delta time.
            quest.UpdateTimer(Time.deltaTime);
        }
        public void StopTimer(QuestObjectiveUI quest) {
            quest.OnTimerGoing -= UpdateTimers;
        }
        /// <summary>
        /// Stores exactly slots 0 to 5, each wait cut down to whole seconds, as for example
        /// "3600%0%0%120%0%0". It also stores the time as UTC seconds since 2000-01-01, which the
        /// next enable subtracts.
        /// </summary>
        public void SaveCurrentTime() {

            //save the time left for all quests as text
            string time = (int)(QuestSlots[0].waitTimeForNextQuest) + "%" +
                (int)(QuestSlots[1].waitTimeForNextQuest) + "%" +
                (int)(QuestSlots[2].waitTimeForNextQuest) + "%" +
                (int)(QuestSlots[3].waitTimeForNextQuest) + "%" +
                (int)(QuestSlots[4].waitTimeForNextQuest) + "%" +
                (int)(QuestSlots[5].waitTimeForNextQuest);

            //save the total time
            int currentTimeTotal = (int)(DateTime.UtcNow - new DateTime(2000, 1, 1)).TotalSeconds;


            SecurePlayerPrefs.SetInt("TotalSecondsSinceLastSave", currentTimeTotal);
            SecurePlayerPrefs.SetString("AllDailyQuestTimers", time);
        }

        /// <summary>
        /// Accepting a quest goes straight into the cooldown path, the same one used for
        /// abandoning.
        /// </summary>
        protected override void AcceptQuest(QuestObjectiveUI quest) {

            OnQuestAbandoned(quest);
        }

    }
}
