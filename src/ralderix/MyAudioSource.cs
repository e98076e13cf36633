using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// One AudioSource of an AudioController, with its own on/off switch. It sounds only while
    /// it, its controller and the sound manager's switch for its kind are all on.
    /// </summary>
    public class MyAudioSource
    {
        private AudioController mController;
        private AudioSource mSource;
        private bool mEnable = true;
        private float mVolume = 1f;

        public MyAudioSource(AudioController pController, AudioSource pSource)
        {
            mController = pController;
            mSource = pSource;
        }

        public void setEnable(bool pEnable)
        {
            mEnable = pEnable;
            refresh();
        }

        public void playAudio(AudioClip pClip, bool pLoop)
        {
            mSource.clip = pClip;
            mSource.loop = pLoop;
            playAudio();
        }

        /// <summary>
        /// Plays the last clip again from its start.
        /// </summary>
        public void playAudio()
        {
            if (isActive())
            {
                mSource.Play();
            }
        }

        public void mute(bool pMute)
        {
            mSource.mute = pMute;
        }

        public void setVolume(float pVolume)
        {
            mVolume = pVolume;
            applyVolume();
        }

        public bool isPlaying()
        {
            return mSource.isPlaying;
        }

        internal void applyVolume()
        {
            mSource.volume = mVolume * mController.getVolume();
        }

        /// <summary>
        /// Stops when switched off; a looping clip starts again when switched back on.
        /// </summary>
        internal void refresh()
        {
            if (!isActive())
            {
                mSource.Stop();
            }
            else if (mSource.loop && mSource.clip != null && !mSource.isPlaying)
            {
                mSource.Play();
            }
        }

        private bool isActive()
        {
            return mEnable && mController.isActive();
        }
    }
}
