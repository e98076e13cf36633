/*
 * A dropped pickup whose visual is one of four animators chosen by an integer type, and whose
 * motion comes from a CustomPhysic component. initialize must run first because it binds the
 * value, physics, camera and event handlers that the drop and throw methods use. Those methods
 * place the item, hand a bounce setup to CustomPhysic.Release and set a sort order. Landing plays
 * a sound, a random timer flags the item for auto collection, and leaving the camera after landing
 * collects it at once, crediting gold or gem through GameData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    [RequireComponent(typeof(CustomPhysic))]
    public class DropoutItem : MonoBehaviour
    {
        /// <summary>
        /// Bounds in seconds for the auto-collection wait; iEWaitForCollect picks a value between
        /// them and divides it by the game speed.
        /// </summary>
        public const float MIN_WAIT_FOR_COLLECTING_TIME = 5;
        public const float MAX_WAIT_FOR_COLLECTING_TIME = 8;

        [SerializeField] private Animator mSpinGoldCoin;
        [SerializeField] private Animator mSpinGem;
        [SerializeField] private Animator mHolyWater;
        [SerializeField] private Animator mSpinEmeral;
        [SerializeField] private List<Renderer> mRenderers;
        [SerializeField] private List<CheckVisible> mItemDisplay;

        private CustomPhysic mPhysic;

        private CameraFollower mCamera;

        /// <summary>
        /// Amount credited by onCollected; it is set to null once credited or when deactive runs,
        /// so a second collection adds nothing.
        /// </summary>
        private BigNumberAlpha mValue;
        private int mItemType;

        internal bool collected { get; private set; }
        internal bool autoCollectNow { get; private set; }
        internal bool manually = false;


        private Coroutine mWaitForCollection;

        private bool mHitGround;

        private void Start()
        {
        }

        private void OnDisable()
        {
            // With -1, getItemType reports no type and onHitGround's switch matches nothing until
            // initialize assigns a new one.
            mItemType = -1;
            // Removing a handler that was never added is harmless in C#, so every display is
            // unsubscribed even if initialize skipped it while it was inactive.
            foreach (CheckVisible display in mItemDisplay)
            {
                display.onBeCameInVisible -= onBeCameInVisible;
            }
            setOrder(0);
            manually = false;
        }

        private void OnDestroy()
        {
            if (mPhysic != null)
            {
                mPhysic.onHitGround -= onHitGround;
            }
        }

        private void OnEnable()
        {
            autoCollectNow = false;
            // Deactivating the GameObject stops its coroutines, so every re-enable clears
            // autoCollectNow and starts a fresh collection timer.
            mWaitForCollection = StartCoroutine(iEWaitForCollect());
            mSpinGoldCoin.Rebind();
            mSpinGem.Rebind();
            mHolyWater.Rebind();
        }

        internal void initialize(BigNumberAlpha pValue, int pCurrencyType)
        {
            mValue = pValue;
            mPhysic = GetComponent<CustomPhysic>();
            mCamera = FindObjectOfType<CameraFollower>();
            mItemType = pCurrencyType;
            // All four visuals are hidden first; only the one matching the type is shown, and
            // types outside 0, 1, 2 and 4 stay invisible.
            mSpinGem.SetActive(false);
            mSpinGoldCoin.SetActive(false);
            mHolyWater.SetActive(false);
            mSpinEmeral.SetActive(false);
            switch (mItemType)
            {
                case 0:
                    mSpinGoldCoin.SetActive(true);
                    mSpinGoldCoin.speed = Random.Range(0.9f, 1.15f);
                    mPhysic.enableRotation = false;
                    break;
                case 1:
                    mSpinGem.SetActive(true);
                    mSpinGem.speed = Random.Range(0.9f, 1.15f);
                    mPhysic.enableRotation = false;
                    break;
                case 2:
                    mHolyWater.SetActive(true);
                    mHolyWater.SetInteger("state", 0);
                    mPhysic.enableRotation = false;
                    break;
                case 4://emeral
                    mSpinEmeral.SetActive(true);
                    mSpinEmeral.speed = Random.Range(0.9f, 1.15f);
                    mPhysic.enableRotation = false;
                    break;
            }
            // onHitGround unsubscribes itself on the first landing, so only a landing after an
            // initialize call plays a sound or switches the holy-water state.
            mPhysic.onHitGround += onHitGround;
            foreach (CheckVisible display in mItemDisplay)
            {
                if (display.isActiveAndEnabled)
                    display.onBeCameInVisible += onBeCameInVisible;
            }
        }

        internal void DropRandomlyInCamera(float fromHeight)
        {
            mHitGround = false;
            collected = false;
            gameObject.SetActive(true);
            // The spawn x is kept 4 units inside each camera edge: with camera x 10 and width 20,
            // x is drawn from 4 to 16.
            int edge = 4;
            float randomHeight = Random.Range(-2.5f, 2.5f);
            Vector2 camSize = mCamera.getSize();
            Vector3 camPos = mCamera.viewCamera.transform.position;
            float minX = camPos.x - camSize.x / 2;
            minX += edge;
            float maxX = camPos.x + camSize.x / 2;
            maxX -= edge;
            Vector2 pos = new Vector2(Random.Range(minX, maxX),
                camPos.y + randomHeight + fromHeight);
            transform.position = pos;
            transform.localScale = Vector3.one;
            Vector2 speed = new Vector2(Random.Range(-4f, 4f), -12);
            float radiusCollision = Random.Range(0f, 0.5f);
            float dropElasticity = 0.65f;
            // Random.Range on ints excludes the upper bound, so numberOfHit is 3 or 4.
            int numberOfHit = Random.Range(3, 5);
            float scaleWidthOnHit = 1f;
            Vector2 gravity = new Vector2(0f, -10f);
            // Type 2, shown by mHolyWater, bounces with more elasticity and always takes 7 hits.
            if (mItemType == 2)
            {
                dropElasticity = 0.9f;
                numberOfHit = 7;
            }
            mPhysic.absoluteFiction = true;
            mPhysic.enabled = true;
            mPhysic.Release(speed, fromHeight, numberOfHit, dropElasticity, radiusCollision, scaleWidthOnHit, gravity);
            // The sort order is the negated ground line in thousandths: y minus fromHeight of
            // 1.2345 gives floor(1234.5) = 1234 and order -1234, so items lower on screen draw
            // above higher ones.
            setOrder(-Mathf.FloorToInt((transform.position.y - fromHeight) * 1000));
        }

        internal void thowItem(Vector3 pFromPoint, Vector2 pSpeed)
        {
            mHitGround = false;
            collected = false;
            transform.position = pFromPoint;
            // This random offset is passed to Release as the start height and subtracted from the
            // launch y for the sort order, so items thrown from one point differ in depth.
            float offsetSpwanZ = Random.Range(-1f, 1f);

            float dropElasticity = 0.65f;
            int numberOfHit = Random.Range(3, 5);
            float scaleWidthOnHit = 1f;
            Vector2 gravity = new Vector2(0f, -10f);
            mPhysic.absoluteFiction = true;
            mPhysic.enabled = true;
            mPhysic.Release(pSpeed, offsetSpwanZ, numberOfHit, dropElasticity, 0, scaleWidthOnHit, gravity);
            setOrder(-Mathf.FloorToInt((pFromPoint.y - offsetSpwanZ) * 1000));
        }

        internal void throwItem2(Vector3 pFromPoint, Vector2 pSpeed)
        {
            mHitGround = false;
            collected = false;
            transform.position = pFromPoint;
            float offsetSpwanZ = Random.Range(-0.65f, 0.65f);

            float dropElasticity = 0.5f;
            int numberOfHit = Random.Range(3, 5);
            float scaleWidthOnHit = 1f;
            Vector2 gravity = new Vector2(0f, -10f);
            mPhysic.absoluteFiction = true;
            mPhysic.enabled = true;
            mPhysic.Release(pSpeed, offsetSpwanZ, numberOfHit, dropElasticity, 0, scaleWidthOnHit, gravity);
            setOrder(-Mathf.FloorToInt((pFromPoint.y - offsetSpwanZ) * 1000));
        }

        internal int getItemType()
        {
            return mItemType;
        }

        internal void onCollected()
        {
            // Nothing is credited for a null or zero value, and either way the object is still
            // deactivated.
            if (mValue != null && mValue.CompareTo(0f) != 0)
            {
                CurrencyGroup vCurrencyGroup = GameData.getInstance().getCurrencyGroup();
                // Only types 0 and 1 credit a currency here; other types are only deactivated.
                if (mItemType == 0)
                {
                    int bonusPercentage = GameProperties.getInstance().getPickUpGoldBuff();
                    // The pick-up buff applies only to manual pickups and only above 100 percent:
                    // a buff of 150 turns 200 gold into 300.
                    if (manually && bonusPercentage > 100)
                    {
                        vCurrencyGroup.addGold(mValue * (bonusPercentage / 100f));
                    }
                    else
                    {
                        vCurrencyGroup.addGold(mValue);
                    }
                }
                else if (mItemType == 1)
                {
                    vCurrencyGroup.addGem(mValue);
                }
                // Cleared after crediting, so a repeated call skips the credit.
                mValue = null;
            }
            gameObject.SetActive(false);
        }

        internal void EnablePhysic(bool pValue)
        {
            mPhysic.enabled = pValue;
        }

        internal void fadeOut()
        {
            // Marks the item collected; only the mHolyWater visual, when active, is tinted to
            // clear over one second of LeanTween time.
            collected = true;
            if (mHolyWater.gameObject.activeSelf)
            {
                LeanTween.color(mHolyWater.gameObject, Color.clear, 1);
            }
        }

        internal void movingToIcon()
        {
            mPhysic.enabled = false;
            collected = true;
        }

        internal void deactive()
        {
            // Stops any running LeanTween on this object and drops the value, so a later
            // onCollected only deactivates.
            LeanTween.cancel(gameObject);
            mValue = null;
        }

        private void onHitGround()
        {
            mHitGround = true;
            // Unsubscribing here means later ground hits from the same launch play no sound.
            mPhysic.onHitGround -= onHitGround;
            switch (mItemType)
            {
                case 1:
                case 4:
                    SoundManager.PlayBattleSFX(SoundsCollection.KEY.gem_drop);
                    break;
                case 2:
                    SoundManager.PlayBattleSFX(SoundsCollection.KEY.water_drop);
                    mHolyWater.SetInteger("state", 1);
                    break;
                case 0:
                    SoundManager.PlayBattleSFX(SoundsCollection.KEY.gold_drop);
                    break;
            }
        }

        private void setOrder(int pValue)
        {
            if (mRenderers != null)
            {
                foreach (Renderer renderer in mRenderers)
                {
                    renderer.sortingOrder = pValue;
                }
            }
        }

        private IEnumerator iEWaitForCollect()
        {
            // Example: a draw of 6.4 at game speed 2 waits 3.2 seconds, so a faster game shortens
            // the wait proportionally.
            float time = Random.Range(MIN_WAIT_FOR_COLLECTING_TIME, MAX_WAIT_FOR_COLLECTING_TIME) / GameProperties.getInstance().getGameSpeed();
            yield return new WaitForSeconds(time);
            autoCollectNow = true;
        }

        private void onBeCameInVisible()
        {
            // Items still falling ignore leaving view; only landed ones are collected this way,
            // and their pending timer is stopped first.
            if (!mHitGround)
                return;
            if (mWaitForCollection != null)
            {
                StopCoroutine(mWaitForCollection);
            }
            autoCollectNow = true;
            collected = true;
            onCollected();
        }
    }
}
