/*
 * Skill button for one equipped character. setUp routes clicks to the character's manual skill.
 * equipSkill binds a character and ally slot, loads the character's icon and registers
 * updateSkillProgress as the skill's progress callback. The same method also shows an ally slot's
 * spawn cooldown when onManagedUpdate is called each frame. Progress above zero draws a dark
 * translucent fill, while zero flashes a full white fill that then fades out.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using ralderix;

namespace IdleDefense
{
    public class ButtonSkill : MonoBehaviour
    {
        private const byte BLACK_OPACITY = 150;
        private const byte WHITE_OPACITY = 200;
        // GAME
        public Button buttonSkill;
        
        public Image skillProgress;
        public RectTransform progressTransform;
        public Image skillImage;
        public Image overImage;

        private GameManager mGameManager;
        private GameCharacterController mCharacter;
        private float mLastFillPercentage;
        private AlliesEquipSlot mAlliesSlot;
        private bool mUpdateSpawnCoolDown;

        public void setButtonEnabled(bool pEnabled)
        {
            buttonSkill.enabled = pEnabled;
        }

        public void setUp(GameManager pGameManager)
        {
            mGameManager = pGameManager;
            // Clearing listeners first keeps repeated setUp calls from firing doSkill more than
            // once per click.
            buttonSkill.onClick.RemoveAllListeners();
            buttonSkill.onClick.AddListener(doSkill);
        }

        public void equipSkill(AlliesEquipSlot pAlliesSlot, GameCharacterController pCharacter)
        {
            mAlliesSlot = pAlliesSlot;
            bool hasChar = pCharacter != null;

            this.setVisible(hasChar);

            overImage.setVisible(false);

            if (hasChar)
            {
                // The icon is reloaded only when the character data changes; the new controller is
                // stored either way.
                bool sameChar = (this.mCharacter != null && this.mCharacter.getData() == pCharacter.getData());
                this.mCharacter = pCharacter;
                if (!sameChar)
                {
                    Sprite sprite = Utils.getSkillIcon(mCharacter.getData());
                    skillImage.setSprite(sprite);
                    skillImage.setVisible(sprite != null);
                }
                SkillController skill = mCharacter.getSkillController();
                if (skill != null)
                {
                    skill.setSkillProgressUpdate(updateSkillProgress);
                }
                // Starts the button fully covered, the same state shown after a spawn cooldown
                // ends.
                updateSkillProgress(1);
            }
            else
            {
                this.mCharacter = null;
            }
        }

        private void doSkill()
        {
            if (mCharacter != null)
            {
                mCharacter.doSkillManual();
            }
        }

        private void resetUI()
        {
            skillProgress.fillAmount = 0;
            skillImage.gameObject.SetActive(false);
        }

        private void updateSkillProgress(float pFillPercentage)
        {
            // Repeated values are ignored; since the field starts at 0, an initial call with 0
            // does nothing.
            if (mLastFillPercentage != pFillPercentage)
            {
                mLastFillPercentage = pFillPercentage;
                skillProgress.fillAmount = mLastFillPercentage;
                bool hasProgress = mLastFillPercentage > 0;

                byte alpha = hasProgress ? BLACK_OPACITY : WHITE_OPACITY;
                if (skillProgress.color.a != alpha)
                {
                    byte blackWhite = (byte)(hasProgress ? 0 : 255);
					skillProgress.color = new Color32(blackWhite, blackWhite,blackWhite, alpha);

                    // At zero, the fill becomes full and white, then its alpha tweens to 0 over
                    // 0.5 seconds; cancelling first stops an earlier tween from competing with it.
                    if (!hasProgress)
                    {
                        skillProgress.fillAmount = 1;
						LeanTween.cancel(progressTransform);
						LeanTween.alpha(progressTransform, 0, 0.5f);
                    }
                }
            }
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            // ALLIES
            if (mAlliesSlot != null && mAlliesSlot.needSpawn())
            {
                overImage.setVisible(true);
                // The fill is the remaining share of the cooldown, so 30% progress gives a 0.7
                // fill.
                updateSkillProgress(1 - mAlliesSlot.getCooldownProgress());
                mUpdateSpawnCoolDown = true;
            }
            else if (mUpdateSpawnCoolDown)
            {
                mUpdateSpawnCoolDown = false;
                updateSkillProgress(1);
            }
        }
    }
}
