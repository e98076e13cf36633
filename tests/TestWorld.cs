using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps static state (objects, clock, PlayerPrefs): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IdleDefense.Tests
{
    /// <summary>
    /// Base of every test class: a fresh engine and an empty save folder per test (xunit makes a
    /// new instance for each test), removed afterwards.
    /// </summary>
    public abstract class TestWorld : IDisposable
    {
        protected readonly string mDataPath;

        protected TestWorld()
        {
            EngineLoop.Reset();
            mDataPath = Path.Combine(Path.GetTempPath(), "idle-tests-" + Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = mDataPath;
        }

        /// <summary>
        /// Runs pCount frames of pDeltaTime seconds.
        /// </summary>
        protected static void step(int pCount = 1, float pDeltaTime = 1f / 30f)
        {
            for (int i = 0; i < pCount; i++)
            {
                EngineLoop.Step(pDeltaTime);
            }
        }

        /// <summary>
        /// Runs frames until pSeconds of game time have passed or the game quits.
        /// </summary>
        protected static void run(float pSeconds, float pDeltaTime = 1f / 30f)
        {
            EngineLoop.Run(pSeconds, pDeltaTime);
        }

        /// <summary>
        /// As if the game was closed and opened again: PlayerPrefs are read back from the file.
        /// </summary>
        protected void reopenStore()
        {
            Application.persistentDataPath = mDataPath;
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            Directory.Delete(mDataPath, true);
        }
    }
}
