/*
 * Drives the boss health bar. updateHp sets a target fill ratio and refreshes the stage label,
 * frame sprites and low-health blink. onManagedUpdate, which the owner must call each frame with
 * elapsed seconds, eases the bar toward that target and toggles the blink. startGame must run
 * first because updateHp reads mBossInfo; it snaps the bar to the boss's current health and starts
 * the heart animation. A bloom image and a background image, drawn with the next frame sprite,
 * highlight rises in health.
 */
using IdleDefense;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class BigBossHp : MonoBehaviour {
        public Image bigBossHpProgress;
        public Image bigBossHpBloom;
        public Text bigBossStage;
        public Image bigBossHpBackground;
        public SkeletonGraphic bossHeartAnimation;

        [HeaderAttribute("*hp frame setting*")]
        public Sprite[] hpFrames;

        private float mBossHpSecondsElapsed;
        private float mCurrentBossHpRatio;
        private float mTargetBossHpRatio;
        private float mStartBossHpRatio;
        private bool mHpBlink;
        private float mHpBlinkSecondsElapsed;
        private bool mHpVisible;
        private BossFightInfo mBossInfo;

        public void onManagedUpdate(float pSecondsElapsed)
        {
            // Runs only while an animation is pending; when current equals target, the bar is left
            // alone.
            if (mCurrentBossHpRatio != mTargetBossHpRatio)
            {
                mBossHpSecondsElapsed += pSecondsElapsed;
                // Each change completes in 0.05 seconds: with start 0.6 and target 0.4, 0.025
                // seconds in gives speedRatio 0.5 and a current ratio of 0.5.
                float speedRatio = mBossHpSecondsElapsed / 0.05f;
                if (speedRatio > 1)
                {
                    speedRatio = 1;
                    mCurrentBossHpRatio = mTargetBossHpRatio;
                    // Reaching a full bar shows the bloom at full opacity, then fades it out over
                    // 0.15 seconds after a 0.15-second delay; cancelling first stops an earlier
                    // fade from overlapping this one.
                    if (mTargetBossHpRatio >= 1)
                    {
                        Image bigBossHpBlood = this.bigBossHpBloom;
                        bigBossHpBlood.setVisible(true);
                        bigBossHpBlood.fillAmount = mCurrentBossHpRatio;
                        bigBossHpBlood.color = new Color(255 / 255f, 255 / 255f, 255 / 255f, 255 / 255f);
                        RectTransform rt = bigBossHpBlood.GetComponent<RectTransform>();
                        LeanTween.cancel(rt);
                        LeanTween.delayedCall(0.15f, () =>
                        {
                            LeanTween.alpha(rt, 0f, 0.15f);
                        });
                        bigBossHpBackground.fillAmount = 1f;
                    }
                }
                else
                {
                    mCurrentBossHpRatio = mStartBossHpRatio + (mTargetBossHpRatio - mStartBossHpRatio) * speedRatio;
                }
                // While health is rising, the bloom and background follow the current ratio, so
                // the growing part is highlighted.
                if (mTargetBossHpRatio > mCurrentBossHpRatio)
                {
                    this.bigBossHpBloom.setVisible(true);
                    this.bigBossHpBloom.color = Color.white;
                    this.bigBossHpBloom.fillAmount = mCurrentBossHpRatio;
                    this.bigBossHpBackground.fillAmount = mCurrentBossHpRatio;
                }
                updateHpBar(mCurrentBossHpRatio);
            }

            if (mHpBlink)
            {
                mHpBlinkSecondsElapsed += pSecondsElapsed;
                // Subtracting the interval rather than zeroing keeps the leftover time, so the bar
                // toggles every 0.2 seconds on average even with uneven frames.
                if (mHpBlinkSecondsElapsed >= 0.2f)
                {
                    mHpBlinkSecondsElapsed -= 0.2f;
                    mHpVisible = !mHpVisible;
                    this.bigBossHpProgress.setVisible(mHpVisible);
                }
            }
        }

        public void updateHp(float pRatio, bool pNow, bool pHideBg)
        {
            mStartBossHpRatio = mCurrentBossHpRatio;
            mTargetBossHpRatio = pRatio;
            mBossHpSecondsElapsed = 0;
            // pNow skips the animation by making start, current and target equal.
            if (pNow)
            {
                mCurrentBossHpRatio = mTargetBossHpRatio;
                mStartBossHpRatio = mCurrentBossHpRatio;
                updateHpBar(mCurrentBossHpRatio);
            }

			int stage = mBossInfo.getRemainStageDisplay();
			bigBossStage.setText(ralderix.Utils.formatString ("{0}", stage));
            // Blinking turns on at 20% health or less; turning it off forces the bar visible, so
            // it cannot stay hidden mid-blink.
            mHpBlink = pRatio <= 0.2f;
            if (!mHpBlink)
            {
                mHpVisible = true;
                bigBossHpProgress.setVisible(true);
            }

            int remainStage = mBossInfo.getStageIndex();   
            // Frames cycle with the stage index: with 5 frames, index 7 uses frame 2 and the
            // background shows frame 3, while index 4 uses the last frame and hides the
            // background. hpFrames must be non-empty, as the modulo divides by its length.
            int indexFrame = remainStage % hpFrames.Length;
            bigBossHpProgress.sprite = hpFrames[indexFrame];
            if (indexFrame + 1 < hpFrames.Length)
            {
                bigBossHpBackground.sprite = hpFrames[indexFrame + 1];
                bigBossHpBackground.setVisible(true);
            }
            else
            bigBossHpBackground.setVisible(false);
            // pHideBg empties the background fill instead of showing it full.
            bigBossHpBackground.fillAmount = pHideBg ? 0 : 1;

		}

		void updateHpBar(float pRatio)
		{
            if (bigBossHpProgress)
			    bigBossHpProgress.fillAmount = mCurrentBossHpRatio;
		}
			
        public void startGame(BossFightInfo pBossInfo)
        {
            mBossInfo = pBossInfo;
            string hp = mBossInfo.getRemainBossHp();
            // An empty remaining-hp string counts as full health; otherwise a percentage of 45
            // becomes 0.45.
            float ratio = hp.Length <= 0 ? 1f : mBossInfo.calcCurrentHpPercentage() / 100.0f;
            mHpBlink = false;
            updateHp(ratio, true, false);
            mCurrentBossHpRatio = ratio;
            updateHpBar(ratio);
            bigBossHpBloom.setVisible(false);
            mHpVisible = true;
            bigBossHpProgress.setVisible(mHpVisible);

            // Clears the track with a one-second mix, plays born once, then queues a looping idle
            // after it.
            this.bossHeartAnimation.AnimationState.SetEmptyAnimation(0, 1.0f);
            this.bossHeartAnimation.AnimationState.SetAnimation(0, "born", false);
            this.bossHeartAnimation.AnimationState.AddAnimation(0, "idle", true, 0);
            int reminb = mBossInfo.getRemainStageDisplay();
            // The stage label is shown only while the remaining stage count is positive.
            this.bigBossStage.setVisible(reminb > 0);
        }
    }
}
