using System;
using System.Globalization;

namespace ralderix
{
    /// <summary>
    /// A saved countdown. The deadline is kept as Unix seconds of the device clock, so time keeps
    /// passing while the game is closed; a deadline that passed meanwhile fires on the manager's
    /// first tick after loading. The finish listener gets the remaining seconds at that moment:
    /// zero or negative, by how far the deadline was passed.
    /// </summary>
    public class TimerTask : FunData
    {
        private TimerTaskManager mTaskManager;
        private bool mRunning;
        private long mEndSeconds;
        private Action<TimerTask, long> mTaskFinishListener;

        public TimerTask(int pId, TimerTaskManager pTaskManager) : base(pId)
        {
            mTaskManager = pTaskManager;
            mTaskManager.addTask(this);
        }

        /// <summary>
        /// 0 seconds makes the task finish on the next tick.
        /// </summary>
        public void start(long pSeconds)
        {
            mEndSeconds = getNowSeconds() + pSeconds;
            mRunning = true;
            setDataChanged(true);
        }

        public void addTimeSeconds(long pSeconds)
        {
            mEndSeconds += pSeconds;
            setDataChanged(true);
        }

        public bool isRunning()
        {
            return mRunning;
        }

        internal long getEndSeconds()
        {
            return mEndSeconds;
        }

        /// <summary>
        /// 0 when the task is not running or its deadline is reached.
        /// </summary>
        public long getRemainSeconds()
        {
            return mRunning ? Math.Max(0L, mEndSeconds - getNowSeconds()) : 0L;
        }

        public void setTaskFinishListener(Action<TimerTask, long> pListener)
        {
            mTaskFinishListener = pListener;
        }

        /// <summary>
        /// Stops the task before calling the listener, so a start() inside the listener runs the
        /// next countdown. Called early, the listener gets the seconds that were still left.
        /// </summary>
        public void markFinished()
        {
            long lRemainSeconds = mRunning ? mEndSeconds - getNowSeconds() : 0L;
            mRunning = false;
            mEndSeconds = 0;
            setDataChanged(true);
            if (mTaskFinishListener != null)
            {
                mTaskFinishListener(this, lRemainSeconds);
            }
        }

        /// <summary>
        /// The deadline, or 0 for a task that is not running.
        /// </summary>
        protected override string getSaveString()
        {
            return (mRunning ? mEndSeconds : 0L).ToString(CultureInfo.InvariantCulture);
        }

        protected override void loadFromString(string pSaveString)
        {
            mEndSeconds = long.Parse(pSaveString, CultureInfo.InvariantCulture);
            mRunning = mEndSeconds > 0;
        }

        public override void resetData()
        {
            mRunning = false;
            mEndSeconds = 0;
        }

        internal static long getNowSeconds()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public static TimerTask createTask(int pId)
        {
            return new TimerTask(pId, RGame.getInstance().getTimerTaskManager());
        }
    }
}
