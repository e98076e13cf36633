// Stand-in for Unity's engine (headless): coroutines and the things they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;

        public WaitForSeconds(float pSeconds)
        {
            mSeconds = pSeconds;
        }
    }

    /// Waits while keepWaiting is true; checked once a frame by the coroutine that yields it.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> mPredicate;

        public WaitUntil(Func<bool> pPredicate)
        {
            mPredicate = pPredicate;
        }

        public override bool keepWaiting
        {
            get { return !mPredicate(); }
        }
    }

    /// A running coroutine: a stack of enumerators (nested ones on top) and what the top one waits on.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour mOwner;
        internal readonly IEnumerator mRoot;
        private readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        private object mWait;
        private float mResumeAt;
        private int mFrame = -1;
        internal bool mDone;

        internal Coroutine(MonoBehaviour pOwner, IEnumerator pRoutine)
        {
            mOwner = pOwner;
            mRoot = pRoutine;
            mStack.Push(pRoutine);
        }

        internal void stop()
        {
            mDone = true;
            mOwner.mCoroutines.Remove(this);
        }

        /// True when the coroutine may go on this frame.
        internal bool ready()
        {
            if (mDone || mFrame == Time.frameCount)
            {
                return false;
            }
            if (mWait is WaitForSeconds)
            {
                return Time.time >= mResumeAt;
            }
            if (mWait is Coroutine lOther)
            {
                return lOther.mDone;
            }
            if (mWait is AsyncOperation lOp)
            {
                return lOp.isDone;
            }
            if (mWait is CustomYieldInstruction lCustom)
            {
                return !lCustom.keepWaiting;
            }
            return true;
        }

        /// Runs the coroutine up to its next wait.
        internal void step()
        {
            mFrame = Time.frameCount;
            mWait = null;
            // Unity would hang on a coroutine that never really waits. This stub logs and stops
            // one that takes 100000 steps without a wait, such as nested enumerators or already
            // finished waits in a loop.
            for (int lGuard = 0; lGuard < 100000; lGuard++)
            {
                IEnumerator lTop = mStack.Peek();
                bool lMoved;
                try
                {
                    lMoved = lTop.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    stop();
                    return;
                }
                if (!lMoved)
                {
                    mStack.Pop();
                    if (mStack.Count == 0)
                    {
                        stop();
                        return;
                    }
                    continue;
                }
                object lCurrent = lTop.Current;
                // A wait is first checked by the scheduler, after the code that started it has run on.
                if (lCurrent is IEnumerator lNested && !(lCurrent is CustomYieldInstruction))
                {
                    mStack.Push(lNested);
                    continue;
                }
                if (lCurrent is Coroutine lOther && lOther.mDone || lCurrent is AsyncOperation lOp && lOp.isDone)
                {
                    continue;
                }
                if (lCurrent is WaitForSeconds lWait)
                {
                    mResumeAt = Time.time + lWait.mSeconds;
                }
                mWait = lCurrent;
                return;
            }
            Debug.LogError("Coroutine of " + mOwner.name + " never yields; stopped");
            stop();
        }
    }

    /// <summary>
    /// Unlike Unity's, this has no completed event or priority. isDone and progress change only
    /// through setProgress and complete.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private float mProgress;
        private bool mDone;
        /// <summary>
        /// A plain field that nothing in this class reads; in Unity, false holds a scene load at
        /// progress 0.9 with isDone false.
        /// </summary>
        public bool allowSceneActivation = true;

        public bool isDone
        {
            get { return mDone; }
        }

        public float progress
        {
            get { return mProgress; }
        }

        internal void setProgress(float pProgress)
        {
            mProgress = pProgress;
        }

        internal void complete()
        {
            mProgress = 1f;
            mDone = true;
        }
    }
}
