/*
 * Runs a roulette panel where the player spins a wheel for a reward. initialize lays the reward
 * items around the wheel from the roulette data. btnSpin_Pressed pays for a spin with a free spin,
 * a stocked spin or 60 gems, then spin tweens the wheel so the rolled item ends at a fixed angle.
 * iEShowReward grants the reward and shows its effect. checkFreeSpin and checkPrice keep the spin
 * button, price and countdown texts up to date; they run every second from a coroutine, on gem
 * changes and after each spin, and share mQuantity and mIsTimeOut.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using ralderix.UI;
using Spine;
using Spine.Unity;
namespace IdleDefense
{
    public class CasinoPanel : BasePanel
    {
        /// <summary>
        /// One slice of the wheel graphic, which can be switched between its own sprite and the
        /// highlight sprite.
        /// </summary>
        [Serializable]
        public class SpinPiece
        {
            public Image image;
            /// <summary>
            /// Used by showHightLightPiece to measure how close this slice is to the checker.
            /// </summary>
            public Transform center;
            /// <summary>
            /// Captured in initialize so that reset can restore the slice after it has been
            /// highlighted.
            /// </summary>
            public Sprite defaultSprite;

            public void reset()
            {
                this.image.sprite = this.defaultSprite;
            }

            public void setSprite(Sprite sprite)
            {
                this.image.sprite = sprite;
            }
        };
        /// <summary>
        /// Groups the wheel's Spine skeleton with its run, idle and stop animation names.
        /// </summary>
        [Serializable]
        public class WheelAnimation
        {
            public SkeletonGraphic skeleton;
            [SpineAnimation("", "", true)]
            public string runAnimation;
            [SpineAnimation("", "", true)]
            public string idleAnimation;
            [SpineAnimation("", "", true)]
            public string stopAnimation;

            public void run()
            {
                this.skeleton.play(this.runAnimation, true, null, null, null);
            }

            public void idle()
            {
                this.skeleton.play(this.idleAnimation, true, null, null, null);
            }

            /// <summary>
            /// Plays the stop animation once, and switches back to the looping idle animation when
            /// it completes.
            /// </summary>
            public void stop()
            {
                Spine.AnimationState.TrackEntryDelegate onComplete = (TrackEntry trackEntry) => {
                    this.idle();
                };
                this.skeleton.play(this.stopAnimation, false, null, onComplete, null);
            }
        };

        private const float ROUNDS = 5f;
        [Header("* Reward")]
        [SerializeField]
        private GameObject mRewardInfo;
        [Header(" *Roulette")]
        [SerializeField]
        private Transform mWheel;
        [SerializeField]
        private Transform mChecker;
        [SerializeField]
        private GameObject mItemPrefab;
        [SerializeField]
        private Transform mItemGroup;
        [SerializeField]
        private float mWheelRadius;
        [SerializeField]
        private AnimationCurve mRouletteAnim;
        [SerializeField]
        private Button mBtnSpin;
        [SerializeField]
        private Animator mArrowAnimator;
        [SerializeField]
        private Sprite mHightLightPiece;
        [SerializeField]
        private Transform pieceRoot;
        /// <summary>
        /// Built in initialize from the children of pieceRoot, in child order.
        /// </summary>
        private List<SpinPiece> spinPieces;
        [SerializeField]
        private WheelAnimation wheelAnimation;
        [SerializeField]
        private Text mTxtSpinQuantity;

        /// <summary>
        /// One entry per roulette data record, in data order, each placed at mAverageAngle times
        /// its index.
        /// </summary>
        private List<ItemOnWheel> mItemsOnWheel;
        /// <summary>
        /// Degrees per slot, 360 divided by the number of roulette records; 8 records give 45.
        /// </summary>
        private float mAverageAngle;
        /// <summary>
        /// True from the moment a spin is paid for until the reward has been shown; while it is
        /// set, spin and back presses are ignored.
        /// </summary>
        private bool mIsSpinning;
        /// <summary>
        /// The reward rolled for the current spin, which iEShowReward reads once the wheel stops.
        /// </summary>
        private RouletteStaticData mRouletteReward;
        private int mCurrentPieceIndex = -1;
        /// <summary>
        /// The currency effect from the last reward, kept so it can be stopped when the panel hides
        /// or the reward info closes.
        /// </summary>
        private CustomFX mCustomFX;
        /// <summary>
        /// Seconds left until the next free spin, clamped at zero; its change handler refreshes the
        /// countdown text.
        /// </summary>
        private ObservedValue<int> mFreeSpinCoutdown;
        /// <summary>
        /// True when the free spin cooldown has run out, which also ends the update coroutine loop.
        /// </summary>
        private bool mIsTimeOut;

        /// <summary>
        /// Cached once so the one-second update loop does not allocate a new wait object on each
        /// pass.
        /// </summary>
        private WaitForSeconds mDelayUpdate = new WaitForSeconds(1);
        /// <summary>
        /// Spins the player can use now: the stocked count, plus one when the free spin is ready.
        /// </summary>
        private int mQuantity;
        private Coroutine mUpdateCoroutine;

        [Header("* Check price")]
        [SerializeField]
        private GameObject mPriceBox;
        [SerializeField]
        private Text mTxtPrice;
        [SerializeField]
        private Image mImgButton;
        [SerializeField]
        private Text mTxtFreeSpinCountdown;
        [SerializeField]
        private Text mTxtSpin;
        [SerializeField]
        private Image mImgCurrencyIcon;

        [SerializeField]
        private GameObject mWaitingBox;

        private RGame mRGame
        {
            get
            {
                return RGame.getInstance();
            }
        }
        void OnDrawGizmos()
        {
            if (mItemsOnWheel == null)
                return;
            for (int i = 0; i < mItemsOnWheel.Count; ++i)
            {
                Gizmos.DrawLine(mWheel.position, mItemsOnWheel[i].transform.position);
                Gizmos.DrawCube(mItemsOnWheel[i].transform.position, new Vector2(0.1f, 0.1f));
            }
        }

        /// <summary>
        /// Does nothing until initialize has run. On each later enable it creates the countdown
        /// value once, refreshes the button state, restarts the update coroutine and listens for
        /// gem changes.
        /// </summary>
        protected override void OnEnable()
        {
            if (!mInitialized)
                return;

            base.OnEnable();

            if (mFreeSpinCoutdown == null)
            {
                mFreeSpinCoutdown = new ObservedValue<int>(0);
                mFreeSpinCoutdown.onValueChange += onCountdownChanged;
            }

            if (!checkFreeSpin()) { checkPrice(); }

            updateCoutdown();
            mRewardInfo.SetActive(false);
            if (mRGame != null) { mRGame.getEventDispatcher().addListener<GemChangeEvent>(onGemChanged); }

            wheelAnimation.idle();
            mBtnClose.enabled = true;
        }

        protected void Start()
        {
            wheelAnimation.idle();
        }

        /// <summary>
        /// Stops any running reward effect and drops the gem listener added in OnEnable.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            if (mCustomFX != null)
            {
                mCustomFX.stop();
                mCustomFX.enabled = false;
            }

            if (mRGame != null) { mRGame.getEventDispatcher().removeListener<GemChangeEvent>(onGemChanged); }
        }

        private void OnDestroy()
        {
            if (mRGame != null) { mRGame.getEventDispatcher().removeListener<GemChangeEvent>(onGemChanged); }
        }

        /// <summary>
        /// Re-checks the free spin every second and stops once it is available. updateCoutdown
        /// restarts it after a free spin is used.
        /// </summary>
        private IEnumerator iECustomUpdate()
        {
            while (!mIsTimeOut)
            {
                checkFreeSpin();
                yield return mDelayUpdate;
            }
        }

        /// <summary>
        /// Sets up the panel once and marks it initialized, which OnEnable waits for.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            mType = PanelType.Panel;

            mBtnSpin.onClick.AddListener(btnSpin_Pressed);
            spinPieces = new List<SpinPiece>();
            // Each child of pieceRoot is a slice: its Image is the sprite to swap, and its first
            // child is its center point.
            foreach (var piece in this.pieceRoot)
            {
                var transform = (Transform)piece;
                var spin = new SpinPiece();

                spin.image = transform.GetComponent<Image>();
                spin.defaultSprite = spin.image.sprite;
                spin.center = transform.GetChild(0);

                spinPieces.Add(spin);
            }
            mRewardInfo.SetActive(false);

            GameData gameData = GameData.getInstance();
            List<RouletteStaticData> datas = gameData.getRoulettesData();
            int size = datas.Count;

            mAverageAngle = 360f / size;

            mItemsOnWheel = new List<ItemOnWheel>();
            // Places each item at polar coordinates on a circle of mWheelRadius. With 4 records,
            // item 1 sits at 90 degrees, at (0, radius).
            for (int i = 0; i < size; ++i)
            {
                ItemOnWheel item = GameObject.Instantiate(mItemPrefab, mWheel).GetComponent<ItemOnWheel>();
                item.gameObject.SetActive(true);

                float angle = mAverageAngle * i;

                float x = mWheelRadius * Mathf.Cos(angle * Mathf.PI / 180);
                float y = mWheelRadius * Mathf.Sin(angle * Mathf.PI / 180);
                item.transform.SetParent(mItemGroup);
                item.transform.localPosition = new Vector2(x, y);
                // Turning by angle minus 90 points the item's up axis outward from the center. At
                // angle 0 it is turned -90, so up faces +x.
                item.transform.eulerAngles = new Vector3(0, 0, angle - 90f);

                item.initialize(angle, datas[i], i);
                mItemsOnWheel.Add(item);
            }
            // Freezes the arrow animation until a spin drives its speed.
            mArrowAnimator.speed = 0f;

            wheelAnimation.idle();
            mInitialized = true;
        }

        protected override void onDidShow()
        {
            base.onDidShow();
            showHightLightPiece();
        }

        /// <summary>
        /// Chooses how to pay in a fixed order: the ready free spin, then a stocked spin, then 60
        /// gems. If the gem payment fails, it returns before any state changes. Once paid, it locks
        /// the close button and the spin flag, rolls the reward and starts the wheel.
        /// </summary>
        private void btnSpin_Pressed()
        {
            if (mIsSpinning)
                return;

            GameData gameData = GameData.getInstance();
            RewardGroup rewardGroup = gameData.getRewardGroup();

            mQuantity = rewardGroup.getSpinQuantity();
            // A free spin starts its cooldown again, then the countdown and its coroutine are
            // restarted.
            if (mIsTimeOut)
            {
                //Use free spin
                gameData.cooldownFreeSpin();
                checkFreeSpin();
                updateCoutdown();

                if (RFirebaseManager.analytics != null)
                {
                    RFirebaseManager.analytics.LogEvent("use_casino_spin_free");
                }
            }
            else if (mQuantity > 0)
            {
                //Use spin from reward
                rewardGroup.addSpinToStock(-1);
            }
            else
            {
                //Buy spins
                CurrencyGroup currencyGroup = gameData.getCurrencyGroup();
                bool ok = currencyGroup.payGem(BigNumberAlpha.Create(60));
                if (!ok) { return; }

                if (RFirebaseManager.analytics != null)
                {
                    RFirebaseManager.analytics.LogEvent("buy_casino_spin");
                }
            }

            if (!checkFreeSpin()) { checkPrice(); }

            mBtnClose.enabled = false;
            spinning(true); //Up flag

            // The reward is decided here before the wheel moves; the animation only lands on it.
            mRouletteReward = LogicGeneral.calRouletteReward();
            spin(mRouletteReward.id);
            gameData.getObjectiveGroup().addAchievementCount((int)AchievementType.SPINNING_ON_CASINO, 1);
        }

        /// <summary>
        /// Turns the wheel over six seconds so that the target item's start angle plus the wheel's
        /// final z adds up to 1890 degrees, which is 90 modulo 360. For example, with startAngle 45
        /// and current z 0, totalAngle is 1845, and 45 plus 1845 is 1890.
        /// </summary>
        private void spin(int targetId)
        {
            float totalAngle = 360f * 5 + 90f;

            float currentZ = mWheel.rotation.eulerAngles.z;

            // If no item has targetId, totalAngle stays at 1890 and the wheel turns that much from
            // its current angle.
            for (int i = 0; i < mItemsOnWheel.Count; ++i)
            {
                if (mItemsOnWheel[i].itemId == targetId)
                {
                    totalAngle = totalAngle - mItemsOnWheel[i].startAngle - currentZ;
                    break;
                }
            }

            // Degrees per second if the wheel turned at a steady rate for the six-second tween.
            float averageSpeed = totalAngle / 6f;
            float previousAngle = 0;

            wheelAnimation.run();
            SoundManager.PlayUISFX(SoundsCollection.KEY.casino_spin_slash);
            // The tween value runs from 0 to 1, and mRouletteAnim maps it to the fraction of
            // totalAngle turned so far.
            LeanTween.value(0f, 1f, 6f).setOnUpdate((float val) =>
            {
                showHightLightPiece();
                float multiply = mRouletteAnim.Evaluate(val);
                float angle = multiply * totalAngle;

                mWheel.transform.eulerAngles = new Vector3(0, 0, currentZ + angle);

                //Animation for check angle
                float angleOffset = (angle - previousAngle) / Time.deltaTime;
                float speedRatio = angleOffset / averageSpeed;
                mArrowAnimator.speed = Mathf.Abs(speedRatio);

                previousAngle = angle;
            }).setOnComplete(() =>
            {
                wheelAnimation.stop();
                showHightLightPiece();
                StartCoroutine(iEShowReward());
            });
        }

        /// <summary>
        /// Waits a second after the wheel stops, then grants the reward. The offline and boss gold
        /// types pay the gold that the matching wheel item holds, found by comparing reward data
        /// references. All other types go through collectRewardsFixedFX. Only gold, gem and crystal
        /// rewards show the info box and a flying currency effect. It then unlocks spinning and
        /// refreshes the button, and after 2.5 seconds hides the info and effect.
        /// </summary>
        private IEnumerator iEShowReward()
        {
            yield return new WaitForSeconds(1f);
            GameData gameData = GameData.getInstance();
            int rewardType = mRouletteReward.rewardType;

            RewardWillShow rewardWillShow = new RewardWillShow(rewardType, this.mRouletteReward.rewardAmount, this.mRouletteReward.rewardId);
            if (rewardType == (int)eCasinoRewardType.OFFLINE_GOLD || rewardType == (int)eCasinoRewardType.BOSS_REWAR_GOLD)
            {
                foreach (ItemOnWheel item in mItemsOnWheel)
                {
                    if (item.rewardData == mRouletteReward)
                    {
                        GameData.getInstance().getCurrencyGroup().addGold(item.offlineGold);
                        rewardWillShow.rewardAmountStr = item.offlineGold.ToString();
                        break;
                    }
                }
            }
            else
            {
                rewardWillShow = LogicGeneral.collectRewardsFixedFX(rewardType, this.mRouletteReward.rewardAmount, this.mRouletteReward.rewardId);
            }

            if (rewardType == (int)eCasinoRewardType.GOLD || rewardType == (int)eCasinoRewardType.OFFLINE_GOLD)
            {
                mRewardInfo.SetActive(true);
                rewardCurrency((int)eCurrency.GOLD, LogicGeneral.formatUnit(rewardWillShow.rewardAmountStr));
            }
            else if (rewardType == (int)eCasinoRewardType.GEM)
            {
                mRewardInfo.SetActive(true);
                rewardCurrency((int)eCurrency.GEM, LogicGeneral.formatUnit(rewardWillShow.rewardAmountStr));
            }
            else if (rewardType == (int)eCasinoRewardType.CRYTAL)
            {
                mRewardInfo.SetActive(true);
                rewardCurrency((int)eCurrency.CRYTAL, LogicGeneral.formatUnit(rewardWillShow.rewardAmountStr));
            }

            spinning(false); //Down flag

            if (!checkFreeSpin()) { checkPrice(); }

            yield return new WaitForSeconds(2.5f);
            mRewardInfo.SetActive(false);
            if (mCustomFX != null)
            {
                mCustomFX.stop();
                mCustomFX.enabled = false;
            }
            // mIsSpinning was cleared above, so this turns the close button back on unless another
            // spin has started in the 2.5 second wait.
            mBtnClose.enabled = !mIsSpinning;
        }

        private void btnBack_Pressed()
        {
            if (mIsSpinning)
                return;

            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the time left until the free spin only when no spin is usable; otherwise hides the
        /// text.
        /// </summary>
        private void onCountdownChanged()
        {
            if (mQuantity == 0)
            {
                mTxtFreeSpinCountdown.SetActive(true);
                mTxtFreeSpinCountdown.text = string.Format("Free in: {0}", Utils.FormatTimeHHMMss(mFreeSpinCoutdown.Value, true));
            }
            else
            {
                mTxtFreeSpinCountdown.SetActive(false);
            }
        }

        private void rewardCurrency(int currencyType, string pQuantity)
        {
            if (currencyType == (int)eCurrency.GEM)
            {
                mCustomFX = CanvasFX.playGemFX(mWheel.position, pQuantity);
            }
            else if (currencyType == (int)eCurrency.GOLD)
            {
                mCustomFX = CanvasFX.playGoldFX(mWheel.position, pQuantity);
            }
            else if (currencyType == (int)eCurrency.CRYTAL)
            {
                mCustomFX = CanvasFX.playCrytalFX(mWheel.position, pQuantity);
            }
        }

        /// <summary>
        /// Restores every slice to its default sprite, then highlights the slice whose center is
        /// nearest the checker. Only slices closer than 100 world units count, so if none is that
        /// close, nothing is highlighted. It runs on every tween update, so the highlight follows
        /// the wheel.
        /// </summary>
        private void showHightLightPiece()
        {
            var closestId = -1;
            var closestDistance = 100f;
            for (var i = 0; i < this.spinPieces.Count; i++)
            {
                this.spinPieces[i].reset();

                var d = Vector2.Distance(this.spinPieces[i].center.position, mChecker.position);
                if (d < closestDistance)
                {
                    closestDistance = d;
                    closestId = i;
                }
            }

            if (this.mCurrentPieceIndex != closestId)
            {
                this.mCurrentPieceIndex = closestId;
            }

            if (closestId != -1)
                this.spinPieces[closestId].setSprite(mHightLightPiece);
        }

        /// <summary>
        /// Sets up the button for buying a spin for 60 gems. It shows it active when the player can
        /// afford the gems, and greyed and disabled when they cannot. Callers only use it after
        /// checkFreeSpin has returned false.
        /// </summary>
        private void checkPrice()
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();

            if (currencyGroup.canPayGem(new BigNumberAlpha(60)))
            {
                mImgButton.sprite = SpritesCollection.instance.GetOtherIcon("btnPurpleMedium2");
                mBtnSpin.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("6A1370FF");
                mBtnSpin.enabled = true;
            }
            else
            {
                mImgButton.sprite = SpritesCollection.instance.GetOtherIcon("btnPurpleMedium2Disable");
                mImgButton.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
                mBtnSpin.enabled = false;
            }

            mTxtFreeSpinCountdown.SetActive(true);
            mTxtPrice.text = 60.ToString();
            mTxtSpin.text = "SPIN ";

            mTxtPrice.SetActive(true);
            mImgCurrencyIcon.SetActive(true);
        }

        /// <summary>
        /// Recounts usable spins from stock and the free spin cooldown, and sets mIsTimeOut. A
        /// cooldown of zero or less counts one extra spin. Returns true and shows the green free
        /// button with an x count when any spin is usable; returns false when the player must pay.
        /// </summary>
        private bool checkFreeSpin()
        {
            mQuantity = GameData.getInstance().getRewardGroup().getSpinQuantity();
            float cooldownTime = GameData.getInstance().getFreeSpinCooldown();
            cooldownTime = cooldownTime > 0 ? cooldownTime : 0;
            mFreeSpinCoutdown.Value = (int)cooldownTime;

            if (mFreeSpinCoutdown.Value == 0)
            {
                mQuantity++;
                mIsTimeOut = true;

                mTxtFreeSpinCountdown.SetActive(false);
                mTxtFreeSpinCountdown.text = string.Empty;
            }
            else
            {
                mIsTimeOut = false;
            }

            if (mQuantity > 0)
            {
                mTxtSpin.text = "FREE NOW";
                mTxtSpinQuantity.SetActive(true);
                mTxtSpinQuantity.text = "x" + mQuantity;

                mTxtPrice.SetActive(false);
                mImgCurrencyIcon.SetActive(false);

                mImgButton.sprite = SpritesCollection.instance.GetOtherIcon("btnGreenMedium2");
                mBtnSpin.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("10581DFF");
                return true;
            }
            else
            {
                mTxtSpinQuantity.SetActive(false);
                return false;
            }
        }

        private void onGemChanged(GemChangeEvent e)
        {
            if (!checkFreeSpin()) { checkPrice(); }
        }

        /// <summary>
        /// Locks or unlocks the spin button and swaps the price box for the waiting box. Unlocking
        /// does not reset the button sprite; callers run checkFreeSpin or checkPrice right after to
        /// restore it.
        /// </summary>
        private void spinning(bool value)
        {
            mIsSpinning = value;
            mPriceBox.SetActive(!value);
            mWaitingBox.SetActive(value);
            mBtnSpin.enabled = !value;

            if (value)
            {
                mImgButton.sprite = SpritesCollection.instance.GetOtherIcon("btnPurpleMedium2Disable");
                mBtnSpin.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
            }
        }

        /// <summary>
        /// Stops the old update coroutine first so that only one once-a-second loop is running.
        /// </summary>
        private void updateCoutdown()
        {
            if (mUpdateCoroutine != null) { StopCoroutine(mUpdateCoroutine); }
            mUpdateCoroutine = StartCoroutine(iECustomUpdate());
        }
    }
}
