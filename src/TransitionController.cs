/*
 * Runs a shrinking-hole screen transition with a secondary camera, as a singleton reached through
 * instance. Either overload activates mRootTransition and mSubCamera, sets the hole to full scale
 * and waits for a delay. It then tweens the hole down to TRANSITION_SIZE_HOLE, keeping the sub
 * camera and root lined up with the main camera's x on every tween frame. Afterwards it hides
 * everything and invokes the callback. Both overloads drive the same hole, root and sub camera, so
 * starting one while another runs makes both move the same objects.
 */
using System.Collections;
using UnityEngine;

using ralderix;

namespace IdleDefense
{
    public class TransitionController : MonoBehaviour
    {
        private static TransitionController mInstance;

        public static TransitionController instance { get { return mInstance; } }

        private Camera mMainCamera;

        private Camera uICamera;
        
        [SerializeField]
        private Camera       mSubCamera;
        [SerializeField]
        private GameObject   mRootTransition;
        [SerializeField]
        private GameObject   mHole;

        /// <summary>
        /// During a transition the hole scale goes from 15.5 down to 3.5 on x and y.
        /// </summary>
        private readonly Vector2 FULL_SIZE_HOLE       = new Vector2(15.5f, 15.5f);
        private readonly Vector2 TRANSITION_SIZE_HOLE = new Vector2(3.5f, 3.5f);

        private bool mWaitForTransition;

        private Transform mTarget;

        void Awake()
        {
            // The first instance to wake becomes the singleton; any later one destroys its whole
            // game object.
            if(mInstance == null)
            {
                mInstance = this;
            }
            else if(mInstance != null)
            {
                Destroy(gameObject);
            }
        }

        // Use this for initialization
        void Start()
        {
            // The transition root and the sub camera stay off until a transition starts.
            mRootTransition.SetActive(false);    
            mSubCamera.enabled = false;

            if (mMainCamera == null)
            {
                mMainCamera = Camera.main;
            }
        }

        public void activeTranstion(Vector2 pPosition, float pDuration, float pStartDelay = 0, float pEndDelay = 0, UnityEngine.Events.UnityAction pOnFinished = null)
        {
            StartCoroutine(iEActiveTranstion(pPosition, pDuration, pStartDelay, pEndDelay, pOnFinished));
        }

        public void activeTranstion(Transform pTarget, float pDuration, float pDelay = 0, UnityEngine.Events.UnityAction pOnFinished = null)
        {
            mTarget = pTarget;
            StartCoroutine(iEActiveTranstion(pTarget, pDuration, pDelay, pOnFinished));
        }

        /// <summary>
        /// In the position overload the hole stays at the given point, and the UI camera is
        /// switched off through CameraRenderer for the duration. The coroutine itself waits for the
        /// tween to finish before it tears down and calls pOnFinished.
        /// </summary>
        private IEnumerator iEActiveTranstion(Vector2 pPosition, float pDuration, float pStartDelay, float pEndDelay, UnityEngine.Events.UnityAction pOnFinished)
        {
            CameraRenderer.instance.setActiveUICamera(false);

            mSubCamera.transform.SetX(mMainCamera.transform.position.x);
            mRootTransition.transform.SetX(mMainCamera.transform.position.x);
            mMainCamera.transform.SetX(mMainCamera.transform.position.x);

            mWaitForTransition = true;

            mRootTransition.SetActive(true);
            mSubCamera.enabled = true;

            mHole.transform.localScale = FULL_SIZE_HOLE;
            mHole.transform.SetX(pPosition.x);
            mHole.transform.SetY(pPosition.y);
            
            // WaitForSeconds counts scaled time, so with Time.timeScale at 0 this delay and the
            // end delay never elapse.
            yield return new WaitForSeconds(pStartDelay);

            // The tween's completion callback clears this flag; the WaitUntil below polls it so
            // that teardown runs inside this coroutine.
            var process = true;
            LeanTween.scale(mHole, TRANSITION_SIZE_HOLE, pDuration)
            .setOnUpdate(
                (Vector2 val) =>
                {
                    // Re-aligning on every tween frame keeps the overlay under the main camera if
                    // that camera moves during the tween.
                    mSubCamera.transform.SetX(mMainCamera.transform.position.x);
                    mRootTransition.transform.SetX(mMainCamera.transform.position.x);
                    mMainCamera.transform.SetX(mMainCamera.transform.position.x);
                }
            )
            .setOnComplete(() =>
                {
                    process = false;
                }
            );

            yield return new WaitUntil(() => !process);

            if(pEndDelay > 0)
            {
                yield return new WaitForSeconds(pEndDelay);
            }

            mWaitForTransition = false;
            mRootTransition.SetActive(false);
            mSubCamera.enabled = false;
            CameraRenderer.instance.setActiveUICamera(true);
            
            if(pOnFinished != null)
            {
                pOnFinished();
            }
        }

        /// <summary>
        /// Unlike the position overload, the target overload leaves the UI camera alone and does
        /// its teardown inside the tween's completion callback. The coroutine therefore ends as
        /// soon as the tween is started.
        /// </summary>
        private IEnumerator iEActiveTranstion(Transform pTarget, float pDuration, float pDelay, UnityEngine.Events.UnityAction pOnFinished)
        {
            mSubCamera.transform.SetX(mMainCamera.transform.position.x);
            mRootTransition.transform.SetX(mMainCamera.transform.position.x);
            mMainCamera.transform.SetX(mMainCamera.transform.position.x);

            mWaitForTransition = true;

            mRootTransition.SetActive(true);
            mSubCamera.enabled = true;

            mHole.transform.localScale = FULL_SIZE_HOLE;

            yield return new WaitForSeconds(pDelay);

            LeanTween.scale(mHole, TRANSITION_SIZE_HOLE, pDuration)
            .setOnStart(() =>
                {
                    // The hole is placed on the target when the tween starts, which is after the
                    // delay, and it then follows pTarget's world position on every update.
                    mHole.transform.SetX(pTarget.position.x);
                    mHole.transform.SetY(pTarget.position.y);
                }
            )
            .setOnUpdate(
                (Vector2 val) =>
                {
                    mSubCamera.transform.SetX(mMainCamera.transform.position.x);
                    mRootTransition.transform.SetX(mMainCamera.transform.position.x);
                    mMainCamera.transform.SetX(mMainCamera.transform.position.x);

                    mHole.transform.position = pTarget.position;
                }
            )
            .setOnComplete(() =>
                {
                    mWaitForTransition = false;
                    mRootTransition.SetActive(false);
                    mSubCamera.enabled = false;
                    if (pOnFinished != null)
                    {
                        pOnFinished();
                    }
                }
            );
        }
    }
}
