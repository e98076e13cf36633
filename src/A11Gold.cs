/*
 * A coin that pops out and bounces to rest on a ground line. release arms it with a delay and a
 * starting velocity; Update hides it until the delay runs out, then integrates velocity and
 * position each frame with gravity g, bouncing at mHeight with vertical loss absorbY and
 * horizontal loss absorbX. When a bounce leaves less than one frame of gravity, it stops and, if
 * flying collection was requested, tweens to the camera's top-left corner over 0.15 seconds.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class A11Gold : MonoBehaviour
    {
        public float mVx;
        public float mVy;

        public float startVx;
        public float startVy;

        public float g;
        public float mHeight;
        public float absorbX;
        public float absorbY;

        private bool falling = false;
        private bool mFlyingCollect;
        private float mDelay;
        private Renderer mRenderer;



        void Start()
        {
            mRenderer = GetComponent<Renderer>();
            if (mRenderer == null)
            {
                mRenderer = GetComponentInChildren<Renderer>();
            }
        }

        void Update()
        {
            // Counts down once per frame until it goes negative; the renderer stays hidden while
            // time remains.
            if (mDelay >= 0)
            {
                var lDT = GameProperties.getInstance().getGameTimeDelta();
                mDelay -= lDT;
                if (mRenderer != null)
                {
                    mRenderer.enabled = mDelay <= 0;
                }
                falling = mDelay <= 0;
            }

            if (falling)
            {
                var lDT = GameProperties.getInstance().getGameTimeDelta();
                var lPos = transform.position;
                var lX = lPos.x + mVx * lDT;
                // g is added directly to the vertical speed, so a negative g pulls the coin down.
                mVy += g * lDT;
                var lY = lPos.y + mVy * lDT;
                if (lY <= mHeight)
                {
                    // Bounce: e.g. mVy -4 with absorbY 0.5 becomes 4 - 2 = 2 upward.
                    mVy = Mathf.Abs(mVy) - Mathf.Abs(mVy) * absorbY;
                    if (mVy <= Mathf.Abs(g * lDT))
                    {
                        mVy = 0;
                        falling = false;
                        if (mFlyingCollect)
                        {
                            var lCamera = CameraRenderer.instance.getMainCamera();
                            var lCameraPos = (Vector2)lCamera.transform.position;
                            var lCameraSize = UIHelper.getCameraSize(lCamera);
                            var lTopLeft = lCameraPos + new Vector2(-lCameraSize.x * 0.5f, lCameraSize.y * 0.5f);
                            var lTransform = transform;
                            var lFirstPos = lTransform.position;
                            LeanTween.value(0, 1, 0.15f).setOnUpdate((float val) =>
                            {
                                lTransform.position = Vector3.Lerp(lFirstPos, lTopLeft, val);
                            });
                        }
                    }
                    lY = mHeight;
                    var lSignX = mVx;
                    // E.g. mVx 3 with absorbX 0.2 becomes 2.4; if the sign flips or reaches zero,
                    // horizontal motion stops and x keeps its old value.
                    mVx -= mVx * absorbX;
                    if (lSignX * mVx <= 0)
                    {
                        mVx = 0;
                        lX = lPos.x;
                    }
                }
                transform.position = new Vector3(lX, lY, transform.position.z);
            }
        }




        public void release(float pDelay, bool pFlyingCollect)
        {
            mDelay = pDelay;
            falling = mDelay <= 0f;
            mVx = startVx;
            mVy = startVy;
            this.mFlyingCollect = pFlyingCollect;
        }
    }
}
