using System.Collections;

namespace IdleDefense
{
    /// <summary>
    /// One tutorial. A launch calls wait, which by default triggers at once; steps that need a
    /// moment to guide (gold for an upgrade, a castable skill) override wait and trigger later.
    /// trigger queues the step on the manager, which runs iEProcess when no other step runs; the
    /// step ends by calling deactivate.
    /// </summary>
    public abstract class TutStep
    {
        protected TutorialManager mTutorialManager;
        protected TutorialScene mTutorialScene;
        protected bool mCompleted;
        protected float mLaunchDelay;

        private int mId;

        protected MenuScene mMenuScene
        {
            get
            {
                return MenuScene.instance;
            }
        }

        public TutStep(int pId, TutorialManager pTutorialManager)
        {
            mId = pId;
            mTutorialManager = pTutorialManager;
            mTutorialScene = pTutorialManager.getTutorialScene();
            mCompleted = GameData.getInstance().getTutGroup().isTutCompleted(pId);
        }

        public int getId()
        {
            return mId;
        }

        public TutorialManager GetTutorialManager()
        {
            return mTutorialManager;
        }

        protected abstract IEnumerator iEProcess();

        internal IEnumerator process()
        {
            return iEProcess();
        }

        internal void launch(float pDelay)
        {
            mLaunchDelay = pDelay;
            wait();
        }

        public virtual void trigger()
        {
            if (mCompleted) return;
            mTutorialManager.QueueTutorial(this, mLaunchDelay);
        }

        public virtual void wait()
        {
            trigger();
        }

        /// <summary>
        /// Ends the step on the manager; calling it again does nothing.
        /// </summary>
        public virtual void deactivate()
        {
            mTutorialManager.onTutorialDeactivated(this);
        }

        /// <summary>
        /// A completed step is saved through TutGroup at once.
        /// </summary>
        protected void setCompleted(bool pCompleted)
        {
            mCompleted = pCompleted;
            if (pCompleted)
            {
                GameData.getInstance().getTutGroup().setTutCompleted(mId);
            }
        }
    }
}
