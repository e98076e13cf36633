using IdleDefense;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Draws a fighter in front of the ones standing higher up the battlefield: the lower its
    /// feet, the higher its sorting order.
    /// </summary>
    public class ZOrderController : MonoBehaviour
    {
        private GameCharacterController mCharacter;
        private Vector3 mDeviation;
        private int mCurrentZOrder;

        public void init(GameCharacterController pCharacter)
        {
            mCharacter = pCharacter;
        }

        public int getCurrentZOrder()
        {
            return mCurrentZOrder;
        }

        /// <summary>
        /// Offset added to the position before the order is worked out, e.g. (0, -5) keeps a
        /// flying unit in front.
        /// </summary>
        public void setDeviation(Vector3 pDeviation)
        {
            mDeviation = pDeviation;
        }

        /// <summary>
        /// Applies the order to the character's view when it changed, or always with pForce;
        /// true when it was applied.
        /// </summary>
        public bool updateZ(bool pForce)
        {
            int zOrder = calcZOrder(transform.position + mDeviation);
            if (!pForce && zOrder == mCurrentZOrder)
            {
                return false;
            }
            mCurrentZOrder = zOrder;
            mCharacter.getGameCharacterInfo().setZOrder(zOrder);
            return true;
        }

        public static int calcZOrder(Transform pTransform)
        {
            return calcZOrder(pTransform.position);
        }

        private static int calcZOrder(Vector3 pPosition)
        {
            return -Mathf.RoundToInt(pPosition.y * 100f);
        }
    }
}
