/*
 * Wraps this object in a ParticleSpineFX once and plays it at a given position and sorting order,
 * set to deactivate itself. init must run before show or getParticleSystem, since mFX stays null
 * until then.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class OneTimeFxController : MonoBehaviour
    {
        private bool mInit;
        private ParticleSpineFX mFX;

        public void init()
        {
            // Guard keeps repeated init calls from building a second wrapper.
            if (!mInit)
            {
                mInit = true;
                var particle = GetComponent<ParticleSystem>();

                var spine = GetComponent<Spine.Unity.SkeletonAnimation>();

                mFX = new ParticleSpineFX(gameObject);
            }
        }

        public void show(Vector3 pPosition, int pZOder)
        {
            transform.position = pPosition;
            mFX.play();
            mFX.setSortingOrder(pZOder);
            mFX.autoDeactive();
        }

        public ParticleSystem getParticleSystem()
        {
            return mFX.GetParticleSystem();
        }
    }
}
