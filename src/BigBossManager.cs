/*
 * Runs one timed boss fight of BOSS_FIGHT_SECONDS. startGame resets the timer and flags and clears
 * the boss, so onManagedUpdate does nothing until setBoss supplies the new character. Each update
 * then refreshes the HP hub and time bar and counts down. It ends the fight once, on the boss's
 * death, on the timer running out, or on a timeout flag set through setTimeOut. Each ending
 * reports to the game manager and shows the result screen with a different flag pattern.
 */
using ralderix;
using ralderix.script;
using UnityEngine;

namespace IdleDefense
{
    class BigBossManager
    {
        /// <summary>
        /// Sets the fight length and also divides the remaining time to get the time bar fill.
        /// </summary>
        private const int BOSS_FIGHT_SECONDS = 60;

        private GameCharacterController mBoss;
        private BossFightInfo mBossInfo;
        private GameScene mGameScene;
        private float mRemainingSeconds;
        private int mBackgroundId;
        private bool mEnable;
        private bool mRunning;
        private bool mTimeOut;
        private WaveData mBossWave;

        public BigBossManager(GameScene pGameScene)
        {
            mGameScene = pGameScene;
            // The boss wave is built once here and handed out unchanged for every fight by
            // getBossWave.
            mBossWave = WaveData.create(new int[] { 0, 0, 1 });
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            if (mRunning)
            {
                if (mBoss != null)
                {
                    mGameScene.bigBossHpHub.onManagedUpdate(pSecondsElapsed);
                    // This tests the Unity object itself, so the bar is skipped when it is
                    // unassigned or destroyed.
                    if (mGameScene.bigBossTimeProgress)
                    {
                        // The fill is drawn before the decrement, so it shows the time left at the
                        // start of this frame; for example 30 seconds left gives 0.5.
                        mGameScene.bigBossTimeProgress.fillAmount = mRemainingSeconds / BOSS_FIGHT_SECONDS;
                    }
                    mRemainingSeconds -= pSecondsElapsed;
                    // Death is checked before the timer, so a boss that dies on the frame the
                    // timer expires counts as a kill.
                    if (mBoss.getCharacterState().isDead())
                    {
                        mBossInfo.setRemainBossHp("0");
                        mGameScene.gameManager.onBigBossDie();
                        mRunning = false;
                        MenuScene.instance.showTimeOutScene(true, false, false);
                    }
                    else if (mRemainingSeconds <= 0)
                    {
                        mGameScene.gameManager.onBigBossTimeOut();
                        mRunning = false;
                        MenuScene.instance.showTimeOutScene(false, false, true);
                    }
                    // The mRunning guard stops the external timeout from firing a second ending
                    // after a death or a timer expiry earlier in this same update.
                    if (mRunning && mTimeOut)
                    {
                        mGameScene.gameManager.onBigBossTimeOut();
                        mRunning = false;
                        MenuScene.instance.showTimeOutScene(false, true, false);
                    }
                }
            }
        }

        public WaveData getBossWave()
        {
            return mBossWave;
        }

        public GameCharacterController getCharacter()
        {
            return mBoss;
        }

        public BossFightInfo getBossInfo()
        {
            return mBossInfo;
        }

        public bool isEnable()
        {
            return mEnable;
        }

        public int getBackgroundId()
        {
            return mBackgroundId;
        }

        public void setEnable(bool pEnable)
        {
            mEnable = pEnable;
        }

        public void setBoss(GameCharacterController pBoss)
        {
            mBoss = pBoss;
        }

        public void startGame(BossFightInfo pBossInfo)
        {
            mBossInfo = pBossInfo;
            mRemainingSeconds = BOSS_FIGHT_SECONDS;
            mRunning = true;
            mTimeOut = false;

            // Clearing the boss pauses the update loop until the caller assigns the new fight's
            // character.
            setBoss(null);

            mGameScene.bigBossHpHub.startGame(mBossInfo);
        }

        public void stopGame()
        {
            mEnable = false;
            mRunning = false;
        }

        public void setTimeOut(bool pTimeOut)
        {
            mTimeOut = pTimeOut;
        }
    }
}
