/*
 * Exercises several systems in one scene: a countdown timer driven by RGame's timer task manager,
 * a per-frame loop over a large object list, and time readouts from RGame's TimeManager and native
 * boot time. It also runs a Spine animation, a looping LeanTween path and a star display. The
 * button restarts or extends the timer and triggers the other effects. RGame is created at the top
 * of Start, before anything that uses it.
 */
using ralderix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IdleDefense;
namespace IdleDefense
{
    public class TestTimerTask : MonoBehaviour
    {
        public UnityEngine.UI.Text bootTimeText;
        public UnityEngine.UI.Text countDownText;
        public UnityEngine.UI.Button startButton;
        public Spine.Unity.SkeletonAnimation skeletonAnimation;
        public Transform rock;
        public StarViewer starView;
        private TimerTask mTimerTask;
        private List<TestObject> mNumbers;
        private int mStar;

        void Start()
        {
            RGame.newInstance();


            startButton.onClick.AddListener(startCoolDown);
            mTimerTask = new TimerTask(0, RGame.getInstance().getTimerTaskManager());
            mTimerTask.setTaskFinishListener((TimerTask task, long remainSeconds) =>
                {
                    countDownText.text = "done";
                });


            int aaaa = 11;
            int bbbb = 22;
            int cccc = 33;
            // Each format string uses one of the three arguments, so these log bla 11, bla 22 and
            // bla 33.
            Debug.Log(string.Format("bla {0}", aaaa,  bbbb, cccc));
            Debug.Log(string.Format("bla {1}", aaaa, bbbb, cccc));
            Debug.Log(string.Format("bla {2}", aaaa, bbbb, cccc));

            mNumbers = new List<TestObject>();
            // The list starts with 100000 entries. Update walks all remaining entries every frame
            // and reports the count, which falls as removeNumber drains the list.
            for (int i = 0; i < 100000; i++)
            {
                mNumbers.Add(new TestObject());
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (mTimerTask != null && mTimerTask.isRunning())
            {
                countDownText.text = string.Format("time: {0}", mTimerTask.getRemainSeconds());
            }

            int count = 0;
            for (int i = mNumbers.Count - 1; i >= 0; i--)
            {
                mNumbers[i].doSomething();
                count++;
            }

            TimeManager timeManager = RGame.getInstance().getTimeManager();

            bootTimeText.text = "bootTime " + RNative.getMillisSinceBoot()
                + "\nbootTime " + timeManager.getMillisSinceBoot()
                + "\nserver " + timeManager.getCurrentServerSeconds()
                + "\ndt " + timeManager.getNow()
                + "\ncount " + count;
        }

        void startCoolDown()
        {
            if (mTimerTask.isRunning())
            {
                mTimerTask.addTimeSeconds(5);
            }
            else
            {
                mTimerTask.start(10);
            }

            skeletonAnimation.AnimationState.SetAnimation(0, "attackRange", true);
            moveRock();

            // Each click starts another removal coroutine, so after n clicks about n items are
            // removed every 0.05 seconds until the list is empty.
            StartCoroutine(removeNumber());

            StarViewer.showStar(ref starView, mStar, starView, transform);
            // The star value shown cycles 0, 1, up to 30, then back to 1, since the counter wraps
            // to 1 once it passes 30.
            mStar++;
            if (mStar > 30)
            {
                mStar = 1;
            }
        }

        /// <summary>
        /// Moves the rock up, then right, in two 0.1-second tweens with its trail on, then calls
        /// itself, so the loop has no exit. Each click starts another such chain.
        /// </summary>
        void moveRock()
        {
            rock.position = new Vector2(-7, 0);
            rock.GetComponent<TrailRenderer>().enabled = true;
            LeanTween.move(rock.gameObject, new Vector2(-7, 4), 0.1f).setOnComplete(() =>
                {
                    LeanTween.move(rock.gameObject, new Vector2(-2, 4), 0.1f).setOnComplete(() =>
                    {
                        rock.GetComponent<TrailRenderer>().enabled = false;
                        moveRock();
                    });
                });

        }

        IEnumerator removeNumber()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.05f);
                if (mNumbers.Count <= 0)
                {
                    break;
                }
                mNumbers.RemoveAt(Random.Range(0, mNumbers.Count));
            }
        }
    }

    class TestObject
    {
        public void doSomething()
        {

        }
    }
}
