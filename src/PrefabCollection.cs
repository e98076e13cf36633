using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    /// <summary>
    /// The <c>PrefabCollection</c> contains a list of all prefab in the game.
    /// </summary>
    [CreateAssetMenu (menuName = "Idle Defense/Create Prefabs Collection")]
    public class PrefabCollection : ScriptableObject
    {
        /// <summary>
        /// The prefab collection instance.
        /// </summary>
        private static PrefabCollection mInstance;

        /// <summary>
        /// The enemies prefab.
        /// </summary>
        public List<GameCharacterInfo> enemies;

        /// <summary>
        /// The allies prefab.
        /// </summary>
        public List<GameCharacterInfo> allies;

        /// <summary>
        /// Indexed by ally id through getAlliesAvatarUIPrefab.
        /// </summary>
        public List<Transform> alliesAvatarUI;

        /// <summary>
        /// Each entry gets a transform pool under battleView at pool creation.
        /// </summary>
        public List<Transform> oneTimeFx;

        /// <summary>
        /// The effect text.
        /// </summary>
        public List<Text> effectTexts;

        /// <summary>
        /// Read by index: entry 0 is the healing effect and entry 2 the attack effect.
        /// </summary>
        public List<ParticleSystem> buffFxPs;

        /// <summary>
        /// Read by index: entry 0 burn, 1 poison, 2 stun. Each also gets a transform pool.
        /// </summary>
        public List<Transform> commonFx;

        /// <summary>
        /// The dummy pig.
        /// </summary>
        public GameCharacterInfo dummyPig;

        /// <summary>
        /// The upgrade allies effect.
        /// </summary>
        public ParticleSystem upgradeAlliesEffect;

        /// <summary>
        /// The bounty gold.
        /// </summary>
        public A11Gold bountyGold;

        public A11Gold a11PickUpGold;

        /// <summary>
        /// Shown with sorting order 10000, above the boss warning's 9999.
        /// </summary>
        public Transform fxSpeedUp;

        public Spine.Unity.SkeletonAnimation fxBossComing;

        public TowerController towerPrefab;

        public List<BackgroundController> backgrounds;

        public List<BackgroundController> bossbackgrounds;

        /// <summary>
        /// Boss pools follow this order, so a boss id is its index here.
        /// </summary>
        public List<GameCharacterInfo> eBoss;

        public Material fillableWhiteMat;

        public SkillAura skillAura;

        public List<IntroCinematic> introsCinematic;

        public List<IntroCinematic> bossIntrosCinematic;



        /// <summary>
        /// Gets the prefab collection instance, loading it on first use.
        /// </summary>
        public static PrefabCollection instance
        {
            // The asset must exist at Resources/Collections/PrefabsCollection; otherwise this
            // stays null and is loaded again on each access.
            get
            {
                if (mInstance == null)
                {
                    mInstance = Resources.Load<PrefabCollection>("Collections/PrefabsCollection");
                }
                return mInstance;
            }
        }


        /// <summary>
        /// Gets the enemy prefab.
        /// </summary>
        /// <returns>The enemy prefab.</returns>
        /// <param name="pId">Game Character type.</param>
        public GameCharacterInfo getEnemyPrefab(int pId)
        {
            // Throws for an id outside the list; enemy pool ids match this order.
            return this.enemies[pId];
        }

        /// <summary>
        /// Gets the allies prefab.
        /// </summary>
        /// <returns>The allies prefab.</returns>
        /// <param name="pId">Game Character type.</param>
        public GameCharacterInfo getAlliesPrefab(int pId)
        {
            // Throws for an id outside the list; troop pool ids match this order.
            return this.allies[pId];
        }

        public Transform getAlliesAvatarUIPrefab(int pId)
        {
            return this.alliesAvatarUI[pId];
        }

        public int getTotalAlliesAvatarUIPrefab()
        {
            return this.alliesAvatarUI.Count;
        }

        public GameCharacterInfo getDummyPigPrefab()
        {
            return this.dummyPig;
        }

        public int getTotalAlliesPrefab()
        {
            return this.allies.Count;
        }

        public int getTotalEnemyPrefab()
        {
            return this.enemies.Count;
        }

        public List<Text> getEffectTexts()
        {
            return effectTexts;
        }

        public IntroCinematic getIntro(int pIndex, bool pBossMode)
        {
            if (!pBossMode)
            {
                // Out-of-range indices, negative included, give null rather than throwing.
                if (pIndex < 0 || pIndex >= introsCinematic.Count)
                    return null;
                return introsCinematic[pIndex];
            }
            else
            {
                if (pIndex < 0 || pIndex >= bossIntrosCinematic.Count)
                    return null;
                return bossIntrosCinematic[pIndex];
            }
        }
    }
}
