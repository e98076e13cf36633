/*
 * Reuses the A9 fire-breath skill controller unchanged under a separate class.
 */
namespace IdleDefense
{
    class A14CleaveSkillController : A9FireBreathSkillController
    {
        public A14CleaveSkillController()
        {
        }
    }
}
