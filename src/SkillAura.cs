/*
 * Shows a Spine aura around a character in one of three skins, either looping while a skill is
 * active or as a one-shot passive animation. appear picks the skin by skill group index into SKINS
 * and loops the idle animation; disappear hides it, either at once or after a delay counted down
 * in onManagedUpdate. onPassiveBuff shows the aura without setting mShowing, so disappear and the
 * delay do not act on it. sortZOrder layers its three renderers around a given order.
 */
using ralderix;
using Spine.Unity;
using UnityEngine;

namespace IdleDefense
{
    ///<summary>
    ///----Intro----
    /// This is Aura that appear around HERO
    /// When hero use skill and after a passive buff
    ///</summary>
    public class SkillAura : MonoBehaviour
    {
        public SkeletonAnimation skeletonAnimation;
        public MeshRenderer auraLayer;
        public MeshRenderer botHalo;
        public MeshRenderer upHalo;

        public const string SKIN_ATK = "atk";
        public const string SKIN_DEF = "def";
        public const string SKIN_ULT = "ult";

        /// <summary>
        /// Order matters: the skill group index picks the entry, so 0 is atk, 1 def and 2 ult, and
        /// any other group is out of range.
        /// </summary>
        private static readonly string[] SKINS = new string[]{SKIN_ATK, SKIN_DEF, SKIN_ULT};

        private const string ANIM_APPEAR = "appear";
        private const string ANIM_IDLE = "idle";
        private const string ANIM_DISAPPEAR = "disappear";
        private const string ANIM_PASSIVE = "passiveAuraActive";

        private bool mShowing;

        private float mDelaySecondsToHide;

        public void appear(SkillData pSkillData)
        {
            // While already showing, a new skill does not change the skin.
            if (!mShowing)
            {
                UIHelper.setVisible(this, true);
                skeletonAnimation.Skeleton.SetSkin(SKINS[pSkillData.getSkillGroup()]);
                skeletonAnimation.AnimationState.SetAnimation(0, ANIM_IDLE, true);
                mShowing = true;
            }
        }

        public void disappear()
        {
            if (mShowing)
            {
                UIHelper.setVisible(this, false);
                mShowing = false;
            }
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            // Counts down only while showing and with a positive delay; a delay of zero or less
            // never hides the aura.
            if (mShowing && mDelaySecondsToHide > 0)
            {
                mDelaySecondsToHide -= pSecondsElapsed;

                if (mDelaySecondsToHide <= 0)
                {
                    disappear();
                }
            }
        }

        public void disappearDelay(float pSeconds)
        {
            // Only sets the delay; the countdown happens in onManagedUpdate.
            mDelaySecondsToHide = pSeconds;
        }

        public void onPassiveBuff(string pSkinName)
        {
            if (!mShowing)
            {
                UIHelper.setVisible(this, true);
                skeletonAnimation.Skeleton.SetSkin(pSkinName);
                // Played once, not looped, and mShowing stays false.
                skeletonAnimation.AnimationState.SetAnimation(0, ANIM_PASSIVE, false);
            }
        }

        public void sortZOrder(int pZOrder)
        {
            // E.g. order 10 puts the aura layer at 8, the bottom halo at 9 and the top halo at 11,
            // leaving 10 between them.
            auraLayer.sortingOrder = pZOrder - 2;
            botHalo.sortingOrder = pZOrder - 1;
            upHalo.sortingOrder = pZOrder + 1;
        }
    }
}
