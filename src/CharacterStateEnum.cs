namespace IdleDefense
{
    /// <summary>
    /// States a skill cannot be cast in. CHARMED and FAKE are never set, so they never match.
    /// </summary>
    public class CharacterStateEnum
    {
        public const int DEATH = CHARACTER_STATE.DIE;
        public const int CHARMED = 7;
        public const int FAKE = 8;
    }
}
