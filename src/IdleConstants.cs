namespace IdleDefense
{
    public class IdleConstants
    {
        /// <summary>
        /// Heroes fight on the allies side.
        /// </summary>
        public const GameCharacterType CHARACTER_TYPE_HERO = GameCharacterType.ALLIES;
    }
}
