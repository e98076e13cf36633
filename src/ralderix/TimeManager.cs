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
        /// Unix seconds of the server clock, or 0 while RServer has no server date yet (its login
        /// and getCurrentTime fetch it); asking starts no request.
        /// </summary>
        public long getCurrentServerSeconds()
        {
            if (IdleDefense.RServer.severTime == null)
            {
                return 0;
            }
            return new DateTimeOffset(IdleDefense.RServer.severTime.Value.AddSeconds(IdleDefense.RServer.getEllapsedTime())).ToUnixTimeSeconds();
        }

        public DateTime getNow()
        {
            return DateTime.Now;
        }
    }
}
