/*
 * Drops an egg through a physics release. When it lands it plays an explosion animation that fires
 * onExplosion and a star effect at its animation event, then hides the object when the animation
 * ends.
 */
using System;
using Spine.Unity;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    public class CourierEgg : MonoBehaviour
    {
        [SpineAnimation]
        [SerializeField]
        string mIdleAnim;

        [SpineAnimation]
        [SerializeField]
        string mExplosionAnim;

        [SerializeField]
        SkeletonAnimation mSkeleton;

        [SerializeField]
        CustomPhysic mPhysic;

        public Action onExplosion;

        public void fall()
        {
            // The release target sits 2 units above the start, so the sorting order is -(floor(-2
            // * 1000)), which is 2000.
            float target = transform.position.y + 2f;
            mSkeleton.play(mIdleAnim);
            mPhysic.Release(new Vector2(0, -8), target, mPhysic.maxBounce, mPhysic.bounciness);
            mPhysic.onHitGround += onHitGround;
            mSkeleton.GetComponent<MeshRenderer>().sortingOrder = -Mathf.FloorToInt((transform.position.y - target) * 1000);
        }

        void Update()
        {
            mSkeleton.timeScale = GameProperties.getInstance().getGameSpeed();
        }

        private void onHitGround()
        {
            // Unsubscribing first makes the explosion run only once per fall.
            mPhysic.onHitGround -= onHitGround;
            explode();
        }

        private void explode()
        {
            mSkeleton.play(mExplosionAnim, false, null, delegate (Spine.TrackEntry tracker)
            {
                gameObject.SetActive(false);
            }, delegate (Spine.TrackEntry trackEntry, Spine.Event e)
            {
                if (onExplosion != null)
                    onExplosion.Invoke();
                FXController.PlayStarFX(transform);
            });
            // The sound starts immediately, not at the animation event.
            SoundManager.getInstance().onChickenEggExplode();
        }
    }
}
