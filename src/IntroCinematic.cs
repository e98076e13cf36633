/*
 * Plays a Spine intro animation and reports its end through a callback given to playIntro. Events
 * named in the animation drive the flow: an "end" event calls the callback, and a "wait" event
 * freezes the animation and offers the skip button. The skip button calls the same callback
 * through stop. While the button is shown, its label keeps fading in and out.
 */
using UnityEngine;
using System;
using Spine;
using Spine.Unity;
using ralderix;
using UnityEngine.UI;

namespace IdleDefense
{
    public class IntroCinematic : MonoBehaviour
    {
        public SkeletonGraphic introCinematic;

        public bool playMusic;
        public SoundsCollection.KEY musicKey;

        public Button btnSkip;

        private Action mOnEnd;
        private bool fadeIn;
        private Text txtSkip;

        /// <summary>
        /// txtSkip is set here, so the fade started by playIntro relies on Start having run first.
        /// </summary>
        void Start()
        {
            this.btnSkip.onClick.AddListener(this.btnSkip_Pressed);
            this.txtSkip = this.btnSkip.GetComponentInChildren<Text>();
        }

        public void playIntro(bool pCanSkipImediately, Action pEnd)
        {
            if (pCanSkipImediately)
            {
                this.btnSkip.SetActive(true);
                this.fadeInOutText();
            }
            else
                this.btnSkip.SetActive(false);

            this.mOnEnd = pEnd;

            // Resets the time scale because a "wait" event from an earlier play may have left it
            // at 0.
            this.introCinematic.timeScale = 1;

            this.introCinematic.playFromStart("play", false, null, (TrackEntry e) =>
            {
                // The TrackEntry callback brings up the skip button if it is not already shown.
                activeSkipButton();

            }, (TrackEntry a, Spine.Event b) =>
            {
                if (b.data.name.Contains("end"))
                {
                    this.stop();
                }
                if (b.data.name.Contains("wait"))
                {
                    this.introCinematic.timeScale = 0;
                    activeSkipButton();
                }
                    
            });
        }

        /// <summary>
        /// Only invokes the callback; hiding the cinematic or stopping the animation is left to it.
        /// </summary>
        public void stop()
        {
            if (this.mOnEnd != null)
                this.mOnEnd();
        }

        void btnSkip_Pressed()
        {
            this.stop();
        }

        void activeSkipButton()
        {
            // Returning early when the button is already active keeps a second fade loop from
            // starting.
            if (btnSkip.gameObject.activeSelf)
                return;
            this.btnSkip.SetActive(true);
            this.fadeInOutText();
        }

        void fadeInOutText()
        {
            float valStart = 0;
            float valEnd = 1f;
            if (fadeIn)
            {
                valStart = 1;
                valEnd = 0;
            }
            // Loops forever, fading the alpha 0 to 1, then 1 to 0, every 2 seconds, and ignores
            // Time.timeScale. Each completion flips fadeIn and starts the next leg.
            LeanTween.value(this.gameObject, valStart, valEnd, 2).setIgnoreTimeScale(true).setOnUpdate((float val) => {
                Color lC = this.txtSkip.color;
                lC.a = val;
                this.txtSkip.color = lC;
            }).setOnComplete(() => {
                this.fadeIn = !this.fadeIn;
                fadeInOutText();
            }).setEase(LeanTweenType.easeOutCubic);
        }

    }
}
