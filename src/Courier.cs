/*
 * Drives a running courier sprite that faces its direction of travel. When touched near its
 * center, it fires onHit, stops, and plays a tap animation followed by the run animation. Update
 * does nothing while moving is false. OnEnable resets only moving, so allowGetHit stays false
 * after a hit until something sets it back.
 */
using System;
using Spine.Unity;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class Courier : MonoBehaviour
    {
        public Action onHit;

        [Spine.Unity.SpineAnimation]
        public string runAnimation = "run";

        [Spine.Unity.SpineAnimation]
        public string tapAnimation = "tap";
        public SkeletonAnimation animation;

        [SerializeField]
        Transform mCenterPoint;

        public bool allowGetHit = true;
        public bool moving = true;
        Vector3 mPreviousPosition;
        Vector3 mCurrenPostion;
        Vector2 mVelocity;

        private void run()
        {
            animation.playFromStart(runAnimation);
        }

        private void tap()
        {
            // When the tap animation completes the run animation starts again, though moving stays
            // false.
            animation.playFromStart(tapAnimation, true, null, entry =>
            {
                run();
            });
        }

        private void Start()
        {
            mCurrenPostion = transform.position;
        }

        void OnEnable()
        {
            moving = true;
            run();
        }

        private void Update()
        {
            if (!moving)
                return;

            // Animation speed follows the global game speed, read every frame.
            animation.timeScale = GameProperties.getInstance().getGameSpeed();

            mCurrenPostion = transform.position;

            // Direction comes from the position change since the last frame: zero or rightward
            // movement flips to -1, leftward movement to 1.
            mVelocity = (mCurrenPostion - mPreviousPosition).normalized;
            mPreviousPosition = mCurrenPostion;
            if (mVelocity.x >= 0)
                transform.FlipX(-1);
            else
                transform.FlipX(1);

            if (!allowGetHit)
                return;

            // Touches are ignored while a menu panel is open or a tutorial is running.
            if (MenuScene.instance.isThereAnyPanelActive() || TutorialManager.getInstance().isProcessing())
                return;

            checkTouch();
        }

        void checkTouch()
        {
            if (SuperUI.instance.isLockInput())
            {
                return;
            }
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.phase == TouchPhase.Began)
                {
                    // The ray origin's x and y are used as the touched world point.
                    Ray ray = Camera.main.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y, 0));
                    Vector2 point = ray.origin;
                    // The hit area is a square reaching 1.75 units each way from mCenterPoint; a
                    // touch 1.7 right and 1.0 up counts, while one 1.8 right does not.
                    if (Mathf.Abs(point.x - mCenterPoint.position.x) < 1.75f)
                    {
                        if (Mathf.Abs(point.y - mCenterPoint.position.y) < 1.75f)
                        {
                            if (onHit != null)
                                onHit.Invoke();
                            // Clearing these flags stops Update from checking touches on later
                            // frames.
                            allowGetHit = false;
                            moving = false;
                            tap();
                        }
                    }
                }
            }
        }

        void checkMouse()
        {
            if (SuperUI.instance.isLockInput())
            {
                return;
            }
            if (Input.GetMouseButtonDown(0))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                Vector2 point = ray.origin;
                if (Mathf.Abs(point.x - mCenterPoint.position.x) < 1.75f)
                {
                    if (Mathf.Abs(point.y - mCenterPoint.position.y) < 1.75f)
                    {
                        if (onHit != null)
                            onHit.Invoke();
                        allowGetHit = false;
                        moving = false;
                        tap();
                    }
                }
            }
        }
    }
}
