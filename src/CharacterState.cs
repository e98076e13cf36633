namespace IdleDefense
{
    /// <summary>
    /// State codes for CharacterStateController. The first four follow CHARACTER_STATE, which
    /// AttackController and AnimationController switch on by number.
    /// </summary>
    public class CharacterState
    {
        public const int IDLE = CHARACTER_STATE.IDLE;
        public const int WALK = CHARACTER_STATE.MOVE;
        public const int DEATH = CHARACTER_STATE.DIE;
        public const int DIE = CHARACTER_STATE.DIE;
        public const int STUN = CHARACTER_STATE.BLOCK;
        public const int IN_POOL = CHARACTER_STATE.STORE;
        public const int CAST = CHARACTER_STATE.SKILL;

        public class STATE
        {
            public const int IDLE = CHARACTER_STATE.IDLE;
            public const int MOVE = CHARACTER_STATE.MOVE;
            public const int ATTACK = CHARACTER_STATE.ATTACK;
        }
    }
}
