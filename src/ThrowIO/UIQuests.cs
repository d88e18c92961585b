/*
 * Shows the daily quests, the star progress bar with five milestone chests, and a countdown to the
 * next quest refresh. Ten quest rows are cloned from a template in Awake and reused, and only as
 * many as there are quests are shown. While the screen is enabled, a once-per-second global event
 * drives the countdown, and when eight hours have passed since the quest start time it asks for
 * new daily quests and redraws. Collecting a quest or a milestone chest changes the shared quest
 * progress and then rebuilds the whole view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ThrowIO
{
    public class UIQuests : UIBase
    {
        [SerializeField] private Text starsField;
        [SerializeField] private Image starsProgressImage;
        [SerializeField] private ProgressCaseItem[] progressCases;
        [SerializeField] private DailyQuestItem questItemTemplate;
        [SerializeField] private Text timerField;
        
        private List<DailyQuestItem> items;

        protected override void Awake()
        {
            base.Awake();
            preInitItems();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            updateTimer();
            GlobalEvents.onSecondUpdate += onSecondUpdate;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            GlobalEvents.onSecondUpdate -= onSecondUpdate;
        }

        private void onSecondUpdate()
        {
            updateTimer();
        }

        /// <summary>
        /// The eight-hour window starts at the stored tick count, read as UTC. When the window is
        /// over, the first pass refreshes the quests and checks again with self set; if the window
        /// is still over on that second pass, the screen closes to the lobby instead of refreshing
        /// again. The countdown text uses total hours, so 5 h 3 min 7 s reads 5:03:07.
        /// </summary>
        private void updateTimer(bool self = false)
        {
            if (!Core.Time.Initialized)
            {
                return;
            }
            
            var startTime = new DateTime(Core.Player.QuestsProgress.startTime, DateTimeKind.Utc);
            var span = Core.Time.serverTime - startTime;
            var timeBefore = startTime.Add(new TimeSpan(8, 0, 0)) - Core.Time.serverTime;
            if (span.TotalHours >= 8)
            {
                if (!self)
                {
                    Core.Quests.UpdateDailyQuests(Core.Player.QuestsProgress);
                    updateTimer(true);
                    updateUI();
                }
                else
                {
                    Hide();
                    Core.UI.SetState(UIState.Lobby);
                }

                return;
            }
            
            timerField.text = $"{(int)timeBefore.TotalHours}:{timeBefore.Minutes:00}:{timeBefore.Seconds:00}";
        }

        /// <summary>
        /// Rows are cloned beside the template, under the same parent, and the template itself is
        /// hidden so it never shows as a quest. At most ten quests can ever be displayed.
        /// </summary>
        private void preInitItems()
        {
            items = new List<DailyQuestItem>(10);
            for (int i = 0; i < 10; i++)
            {
                var item = Instantiate(questItemTemplate, questItemTemplate.transform.parent);
                items.Add(item);
                item.gameObject.SetActive(true);
            }
            
            questItemTemplate.gameObject.SetActive(false);
        }

        public override void Show()
        {
            base.Show();
            updateUI();
        }

        private void updateUI()
        {
            updateQuestsList();
            updateProgress();
        }

        private void updateQuestsList()
        {
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (i < Core.Player.QuestsProgress.quests.Count)
                {
                    item.gameObject.SetActive(true);
                    var qProgress = Core.Player.QuestsProgress.quests[i];
                    var data = Core.GameData.GetDailyQuest(qProgress.qid);

                    item.startField.text = StringsCache.GetNumber(data.progressPoints);
                    item.secondRewardField.text = StringsCache.GetNumber(data.reward.number);
                    
                    switch (data.questType)
                    {
                        case QuestType.q_be_alive_n_seconds:
                            // Time quests store seconds but display whole minutes by integer
                            // division: 150 seconds shows as 2.
                            item.questBodyField.text = string.Format(Core.Localization.Get(data.questType.ToString()), data.targetNumber/60);
                            item.progressField.text = $"{qProgress.num/60} / {data.targetNumber / 60}";
                            break;
                        case QuestType.q_reach_level:
                            // Levels are stored from zero, so both the target and the progress are
                            // shown plus one.
                            item.questBodyField.text = string.Format(Core.Localization.Get(data.questType.ToString()), data.targetNumber+1);
                            item.progressField.text = $"{qProgress.num+1} / {data.targetNumber+1}";
                            break;
                        default:
                            item.questBodyField.text = string.Format(Core.Localization.Get(data.questType.ToString()), data.targetNumber);
                            item.progressField.text = $"{qProgress.num} / {data.targetNumber}";
                            break;
                    }

                    // Only odd rows get the background, which gives alternating stripes.
                    item.bgImage.gameObject.SetActive(i % 2 == 1);

                    bool taken = qProgress.tkn == 1;
                    bool isDone = qProgress.IsDone();

                    // Collect is shown for done but untaken quests, go for unfinished ones, and
                    // the checkmark once the reward is taken.
                    item.collectBtn.gameObject.SetActive(!taken && isDone);
                    item.goBtn.gameObject.SetActive(!isDone);
                    item.checkmarkImage.gameObject.SetActive(isDone && taken);

                    item.iconImage.sprite = Core.GameSettings.Icons.GetQuestIcon(data.questType);

                    // Listeners are cleared before adding because the rows are reused on every
                    // redraw. The collect handler looks up the quest again by index at click time
                    // and grants the reward only if it is done and not yet taken.
                    int qIndex = i;
                    item.collectBtn.onClick.RemoveAllListeners();
                    item.collectBtn.onClick.AddListener(() =>
                    {
                        var q = Core.Player.QuestsProgress.quests[qIndex];
                        var questData = Core.GameData.GetDailyQuest(q.qid);
                        
                        if (q.tkn != 1)
                        {
                            if (q.IsDone())
                            {
                                questData.reward.Take(true);
                                q.tkn = 1;
                                Core.Player.QuestsProgress.questsComplete++;
                                updateUI();
                                Core.Player.CallOnChanged();
                            }
                        }
                    });

                    item.goBtn.onClick.RemoveAllListeners();
                    item.goBtn.onClick.AddListener(() =>
                    {
                        var q = Core.Player.QuestsProgress.quests[qIndex];
                        var qt = Core.GameData.GetDailyQuest(qProgress.qid).questType;
                        Core.UI.lobby.StartTheGame();
                    });
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The total is split into five equal steps by integer division: with a total of 50, chest
        /// i needs (i+1)*10 stars, so the third chest opens at 30. A chest is active when reached
        /// and not yet in takenCases, and progressCases must hold at least five entries.
        /// </summary>
        private void updateProgress()
        {
            int progress = Core.Player.QuestsProgress.Progress();
            int totalProgress = Core.Player.QuestsProgress.TotalProgress();
            
            starsField.text = $"{progress}/{totalProgress}";
            starsProgressImage.fillAmount = (float) progress / totalProgress;

            int progressPerCase = totalProgress / 5;
            for (int i = 0; i < 5; i++)
            {
                int caseIndex = i;
                int caseProgress = (i + 1) * progressPerCase;
                bool progressTaken = Core.Player.QuestsProgress.takenCases.Contains(i);
                bool caseReached = caseProgress <= progress;
                bool caseActive = caseReached && progressTaken == false;
                
                progressCases[i].caseAnimation.enabled = caseActive;
                progressCases[i].caseLight1.gameObject.SetActive(caseActive);
                progressCases[i].checkMark.gameObject.SetActive(Core.Player.QuestsProgress.takenCases.Contains(i));
                progressCases[i].caseImage.sprite = progressTaken? Core.GameSettings.Icons.ChestOpened: Core.GameSettings.Icons.ChestClosed;

                progressCases[i].btn.onClick.RemoveAllListeners();
                // The handler uses caseActive as it was when the row was drawn; the updateUI that
                // follows redraws it, so the same chest can't be taken twice.
                progressCases[i].btn.onClick.AddListener(() =>
                {
                    if (caseActive)
                    {
                        Core.Player.QuestsProgress.takenCases.Add(caseIndex);
                        Core.UI.openCase.Show();
                        updateUI();
                    }
                });
            }
        }

        [Serializable]
        public class ProgressCaseItem
        {
            public Animation caseAnimation;
            public Button btn;
            public Image caseLight1;
            public Image checkMark;
            public Image caseImage;
        }
    }
}
