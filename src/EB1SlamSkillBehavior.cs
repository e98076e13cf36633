/*
 * Auto-cast ground slam that hits and blocks every opponent inside a sector of the skill's AoE
 * ellipse in front of the attack trigger point. hasTarget and the damage step both call
 * findTarget, which clears and refills mTargetList, so victims are re-chosen at the cast event.
 * Damage is the character's biggest-attack release damage scaled by skill power. Each victim is
 * hit and then blocked for the skill duration. The screen shake and sound play once per cast, and
 * only when at least one opponent was hit.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using ralderix;

namespace IdleDefense
{
    public class EB1SlamSkillBehavior : BaseSkillBehavior
    {
        List<GameCharacterController> mTargetList;

        public EB1SlamSkillBehavior()
        {
            mTargetList = new List<GameCharacterController>();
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
            bool hasTargets = false;
            if (getCharacter().getOpponentArmy().Count > 0)
            {
                hasTargets = findTarget(!getCharacter().isFaceToLeft());
            }
            return hasTargets;
        }

        override protected bool isSkillAutoActive()
        {
            return true;
        }

        override public Rect getEffectRange()
        {
            var position = getCharacter().transform.position;
            return new Rect(position.x, position.y, 0, 0);
        }

        void dealSkill<T>(List<T> pTargetList, SkillData pData) where T : GameCharacterController
        {
            GameCharacterController character = getCharacter();
            SkillData skillData = getSkillData();
            bool hasTarget = findTarget(!character.isFaceToLeft());
            if (mTargetList.Count > 0)
            {
                AttackController attackController = character.getAttackController();
                BigNumberAlpha normalDamge = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData(), false, false).damage;
                BigNumberAlpha damage = LogicGeneral.calcPercentage(normalDamge, getSkillPower());
                BigNumberAlpha effectDamage = LogicGeneral.calcPercentage(normalDamge, skillData.getEffectDamage());

                AttackInfo pInfo = new AttackInfo(character, damage, false, true);
                int size = mTargetList.Count;
                for (int i = 0; i < size; ++i)
                {
                    GameCharacterController target = mTargetList[i];
                    target.getHit(pInfo, false);
                    // Blocks even a target the hit just killed, unlike the bullet splash, which
                    // blocks only survivors.
                    target.onBlocked(skillData.getDuration(), true);
                }

                // The shake and the sound run once after the loop, not once per target.
                GameManager.instance.shakeScreen(1.25f, 1.5f);

                SoundManager.PlayBattleSFX(SoundsCollection.KEY.skill_cast_world_boss_1);
            }
        }

        /// <summary>
        /// Half the arc goes each way around zero: an arc of 120 tests angles from -60 to 60. The
        /// ellipse is centred on the attack trigger point's x and the character's collision-centre
        /// y.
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
                        radiusOval.x, radiusOval.y, opponent.getCollisionRect(), -halfArc, halfArc, false);
                if (intersect)
                {
                    mTargetList.Add(opponent);
                }
            }

            return mTargetList.Count > 0;
        }
    }
}
