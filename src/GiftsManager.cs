/*
 * Manages a singleton courier that flies across the camera at intervals and hands out rewards when
 * it is tapped. It also spawns pooled currency items that are collected by touch or by
 * auto-collect. Start schedules the first courier. activeCourier runs iECourierMoves, which makes
 * up to six timed passes along a reversible bezier path through iELerpValue. A hit opens a reward
 * popup whose callbacks make the courier leave through courierDisapears and drop an egg through
 * createEgg; the egg's explosion grants the reward. The gift methods obtain items from the pool
 * and throw them from the egg or drop them in view. Update collects them, and gold or gems tween
 * to their currency icons. World change, reset, prestige and deactive clear the courier, the egg
 * and the items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.Events;
using IdleDefense;
using static ralderix.BigNumberUtil;
using static ralderix.DataGame;
using static IdleDefense.RewardType;
using static ralderix.ComponentExtension;

namespace IdleDefense
{
    public class GiftsManager : MonoBehaviour
    {
        public const bool OPTIMIZED = true;
        public const float MAX_FLYING_TIME = 2.0f;
        public const float MAX_WAIT_FOR_COLLECTING_TIME = 7.0f;
        /// <summary>
        /// Assigned by the first Awake; later duplicates destroy themselves.
        /// </summary>
        static GiftsManager mInstance;
        [SerializeField] Courier mCourier;
        [SerializeField] GameObject mCourierEggPrefab;
        [SerializeField] LeanTweenPath mTweenPath;
        /// <summary>
        /// Pool of reusable dropout items, prepared in Start and reused through obtain by every
        /// gift method.
        /// </summary>
        [SerializeField] List<DropoutItem> mDropoutItems = new List<DropoutItem>();
        [SerializeField] DropoutItem mDropoutPrefab;
        [SerializeField] GameObject mTempPool;
        /// <summary>
        /// Created on the first createEgg call and reused after that.
        /// </summary>
        CourierEgg mCourierEgg;
        /// <summary>
        /// mCourier starts as the serialized reference and is replaced by an instantiated clone on
        /// the first flight; this flag makes that happen only once.
        /// </summary>
        bool mCreatedCourier;
        LTBezierPath mTweenBezierPath;
        /// <summary>
        /// Holds 1 or -1 and tracks whether mTweenPath is currently reversed; iECourierMoves flips
        /// the path back to forward when this is -1.
        /// </summary>
        int mDirection = 1;
        /// <summary>
        /// While false, activeCourier only reschedules itself and never launches the courier.
        /// </summary>
        bool mActive = true;
        /// <summary>
        /// True from launch until courierDisapears runs, so the exit animation and its rescheduling
        /// happen once per appearance.
        /// </summary>
        bool mActiveCourier;
        /// <summary>
        /// The courier's position at the moment of the hit; createEgg spawns the egg here.
        /// </summary>
        Vector3 mLastCourierPos;
        /// <summary>
        /// Set after an ad reward; the next giftGold or giftGem adds bonus items and clears it.
        /// </summary>
        bool mJustWatchAds;
        Coroutine mCollectCoroutine;
        /// <summary>
        /// Holds whichever lerp coroutine is current, either a flight pass or the exit lift, so
        /// that a hit or a disappearance can stop it.
        /// </summary>
        Coroutine mCourierCoroutine;
        /// <summary>
        /// Seconds accumulator that wraps every 10 s and gates the tap click sound.
        /// </summary>
        float mDelaySound;
        CurrencyView mCurrencyView;
        /// <summary>
        /// Filled by checkEgg and granted later by the popup callbacks.
        /// </summary>
        RewardWillShow mRewardInfo;

        #region UNITY METHODS
        public static GiftsManager instance
        {
            get { return mInstance; }
        }

        RGame mRGame
        {
            get
            {
                return RGame.getInstance();
            }
        }

        CameraFollower mCameraFollower
        {
            get
            {
                return GameManager.instance.cameraFollower;
            }
        }

        void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
            }
            else if (mInstance != this)
            {
                Destroy(gameObject);
            }
        }

        void Start()
        {
            // The first courier appears 60 s after start.
            Invoke(nameof(activeCourier), 60f);
            // Detaching the pool root keeps pooled items and the courier at fixed world positions
            // while iECourierMoves moves this object's transform.
            mTempPool.transform.SetParent(null);
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().addListener<WorldChangedEvent>(onWorldChanged);
                mRGame.getEventDispatcher().addListener<ResetToBeginEvent>(onResetToBegin);
                mRGame.getEventDispatcher().addListener<PrestigeEvent>(onPrestige);
            }
            // Fills the pool from mDropoutPrefab under the pool root, passing 10.
            mDropoutItems.prepare(mDropoutPrefab, mTempPool.transform, this, 10);
        }

        void OnDestroy()
        {
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().removeListener<WorldChangedEvent>(onWorldChanged);
                mRGame.getEventDispatcher().removeListener<ResetToBeginEvent>(onResetToBegin);
                mRGame.getEventDispatcher().removeListener<PrestigeEvent>(onPrestige);
            }
        }

        void Update()
        {
            // While any finger is down, only touch collection runs; auto-collect waits until no
            // touches remain.
            if (Input.touchCount > 0)
            {
                checkCollectDropoutItem(getTouchPosition());
            }
            else
            {
                int count = mDropoutItems.Count;
                for (int i = 0; i < count; i++)
                {
                    DropoutItem item = mDropoutItems[i];
                    if (item.isActiveAndEnabled && !item.collected)
                    {
                        if (item.autoCollectNow)
                        {
                            collect(item, false);
                        }
                    }
                }
            }

            // Wraps from 10 back to 0, so the click sound in checkCollectDropoutItem is muted only
            // during the first 0.25 s of each 10 s cycle.
            mDelaySound += Time.deltaTime;
            if (mDelaySound >= 10)
            {
                mDelaySound = 0;
            }
        }
        #endregion


        #region EVENT LISTENER
        void onWorldChanged(WorldChangedEvent e)
        {
            // A non-null handle means a courier has flown at least once; courierDisapears itself
            // returns early if none is on screen.
            if (this.mCourierCoroutine != null)
            {
                courierDisapears();
            }
        }

        void onResetToBegin(ResetToBeginEvent e)
        {
            if (this.mCourierCoroutine != null)
            {
                courierDisapears();
            }

            if (mCourierEgg != null)
            {
                mCourierEgg.SetActive(false);
            }
            for (int i = 0; i < mDropoutItems.Count; i++)
            {
                mDropoutItems[i].SetActive(false);
            }
        }

        void collect(DropoutItem pItem, bool pManually)
        {
            pItem.manually = pManually;
            // Gold flies to the gold icon, and runes and crystals fly to the gem icon. COIN items
            // just fade out; any other type is left untouched.
            switch (pItem.getItemType())
            {
                case GIFT_GOLD:
                    moveCurrencyToIcon(pItem, true);
                    break;

                case GIFT_RUNE:
                case GIFT_CRYSTAL:
                    moveCurrencyToIcon(pItem, false);
                    break;
                case COIN:
                    pItem.fadeOut();
                    break;
            }
        }

        void onPrestige(PrestigeEvent e)
        {
            if (this.mCourierCoroutine != null)
            {
                courierDisapears();
            }

            if (mCourierEgg != null)
            {
                mCourierEgg.SetActive(false);
            }
            for (int i = 0; i < mDropoutItems.Count; i++)
            {
                // Prestige uses each item's deactive rather than SetActive(false), unlike the
                // reset and deactive handlers.
                mDropoutItems[i].deactive();
            }
        }

        #endregion

        #region COURIER
        void activeCourier()
        {
            // Re-arms a 60 s check while inactive; CancelInvoke first keeps a single pending call.
            if (!mActive)
            {
                CancelInvoke(nameof(activeCourier));
                Invoke(nameof(activeCourier), 60f);
                return;
            }
            mActiveCourier = true;
            mCourier.allowGetHit = true;
            StartCoroutine(iECourierMoves());
            if (RFirebaseManager.analytics != null)
            {
                // Logs the appearance only when analytics are available.
                RFirebaseManager.analytics.LogEvent("chicken_appear");
            }
        }

        IEnumerator iECourierMoves()
        {
            // A previous run that stopped on a reversed path is flipped back, so every run starts
            // in direction 1.
            if (mDirection == -1)
            {
                mTweenPath.reverse();
                mDirection = 1;
            }

            if (!mCreatedCourier)
            {
                // The clone is parked at (100, 100), away from the view, and its hit handler is
                // subscribed only once.
                mCourier = Instantiate(mCourier, mTempPool.transform);
                mCourier.transform.position = Vector2.one * 100;
                mCreatedCourier = true;

                mCourier.onHit += onHitCourier;
            }

            mCourier.gameObject.SetActive(true);

            Vector2 camSize = mCameraFollower.getSize();
            bool moveOutScreen = false;
            bool turn = false;
            // Shifts this object to camera x plus |last node x| minus half the view width. For
            // example, a camera at 0, a view width of 20 and a last node at -12 give x = 2; y sits
            // 3.3 above the camera.
            Vector2 leftBorderNodePos = mTweenPath.getLastNode().localPosition;
            transform.SetX(mCameraFollower.viewCamera.transform.position.x + (Math.Abs(leftBorderNodePos.x) - camSize.x / 2));
            transform.SetY(mCameraFollower.viewCamera.transform.position.y + 3.3f);


            // Six passes that alternate direction; each pass waits for turn before the path is
            // reversed.
            for (int i = 0; i < 6; i++)
            {
                turn = false;
                // Each pass is a 9 s game-time lerp along a bezier rebuilt from the path's current
                // points, which picks up the reversal and the re-anchoring.
                mCourierCoroutine = StartCoroutine(iELerpValue(9f,
                    () =>
                    {
                        mTweenBezierPath = new LTBezierPath(mTweenPath.vec3);
                    },
                    (lerp) =>
                    {
                        mCourier.transform.position = mTweenBezierPath.point(lerp);
                        mCourier.transform.rotation = Quaternion.identity;
                        Vector2 camPos = mCameraFollower.viewCamera.transform.position;
                        Vector2 viewSize = mCameraFollower.getSize();
                        float leftBorder = camPos.x - viewSize.x / 2 - 1f;
                        float rightBorder = camPos.x + viewSize.x / 2 + 2f;
                        // The pass is cut short once the courier passes 1 unit beyond the left
                        // view edge going one way, or 2 units beyond the right edge going the
                        // other.
                        if (mDirection == 1)
                        {
                            if (mCourier.transform.position.x < leftBorder)
                            {
                                StopCoroutine(mCourierCoroutine);
                                moveOutScreen = true;
                                turn = true;
                                return;
                            }
                        }
                        if (mDirection == -1)
                        {
                            if (mCourier.transform.position.x > rightBorder)
                            {
                                StopCoroutine(mCourierCoroutine);
                                moveOutScreen = true;
                                turn = true;
                            }
                        }
                    },
                    () =>
                    {
                        // Normal end of a pass.
                        turn = true;
                    }));
                yield return new WaitUntil(() => turn);
                // After an early exit, the path is re-anchored to the camera again, this time 1
                // unit further left.
                if (moveOutScreen)
                {
                    moveOutScreen = false;
                    leftBorderNodePos = mTweenPath.getLastNode().localPosition;
                    transform.SetX(mCameraFollower.viewCamera.transform.position.x + (Math.Abs(leftBorderNodePos.x) - camSize.x / 2) - 1f);
                    transform.SetY(mCameraFollower.viewCamera.transform.position.y + 3.3f);
                }
                mTweenPath.reverse();
                mDirection = mDirection * -1;
            }

            // After the last pass the courier lifts away and the next appearance is scheduled.
            courierDisapears();
        }

        /// <summary>
        /// Drives a timed 0-to-1 lerp in game time: every frame adds deltaTime × game speed ÷ time.
        /// The delay is also divided by game speed, so a 0.5 s delay at speed 2 waits 0.25 s.
        /// </summary>
        IEnumerator iELerpValue(float time,
        Action onStart, Action<float> onUpdate, Action onFinished, float delay = 0)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay / GameProperties.getInstance().getGameSpeed());
            }

            if (onStart != null)
            {
                onStart();
            }
            float value = 0;
            float coutdown = time;
            while (true)
            {
                float gameSpeed = GameProperties.getInstance().getGameSpeed();
                coutdown -= Time.deltaTime * gameSpeed;
                value += Time.deltaTime * gameSpeed / time;
                if (onUpdate != null)
                {
                    // onUpdate gets the value before the clamp, so the last call can go past 1.
                    // For example, time 0.75 with 0.1 s frames reaches 1.0667 on the 8th frame,
                    // then finishes.
                    onUpdate(value);
                }
                if (value > 1)
                {
                    value = 1;
                }
                if (coutdown <= 0)
                {
                    coutdown = 0;
                     
                    if (onFinished != null)
                    {
                        onFinished();
                    }
                    yield break;
                }

                yield return null;
            }
        }

        void checkEgg()
        {
            GameData gameData = GameData.getInstance();
            ChickenEggCollection eggCollection = gameData.getChickenEggsCollection();
            ChickenEggStaticData eggData = eggCollection.getRandomEgg();
            // Redraws until it gets an egg that needs no video or an ad is ready.
            while (eggData.video && !AdManager.getInstance().isAdReady())
            {
                eggData = eggCollection.getRandomEgg();
            }
            mRewardInfo = LogicGeneral.collectRewards(eggData.rewardType, eggData.rewardAmount, eggData.rewardId, false, null, false, true);
            if (eggData.video && AdManager.getInstance().isAdReady() && RFirebaseManager.analytics != null)
            {
                RFirebaseManager.analytics.LogCourierRewardShow(eggData.rewardType, eggData.rewardId);
            }
            // The popup receives the three outcomes: confirm, watch the ad, or ignore.
            MenuScene.instance.showCourierPopup(onConfirmedGift, onWatchingAdsGift, onIgnoreAdsGift, mRewardInfo, eggData.video);
        }

        void onIgnoreAdsGift()
        {
            // The courier leaves after a 0.3 s delay and drops no egg.
            Invoke(nameof(courierDisapears), 0.3f);
        }

        void onWatchingAdsGift()
        {
            AdManager.getInstance().showVideoAd((string callback) =>
            {
                // The courier is put back at its hit height but centred on the camera's x; that
                // spot is where createEgg drops the egg.
                mLastCourierPos.x = mCameraFollower.viewCamera.transform.position.x;
                this.mCourier.transform.position = this.mLastCourierPos;
                courierDisapears();
                createEgg(() =>
                {
                    // Setting this makes the gift methods triggered by collectRewards add their
                    // bonus items.
                    this.mJustWatchAds = true;
                    LogicGeneral.collectRewards(mRewardInfo, false, mCourierEgg.transform);
                    if (RFirebaseManager.analytics != null)
                    {
                        RFirebaseManager.analytics.LogCourierRewardGet(mRewardInfo.rewardType, mRewardInfo.rewardId);
                    }
                    // The game data is saved after the ad reward unless the reward is runes or
                    // crystals.
                    if (mRewardInfo.rewardType != GIFT_RUNE && mRewardInfo.rewardType != GIFT_CRYSTAL)
                    {
                        RFirebaseManager.instance.saveGameData();
                    }
                });
            });
        }

        void onConfirmedGift()
        {
            // The egg starts falling while the courier waits 0.3 s before it lifts away; the
            // reward is granted when the egg explodes.
            Invoke(nameof(courierDisapears), 0.3f);
            createEgg(() =>
            {
                LogicGeneral.collectRewards(mRewardInfo, false, mCourierEgg.transform);
            });
        }

        void onHitCourier()
        {
            FXController.PlayFeatherFX(mCourier.transform);
            // Recorded before checkEgg so the egg spawns where the courier was hit.
            mLastCourierPos = mCourier.transform.position;

            checkEgg();
            // Stopping the current pass freezes the courier in place while the popup is open.
            StopCoroutine(mCourierCoroutine);
            SoundManager.PlayUISFX(SoundsCollection.KEY.tap_chicken);
            GameData.getInstance().getObjectiveGroup().addAchievementCount(AchievementTemplate.POP_CHICKEN, 1);
            if (RFirebaseManager.analytics != null)
            {
                RFirebaseManager.analytics.LogEvent("chicken_tapped");
            }
        }

        void courierDisapears()
        {
            // Repeated calls, from the popup delay and the event handlers, run the exit only once.
            if (!mActiveCourier)
            {
                return;
            }
            mActiveCourier = false;
            mCourier.allowGetHit = false;
            StopCoroutine(mCourierCoroutine);
            Vector3 stopPos = mCourier.transform.position;
            Vector3 lastPos = mCourier.transform.position;
            // After a 0.5 s delay the courier rises 5 units over 0.75 s. It is then hidden, parked
            // at (100, 100), and the next launch is set for 120 s later.
            lastPos.y += 5f;
            this.mCourierCoroutine = StartCoroutine(
                iELerpValue(0.75f,
                null,
                (lerp) =>
                {
                    this.mCourier.transform.position = Vector3.Lerp(stopPos, lastPos, lerp);
                },
                () =>
                {
                    mCourier.gameObject.SetActive(false);
                    mCourier.transform.position = Vector2.one * 100;
                    CancelInvoke(nameof(activeCourier));
                    Invoke(nameof(activeCourier), 120f);

                }, 0.5f));

        }

        void createEgg(Action pOnExplostion)
        {
            if (this.mCourierEgg == null)
            {
                this.mCourierEgg = Instantiate(mCourierEggPrefab, mTempPool.transform).GetComponent<CourierEgg>();
            }
            mCourierEgg.gameObject.SetActive(true);
            mCourierEgg.transform.position = mLastCourierPos;
            this.mCourierEgg.fall();
            // The handler is replaced on every call, so only the latest caller's callback runs on
            // explosion.
            this.mCourierEgg.onExplosion = () =>
            {
                if (pOnExplostion != null)
                {
                    pOnExplostion();
                }
            };
        }
        #endregion
        #region RELEASE ITEM

        void releaseItem(DropoutItem pItem, Transform pEgg)
        {
            if (pEgg == null)
            {
                // Without an egg, the item drops at a random spot in view, with an integer
                // argument from 10 to 14.
                pItem.DropRandomlyInCamera(UnityEngine.Random.Range(10, 15));
            }
            else
            {
                // (-1) raised to a random integer from 0 to 9 picks left or right evenly. The
                // throw speed is 1 to 4 sideways and 10 to 12 upward from the egg.
                int direc = (int)Mathf.Pow(-1, UnityEngine.Random.Range(0, 10));
                float x = UnityEngine.Random.Range(1f, 4f) * direc;
                float y = UnityEngine.Random.Range(10f, 12f);
                pItem.thowItem(pEgg.position, new Vector2(x, y));
            }
        }

        void makeCloneGolds(int count = 1, Transform pEgg = null)
        {
            for (int i = 0; i < count; i++)
            {
                DropoutItem item = mDropoutItems.obtain(mTempPool.transform);
                item.gameObject.SetActive(true);
                // Clone items carry a null amount, so they add to the visual count only.
                item.initialize(null, GIFT_GOLD);
                this.releaseItem(item, pEgg);
            }
        }

        void makeCloneGems(int count = 1, Transform pEgg = null)
        {
            for (int i = 0; i < count; i++)
            {
                DropoutItem item = mDropoutItems.obtain(mTempPool.transform);
                item.gameObject.SetActive(true);
                item.initialize(null, GIFT_RUNE);
                this.releaseItem(item, pEgg);
            }
        }

        void moveCurrencyToIcon(DropoutItem pDropoutItem, bool pIsGold)
        {
            // The CurrencyView is looked up once and cached for later flights.
            if (mCurrencyView == null)
            {
                mCurrencyView = FindObjectOfType<CurrencyView>();
            }
            Vector3 iconPos = mCurrencyView.getGoldIconPosition();
            if (pIsGold == false)
            {
                iconPos = mCurrencyView.getGemIconPosition();
            }
            // The flight time is the distance × 0.025, capped at 2 s and divided by game speed; a
            // distance of 40 gives 1 s, or 0.5 s at speed 2.
            float delayTime = Vector2.Distance(pDropoutItem.transform.position, iconPos) * 0.025f;
            if (delayTime > 2)
            {
                delayTime = 2;
            }
            Vector3 firstPos = pDropoutItem.transform.position;
            // Physics is turned off so the tween alone sets the position.
            pDropoutItem.EnablePhysic(false);
            float gameSpeed = GameProperties.getInstance().getGameSpeed();
            delayTime /= gameSpeed;
            LeanTween.value(pDropoutItem.gameObject, 0, 1, delayTime).setOnStart(() =>
            {
                pDropoutItem.movingToIcon();
            }).
            setOnUpdate((lerp) =>
            {
                //Check nếu tiền bị disable vẫn tween.
                if (!pDropoutItem.isActiveAndEnabled)
                {
                    return;
                }
                // The icon position is read again each update, so the item follows an icon that
                // moves during the flight.
                Vector3 targetPos = Vector3.zero;
                if (pIsGold == true)
                {
                    targetPos = mCurrencyView.getGoldIconPosition();
                }
                else
                {
                    targetPos = mCurrencyView.getGemIconPosition();
                }
                pDropoutItem.transform.position = Vector3.Lerp(firstPos, targetPos, lerp);
            }).
            setOnComplete(() =>
            {
                // An item deactivated mid-flight, for example by a reset, is not credited.
                if (!pDropoutItem.isActiveAndEnabled)
                {
                    return;
                }
                pDropoutItem.onCollected();

            });
        }
        #endregion
        #region CHECK COLLECT DROPOUT ITEM
        Vector2 getMousePosition()
        {
            // With an orthographic camera the ray's origin x and y are the world point under the
            // cursor.
            Ray ray2D = Camera.main.ScreenPointToRay(Input.mousePosition);
            return ray2D.origin;
        }

        Vector2 getTouchPosition()
        {
            // Returns the first touch only, because the loop returns on its first pass; with no
            // touches it returns zero.
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                Ray ray2D = Camera.main.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y, 0));
                return ray2D.origin;
            }
            return Vector2.zero;
        }

        void checkCollectDropoutItem(Vector2 pPoint)
        {
            // No items are collected while the UI locks input.
            if (SuperUI.instance.isLockInput())
            {
                return;
            }
            int count = mDropoutItems.Count;
            for (int i = 0; i < count; i++)
            {
                DropoutItem item = mDropoutItems[i];
                if (item.isActiveAndEnabled && !item.collected)
                {
                    Vector3 itemPos = item.transform.position;
                    // The hit area is a square of half-size 0.75, so an item at (2, 3) is hit by a
                    // touch at (2.5, 3.7). Every overlapping item is collected in the same frame.
                    if (Mathf.Abs(itemPos.x - pPoint.x) < 0.75f && Mathf.Abs(itemPos.y - pPoint.y) < 0.75f)
                    {
                        if (mDelaySound > 0.25f)
                        {
                            SoundManager.PlayBattleSFX(SoundsCollection.KEY.button_click);
                        }
                        collect(item, true);
                    }
                }
            }
        }
        #endregion

        #region OTHERS
        internal void active()
        {
            mActive = true;
        }

        /// <summary>
        /// Besides clearing the courier, the egg and the items, this blocks future launches until
        /// active is called.
        /// </summary>
        internal void deactive()
        {
            mActive = false;

            if (this.mCourierCoroutine != null)
            {
                courierDisapears();
            }

            if (mCourierEgg != null)
            {
                mCourierEgg.SetActive(false);
            }
            for (int i = 0; i < mDropoutItems.Count; i++)
            {
                mDropoutItems[i].SetActive(false);
            }
        }
        #endregion

        #region GIFTS
        public void giftGold(BigNumberAlpha pAmount, Transform pEgg = null, bool pJustWatchAds = false)
        {
            if (pAmount == null)
            {
                return;
            }
            int count = 0;
            BigNumberAlpha itemGoldCount = pAmount;
            // Above 10, ten items each carry a tenth of the amount, so 250 gives 10 items of 25.
            // From 1 to 10, one item carries the whole amount and 9 clones make up ten. Zero or
            // less gives 10 clones.
            if (pAmount.CompareTo(10) > 0)
            {
                itemGoldCount = pAmount / 10;
                for (int i = 0; i < 10; i++)
                {
                    DropoutItem item = mDropoutItems.obtain(mTempPool.transform);
                    item.gameObject.SetActive(true);
                    item.initialize(itemGoldCount, GIFT_GOLD);
                    this.releaseItem(item, pEgg);
                    count++;
                }
            }
            else if (pAmount.CompareTo(0) > 0)
            {
                DropoutItem item = mDropoutItems.obtain(mTempPool.transform);
                item.gameObject.SetActive(true);
                item.initialize(itemGoldCount, GIFT_GOLD);
                this.releaseItem(item, pEgg);
                count++;
            }

            if (count < 10)
            {
                makeCloneGolds(10 - count, pEgg);
            }

            // An ad reward adds 15 more clones and clears the flag.
            if (mJustWatchAds || pJustWatchAds)
            {
                makeCloneGolds(15, pEgg);
                this.mJustWatchAds = false;
            }
        }

        public void giftGem(BigNumberAlpha pAmount, Transform pEgg = null, bool pJustWatchAds = false)
        {
            int count = 0;
            BigNumberAlpha itemGemCount = pAmount;
            // Above 10, ten items carry a tenth each. From 1 to 10, pAmount.ToInt() items carry
            // one each.
            if (pAmount.CompareTo(10) > 0)
            {
                itemGemCount = pAmount / 10;
                for (int i = 0; i < 10; i++)
                {
                    count++;
                    DropoutItem item = mDropoutItems.obtain(mTempPool.transform);
                    item.gameObject.SetActive(true);
                    item.initialize(itemGemCount, GIFT_RUNE);
                    this.releaseItem(item, pEgg);
                }
            }
            else if (pAmount.CompareTo(0) > 0)
            {
                for (int i = 0; i < pAmount.ToInt(); i++)
                {
                    count++;
                    DropoutItem item = mDropoutItems.obtain(mTempPool.transform);
                    item.gameObject.SetActive(true);
                    item.initialize(BigNumberAlpha.One, GIFT_RUNE);
                    this.releaseItem(item, pEgg);
                }
            }
            int amount = pAmount.ToInt();
            // remains is the whole-number amount minus the items made, capped at 12 clones. An
            // amount of 50 makes 10 items and 12 clones; an amount of 5 makes 5 items and 0
            // clones, even after an ad.
            if (mJustWatchAds || pJustWatchAds || amount > count)
            {
                int remains = amount - count;
                if (remains > 12)
                {
                    makeCloneGems(12, pEgg);
                }
                else
                {
                    makeCloneGems(remains, pEgg);
                }
                this.mJustWatchAds = false;
            }
        }

        public void giftRune(int pAmount, Transform pEgg = null)
        {
            // The full amount is credited at once. The visual COIN items, which fade out when
            // collected, are capped at 30, so 100 runes show 30.
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
            currencyGroup.addRune(pAmount);
            if (pAmount > 30)
            {
                pAmount = 30;
            }

            for (int i = 0; i < pAmount; i++)
            {
                DropoutItem coin = mDropoutItems.obtain(mTempPool.transform);
                coin.gameObject.SetActive(true);
                coin.initialize(null, COIN);
                this.releaseItem(coin, pEgg);
            }
        }

        public void throwOutGold(Vector3 pFrom, BigNumberAlpha pGold, bool pIsFake = false)
        {
            // A null amount is allowed only for a fake throw.
            if (pGold == null && !pIsFake)
            {
                return;
            }
            DropoutItem coin = mDropoutItems.obtain(mTempPool.transform);
            coin.SetActive(true);

            coin.initialize(pGold, GIFT_GOLD);
            // Uses throwItem2 with a sideways speed from -2.5 to 2.5 and an integer upward speed
            // from 8 to 11.
            coin.throwItem2(pFrom, new Vector2(UnityEngine.Random.Range(-2.5f, 2.5f), UnityEngine.Random.Range(8, 12)));
        }

        internal void giftCrystal(int pAmount, Transform pEggTransform)
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
            // The full amount is credited at once, and the visual items are capped at 25.
            currencyGroup.addCrystal(new BigNumberAlpha(pAmount));
            if (pAmount > 25)
            {
                pAmount = 25;
            }

            for (int i = 0; i < pAmount; i++)
            {
                DropoutItem coin = mDropoutItems.obtain(mTempPool.transform);
                coin.gameObject.SetActive(true);
                coin.initialize(null, GIFT_CRYSTAL);
                this.releaseItem(coin, pEggTransform);
            }
        }
        #endregion
    }
}
