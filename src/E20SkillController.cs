/*
 * After the base equip step, hands the assigned bullet prefab to the equipped minion-throw skill,
 * which builds its bullet pool from it.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class E20SkillController : BaseSkillController
    {
        public E20Bullet bulletPrefab;

        override protected void onSkillPostEquip()
        {
            base.onSkillPostEquip();

            getSkill<E20MinionThrowSkillBehavior>().setInfo(bulletPrefab);
        }
    }
}
