/*
 * Attack controller that adds an optional stun to normal attacks when the character has an
 * A8StunSkillBehavior. The stun chance is rolled once per released attack, and a successful roll
 * stuns for the skill's duration. Melee hits land at once and stun immediately. Ranged attacks
 * fire a default bullet that carries the damage, and the stun is applied from the bullet's hit
 * callback.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class A8AttackController : ProjectileBulletAttackController
    {
        public A8AttackController(){      }

        public override void releaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics)
        {
            // Zero means no stun; it stays zero when there is no skill controller, no stun skill,
            // or the chance roll fails.
            float stunDuration = 0;
            SkillController sc = this.getCharacter().getSkillController();
            if (sc != null) {
                A8StunSkillBehavior a8 = sc.getSkill<A8StunSkillBehavior>();
                if (a8 != null && a8.checkChance()) {
                    stunDuration = a8.getSkillDuration();
                }
            }
            AttackData w = pAttackTactics.weapon;
            GameCharacterController target = pAttackTactics.target;
            if (w.isMelee()) {
                target.getHit(pInfo);

                // The stun is applied only after the hit, and only if the target can still receive
                // damage.
                if (stunDuration > 0f && target.canReceiveDamage()) {
                    target.onBlocked(stunDuration, true);
                }
            }else {
                // The callback captures stunDuration, so the value rolled here is used when the
                // bullet lands later.
                this.fireBullet(this.obtainDefaultBullet().setOnHitListener(
                    delegate (ProjectileBulletController bullet, GameCharacterController targetHit) {
                    if (targetHit != null && targetHit.canReceiveDamage() && stunDuration > 0)
                    {
                        target.onBlocked(stunDuration, true);
                    }
                }), target, false,pInfo.damage, false, pInfo.crit);
            }
        }
    }
}
