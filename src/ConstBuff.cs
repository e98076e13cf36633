namespace IdleDefense
{
    public class ConstBuff
    {
        /// <summary>
        /// The whole of a percentage: 100 means no change.
        /// </summary>
        public const int BONUS_PERCENT = 100;
    }
}
