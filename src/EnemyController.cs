/*
 * On death, an enemy grants battle gold, rolls item and crystal drops, and advances the kill
 * counters. Bosses also count toward the boss achievement, the daily boss quest and the tracked
 * boss-kill total.
 */
namespace IdleDefense
{
    public class EnemyController : GameCharacterController
    {
        override protected void onCharacterGetDeath(GameCharacterController pKiller)
        {
            GameData gameData = GameData.getInstance();

            gameData.getGamePlayGroup().onGoldReceivedInBattle();
            var droppedItems = LogicGeneral.dropItem(this);
            // The new-items notification appears only when the drop roll returned at least one
            // item.
            if (droppedItems != null && droppedItems.Count > 0)
            {
                MenuScene.instance.showNewItemsNotification(droppedItems, null);
            }
            LogicGeneral.dropCrystal(this);

            var objectiveGroup = gameData.getObjectiveGroup();
            objectiveGroup.addAchievementCount(ID.ID_ACHI_KILL_ENEMIES, 1);
            if (getData().isBoss())
            {
                objectiveGroup.addAchievementCount(ID.ID_ACHI_KILL_BOSSES, 1);
                objectiveGroup.addDailyQuestCount(ID.ID_DAILY_Q_KILL_BOSSES, 1);

                gameData.getPlayTrackingGroup().bossKillCount++;
            }
        }
    }
}
