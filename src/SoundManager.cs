/*
 * Routes game events to sound playback through three AudioController groups. UI effects are capped
 * at three simultaneous sounds and battle effects at six, while the music group holds the normal,
 * boss and intro tracks on sources 0, 1 and 2. newInstance must be called first, because the
 * static Play, Focus and Enable helpers all read the single stored instance. Clips come from a
 * SoundsCollection asset, picked either by KEY or by parsing a key name taken from character data.
 * Switching between normal and boss music cross-fades the two sources in a coroutine.
 */
using System;
using System.Collections;
using ralderix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense {

    public class SoundManager : RSoundManager {
        private const int MAX_UI_SFX_AT_ONCE = 3;
        private const int MAX_BATTLE_SFX_AT_ONCE = 6;

        private static SoundManager mInstance;
        private SoundsCollection mSoundCollection;
        private AudioController mUISfxController, mBattleSfxController, mMusicController;

        private MyAudioSource mNormalBgMusicCtl, mBossBgMusicCtl, mIntroBgMusicCtl;

        /// <summary>
        /// Adds the component to pGo, stores it as the shared instance, then builds its controllers
        /// on the same GameObject. A second call replaces the stored instance.
        /// </summary>
        public static SoundManager newInstance(GameObject pGo) {
            mInstance = pGo.AddComponent<SoundManager>();
            mInstance.addTo(pGo);
            return mInstance;
        }

        void addTo(GameObject pGo) {
            // Loaded from a Resources path, so the asset must sit at Collections/SoundsCollection
            // inside a Resources folder. If it is missing, this stays null and every clip lookup
            // throws.
            mSoundCollection = Resources.Load<SoundsCollection>("Collections/SoundsCollection");

            mUISfxController = AudioController.createSoundController(this, "UI_SFX", pGo, MAX_UI_SFX_AT_ONCE);
            mBattleSfxController = AudioController.createSoundController(this, "Battle_SFX", pGo, MAX_BATTLE_SFX_AT_ONCE);
            mMusicController = AudioController.createMusicController(this, "Music", pGo, 3);

            // Source indexes follow creation order: 0 is normal, 1 is boss and 2 is intro,
            // matching the three music sources requested above.
            mNormalBgMusicCtl = mMusicController.getSourceByIndex(0);
            mBossBgMusicCtl = mMusicController.getSourceByIndex(1);
            mIntroBgMusicCtl = mMusicController.getSourceByIndex(2);
        }

        public static SoundManager getInstance() {
            return mInstance;
        }

        private AudioClip getAudioClip(SoundsCollection.KEY pSoundKey) {
            return mSoundCollection.getSound(pSoundKey);
        }

        private void playAudio(AudioController pController, SoundsCollection.KEY pKey, bool pLoop) {
            playAudio(pController, getAudioClip(pKey), pLoop);
        }

        /// <summary>
        /// Takes a key name from character data. Enum.Parse is case-sensitive and also accepts
        /// numeric strings, while unknown, empty or null names throw. The empty catch swallows
        /// that, so a bad name plays nothing.
        /// </summary>
        private void playAudio(AudioController pController, string pSoundKeyName, bool pLoop) {
            try {
                object objEnum = Enum.Parse(typeof(SoundsCollection.KEY), pSoundKeyName);
                if (objEnum != null) {
                    playAudio(pController, (SoundsCollection.KEY)objEnum, pLoop);
                }
            }
            catch (Exception) {
            }
        }

        public static void PlayBattleSFX(SoundsCollection.KEY pKey) {
            SoundManager mgr = SoundManager.getInstance();
            mgr.playAudio(mgr.mBattleSfxController, pKey, false);
        }

        public static void PlayUISFX(SoundsCollection.KEY pKey) {
            SoundManager mgr = SoundManager.getInstance();
            mgr.playAudio(mgr.mUISfxController, pKey, false);
        }

        /// <summary>
        /// Silences both effect groups and the normal and boss tracks, then loops the given clip on
        /// the intro source, unmuted at full volume. StopIntroMusic undoes this.
        /// </summary>
        public static void PlayIntroMusic(SoundsCollection.KEY pKey) {
            SoundManager mgr = SoundManager.getInstance();
            mgr.mUISfxController.enable(false);
            mgr.mBattleSfxController.enable(false);
            mgr.mNormalBgMusicCtl.setEnable(false);
            mgr.mBossBgMusicCtl.setEnable(false);
            mgr.mIntroBgMusicCtl.setEnable(true);
            mgr.mIntroBgMusicCtl.playAudio(mgr.getAudioClip(pKey), true);
            mgr.mIntroBgMusicCtl.mute(false);
            mgr.mIntroBgMusicCtl.setVolume(1f);
        }

        /// <summary>
        /// Re-enables everything PlayIntroMusic turned off and starts the normal-music source; the
        /// boss source is enabled but not played.
        /// </summary>
        public static void StopIntroMusic() {
            SoundManager mgr = SoundManager.getInstance();

            mgr.mIntroBgMusicCtl.setEnable(false);

            mgr.mNormalBgMusicCtl.setEnable(true);
            mgr.mBossBgMusicCtl.setEnable(true);
            mgr.mBattleSfxController.enable(true);
            mgr.mUISfxController.enable(true);

            mgr.mNormalBgMusicCtl.playAudio();
        }

        /// <summary>
        /// Ducks battle effects to 0.35 and music to 0.5 so UI sounds stand out. FocusToBattleSFX
        /// brings battle effects and music back to 1 and ducks UI to 0.35.
        /// </summary>
        public static void FocusToUISFX() {
            SoundManager mgr = SoundManager.getInstance();

            mgr.mUISfxController.setVolume(1f);
            mgr.mBattleSfxController.setVolume(0.35f);
            mgr.mMusicController.setVolume(0.5f);
        }

        public static void FocusToBattleSFX() {
            SoundManager mgr = SoundManager.getInstance();

            mgr.mUISfxController.setVolume(0.35f);
            mgr.mBattleSfxController.setVolume(1f);
            mgr.mMusicController.setVolume(1f);
        }

        public static void SetIntroVolume(float pValue) {
            getInstance().mIntroBgMusicCtl.setVolume(pValue);
        }

        public static void EnableAll(bool pValue) {
            SoundManager mgr = SoundManager.getInstance();
            mgr.mUISfxController.enable(pValue);
            mgr.mBattleSfxController.enable(pValue);
            mgr.mNormalBgMusicCtl.setEnable(pValue);
            mgr.mBossBgMusicCtl.setEnable(pValue);
            mgr.mIntroBgMusicCtl.setEnable(pValue);
        }

        public void onCharacterGetHit(GameCharacterController pCharacter) {
        }

        /// <summary>
        /// A tower death plays two sounds on the battle group: the allied tower plays
        /// tree_turn_evil and lose, and any other tower plays tree_turn_good and victory. Every
        /// other character plays the die sound named by its data.
        /// </summary>
        public void onCharacterDeath(GameCharacterController pCharacter) {
            if (pCharacter is TowerController) {
                if (pCharacter.getCharacterType() == GameCharacterType.ALLIES) {
                    PlayBattleSFX(SoundsCollection.KEY.tree_turn_evil);
                    PlayBattleSFX(SoundsCollection.KEY.lose);
                }
                else {
                    PlayBattleSFX(SoundsCollection.KEY.tree_turn_good);
                    PlayBattleSFX(SoundsCollection.KEY.victory);
                }
            }
            else {
                playAudio(mBattleSfxController, pCharacter.getData().getSfxDie(), false);
            }
        }

        public void onCharacterSkillCast(GameCharacterController pCharacter, SkillData pSkillData) {
            // Passive skills make no sound; only active ones play the caster's skill effect.
            if (pSkillData.isActiveType()) {
                playAudio(mBattleSfxController, pCharacter.getData().getSfxSkill(), false);
            }
        }

        public void onCharacterAttack(GameCharacterController pCharacter, AttackData pWeapon) {
            // The weapon's isRange flag lets the character data choose which attack sound name to
            // return.
            playAudio(mBattleSfxController, pCharacter.getData().getSfxAttack(pWeapon.isRange()), false);
        }

        public void onStartNewWave() {
            // A new wave switches straight to normal music with no fade.
            onBossDisappear(false);
        }

        public void onBossApprear() {
            // With music disabled, the boss track is not started at all.
            if (isMusicEnable()) {
                mBossBgMusicCtl.playAudio(getAudioClip(SoundsCollection.KEY.boss_music), true);
                fadeBgMusic(true);
            }
        }

        public void onBossDisappear(bool pFade = true) {
            // Normal music is started only if it is not already playing, so returning from a
            // boss does not restart the track from the beginning. With music off the source keeps
            // the clip silent, and plays it once music is turned on.
            if (!mNormalBgMusicCtl.isPlaying()) {
                mNormalBgMusicCtl.playAudio(getAudioClip(SoundsCollection.KEY.background_music), true);
            }
            // Volumes change only while music is enabled. pFade false snaps normal music to full
            // and mutes boss music; otherwise fadeBgMusic(false) cross-fades back.
            if (isMusicEnable()) {
                if (pFade) {
                    fadeBgMusic(false);
                }
                else {
                    mNormalBgMusicCtl.mute(false);
                    mNormalBgMusicCtl.setVolume(1f);
                    mBossBgMusicCtl.mute(true);
                    mBossBgMusicCtl.setVolume(0f);
                }
            }
        }

        private void fadeBgMusic(bool pGainBoss) {
            // Stopping every coroutine on this component first lets a new fade replace a running
            // one, rather than both writing volumes.
            StopAllCoroutines();

            // Traced through the call below: pGainBoss true fades normal from 1 to 0 and boss from
            // 0 to 1, while false fades normal from 0 to 1 and boss from 1 to 0, each over 0.5
            // seconds.
            float normalVolume = pGainBoss ? 1 : 0;
            float bossVolume = 1f - normalVolume;

            float startNormalVolume = bossVolume;
            float startBossVolume = normalVolume;

            // Both sources are unmuted so the track fading in is audible from the first step; the
            // coroutine mutes whichever one reaches zero.
            mNormalBgMusicCtl.mute(false);
            mBossBgMusicCtl.mute(false);

            StartCoroutine(iEfadeBgMusic(normalVolume, bossVolume, startNormalVolume, startBossVolume, 0.5f));
        }

        private IEnumerator iEfadeBgMusic(float pStartNormalVolume, float pTargetNormalVolume, float pStartBossVolume, float pTargetBossVolume, float pDuration) {
            // Progress p is elapsed time over pDuration, clamped to 1 so the last step lands
            // exactly on the targets. For example, a 0.5 s fade with 0.02 s frames takes about 25
            // steps.
            float secondElapsed = 0;
            while (true) {
                float dt = Time.deltaTime;
                secondElapsed += dt;
                yield return new WaitForSeconds(dt);
                float p = secondElapsed / pDuration;
                if (p > 1) p = 1;
                float normalVolume = pStartNormalVolume + (pTargetNormalVolume - pStartNormalVolume) * p;
                float bossVolume = pStartBossVolume + (pTargetBossVolume - pStartBossVolume) * p;
                mNormalBgMusicCtl.setVolume(normalVolume);
                mBossBgMusicCtl.setVolume(bossVolume);
                mNormalBgMusicCtl.mute(normalVolume <= 0);
                mBossBgMusicCtl.mute(bossVolume <= 0);
                if (p >= 1) break;
            }
        }

        public void onItemReceived() {
            PlayUISFX(SoundsCollection.KEY.get_item);
        }

        public void onChickenEggExplode() {
            PlayBattleSFX(SoundsCollection.KEY.egg_explode);
        }

        public void onRewardClaimed() {
            PlayUISFX(SoundsCollection.KEY.get_reward);
        }
    }

}
