/*
 * Auto-cast area skill that hits every opponent in a sector ahead of the character and may set
 * survivors burning. setInfo hides the skill's separate Spine animation; activation shows it and
 * plays it once. The configured cast event from the character's animation deals the damage.
 * hasTarget and the damage step share target selection through mTargetList, which findTarget
 * clears and refills on each call, so the hit list is rebuilt at impact rather than kept from when
 * the skill was chosen.
 */
using UnityEngine;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
    public class E5BurningSkillBehavior : BaseSkillBehavior
    {
        /// <summary>
        /// Reused across calls; its contents reflect only the most recent findTarget call.
        /// </summary>
        List<GameCharacterController> mTargetList;
        Spine.Unity.SkeletonAnimation mSkillAnimation;

        public E5BurningSkillBehavior()
        {
            mTargetList = new List<GameCharacterController>();
        }

        public void setInfo(Spine.Unity.SkeletonAnimation pSkillAnimation)
        {
            mSkillAnimation = pSkillAnimation;
            UIHelper.setVisible(mSkillAnimation, false);
        }

        override protected void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
            GameCharacterController character = getCharacter();
            var animConfig = character.getAnimationController().getAnimConfig();
            if (animConfig.isConfig(8, pAnimationName, pEventName))
            {
                dealSkill<GameCharacterController>(character.getOpponentArmy(), getSkillData());
            }
        }

        override protected bool hasTarget()
        {
            if (getCharacter().getOpponentArmy().Count > 0)
            {
                return findTarget(!getCharacter().isFaceToLeft());
            }
            return false;
        }

        override protected bool isSkillAutoActive()
        {
            return true;
        }

        /// <summary>
        /// Zero-size rect at the character's position.
        /// </summary>
        override public Rect getEffectRange()
        {
            var position = getCharacter().transform.position;
            return new Rect(position.x, position.y, 0, 0);
        }

        /// <summary>
        /// The time scale is copied from the game speed once, at activation, so a speed change
        /// while the animation plays does not reach it. The animation is drawn one sorting order
        /// above the character.
        /// </summary>
        override protected float onSkillActived()
        {
            UIHelper.setVisible(mSkillAnimation, true);

            mSkillAnimation.AnimationState.SetAnimation(0, "animation", false);
            mSkillAnimation.timeScale = GameProperties.getInstance().getGameSpeed();
            mSkillAnimation.GetComponent<Renderer>().sortingOrder = getCharacter().getCurrentZOrder() + 1;

            return base.onSkillActived();
        }

        void dealSkill<T>(List<T> pTargetList, SkillData pData) where T : GameCharacterController
        {
            GameCharacterController character = getCharacter();
            SkillData skillData = getSkillData();
            // Re-selects targets at impact, so opponents that left the sector after activation are
            // not hit.
            bool hasTarget = findTarget(!character.isFaceToLeft());
            if (mTargetList.Count > 0)
            {
                AttackController attackController = character.getAttackController();
                BigNumberAlpha normalDamge = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData(), false, false).damage;
                BigNumberAlpha damage = LogicGeneral.calcPercentage(normalDamge, getSkillPower());
                // Both amounts come from the same base damage through LogicGeneral.calcPercentage,
                // one with the skill power for the hit and one with the skill's effect damage for
                // the burn.
                BigNumberAlpha effectDamage = LogicGeneral.calcPercentage(normalDamge, skillData.getEffectDamage());

                AttackInfo pInfo = new AttackInfo(character, damage, false, true);
                int size = mTargetList.Count;
                for (int i = 0; i < size; ++i)
                {
                    GameCharacterController target = mTargetList[i];
                    target.getHit(pInfo, false);
                    // Only survivors can burn, and each rolls checkChance on its own. The burn
                    // lasts the skill duration and is credited to this character.
                    if (!target.getCharacterState().isDead() && checkChance())
                    {
                        float actDuration = skillData.getDuration();
                        (target.addEffect(getCharacter(), CharacterEffect.BURNING, actDuration, 0) as EffectHp).setInfo(character, effectDamage, false);
                        target.showBurnFx(actDuration);
                    }
                }
            }
        }

        /// <summary>
        /// Collects targetable opponents whose collision rect touches the AoE ellipse within the
        /// arc, split evenly around zero on the side pRightSide selects: an arc of 90 tests angles
        /// from -45 to 45. The ellipse is centred on the attack trigger point's x and the
        /// character's collision-centre y.
        /// </summary>
        bool findTarget(bool pRightSide)
        {
            mTargetList.Clear();

            GameCharacterController myself = getCharacter();
            SkillData skillData = getSkillData();
            Vector3 triggerPt = myself.getAnimationController().getAttackTriggerPoint(myself);
            Vector2 center = new Vector2(triggerPt.x, myself.getCollisionRect().center.y);
            Vector2 radiusOval = LogicGeneral.getEllipseRange(skillData.getAoe());
            List<GameCharacterController> opponents = myself.getOpponentArmy();
            int size = opponents.Count;
            float halfArc = skillData.getArc() * 0.5f;

            for (int i = 0; i < size; ++i)
            {
                var opponent = opponents[i];
                bool intersect = opponent.canBeTarget() && MathUtils.intersectOrOverlapEllipseRectangle(center,
                        radiusOval.x, radiusOval.y, opponent.getCollisionRect(), -halfArc, halfArc, pRightSide);
                if (intersect)
                {
                    mTargetList.Add(opponent);
                }
            }

            return mTargetList.Count > 0;
        }
    }
}
