/*
 * Names the artifact collection achievement with its shared ID code.
 */
using IdleDefense;

namespace HOFTHero_GameCore
{
    public class AchievementObjective
    {
        public class KEY
        {
            public const int COLLECT_ARTIFACT_COUNT = ID.ID_ACHI_GET_ARTIFACTS;
        }
    }
}
