/*
 * A one-member enum; casting the skill use member gives its ID achievement code.
 */
namespace IdleDefense
{
    public enum ObjectiveAchivementName
    {
        HERO_USE_SKILL_COUNT = ID.ID_ACHI_USE_SKILL_TIMES
    }
}
