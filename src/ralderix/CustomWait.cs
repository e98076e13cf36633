/*
 * Runs a timed wait as a coroutine. Run starts IE_Run, which advances progress each frame from
 * Time.deltaTime until the elapsed time reaches time, then calls onDone. If breakCondition returns
 * true first, the wait stops early through Kill and calls onBreak.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ralderix
{
    public class CustomWait : IDisposable
    {
        public bool isWorking = false;

        public Action onStart;
        public Action onDone;
        public ConditionalDelegate breakCondition;
        public Action onBreak;
        private Coroutine mCoroutine;
        public float progress { get; private set; }
        public float time;

        public void Run()
        {
            mCoroutine = CoroutineUtil.StartCoroutine(IE_Run());
        }
        IEnumerator IE_Run()
        {
            isWorking = true;
            if (onStart != null)
            {onStart();}
            progress = 0f;
            float elapsedTime = 0f;

            while (true)
            {
                elapsedTime += Time.deltaTime;
                // With time 2 and a frame delta of 0.5, progress reads 0.25 after the first frame.
                progress = elapsedTime / time;

                // Tested before breakCondition, so on the frame time runs out the wait completes
                // even if the condition is also true.
                if (elapsedTime >= time)
                {break;}
                if (breakCondition != null && breakCondition())
                {
                    // Clears isWorking before onBreak is called.
                    Kill();
                    if (onBreak != null)
                    {
                        onBreak();
                    }
                    yield break;
                }
                yield return null;
            }
            progress = 1f;
            if (onDone != null)
            {
                onDone();
            }
            isWorking = false;
        }

        public void Kill()
        {
            if (mCoroutine != null)
            {
                CoroutineUtil.StopCoroutine(mCoroutine);
            }
            isWorking = false;
        }
        public void Dispose()
        {
            Kill();
        }
    }
}
