using System.Collections.Generic;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// A group of audio sources on one child object, for sound effects or for music, with its own
    /// on/off switch and a volume that scales every source's own volume.
    /// </summary>
    public class AudioController
    {
        private RSoundManager mSoundManager;
        private bool mIsMusic;
        private bool mEnable = true;
        private float mVolume = 1f;
        private List<MyAudioSource> mSources = new List<MyAudioSource>();
        private int mNextSource;

        private AudioController(RSoundManager pSoundManager, string pName, GameObject pParent, int pTotalSources, bool pIsMusic)
        {
            mSoundManager = pSoundManager;
            mIsMusic = pIsMusic;
            GameObject holder = UIHelper.createGameObject(pName, pParent.transform);
            for (int i = 0; i < pTotalSources; i++)
            {
                mSources.Add(new MyAudioSource(this, holder.AddComponent<AudioSource>()));
            }
            pSoundManager.addController(this);
        }

        /// <summary>
        /// At most pTotalSources effects sound at once.
        /// </summary>
        public static AudioController createSoundController(RSoundManager pSoundManager, string pName, GameObject pParent, int pTotalSources)
        {
            return new AudioController(pSoundManager, pName, pParent, pTotalSources, false);
        }

        public static AudioController createMusicController(RSoundManager pSoundManager, string pName, GameObject pParent, int pTotalSources)
        {
            return new AudioController(pSoundManager, pName, pParent, pTotalSources, true);
        }

        public MyAudioSource getSourceByIndex(int pIndex)
        {
            return mSources[pIndex];
        }

        public void enable(bool pEnable)
        {
            mEnable = pEnable;
            refresh();
        }

        public void setVolume(float pVolume)
        {
            mVolume = pVolume;
            for (int i = 0; i < mSources.Count; i++)
            {
                mSources[i].applyVolume();
            }
        }

        /// <summary>
        /// Plays on an idle source; with every source busy, the one started longest ago is taken.
        /// </summary>
        public void playAudio(AudioClip pClip, bool pLoop)
        {
            MyAudioSource source = mSources.Find(s => !s.isPlaying());
            if (source == null)
            {
                source = mSources[mNextSource];
                mNextSource = (mNextSource + 1) % mSources.Count;
            }
            source.playAudio(pClip, pLoop);
        }

        internal bool isActive()
        {
            return mEnable && (mIsMusic ? mSoundManager.isMusicEnable() : mSoundManager.isSoundEnable());
        }

        internal float getVolume()
        {
            return mVolume;
        }

        internal void refresh()
        {
            for (int i = 0; i < mSources.Count; i++)
            {
                mSources[i].refresh();
            }
        }
    }
}
