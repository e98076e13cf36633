/*
 * Describes one wave as pairs of enemy id and count, stored as Vector2 with x as the id and y as
 * the count, and built from a flat int array by create. It can list the wave's enemies as
 * CharacterData or spawn them through GameManager, taking the enemy types in turn.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class WaveData
    {
        private int mWave;

        private List<Vector2> mData;

        private List<int> mSpawnQuantity;

        public WaveData()
        {
        }

        public int getTotalEnemies()
        {
            int num = 0;
            foreach (Vector2 mDatum in mData)
            {
                // The count is read from y and truncated to an int.
                num += (int)mDatum.y;
            }
            return num;
        }

        private WaveData init(params int[] pValues)
        {
            // pValues holds the wave number followed by whole id/count pairs, e.g. create(4, 10,
            // 3, 11, 2) gives wave 4 with three of enemy 10 and two of enemy 11.
            mWave = pValues[0];
            mSpawnQuantity = new List<int>();
            mData = new List<Vector2>();
            for (int i = 1; i < pValues.Length; i += 2)
            {
                mData.Add(new Vector2(pValues[i], pValues[i + 1]));
                mSpawnQuantity.Add(0);
            }
            return this;
        }

        public static WaveData create(params int[] pValues)
        {
            return new WaveData().init(pValues);
        }

        public void fillEnemies(List<CharacterData> pList, EnemiesGroup pEnemiesGroup)
        {
            for (int i = 0; i < mData.Count; i++)
            {
                int num = (int)mData[i].y;
                // A count of zero or less adds nothing for that entry.
                if (num > 0)
                {
                    for (int j = 0; j < num; j++)
                    {
                        pList.Add(pEnemiesGroup.getUnitById((int)mData[i].x));
                    }
                }
            }
        }

        public void spawn(GameManager pGameManager, List<GameCharacterController> pEnemyList)
        {
            pEnemyList.Clear();
            int num = 0;
            for (int i = 0; i < mSpawnQuantity.Count; i++)
            {
                // Remaining counts are reloaded from mData on every call, so the wave can be
                // spawned again.
                mSpawnQuantity[i] = (int)mData[i].y;
                num += mSpawnQuantity[i];
            }
            if (0 >= num)
            {
                return;
            }
            // Each pass spawns one of every type still pending, so 3 of enemy 10 and 2 of enemy 11
            // spawn in the order 10, 11, 10, 11, 10. Counts go down even when spawnEnemy returns
            // null, so the loop still ends, but pEnemyList may then hold fewer entries.
            do
            {
                num = 0;
                for (int j = 0; j < mSpawnQuantity.Count; j++)
                {
                    int num2 = mSpawnQuantity[j];
                    if (0 < num2)
                    {
                        GameCharacterController gameCharacterController = pGameManager.spawnEnemy((int)mData[j].x);
                        if (gameCharacterController != null)
                        {
                            pEnemyList.Add(gameCharacterController);
                        }
                        num2--;
                        mSpawnQuantity[j] = num2;
                    }
                    num += num2;
                }
            }
            while (0 < num);
        }

        public List<Vector2> getSpawnsData()
        {
            // Returns the internal list itself, so any change a caller makes affects later spawns.
            return mData;
        }
    }
}
