/*
 * Tabbed objectives screen for daily quests, milestones and achievements, with gold and gem hubs
 * and a daily reset countdown. Each tab's list comes from the objective group by type 1, 2 or 3,
 * is loaded once and then kept. show starts iEShow, which rebuilds pooled ObjectiveProgress rows
 * over several frames and then scrolls to a claimable row or, on milestones, the last finished
 * one; mLoading blocks a second show until that build ends. initialize must run before OnEnable
 * does any work: it prepares the row pool and subscribes to finished-objective events, which set
 * notificationTab while the panel is inactive.
 */
using ralderix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ObjectivePanel : BasePanel
    {
        /// <summary>
        /// Template row; initialize places it first in progressObjs, and every obtain clones
        /// progressObjs[0].
        /// </summary>
        [SerializeField]
        protected ObjectiveProgress progressRootObj;

        [SerializeField]
        protected ScrollRect mScrollView;

        [SerializeField]
        protected RectTransform mContentRect;

        [SerializeField]
        protected Transform mGrid;

        [Header("* Header")]
        [SerializeField]
        protected Image mImgIcon;

        [SerializeField]
        protected Text mTxtTitle;

        [SerializeField]
        protected CurrencyHub mGoldHub;

        [SerializeField]
        protected CurrencyHub mGemHub;

        [SerializeField]
        protected Button mButtonClosePanel;

        [SerializeField]
        protected Text mTxtRemainingTime;

        [Header("* Tab")]
        [SerializeField]
        protected ObjectivePanel.TabButton mBtnDailyQuest;

        [SerializeField]
        protected ObjectivePanel.TabButton mBtnMilesStone;

        [SerializeField]
        protected ObjectivePanel.TabButton mBtnAchievement;

        [SerializeField]
        protected Sprite mSpriteActiveTab;

        [SerializeField]
        protected Color mColorActiveText;

        [SerializeField]
        protected int mHeightActiveTab;

        [SerializeField]
        protected Sprite mSpriteInactiveTab;

        [SerializeField]
        protected Color mColorInactiveText;

        [SerializeField]
        protected int mHeightInactiveTab;

        /// <summary>
        /// True while iEShow is building rows; show returns early until it clears.
        /// </summary>
        protected bool mLoading;

        protected List<ObjectiveProgress> progressObjs = new List<ObjectiveProgress>();

        protected List<ObjectiveData> dailyQuests;

        protected List<ObjectiveData> milestones;

        protected List<ObjectiveData> achievements;

        /// <summary>
        /// Tab to open on the next enable, set by onFinishedAnObjective; -1 means none is pending.
        /// </summary>
        public int notificationTab = -1;

        /// <summary>
        /// Tab shown last, reopened on the next enable when no notification tab is set.
        /// </summary>
        protected int mLastTabIndex = -1;

        protected WaitForSeconds mUpdateDelay = new WaitForSeconds(1f);

        protected RGame mRGame
        {
            get
            {
                return RGame.getInstance();
            }
        }

        protected virtual void Start()
        {
            GameData instance = GameData.getInstance();
            ObjectiveGroup objectiveGroup = instance.getObjectiveGroup();
            // Lists are fetched only while still null, so whichever of Start and OnEnable runs
            // first loads them once and the rows keep pointing at the same data.
            if (this.dailyQuests == null)
            {
                this.dailyQuests = objectiveGroup.getListData(1);
            }
            if (this.milestones == null)
            {
                this.milestones = objectiveGroup.getListData(2);
            }
            if (this.achievements == null)
            {
                this.achievements = objectiveGroup.getListData(3);
            }
            this.mBtnDailyQuest.button.onClick.AddListener(delegate
            {
                this.show(1);
            });
            this.mBtnMilesStone.button.onClick.AddListener(delegate
            {
                this.show(2);
            });
            this.mBtnAchievement.button.onClick.AddListener(delegate
            {
                this.show(3);
            });
            if (this.mButtonClosePanel != null)
            {
                this.mButtonClosePanel.onClick.AddListener(new UnityEngine.Events.UnityAction(this.hidePanel));
            }
        }

        protected override void OnEnable()
        {
            // OnEnable can fire before initialize has run; nothing is shown until the panel is
            // initialized.
            if (!this.mInitialized)
            {
                return;
            }
            this.onDidShow();
            GameData instance = GameData.getInstance();
            ObjectiveGroup objectiveGroup = instance.getObjectiveGroup();
            if (this.dailyQuests == null)
            {
                this.dailyQuests = objectiveGroup.getListData(1);
            }
            if (this.milestones == null)
            {
                this.milestones = objectiveGroup.getListData(2);
            }
            if (this.achievements == null)
            {
                this.achievements = objectiveGroup.getListData(3);
            }
            // Tab priority: a pending notification tab first, then the last tab, otherwise daily
            // quests.
            if (this.notificationTab != -1)
            {
                this.show(this.notificationTab);
            }
            else if (this.mLastTabIndex != -1)
            {
                this.show(this.mLastTabIndex);
            }
            else
            {
                this.show(1);
            }
            // Started on each enable; the loop updates the countdown label once per second while
            // the coroutine runs.
            base.StartCoroutine(this.iEUpdate());
        }

        private IEnumerator iEUpdate()
        {
            TimerTask dailyTimer = GameData.getInstance().getPlayTrackingGroup().getDailyTimerTask();
            while (true)
            {
                this.mTxtRemainingTime.text = ralderix.Utils.FormatTimeHHMMss(dailyTimer.getRemainSeconds(), true);
                yield return this.mUpdateDelay;
            }
        }

        protected virtual void OnDestroy()
        {
            if (this.mRGame != null)
            {
                // Pairs with the addListener in initialize so a destroyed panel receives no more
                // events.
                this.mRGame.getEventDispatcher().removeListener<FinishedObjectiveEvent>(new EventDispatcher.EventDelegate<FinishedObjectiveEvent>(this.onFinishedAnObjective));
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // If the panel is disabled part-way through iEShow, the coroutine's own reset may not
            // run; clearing the flag here keeps later show calls from being refused.
            this.mLoading = false;
        }

        public override void initialize()
        {
            base.initialize();
            this.mType = PanelType.Panel;
            this.mGoldHub.createGold();
            this.mGemHub.createGem();
            if (this.mRGame != null)
            {
                this.mRGame.getEventDispatcher().addListener<FinishedObjectiveEvent>(new EventDispatcher.EventDelegate<FinishedObjectiveEvent>(this.onFinishedAnObjective));
            }
            // Runs once: the root row is hidden and stored at index 0 as the template every obtain
            // clones, and the list is freed as iEShow does before each build.
            if (this.progressObjs.Count == 0)
            {
                this.progressRootObj.SetActive(false);
                this.progressObjs.Add(this.progressRootObj);
                this.progressObjs.free<ObjectiveProgress>();
            }
        }

        public virtual void show(int tabIndex)
        {
            // Ignored while a build is running, so quick tab presses can't run two builds into the
            // same pool.
            if (this.mLoading)
            {
                return;
            }
            base.StartCoroutine(this.iEShow(tabIndex));
        }

        protected virtual IEnumerator iEShow(int tabIndex)
        {
            this.mLoading = true;
            this.mLastTabIndex = tabIndex;
            // Stop any leftover scroll inertia before the content changes under it.
            this.mScrollView.StopMovement();
            GameData instance = GameData.getInstance();
            ObjectiveGroup objectiveTask = instance.getObjectiveGroup();
            this.progressObjs.free<ObjectiveProgress>();
            this.activeTab(this.mBtnDailyQuest, false);
            this.activeTab(this.mBtnMilesStone, false);
            this.activeTab(this.mBtnAchievement, false);
            GameObject claimableObj = null;
            GameObject lastestMilestone = null;
            // index counts the rows built. A frame is yielded after every 4 rows (every 10 for
            // achievements), so 9 daily quests are built over frames as 4, 4 and 1.
            int index = 0;
            switch (tabIndex)
            {
                case 1:
                    // Daily quests and achievements start scrolled to the top; milestones keep the
                    // current scroll position until clamp moves it.
                    this.mContentRect.SetY(0f);
                    this.activeTab(this.mBtnDailyQuest, true);
                    // The foreach casts each element to DailyQuestData, so list type 1 must hold
                    // only that type; the same holds for MilestoneData and AchievementData below.
                    foreach (DailyQuestData questData in this.dailyQuests)
                    {
                        ObjectiveProgress obj = this.progressObjs.obtain(this.progressObjs[0].gameObject, this.mGrid);
                        obj.setUp(this);
                        obj.show(questData, index, 1);
                        obj.SetActive(true);
                        // Remember the first row whose progress is at least 1 but which is not
                        // finished yet.
                        if (claimableObj == null && !questData.isFinished() && questData.getCurrentProgress() >= 1f)
                        {
                            claimableObj = obj.gameObject;
                        }
                        index++;
                        if (index % 4 == 0)
                        {
                            yield return null;
                        }
                    }
                    break;
                case 2:
                    this.activeTab(this.mBtnMilesStone, true);
                    foreach (MilestoneData milestone in this.milestones)
                    {
                        ObjectiveProgress obj = this.progressObjs.obtain(this.progressObjs[0].gameObject, this.mGrid);
                        obj.setUp(this);
                        obj.show(milestone, index, 2);
                        obj.SetActive(true);
                        // This is overwritten on each finished milestone, so it ends on the last
                        // finished one in list order.
                        if (milestone.isFinished())
                        {
                            lastestMilestone = obj.gameObject;
                        }
                        index++;
                        if (index % 4 == 0)
                        {
                            yield return null;
                        }
                    }
                    break;
                case 3:
                    // Runs before any achievement row is shown, so the rows read the state it
                    // leaves.
                    objectiveTask.checkAchievements(-1);
                    this.mContentRect.SetY(0f);
                    this.activeTab(this.mBtnAchievement, true);
                    foreach (AchievementData data in this.achievements)
                    {
                        ObjectiveProgress obj = this.progressObjs.obtain(this.progressObjs[0].gameObject, this.mGrid);
                        obj.setUp(this);
                        obj.show(data, index, 3);
                        obj.SetActive(true);
                        if (claimableObj == null && !data.isFinished() && data.getCurrentProgress() >= 1f)
                        {
                            claimableObj = obj.gameObject;
                        }
                        index++;
                        if (index % 10 == 0)
                        {
                            yield return null;
                        }
                    }
                    break;
            }
            // One more frame passes so the rows have positions before clamp reads the target's
            // anchored position; a claimable row takes priority over the last milestone.
            yield return null;
            if (claimableObj != null)
            {
                this.clamp(claimableObj);
            }
            else if (lastestMilestone != null)
            {
                this.clamp(lastestMilestone);
            }
            this.mLoading = false;
            yield break;
        }

        internal void doNothing()
        {
        }

        /// <summary>
        /// Only the height changes; the width of the tab background is kept. The colour is applied
        /// to the first Text found under the background.
        /// </summary>
        protected virtual void activeTab(ObjectivePanel.TabButton pTab, bool pValue)
        {
            if (pValue)
            {
                pTab.background.sprite = this.mSpriteActiveTab;
                RectTransform component = pTab.background.GetComponent<RectTransform>();
                Vector2 sizeDelta = component.sizeDelta;
                component.sizeDelta = new Vector2(sizeDelta.x, this.mHeightActiveTab);
                pTab.background.GetComponentInChildren<Text>().color = this.mColorActiveText;
            }
            else
            {
                pTab.background.sprite = this.mSpriteInactiveTab;
                RectTransform component2 = pTab.background.GetComponent<RectTransform>();
                Vector2 sizeDelta2 = component2.sizeDelta;
                component2.sizeDelta = new Vector2(sizeDelta2.x, this.mHeightInactiveTab);
                pTab.background.GetComponentInChildren<Text>().color = this.mColorInactiveText;
            }
        }

        private List<ObjectiveProgress> mClones = new List<ObjectiveProgress>();

        /// <summary>
        /// Builds a copy of a row from a separate pool and places it under the row's grandparent,
        /// outside the grid. On first use the copy gets a LayoutElement with ignoreLayout, so any
        /// layout group there leaves it where it is, and it takes the original's size. It shows the
        /// same data, index and type as the original.
        /// </summary>
        public ObjectiveProgress CloneObj(ObjectiveProgress pOriginal)
        {
            ObjectiveProgress objectiveProgress = this.mClones.obtain(this.progressObjs[0].gameObject, pOriginal.transform.parent.parent);
            if (objectiveProgress.GetComponent<LayoutElement>() == null)
            {
                objectiveProgress.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
                objectiveProgress.GetComponent<RectTransform>().sizeDelta = pOriginal.GetComponent<RectTransform>().sizeDelta;
            }
            objectiveProgress.name = pOriginal.name + "_CLONE";
            objectiveProgress.transform.Reset();
            objectiveProgress.SetActive(true);
            objectiveProgress.setUp(this);
            objectiveProgress.show(pOriginal.getData(), pOriginal.getIndex(), pOriginal.getType());
            objectiveProgress.removeEvents();
            return objectiveProgress;
        }

        internal CurrencyHub getGemHub()
        {
            return this.mGemHub;
        }

        internal CurrencyHub getGoldHub()
        {
            return this.mGoldHub;
        }

        internal void disableNotificationTab()
        {
            this.notificationTab = -1;
        }

        /// <summary>
        /// Out-of-range indices are clamped to the list ends: with 10 daily quests, -3 gives item 0
        /// and 12 gives item 9. An unknown type returns null.
        /// </summary>
        internal ObjectiveData getObjectiveData(int pIndex, int pType)
        {
            if (pIndex < 0)
            {
                pIndex = 0;
            }
            switch (pType)
            {
                case 1:
                    if (pIndex >= this.dailyQuests.Count)
                    {
                        pIndex = this.dailyQuests.Count - 1;
                    }
                    return this.dailyQuests[pIndex];
                case 2:
                    if (pIndex >= this.milestones.Count)
                    {
                        pIndex = this.milestones.Count - 1;
                    }
                    return this.milestones[pIndex];
                case 3:
                    if (pIndex >= this.achievements.Count)
                    {
                        pIndex = this.achievements.Count - 1;
                    }
                    return this.achievements[pIndex];
                default:
                    return null;
            }
        }

        internal int getSizeOfGrid(int pDataType)
        {
            switch (pDataType)
            {
                case 1:
                    return this.dailyQuests.Count;
                case 2:
                    return this.milestones.Count;
                case 3:
                    return this.achievements.Count;
                default:
                    return 0;
            }
        }

        internal ObjectiveProgress getRootPrefab()
        {
            return this.progressRootObj;
        }

        /// <summary>
        /// Scrolls the content to the target row's anchored position, but never past the end. For
        /// example, content 1000 high in a 600 viewport gives a limit of 400, so a row at y = -550
        /// wants 550 and is cut to 400. The scroll view is off during the 0.25 s tween so drag or
        /// inertia can't fight it, and the final value is set again on completion.
        /// </summary>
        protected virtual void clamp(GameObject pTarget)
        {
            float height = this.mContentRect.rect.height;
            float height2 = this.mContentRect.parent.GetComponent<RectTransform>().rect.height;
            RectTransform component = pTarget.GetComponent<RectTransform>();
            float endValue = height - height2;
            float targetPos = -component.anchoredPosition.y;
            if (targetPos > endValue)
            {
                targetPos = endValue;
            }
            this.mScrollView.StopMovement();
            this.mScrollView.enabled = false;
            LeanTween.value(base.gameObject, this.mContentRect.anchoredPosition.y, targetPos, 0.25f).setOnUpdate(delegate (float val)
            {
                this.mContentRect.SetY(val);
            }).setOnComplete(delegate ()
            {
                this.mScrollView.enabled = true;
                this.mContentRect.SetY(targetPos);
            });
        }

        protected virtual void onFinishedAnObjective(FinishedObjectiveEvent e)
        {
            // this == null uses Unity's check for a destroyed object. While the panel is open the
            // event is ignored; otherwise its objective type becomes the tab to open next.
            if (this == null || base.isActiveAndEnabled)
            {
                return;
            }
            this.notificationTab = e.objectiveType;
        }

        [Serializable]
        public class TabButton
        {
            public Image background;

            public Button button;
        }
    }
}
