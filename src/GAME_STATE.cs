/*
 * Integer codes naming the game's states, from home and running through pause, win, loss, prestige
 * and cut scenes.
 */
namespace IdleDefense
{
    public class GAME_STATE
    {
        public const int HOME = 0;
        public const int RUNNING = 1;
        public const int PAUSE = 2;
        public const int WIN = 3;
        public const int LOST = 4;
        public const int PRESTIGE = 5;
        public const int SWITCH_GAME_MODE = 6;
        public const int CUT_SCENE = 7;
    }
}
