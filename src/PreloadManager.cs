/*
 * Builds the battle's characters ahead of time as coroutines, spreading the work over several
 * frames and reporting progress through a callback, then keeps them disabled in one shared pool.
 * iEPreLoadTroops creates one troop for each non-negative equipped ally id, plus the allied and
 * enemy towers. iEPreloadEnemies creates every enemy listed in the current wave's spawn data. Both
 * add to the same characters list, and getCharacterController later hands out a pooled character
 * by GameObject name, removing it from the pool. A single instance persists across scenes and is
 * reached through instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ralderix;
using UnityEngine;

namespace IdleDefense {

    public class PreloadManager : MonoBehaviour {

        /// <summary>
        /// Set by the first Awake and kept across scene loads; null until a PreloadManager has
        /// woken.
        /// </summary>
        private static PreloadManager mInstance;
        private TowerController AlliesTower;
        private TowerController mEnemyTower;
        private List<GameCharacterController> characters = new List<GameCharacterController>();

        public static PreloadManager instance
        {
            get
            {
                return mInstance;
            }
        }

        /// <summary>
        /// Keeps one manager: the first survives scene changes through DontDestroyOnLoad, and any
        /// later copy destroys its own GameObject.
        /// </summary>
        void Awake() {
            //for singleton
            if (mInstance == null)
            {
                mInstance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (mInstance != this)
            {
                Destroy(gameObject);
            }
        }

        // Use this for initialization
        void Start() {

        }

        /// <summary>
        /// Linear search on the GameObject name. The match is cast to T and removed from the pool,
        /// so it is not returned again unless re-added. Returns null when nothing matches, and the
        /// cast throws InvalidCastException if the named character is not a T.
        /// </summary>
        public T getCharacterController<T>(string pName) where T : GameCharacterController {
            for (int i = 0; i < characters.Count; i++) {
                if (characters[i].name == pName) {
                    T temp = (T)characters[i];
                    characters.Remove(temp);
                    return temp;
                }
            }
            return null;
        }


        /// <summary>
        /// Both towers stay null until iEPreLoadTroops has run past their creation.
        /// </summary>
        public TowerController getTower(bool isAlly) {
            return isAlly ? AlliesTower : mEnemyTower;
        }

        public IEnumerator iEPreLoadTroops(Action<float> pUpdateProgress) {
            GamePlayGroup gamePlayGroup = GameData.getInstance().getGamePlayGroup();

            TroopController characterController;
            // The first pass counts slots with a non-negative id; negative ids are skipped here
            // and in the build loop, so count equals the number of troops built.
            int total = gamePlayGroup.getEquippedAllies().getTotalValues();
            int count = 0;
            for (int i = 0; i < total; i++) {
                int id = gamePlayGroup.getEquippedAllies().getValueAt(i);
                if (id < 0) continue;
                count++;
            }

            int temp = 0;
            for (int i = 0; i < total; i++) {
                int id = gamePlayGroup.getEquippedAllies().getValueAt(i);
                if (id < 0) continue;
                GameCharacterInfo prefab = PrefabCollection.instance.getAlliesPrefab(id);

                characterController = UIHelper.createGameObject(prefab.name, transform).AddComponent<TroopController>();
                // New characters are parked at world position (100, 100) while they are being
                // built.
                characterController.transform.position = Vector2.one * 100;

                yield return null;
                // Each troop reports three steps and the two towers add two more, hence count * 3
                // + 2. With 2 troops the denominator is 8: troop steps report 0/8 through 5/8, and
                // the towers report 7/8 and then 8/8.
                pUpdateProgress(((float)temp++) / (count * 3 + 2));

                //====== TROOP SETTING ==========
                GameCharacterInfo infoView = Instantiate(prefab, characterController.transform);
                // The prefab copy is reset to the controller's origin with no rotation and unit
                // scale, so it lines up with its new parent.
                infoView.transform.localPosition = Vector3.zero;
                infoView.transform.localRotation = Quaternion.Euler(Vector3.zero);
                infoView.transform.localScale = Vector3.one;
                // Allies get their own HP bar tint, and iEPreloadEnemies uses a different hex
                // color for enemies.
                infoView.hpProgress.color = Utils.hexToColor("00ff00");

                yield return null;
                yield return null;
                pUpdateProgress(((float)temp++) / (count * 3 + 2));

                // The character joins the pool only after preCreate and setCharacterType have run
                // on it.
                characterController.preCreate(infoView);
                characterController.setCharacterType(GameCharacterType.ALLIES);
                characters.Add(characterController);

                yield return null;
                pUpdateProgress(((float)temp++) / (count * 3 + 2));
            }
            AlliesTower = UIHelper.instantiate(PrefabCollection.instance.towerPrefab, transform);
            AlliesTower.name = "alliesTower";
            AlliesTower.transform.position = Vector2.one * 100;

            yield return null;
            pUpdateProgress(((float)(count * 3 + 1)) / (count * 3 + 2));

            mEnemyTower = UIHelper.instantiate(PrefabCollection.instance.towerPrefab, transform);
            mEnemyTower.name = "enemyTower";
            mEnemyTower.transform.position = Vector2.one * 100;

            yield return null;
            pUpdateProgress(((float)(count * 3 + 2)) / (count * 3 + 2));

            // Every pooled character is disabled here, including any added by an earlier preload
            // call, so pooled characters start hidden.
            foreach (GameCharacterController c in characters) {
                c.gameObject.SetActive(false);
            }
        }

        public IEnumerator iEPreloadEnemies(Action<float> pUpdateProgress) {
            GameData gameData = GameData.getInstance();

            int currentWave = gameData.getGamePlayGroup().getCurrentWave();
            int currentWorld = LogicGeneral.calcWorldStep(currentWave);
            WaveData waveData = gameData.getEnemyWave(currentWave, true);
            List<Vector2> spawnsData = waveData.getSpawnsData();
            // Each spawn entry stores the enemy id in x and a quantity in y. Both are floats
            // truncated by the int casts, and total is the number of enemies to build.
            int total = 0;
            for (int i = 0; i < spawnsData.Count; i++) {
                total += (int)spawnsData[i].y;
            }
            int count = 0;


            int ENEMIES_EACH_WORLD = 5, TOTAL_ENEMIES = 25;
            for (int i = 0; i < spawnsData.Count; i++) {
                int quantity = (int)spawnsData[i].y;
                int enemyId = (int)spawnsData[i].x;
                //round visual id into image index
                int visualId = (enemyId + currentWorld * ENEMIES_EACH_WORLD) % TOTAL_ENEMIES;
                GameCharacterInfo prefab = PrefabCollection.instance.getEnemyPrefab(visualId);
                for (int j = 0; j < quantity; j++) {
                    EnemyController enemyController = UIHelper
                        .createGameObject(prefab.name, transform).AddComponent<EnemyController>();
                    enemyController.transform.position = Vector2.one * 100;

                    yield return null;
                    // Three reports per enemy over total * 3, so the last one is (3 * total - 1) /
                    // (3 * total). An empty wave never enters the loops, so no division happens.
                    pUpdateProgress(count++ / (total * 3f));

                    //====== TROOP SETTING ==========
                    GameCharacterInfo infoView = Instantiate(prefab, enemyController.transform);
                    infoView.transform.localPosition = Vector3.zero;
                    infoView.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    infoView.transform.localScale = Vector3.one;
                    infoView.hpProgress.color = Utils.hexToColor("ed4032");

                    yield return null;
                    yield return null;
                    pUpdateProgress(count++ / (total * 3f));

                    enemyController.preCreate(infoView);
                    enemyController.setCharacterType(GameCharacterType.ENEMY);
                    characters.Add(enemyController);

                    yield return null;
                    pUpdateProgress(count++ / (total * 3f));
                }
            }


            foreach (GameCharacterController c in characters) {
                c.gameObject.SetActive(false);
            }
        }

    }
}
