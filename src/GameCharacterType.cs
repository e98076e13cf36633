/*
 * Two sides, ALLIES as 0; Hero and MY_SIDE are other names for it.
 */
namespace IdleDefense
{
    public enum GameCharacterType
    {
        ALLIES,
        ENEMY,
        Hero = ALLIES,
        MY_SIDE = ALLIES
    }
}
