/*
 * Holds the reusable objects of a battle: character pools for enemies, bosses, troops and extra
 * characters, a dummy-pig pool, Transform pools keyed by prefab name, projectile pools, and two
 * lists of effects keyed by name. createPools must run first, because it builds the collections
 * that the obtain, free and update methods read. Character pools report each obtain and free
 * through listeners that add to or remove from the alive-enemy and alive-troop lists, and each
 * removal is passed on to the GameManager. onManagedUpdate then drops dead characters every tick,
 * finds the troop furthest along x and sorts enemies by y. freeAll stops pending coroutines and
 * returns pooled transforms, projectiles and characters to their pools.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class PoolsManager : MonoBehaviour
    {
        /// <summary>
        /// battleView is the parent for characters, Transform pools and the on-screen effects;
        /// effectView is the fallback parent for the first obtainFX copy and the parent passed when
        /// obtaining hit effects.
        /// </summary>
        public Transform battleView, effectView;
        public PrefabCollection prefabCollection;
        private Dictionary<string, Pool<Transform>> mTransformPoolList;
        private List<Pool<ProjectileBulletController>> mProjectileBulletControllerPoolList;
        /// <summary>
        /// Pool i in mEnemyPools and mTroopPools serves entry i of the matching prefab list,
        /// because createPools appends them in list order; mOtherCharacterPools receives pools from
        /// createCharacterPool calls that pass no list.
        /// </summary>
        private List<Pool<GameCharacterController>> mEnemyPools, mEnemyBossPools, mTroopPools, mOtherCharacterPools;
        private Pool<GameCharacterInfo> mDummyPigPools;
        private GameManager mGameManager;
        /// <summary>
        /// Filled by the obtain listeners and emptied by the free listeners, by dead-character
        /// pruning in onManagedUpdate, and by freeAllAllies or freeAllEnemies.
        /// </summary>
        private List<GameCharacterController> mAliveEnemies, mAliveTroops;
        /// <summary>
        /// Each list starts with one inactive template copy, and an entry is handed out again
        /// whenever its enabled flag is false.
        /// </summary>
        private Dictionary<string, List<ParticleSpineFX>> mFXPool = new Dictionary<string, List<ParticleSpineFX>>();
        private Dictionary<string, List<OneTimeFxController>> onTimeFXPools = new Dictionary<string, List<OneTimeFxController>>();
        /// <summary>
        /// Recomputed on every onManagedUpdate; stays null when no living troop qualifies.
        /// </summary>
        private GameCharacterController mFarestAllies;
        private Transform mSpeedUpFx;
        private Spine.Unity.SkeletonAnimation mFxBossComing;
        /// <summary>
        /// True while iEShowBossWarning is running, so showBossWarning never starts a second
        /// tracking coroutine.
        /// </summary>
        private bool hasBossWarning;

        /// <summary>
        /// All alives enemies in battle are organized in right order from lowest to highest y position.
        /// </summary>
        /// <returns>List of alives enemies.</returns>
        public List<GameCharacterController> getAliveEnemies()
        {
            // The order holds only after onManagedUpdate has sorted the list; enemies obtained
            // since then are appended at the end.
            return mAliveEnemies;
        }

        public List<GameCharacterController> getAliveTroops()
        {
            return mAliveTroops;
        }

        private int getTotalEnemiesAlives()
        {
            return mAliveEnemies.Count;
        }

        private int getTotalTroopsAlives()
        {
            return mAliveTroops.Count;
        }

        public GameCharacterInfo getDummyPigPrefab()
        {
            return this.prefabCollection.dummyPig;
        }

        public GameCharacterController getFarestAllies()
        {
            return mFarestAllies;
        }

        public Transform getBurnFx()
        {
            // These getters depend on the order of commonFx in the asset: burn, poison and stun
            // read indices 0, 1 and 2.
            return prefabCollection.commonFx[0];
        }

        public Transform getPoisonFx()
        {
            return prefabCollection.commonFx[1];
        }

        public Transform getStunFx()
        {
            return prefabCollection.commonFx[2];
        }

        public Transform getHealingFxPrefab()
        {
            return prefabCollection.buffFxPs[0].transform;
        }

        public Transform getAtkFxPrefab()
        {
            return prefabCollection.buffFxPs[2].transform;
        }

        private Transform getSpeedUpFX()
        {
            // Created on first use and hidden at once; sortingOrder 10000 draws it above the boss
            // warning at 9999.
            if (mSpeedUpFx == null)
            {
                mSpeedUpFx = UIHelper.instantiate(prefabCollection.fxSpeedUp, battleView);
                mSpeedUpFx.GetComponent<Renderer>().sortingOrder = 10000;
                UIHelper.setVisible(mSpeedUpFx, false);
            }
            return mSpeedUpFx;
        }

        private Spine.Unity.SkeletonAnimation getBossCommingFX()
        {
            if (mFxBossComing == null)
            {
                mFxBossComing = UIHelper.instantiate(prefabCollection.fxBossComing, battleView);
                mFxBossComing.GetComponent<Renderer>().sortingOrder = 9999;
                UIHelper.setVisible(mFxBossComing, false);
            }
            return mFxBossComing;
        }


        private void OnDisable()
        {
            // Puts Time.timeScale back to 1 whenever this component is disabled, so a changed game
            // speed does not carry over.
            Time.timeScale = 1f;
        }

        public void createPools(GameManager pGameMaanger)
        {
            this.mGameManager = pGameMaanger;
            // Fresh collections are built on every call, so calling createPools again drops the
            // references to earlier pools without freeing them.
            mTransformPoolList = new Dictionary<string, Pool<Transform>>();
            mProjectileBulletControllerPoolList = new List<Pool<ProjectileBulletController>>();
            mAliveEnemies = new List<GameCharacterController>();
            mAliveTroops = new List<GameCharacterController>();

            // Create enemies pools.
            mEnemyPools = new List<Pool<GameCharacterController>>();
            // Pool i is built from enemies[i], so obtainEnemy(i) spawns that prefab.
            for (int i = 0; i < prefabCollection.getTotalEnemyPrefab(); i++)
                createCharacterPool<EnemyController>(prefabCollection.getEnemyPrefab(i), GameCharacterType.ENEMY, addEnemyToList, removeEnemyFromList, mEnemyPools);

            mEnemyBossPools = new List<Pool<GameCharacterController>>();
            // Bosses use the ENEMY type and the same list callbacks, so they join mAliveEnemies
            // and are pruned and sorted like regular enemies.
            for (int b = 0; b < prefabCollection.eBoss.Count; b++)
                createCharacterPool<BigBossController>(prefabCollection.eBoss[b], GameCharacterType.ENEMY, addEnemyToList, removeEnemyFromList, mEnemyBossPools);

            // Create allies pools.
            mTroopPools = new List<Pool<GameCharacterController>>();
            for (int i = 0; i < this.prefabCollection.getTotalAlliesPrefab(); i++)
                createCharacterPool<TroopController>(this.prefabCollection.getAlliesPrefab(i), GameCharacterType.ALLIES, addAlliesToList, removeAlliesFromList, mTroopPools);

            // Create other character pools.
            this.mOtherCharacterPools = new List<Pool<GameCharacterController>>();
            Action<Pool<GameCharacterInfo>, GameCharacterInfo> onObtainListenerDummyCharacter = (pPool, item) =>
            {
                item.gameObject.SetActive(true);
            };
            Action<Pool<GameCharacterInfo>, GameCharacterInfo> onFreeListenerDummyCharacter = (pPool, item) =>
            {
                item.gameObject.SetActive(false);
            };
            // Dummy pigs are created with no parent and only switched active or inactive by their
            // listeners, so they never enter the alive lists.
            this.mDummyPigPools = Pool<GameCharacterInfo>.create((pPool) => { return PoolsManager.createCharacterView(this.getDummyPigPrefab(), null); });
            this.mDummyPigPools.setOnObtainListener(onObtainListenerDummyCharacter).setOnFreeListener(onFreeListenerDummyCharacter);
            // Transform pools are keyed by name, so a prefab name that appears twice across these
            // lists reuses the first pool created for it.
            foreach (Transform transform in prefabCollection.oneTimeFx)
            {
                createTransformPool(transform, this.battleView);
            }
            foreach (Transform transform in prefabCollection.commonFx)
            {
                createTransformPool(transform, this.battleView);
            }
            createTransformPool(prefabCollection.bountyGold, battleView);
            createTransformPool(prefabCollection.a11PickUpGold, battleView);
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            mFarestAllies = null;
            // Walks backwards so that removing the current troop does not shift troops still to be
            // visited.
            for (int i = mAliveTroops.Count - 1; i >= 0; i--)
            {
                GameCharacterController troop = mAliveTroops[i];
                if (troop.getCharacterState().isDead())
                {
                    removeAlliesFromList(troop);
                    continue;
                }
                else if (!(mFarestAllies == null || (mFarestAllies.transform.position.x < troop.transform.position.x)))
                    continue;
                else if (troop is A1Rabbit)
                    continue;
                mFarestAllies = troop;
            }
            for (int i = mAliveEnemies.Count - 1; i >= 0; i--)
            {
                GameCharacterController enemy = mAliveEnemies[i];
                if (enemy.getCharacterState().isDead())
                    removeEnemyFromList(enemy);
            }
            // Ascending y: enemies at y 3, -1, 2 end up ordered -1, 2, 3.
            mAliveEnemies.Sort(sortEnemy);
        }

        private int sortEnemy(GameCharacterController pE1, GameCharacterController pE2)
        {
            return pE1.transform.position.y.CompareTo(pE2.transform.position.y);
        }

        private void addAlliesToList(GameCharacterController pAllies)
        {
            mAliveTroops.Add(pAllies);
        }

        private void removeAlliesFromList(GameCharacterController pAllies)
        {
            // Remove returns false when the troop is absent, so the GameManager is told once even
            // if both the free listener and dead pruning try to remove the same troop.
            if (mAliveTroops.Remove(pAllies))
            {
                mGameManager.onAlliesRemovedFromList(pAllies);
            }
        }

        private void addEnemyToList(GameCharacterController pEnemy)
        {
            mAliveEnemies.Add(pEnemy);
        }

        private void removeEnemyFromList(GameCharacterController pEnemy)
        {
            if (mAliveEnemies.Remove(pEnemy))
            {
                mGameManager.onEnemyRemovedFromList(pEnemy);
            }
        }

        public GameCharacterController obtainAllies(int pId)
        {
            // pId is an index into the allies prefab list; an out-of-range id makes the List
            // indexer throw ArgumentOutOfRangeException.
            return mTroopPools[pId].obtain();
        }

        public GameCharacterController obtainEnemy(int pId)
        {
            return mEnemyPools[pId].obtain();
        }

        public GameCharacterController obtainBossEnemy(int pId)
        {
            return mEnemyBossPools[pId].obtain();
        }

        public void freeAllAllies()
        {
            for (int i = 0; (i < mTroopPools.Count); i++)
            {
                mTroopPools[i].freeAll();
            }
            // Clear empties the list directly, without the onAlliesRemovedFromList notification
            // that removeAlliesFromList sends.
            mAliveTroops.Clear();
        }

        public void freeAllEnemies()
        {
            for (int i = 0; (i < mEnemyPools.Count); i++)
            {
                mEnemyPools[i].freeAll();
            }
            for (int i = 0; (i < mEnemyBossPools.Count); i++)
            {
                mEnemyBossPools[i].freeAll();
            }
            mAliveEnemies.Clear();
        }

        public void freeAll()
        {
            // Stops delayed frees and deactivations started by freeTransform, as well as the
            // boss-warning tracking, before the pools are emptied.
            StopAllCoroutines();
            foreach (var t in mTransformPoolList)
            {
                t.Value.freeAll();
            }
            foreach (var t in mProjectileBulletControllerPoolList)
            {
                t.freeAll();
            }
            freeAllAllies();
            freeAllEnemies();
            for (int i = 0; (i < mOtherCharacterPools.Count); i++)
            {
                mOtherCharacterPools[i].freeAll();
            }
            mDummyPigPools.freeAll();
        }

        public Pool<ProjectileBulletController> createProjectileBulletPool(ProjectileBulletController pPrefab, Transform pParent)
        {
            Pool<ProjectileBulletController> pool = ProjectileBulletController.createPool(pPrefab, pParent);
            mProjectileBulletControllerPoolList.Add(pool);
            return pool;
        }

        public Pool<Transform> createTransformPool<T>(T pPrefab, Transform pParent) where T : Component
        {
            Pool<Transform> pool = null;
            // TryGetValue leaves pool null when no pool has this name yet.
            mTransformPoolList.TryGetValue(pPrefab.name, out pool);
            if (pool == null)
            {
                pool = createTransformPoolHelper(pPrefab, pParent);
                // Keyed only by name, so a later call with the same name returns the existing pool
                // and its pParent is ignored.
                mTransformPoolList.Add(pPrefab.name, pool);
            }
            return pool;
        }

        public void freeTransform<T>(T pTransform, float pDelay) where T : Component
        {
            bool hadFree = false;
            // Searches the alive list of every Transform pool in turn and frees from the first
            // pool that holds the object, now or after pDelay seconds.
            foreach (var t in mTransformPoolList)
            {
                if (t.Value.getAlives().Contains(pTransform.transform))
                {
                    hadFree = true;
                    if (pDelay <= 0)
                    {
                        t.Value.free(pTransform.transform);
                    }
                    else
                    {
                        StartCoroutine(freeTransformHelper(pTransform.transform, pDelay, t.Value));
                    }
                    break;
                }
            }
            // An object that belongs to no Transform pool is only deactivated, at once or after
            // the delay.
            if (!hadFree)
            {
                if (pDelay > 0)
                {
                    StartCoroutine(iEDeactiveObject(pTransform.gameObject, pDelay));
                }
                else
                {
                    pTransform.gameObject.SetActive(false);
                }
            }
        }

        private IEnumerator freeTransformHelper<T>(T pTransform, float pDelay, Pool<T> pPool) where T : Component
        {
            yield return new WaitForSeconds(pDelay);
            pPool.free(pTransform);
        }

        public GameCharacterInfo spawnDummyPig()
        {
            return mDummyPigPools.obtain();
        }

        public void freeDummyPig(GameCharacterInfo pCharacter)
        {
            mDummyPigPools.free(pCharacter);
        }

        public static string formatName<T>(Component pPrefab, Pool<T> pPool) where T : Component
        {
            // The suffix is the alive count plus getCacheTotal: with 2 alive and 1 cached, a new
            // instance is named "Prefab_3".
            return string.Format("{0}_{1}", pPrefab.name, (pPool.getAlives().Count + pPool.getCacheTotal()).ToString());
        }

        private T createCharacter<T>(GameCharacterInfo pPrefab, Pool<GameCharacterController> pPool, GameCharacterType pCharacterType) where T : GameCharacterController
        {
            T character = null;
            // A preloaded controller with this prefab name is reused instead of building a new
            // object.
            T cachedController = PreloadManager.instance.getCharacterController<T>(pPrefab.name);
            if (cachedController == null)
            {
                // A new GameObject named by formatName gets component T, and the prefab view is
                // instantiated as its child.
                character = UIHelper.createGameObject(formatName(pPrefab, pPool), battleView).AddComponent<T>();
                var characterInfo = createCharacterView(pPrefab, character.transform);
                character.onCreate(this.mGameManager, characterInfo);
                character.setCharacterType(pCharacterType);
            }
            else
            {
                character = cachedController;
                // The preloaded controller is reinitialised with its default info and moved under
                // battleView; setCharacterType is not called in this branch.
                character.onCreate(this.mGameManager, character.getDefaultCharacterInfo());
                character.transform.SetParent(battleView);
            }
            return character;
        }

        public Pool<GameCharacterController> createCharacterPool<T>(GameCharacterInfo pPrefab, GameCharacterType pCharacterType, Action<GameCharacterController> pObtainAction, Action<GameCharacterController> pFreeAction, List<Pool<GameCharacterController>> pPoolList = null) where T : GameCharacterController
        {
            // Each listener runs the list action first, then the character's own onItemObtain or
            // onItemFree hook.
            Action<Pool<GameCharacterController>, GameCharacterController> onObtainListenerCharacterController = (pPool, pCharacter) =>
            {
                if (pObtainAction != null)
                    pObtainAction(pCharacter);
                pCharacter.onItemObtain();
            };
            Action<Pool<GameCharacterController>, GameCharacterController> onFreeListenerCharacterController = (pPool, pCharacter) =>
            {
                if (pFreeAction != null)
                    pFreeAction(pCharacter);
                pCharacter.onItemFree();
            };
            Pool<GameCharacterController> pool = Pool<GameCharacterController>.create((pPool) =>
            {
                // setPool links the character to the pool that built it; the call returns the
                // character, so it can be returned from the factory.
                return createCharacter<T>(pPrefab, pPool, pCharacterType).setPool(pPool);
            });
            pool.setOnObtainListener(onObtainListenerCharacterController).setOnFreeListener(onFreeListenerCharacterController);
            // A null list means the pool goes into mOtherCharacterPools.
            if (pPoolList == null)
            {
                pPoolList = mOtherCharacterPools;
            }
            pPoolList.Add(pool);
            return pool;
        }

        public static GameCharacterInfo createCharacterView(GameCharacterInfo pPrefab, Transform pParent)
        {
            return UIHelper.instantiate(pPrefab, pPrefab.name, pParent);
        }

        public ParticleSpineFX obtainFX(Transform pPrefab, Transform pParent)
        {
            string pfxName = pPrefab.name;
            List<ParticleSpineFX> pFXList = null;

            if (mFXPool.ContainsKey(pfxName))
            {
                pFXList = mFXPool[pfxName];
            }
            else
            {
                // The effectView fallback applies only when the list for this name is first
                // created; later clones use pParent as given.
                if (pParent == null)
                    pParent = this.effectView;
                mFXPool.Add(pfxName, new List<ParticleSpineFX>());
                // The first request for a name instantiates one inactive copy, which also serves
                // as the template for later clones.
                GameObject go = UnityEngine.Object.Instantiate(pPrefab.gameObject, pParent);
                go.SetActive(false);
                mFXPool[pfxName].Add(new ParticleSpineFX(go));
                pFXList = mFXPool[pfxName];
            }

            int fxCount = pFXList.Count;
            // Returns the first entry that is not enabled; it is not activated here, so the caller
            // must turn it on.
            for (int i = 0; (i < fxCount); i++)
            {
                ParticleSpineFX pFX = pFXList[i];
                if (!pFX.enabled)
                {
                    return pFX;
                }
            }
            // When every entry is busy, the first entry's container is cloned, placed at local
            // origin with unit scale, and added to the list.
            GameObject container = GameObject.Instantiate(pFXList[0].container);
            container.transform.SetParent(pParent);
            container.transform.localPosition = Vector3.zero;
            container.transform.localScale = Vector3.one;
            ParticleSpineFX pFINew = new ParticleSpineFX(container);
            mFXPool[pfxName].Add(pFINew);
            return pFINew;
        }

        private IEnumerator iEDeactiveObject(GameObject obj, float duration)
        {
            yield return new WaitForSeconds(duration);
            obj.SetActive(false);
        }

        /// <summary>
        /// Creates the transform pool helper.
        /// </summary>
        /// <returns>The transform pool helper.</returns>
        /// <param name="pPrefab"> A prefab object</param> 
        /// <param name="pParent">Container</param> 
        public static Pool<Transform> createTransformPoolHelper<T>(T pPrefab, Transform pParent) where T : Component
        {
            Action<Pool<Transform>, Transform> onObtainListenerBulletHitGround = (pPool, pBullet) =>
            {
                pBullet.gameObject.SetActive(true);
            };
            Action<Pool<Transform>, Transform> onFreeListenerBulletHitGround = (pPool, pBullet) =>
            {
                pBullet.gameObject.SetActive(false);
            };
            // Each instance is named by formatName and parented under pParent; the listeners
            // switch it on when obtained and off when freed.
            Pool<Transform> pool = Pool<Transform>.create((pPool) => { return UIHelper.instantiate(pPrefab.transform, formatName(pPrefab, pPool), pParent); });
            pool.setOnObtainListener(onObtainListenerBulletHitGround).setOnFreeListener(onFreeListenerBulletHitGround);
            return pool;
        }

        public OneTimeFxController obtainHitFx(Transform pPrefab)
        {
            // Returns null while any menu panel is active, so callers must handle a null effect.
            if (MenuScene.instance.isThereAnyPanelActive())
                return null;
            string name = pPrefab.name;
            List<OneTimeFxController> pFXList = null;

            if (onTimeFXPools.ContainsKey(name))
            {
                pFXList = onTimeFXPools[name];
            }
            else
            {
                onTimeFXPools.Add(name, new List<OneTimeFxController>());
                // The first copy for a name is made under this manager's transform, inactive, and
                // is given a OneTimeFxController if it lacks one.
                GameObject go = UnityEngine.Object.Instantiate(pPrefab.gameObject, transform);
                go.SetActive(false);
                go.name = name;
                OneTimeFxController oneTimeFX = go.GetComponent<OneTimeFxController>();
                if (oneTimeFX == null)
                {
                    oneTimeFX = go.AddComponent<OneTimeFxController>();
                }
                onTimeFXPools[name].Add(oneTimeFX);
                pFXList = onTimeFXPools[name];
            }
            // The instance comes from the list's obtain call with effectView and the name, then is
            // initialised and switched on.
            var instance = pFXList.obtain(effectView, name);
            instance.init();
            instance.SetActive(true);
            return instance;
        }

        public void showBossWarning()
        {
            var fx = getBossCommingFX();
            fx.SetActive(true);
            // Plays "animation" once without looping; the completion callback hides the effect,
            // which also ends the tracking loop below.
            fx.playFromStart("animation", false, null, trackEntry => { fx.SetActive(false); });
            // Only one tracking coroutine runs at a time; a repeated warning restarts the
            // animation and reuses the running coroutine.
            if (!hasBossWarning)
                StartCoroutine(iEShowBossWarning());
        }

        private IEnumerator iEShowBossWarning()
        {
            hasBossWarning = true;
            var fx = getBossCommingFX();
            // Each frame, while the effect is active, it follows the camera's x and y, with z set
            // to 0.
            while (fx.gameObject.activeSelf)
            {
                var pCamPosition = mGameManager.cameraFollower.viewCamera.transform.position;
                fx.transform.position = new Vector3(pCamPosition.x, pCamPosition.y);
                yield return null;
            }
            // Cleared when the effect hides, so the next warning can start tracking again.
            hasBossWarning = false;
        }

        public void updateOnScreenFx(bool pSpeedUp, Vector3 pCamPosition)
        {
            // While speeding up, the effect is shown and moved to the camera's x and y each call;
            // otherwise it is hidden, and getSpeedUpFX creates it first if needed.
            if (pSpeedUp)
            {
                var fxSpeedUp = getSpeedUpFX();
                fxSpeedUp.SetActive(pSpeedUp);
                fxSpeedUp.transform.position = new Vector3(pCamPosition.x, pCamPosition.y);
            }
            else
                getSpeedUpFX().SetActive(false);
        }
    }
}
