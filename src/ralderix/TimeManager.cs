using System;

namespace ralderix
{
    public class TimeManager
    {
        /// <summary>
        /// Keeps counting while the game is closed and starts again from zero after a reboot.
        /// </summary>
        public long getMillisSinceBoot()
        {
            return RNative.getMillisSinceBoot();
        }

        /// <summary>
        /// Unix seconds of the server clock, or 0 while the server date is unknown; asking starts
        /// a date request then (RServer.getCurrentTime).
        /// </summary>
        public long getCurrentServerSeconds()
        {
            DateTime? serverTime = IdleDefense.RServer.getCurrentTime();
            return serverTime.HasValue ? new DateTimeOffset(serverTime.Value).ToUnixTimeSeconds() : 0;
        }

        public DateTime getNow()
        {
            return DateTime.Now;
        }
    }
}
