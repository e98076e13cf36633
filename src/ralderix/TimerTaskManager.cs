using System.Collections.Generic;

namespace ralderix
{
    /// <summary>
    /// Finishes every running task whose deadline is reached; RGame ticks it once per frame.
    /// </summary>
    public class TimerTaskManager
    {
        private List<TimerTask> mTasks = new List<TimerTask>();

        public void addTask(TimerTask pTask)
        {
            mTasks.Add(pTask);
        }

        public void update()
        {
            long lNowSeconds = TimerTask.getNowSeconds();
            for (int i = 0; i < mTasks.Count; i++)
            {
                TimerTask task = mTasks[i];
                if (task.isRunning() && task.getEndSeconds() <= lNowSeconds)
                {
                    task.markFinished();
                }
            }
        }
    }
}
