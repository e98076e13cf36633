/*
 * Holds public, inspector-visible fields describing one character's state, type, level, HP text,
 * velocity, standing point, weapons and z-order, plus a private reference to the
 * GameCharacterController given to init; onManagedUpdate takes elapsed seconds and changes
 * nothing.
 */
using UnityEngine;

namespace IdleDefense
{
    public class CharacterDebugController : MonoBehaviour
    {
        public bool showDebug = false;
        public int characterState;
        public GameCharacterType characterType;
        public int level;
        public string hp;
        public string maxhp;
        public Vector2 velocity;
        public Vector2 standingPoint;
        public string counter;
        public bool canBeTarget;
        private GameCharacterController mTarget;
        public bool insideGameView;

        public string currentWeaponType;
        public string meleeWeapon;
        public string rangeWeapon;

        public int currentZOrder;

        public void init(GameCharacterController pTarget)
        {
            Destroy(this);

            mTarget = pTarget;
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
        }
    }
}
