/*
 * Melee weapons hit the target directly. Otherwise a successful double-shot roll fires two default
 * bullets one frame apart with the same damage and crit; failing that, one bullet is fired.
 */
using System.Collections;
using ralderix;

namespace IdleDefense
{
    public class A2ProjectileBulletAttackController : ProjectileBulletAttackController
    {
        public override void releaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics)
        {
            var pData = pAttackTactics.weapon;
            var pTarget = pAttackTactics.target;

            if(pData.isMelee())
            {
                pTarget.getHit(pInfo, false);
                return;
            }


            var lDoubleShot = getCharacter().getSkillController().getSkill<A2DoubleShotSkillBehavior>();
            if(lDoubleShot != null && lDoubleShot.checkChance())
            {
                // Returning keeps the single shot from firing as well.
                StartCoroutine(iEDoubleShot(pTarget, pInfo.damage, pInfo.crit));


                return;
            }


            fireBullet(obtainDefaultBullet(), pTarget, false, pInfo.damage, false, pInfo.crit);
        }


        private IEnumerator iEDoubleShot(GameCharacterController pTarget, BigNumberAlpha pDamage, bool pCrit)
        {
            for(int i = 0; i < 2; i++)
            {
                fireBullet(obtainDefaultBullet(), pTarget, false, pDamage, false, pCrit);
                // Yielding null delays the second bullet by one frame.
                yield return null;
            }
        }
    }
}
