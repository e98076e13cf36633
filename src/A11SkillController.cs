/*
 * Adds nothing to BaseSkillController; every behavior comes from the base class.
 */
using UnityEngine;

namespace IdleDefense
{
    public class A11SkillController : BaseSkillController
    {
    }
}
