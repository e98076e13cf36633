namespace ralderix
{
    /// <summary>
    /// Switch for the framework's own log lines; the game's Debug output is not affected.
    /// </summary>
    public static class RLog
    {
        private static bool mEnable;

        public static void setEnable(bool pEnable)
        {
            mEnable = pEnable;
        }
    }
}
