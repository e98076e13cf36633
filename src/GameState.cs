namespace IdleDefense
{
    /// <summary>
    /// GameManager states. LOADING is 0, the state before startGame.
    /// </summary>
    public class GameState
    {
        public const int LOADING = 0;
        public const int PLAYING = 1;
        public const int PAUSING = 2;
        public const int VICTORY = 3;
        public const int DEFEATED = 4;
        public const int RESTARTING_BEGIN = 5;
        public const int RESTARTING_TOTAL = 6;
    }
}
