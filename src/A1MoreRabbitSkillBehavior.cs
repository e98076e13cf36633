/*
 * Provides a passive chance roll that adds one extra rabbit. It has no cast step and reports a
 * zero-size effect rect at the character.
 */
namespace IdleDefense
{
    using ralderix;
    using UnityEngine;

    public class A1MoreRabbitSkillBehavior : BaseSkillBehavior
    {
        public A1MoreRabbitSkillBehavior()
        {
        }

        protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
        {
        }

        protected override bool hasTarget()
        {
            return true;
        }

        public override Rect getEffectRange()
        {
            Vector3 pos = getCharacter().transform.position;
            return new Rect(pos.x, pos.y, 0, 0);
        }

        /// <summary>
        /// Returns 1 when checkChance succeeds and 0 otherwise; callers add the result to their
        /// rabbit count.
        /// </summary>
        public int calcAdditionRabbit()
        {
            return (checkChance() ? 1 : 0);
        }
    }
}
