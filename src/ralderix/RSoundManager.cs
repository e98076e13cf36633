using System.Collections.Generic;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Base of the game's sound manager: the sound and music switches, which every AudioController
    /// it made follows at once (switched off, its sources stop; switched back on, looping ones
    /// play again).
    /// </summary>
    public class RSoundManager : MonoBehaviour
    {
        private bool mSoundEnable = true;
        private bool mMusicEnable = true;
        private List<AudioController> mControllers = new List<AudioController>();

        public bool isSoundEnable()
        {
            return mSoundEnable;
        }

        public bool isMusicEnable()
        {
            return mMusicEnable;
        }

        public RSoundManager setSoundEnable(bool pEnable)
        {
            mSoundEnable = pEnable;
            refresh();
            return this;
        }

        public RSoundManager setMusicEnable(bool pEnable)
        {
            mMusicEnable = pEnable;
            refresh();
            return this;
        }

        protected void playAudio(AudioController pController, AudioClip pClip, bool pLoop)
        {
            pController.playAudio(pClip, pLoop);
        }

        internal void addController(AudioController pController)
        {
            mControllers.Add(pController);
        }

        private void refresh()
        {
            for (int i = 0; i < mControllers.Count; i++)
            {
                mControllers[i].refresh();
            }
        }
    }
}
