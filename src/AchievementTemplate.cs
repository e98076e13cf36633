/*
 * Gives the chicken tap achievement its ID code under another name.
 */
namespace IdleDefense
{
    public class AchievementTemplate
    {
        public const int POP_CHICKEN = ID.ID_ACHI_TAP_CHICKEN_TIMES;
    }
}
