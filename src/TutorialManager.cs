using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    /// <summary>
    /// Holds the tutorial steps of the battle scene by TutGroup id and runs the queued ones one at
    /// a time, each after its launch delay in real seconds. Ready and completed states are kept in
    /// TutGroup.
    /// </summary>
    public class TutorialManager
    {
        private static TutorialManager mInstance;

        private GameManager mGameManager;
        private TutorialScene mTutorialScene;
        private Dictionary<int, TutStep> mSteps;
        private List<KeyValuePair<TutStep, float>> mQueue;
        private TutStep mCurrentStep;
        private bool mRunningQueue;

        private TutorialManager(GameManager pGameManager, TutorialScene pTutorialScene)
        {
            mGameManager = pGameManager;
            mTutorialScene = pTutorialScene;
            mQueue = new List<KeyValuePair<TutStep, float>>();
            mSteps = new Dictionary<int, TutStep>();
            addStep(new TutActiveSkill(TutGroup.TUT_ACTIVE_SKILL, this));
            addStep(new TutUpgradeHero(TutGroup.TUT_UPGRADE_HERO, this));
            addStep(new TutEquipHero(TutGroup.TUT_EQUIP_HERO, this));
            addStep(new TutRecieveItem(TutGroup.TUT_RECIEVE_ITEM, this));
            // Id 4 has no name in TutGroup.
            addStep(new TutRecieveSameSlotItem(4, this));
            addStep(new TutGoHome(TutGroup.TUT_GO_HOME, this));
            addStep(new TutArtifact(TutGroup.TUT_AFTER_GO_HOME, this));
            addStep(new TutPowerUp(TutGroup.TUT_POWER_UP, this));
            addStep(new TutFreeChest(TutGroup.TUT_FREE_CHEST, this));
            addStep(new TutIntro(TutGroup.TUT_INTRO, this));
            addStep(new TutUnlockBossMode(TutGroup.TUT_UNLOCK_BOSS_MODE, this));
            addStep(new TutRankUpItem(TutGroup.TUT_RANK_UP_ITEM, this));
            addStep(new TutLevelUpItem(TutGroup.TUT_LEVEL_UP_ITEM, this));
        }

        public static TutorialManager getInstance()
        {
            return mInstance;
        }

        /// <summary>
        /// Each battle scene builds its own manager; the one of the scene before stops listening
        /// and running.
        /// </summary>
        public static TutorialManager newInstance(GameManager pGameManager, TutorialScene pTutorialScene)
        {
            if (mInstance != null)
            {
                RGame.getInstance().getEventDispatcher().removeListener<UnlockNewCharactersEvent>(mInstance.onUnlockNewCharacter);
            }
            mInstance = new TutorialManager(pGameManager, pTutorialScene);
            RGame.getInstance().getEventDispatcher().addListener<UnlockNewCharactersEvent>(mInstance.onUnlockNewCharacter);
            CoroutineUtil.StartCoroutine(mInstance.iELaunchFirstTutorials());
            return mInstance;
        }

        private void addStep(TutStep pStep)
        {
            mSteps.Add(pStep.getId(), pStep);
        }

        public GameManager getGameManager()
        {
            return mGameManager;
        }

        public TutorialScene getTutorialScene()
        {
            return mTutorialScene;
        }

        public bool isProcessing()
        {
            return mCurrentStep != null;
        }

        public bool checkTap()
        {
            return Input.GetMouseButtonDown(0);
        }

        /// <summary>
        /// A completed tutorial is not launched again.
        /// </summary>
        public void launch(int tutorialType, float delay)
        {
            TutStep step;
            if (mSteps.TryGetValue(tutorialType, out step) && !GameData.getInstance().getTutGroup().isTutCompleted(tutorialType))
            {
                step.launch(delay);
            }
        }

        /// <summary>
        /// A step already queued or running is not queued twice.
        /// </summary>
        public void QueueTutorial(TutStep pStep, float pDelay)
        {
            if (pStep == mCurrentStep || mQueue.Exists(e => e.Key == pStep))
            {
                return;
            }
            mQueue.Add(new KeyValuePair<TutStep, float>(pStep, pDelay));
            if (!mRunningQueue)
            {
                CoroutineUtil.StartCoroutine(iEProcessQueue());
            }
        }

        internal void onTutorialDeactivated(TutStep pStep)
        {
            if (mCurrentStep == pStep)
            {
                mCurrentStep = null;
            }
        }

        /// <summary>
        /// Starting a step marks it ready in TutGroup and raises StartTutorialEvent; the next step
        /// waits until this one deactivates.
        /// </summary>
        private IEnumerator iEProcessQueue()
        {
            mRunningQueue = true;
            while (mQueue.Count > 0 && mInstance == this)
            {
                // Real seconds, because the steps stop game time.
                yield return CoroutineUtil.StartCoroutine(CoroutineUtil.WaitForRealSeconds(mQueue[0].Value));
                TutStep step = mQueue[0].Key;
                mQueue.RemoveAt(0);
                mCurrentStep = step;
                GameData.getInstance().getTutGroup().setTutReady(step.getId());
                RGame.getInstance().getEventDispatcher().raise(new StartTutorialEvent { tutorialId = step.getId() });
                CoroutineUtil.StartCoroutine(step.process());
                while (mCurrentStep == step)
                {
                    yield return null;
                }
            }
            mRunningQueue = false;
        }

        /// <summary>
        /// Once the battle is set up (a frame later), a new player is led through the intro, the
        /// first skill cast and the first upgrade, each launched when the one before is completed.
        /// </summary>
        private IEnumerator iELaunchFirstTutorials()
        {
            yield return null;
            int[] ids = { TutGroup.TUT_INTRO, TutGroup.TUT_ACTIVE_SKILL, TutGroup.TUT_UPGRADE_HERO };
            TutGroup tutGroup = GameData.getInstance().getTutGroup();
            for (int i = 0; i < ids.Length && mInstance == this; i++)
            {
                // The skill step stops time at once and points at the first hero's skill, which
                // casts only once that hero has walked onto the field.
                List<GameCharacterController> troops = mGameManager.getAliveTroops();
                while (ids[i] == TutGroup.TUT_ACTIVE_SKILL && mInstance == this && !(troops.Count > 0 && troops[0].canBeTarget()))
                {
                    yield return null;
                }
                launch(ids[i], 0f);
                while (mInstance == this && !tutGroup.isTutCompleted(ids[i]))
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// A new hero leads to the equip tutorial.
        /// </summary>
        private void onUnlockNewCharacter(UnlockNewCharactersEvent e)
        {
            launch(TutGroup.TUT_EQUIP_HERO, 1f);
        }
    }
}
