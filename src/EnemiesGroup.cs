/*
 * Unit group filled at construction with enemy definitions parsed from Data/Enemies.
 */
namespace IdleDefense
{
    public class EnemiesGroup : UnitGroup
    {
        public EnemiesGroup(int pId)
            : base(pId)
        {
            CharacterDataParser.parser("Data/Enemies", this, false);
        }
    }
}
