/*
 * Animates a wave progress bar over 0.3 seconds whenever the wave changes. onWaveChange updates
 * the previous and next stage labels, then records the current width and the change needed to
 * reach the target, and starts the timer. Update then moves the width toward the target each frame
 * until the timer runs out.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class WaveStateProgress : MonoBehaviour
    {
        public Text preStateText;
        public Text nextStateText;

        public RectTransform waveProgessFrame;
        public RectTransform waveProgess;
        public RectTransform waveProgessLineCaption;

        private float mStartWidth;
        private float mSecondsElapsed;
        private float mDWidth = -1;

        void Update()
        {
            if (mSecondsElapsed > 0)
            {
                mSecondsElapsed -= Time.deltaTime;
                // On the final frame the elapsed time can drop below zero, pushing the fraction
                // above 1, so it is clamped to land exactly on the target.
                float lPercent = 1f - mSecondsElapsed / 0.3f;
                if (lPercent > 1f)
                {
                    lPercent = 1f;
                }
                Vector2 lSize = waveProgess.sizeDelta;
                waveProgess.sizeDelta = new Vector2(mStartWidth + lPercent * mDWidth, lSize.y);
            }
        }

        public void onWaveChange(int pCurrentStage, float pWaveProgress)
        {
            // Stage 1 or lower shows "GO" as the previous label; stage 4 shows "3".
            UIHelper.setText(preStateText, pCurrentStage <= 1 ? "GO" : (pCurrentStage - 1).ToString());
            UIHelper.setText(nextStateText, pCurrentStage.ToString());

            mStartWidth = waveProgess.sizeDelta.x;
            // The target is the frame width scaled by progress, minus the caption width. With
            // frame 500, progress 0.5, caption 20 and start 100, the change is 130 and the bar
            // ends at 230.
            mDWidth = pWaveProgress * waveProgessFrame.sizeDelta.x - waveProgessLineCaption.sizeDelta.x - mStartWidth;
            mSecondsElapsed = 0.3f;
        }
    }
}
