/*
 * Variant of the objectives screen that hands row building to an ObjectiveScrollview. show marks
 * the tabs and passes the tab type and row count in one step, with no frame-by-frame build and no
 * mLoading guard, then asks the scroll view to move to a target row.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class ObjectivePanelV2 : ObjectivePanel
    {
        [Header(" *Optimize")]
        [SerializeField]
        private ObjectiveScrollview mObjectiveScrollView;

        protected override void OnEnable()
        {
            // Set before base.OnEnable because that call runs show, which uses the scroll view.
            this.mObjectiveScrollView.setParentPanel(this);
            base.OnEnable();
        }

        public override void show(int tabIndex)
        {
            this.mLastTabIndex = tabIndex;
            this.mScrollView.StopMovement();
            GameData instance = GameData.getInstance();
            ObjectiveGroup objectiveTask = instance.getObjectiveGroup();
            this.progressObjs.free<ObjectiveProgress>();
            this.activeTab(this.mBtnDailyQuest, false);
            this.activeTab(this.mBtnMilesStone, false);
            this.activeTab(this.mBtnAchievement, false);

            this.mObjectiveScrollView.setUp(tabIndex, this.getSizeOfGrid(tabIndex));

            switch (tabIndex)
            {
                case 1:
                    this.activeTab(this.mBtnDailyQuest, true);
                    break;

                case 2:
                    this.activeTab(this.mBtnMilesStone, true);
                    break;

                case 3:
                    this.activeTab(this.mBtnAchievement, true);
                    break;
            }

            int targetIndex = this.getGridTargetIndex();
            // Index 0 is never sent, so no setTarget call is made when the target is the first row
            // or no row matches.
            if (targetIndex > 0)
            {
                this.mObjectiveScrollView.setTarget(targetIndex);
            }
        }

        /// <summary>
        /// Picks the row to scroll to for the last tab: the first achievement or daily quest with
        /// progress at least 1 that is not finished, or the last finished milestone; returns 0 when
        /// none matches. For example, milestones 0–2 finished and 3 open gives 2.
        /// </summary>
        private int getGridTargetIndex()
        {
            if (this.mLastTabIndex == 3)
            {
                for (int i = 0; i < this.achievements.Count; i++)
                {
                    ObjectiveData data = this.achievements[i];
                    if (!data.isFinished() && data.getCurrentProgress() >= 1f)
                    {
                        return i;
                    }
                }
            }
            else if (this.mLastTabIndex == 2)
            {
                int lastestId = 0;
                for (int i = 0; i < this.milestones.Count; i++)
                {
                    if (this.milestones[i].isFinished())
                    {
                        lastestId = i;
                    }
                }
                return lastestId;
            }
            else if (this.mLastTabIndex == 1)
            {
                for (int i = 0; i < this.dailyQuests.Count; i++)
                {
                    ObjectiveData data = this.dailyQuests[i];
                    if (!data.isFinished() && data.getCurrentProgress() >= 1f)
                    {
                        return i;
                    }
                }
            }
            return 0;
        }
    }
}
