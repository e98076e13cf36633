/*
 * Holds a character's inspector-set renderers, collision rectangles and effect positions, and on
 * first init wires up its animation, attack and skill controllers. init runs at most once per
 * instance: it adds an AnimationController, reuses an existing AttackController or adds a
 * BaseAttackController, initialises any SkillController, caches renderers on the view's direct
 * children, derives the collision centre offset, then initialises the animation and attack
 * controllers in that order. setZOrder pushes one sorting order to the health bar sprites, the
 * view and the cached child renderers. The skill aura is created lazily and only for heroes.
 */
using Firebase.Analytics;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class GameCharacterInfo : MonoBehaviour
    {
        [Header("* Health Bar *")]
        public SpriteRenderer hpFrame;
        public SpriteRenderer hpProgress;

        [Header("* Character View *")]
        public MeshRenderer characterView;

        /// <summary>
        /// The x/y corner plus half the width/height gives mCollisionDeviation in init.
        /// </summary>
        [Header("* Collision Info *")]
        public Rect collisionRect;
        public Rect touchRect;
        public Rect visibleRect;
        
        [Header("* Fx Positions*")]
        public Vector3 goldPosition;
        public Vector3 stunPosition;
        public Vector3 poisonPosition;
        public Vector3 burnPosition;

        private AnimationController mAnimationController;
        private AttackController mAttackController;
        private SkillController mSkillController;

        /// <summary>
        /// Centre of collisionRect, e.g. rect x=-1, y=0, w=2, h=3 gives (0, 1.5); stays zero until
        /// init runs.
        /// </summary>
        private Vector2 mCollisionDeviation;

        private bool isInit;

        /// <summary>
        /// Stays null when characterView has no children; holds only direct children that carry a
        /// Renderer.
        /// </summary>
        private List<Renderer> mChildRenders;

        [Header("* Config*")]
        public bool blinkRedOnGetHit = true;

        #region Call back

        public AttackController getAttackController()
        {
            return mAttackController;
        }

        public SkillController getSkillController()
        {
            return mSkillController;
        }

        public Vector2 getCollisionDeviation()
        {
            return mCollisionDeviation;
        }

        public AnimationController getAnimationController()
        {
            return mAnimationController;
        }

        private SkillAura mSkillAura;

        /// <summary>
        /// Instantiates the aura once under this transform and hides it; for non-hero types this
        /// returns the existing aura, which may be null.
        /// </summary>
        public SkillAura activeSkillAura(GameCharacterType pChacterType)
        {
            if (mSkillAura == null && pChacterType == GameCharacterType.Hero)
            {
                mSkillAura = ralderix.UIHelper.instantiate(GameManager.instance.poolsManager.prefabCollection.skillAura, transform);
                ralderix.UIHelper.setVisible(mSkillAura, false);
            }
            return mSkillAura;
        }

        public SkillAura getSkillAura()
        {
            return mSkillAura;
        }

        #endregion

        /// <summary>
        /// The health bar sprites are optional, but characterView must be assigned; child renderers
        /// are updated only if init found any.
        /// </summary>
        public void setZOrder(int pZOrder)
        {
            if (hpFrame)
            {
                hpFrame.sortingOrder = pZOrder;
            }
            if (hpProgress)
            {
                hpProgress.sortingOrder = pZOrder;
            }
            characterView.sortingOrder = pZOrder;
            if (mChildRenders != null)
            {
                int childCount = mChildRenders.Count;
                for (int i = 0; i < childCount; i++)
                {
                    mChildRenders[i].sortingOrder = pZOrder;
                }
            }
        }

        public void init(GameManager pGameManager)
        {
            // Guard keeps repeated calls from adding a second AnimationController or re-running
            // controller init.
            if (isInit)
            {
                return;
            }
            isInit = true;

            // Always added rather than looked up, unlike the attack and skill controllers.
            mAnimationController = gameObject.AddComponent<AnimationController>();
            mAttackController = GetComponent<AttackController>();
            if (mAttackController == null)
            {
                mAttackController = gameObject.AddComponent<BaseAttackController>();
            }

            mSkillController = GetComponent<SkillController>();
            if(mSkillController != null)
            {
                mSkillController.init(pGameManager, mAnimationController);
                // Passes whatever aura exists now, so an aura first created by activeSkillAura
                // after init does not reach the skill controller here.
                mSkillController.setSkillAura(mSkillAura);
            }

            int childCount = characterView.transform.childCount;
            if (childCount > 0)
            {
                mChildRenders = new List<Renderer>();
                for (int i = 0; i < childCount; i++)
                {
                    Renderer childRender = characterView.transform.GetChild(i).GetComponent<Renderer>();
                    if (childRender != null)
                    {
                        mChildRenders.Add(childRender);
                    }
                }
            }

            mCollisionDeviation = new Vector2(collisionRect.width * 0.5f + collisionRect.x, collisionRect.height * 0.5f + collisionRect.y);

            // The animation controller is given the view's Spine skeleton before the attack
            // controller, which receives it, is initialised.
            mAnimationController.init(characterView.GetComponent<SkeletonAnimation>());

            mAttackController.init(pGameManager, mAnimationController);
        }
    }
}
