namespace IdleDefense
{
    public class CharacterDefine
    {
        /// <summary>
        /// The smaller boss tier, which throws out fewer drops on death.
        /// </summary>
        public const int UNIT_TYPE_TINY_MONSTER_BOSS = ID.MINI_BOSS;
    }
}
