/*
 * Draws one row of an objective list from an ObjectiveData entry and lets the player claim its
 * reward. The owning panel calls setUp once to wire the claim button. After that, show or SetInfo
 * binds an entry and subscribes to its onProgressChanged, so each progress change re-runs
 * updateInfo. Rebinding, removeEvents and OnDisable detach that handler from the previous entry.
 * updateInfo picks the reward display from the reward type, sets the progress bar and claim
 * button, and chooses the header icon from the objective category. Claiming sends a particle
 * effect toward a currency hub and calls claim on the data. When another target follows, a clone
 * of the row slides out while the row slides back in.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class ObjectiveProgress : MonoBehaviour
    {
        /// <summary>
        /// Reward codes matched against ObjectiveData.rewardType in both switches; the
        /// TYPE_-prefixed codes in this group are reward codes too and are compared only against
        /// rewardType.
        /// </summary>
        private const int REWARD_GEM = 1;
        private const int REWARD_GOLD = 2;
        private const int REWARD_ITEM = 3;
        private const int REWARD_NORMAL_CARD = 4;
        private const int REWARD_RARE_CARD = 5;
        private const int REWARD_EPIC_CARD = 6;
        private const int REWARD_RANDOM_CARD = 7;
        private const int REWARD_POWERUP = 8;
        private const int REWARD_FOOD = 9;
        private const int REWARD_CHEST = 10;
        private const int TYPE_UNLEASH_CARD = 12;
        private const int TYPE_LUCKY_SPINS = 13;
        private const int REWARD_RANDOM_CARD_FROM_GALAXY = 16;
        private const int TYPE_RUNE = 18;
        private const int TYPE_UNLOCK_SLOT = 19;
        private const int REWARD_CRYSTAL = 21;

        /// <summary>
        /// Objective category codes, compared only against mType; their values overlap the reward
        /// codes, so the two groups must never be mixed in one comparison.
        /// </summary>
        private const int TYPE_DAILY_QUEST = 1;
        private const int TYPE_MILESTONE = 2;
        private const int TYPE_ACHIEVEMENTS = 3;

        [Header("* Interact")]
        [SerializeField]
        private Image mImgBackground;
        /// <summary>
        /// The row background alternates between mDarkColor and mLightColor by the parity of the
        /// row index.
        /// </summary>
        [SerializeField]
        private Color mDarkColor;
        [SerializeField]
        private Color mLightColor;

        [Header("* Info")]
        [SerializeField]
        private Image mIcon;
        [SerializeField]
        private Text mTxtTitle;
        [SerializeField]
        private Text mTxtDescription;
        [SerializeField]
        private Image mImgRewardCurrency;
        [SerializeField]
        private Text mTxtRewardCurrency;
        [SerializeField]
        private Image mImgRewardIcon;
        [SerializeField]
        private Button mBtnClaim;
        [SerializeField]
        private Text mTxtRewardDes;
        [SerializeField]
        private Animator mAnimatorButton;

        [Header("* Process")]
        [SerializeField]
        private Image mNonProcessBar;
        [SerializeField]
        private Image mProcessBar;
        [SerializeField]
        private Text mTxtCompleted;
        [SerializeField]
        private Image mImgProgressValue;
        [SerializeField]
        private Text mTxtProgress;
        [SerializeField]
        private ProcessBarFX mProcessFX;

        /// <summary>
        /// The entry currently bound to this row; it stays null until the first show and is the
        /// object whose onProgressChanged this row listens to.
        /// </summary>
        private ObjectiveData mObjectiveData;

        /// <summary>
        /// mType and mIndex start at 0, so a non-forced SetInfo(0, 0) before any bind returns early
        /// without loading data; the first bind must go through show or a forced SetInfo.
        /// </summary>
        private int mType;
        private int mIndex;

        private ObjectivePanel mObjectivePanel;

        /// <summary>
        /// Blocks claim presses while PlayClaimFX runs; show resets it and the clone's tween
        /// completion clears it.
        /// </summary>
        private bool mPlayingFX;

        // Use this for initialization
        void Start()
        {

        }

        /// <summary>
        /// Only unsubscribes; nothing re-subscribes on enable, so the handler is attached again
        /// only by the next show.
        /// </summary>
        private void OnDisable()
        {
            if (mObjectiveData != null) mObjectiveData.onProgressChanged -= onProgressChanged;
        }

        /// <summary>
        /// Clearing listeners before adding keeps exactly one claim handler even when a pooled row
        /// is set up again.
        /// </summary>
        internal void setUp(ObjectivePanel pObjectivePanel)
        {
            mObjectivePanel = pObjectivePanel;

            mBtnClaim.onClick.RemoveAllListeners();
            mBtnClaim.onClick.AddListener (btnClaim_Pressed);
        }

        /// <summary>
        /// The old entry is unsubscribed first so its changes stop redrawing this row; when the
        /// same entry is shown again, -= then += still leaves a single subscription.
        /// </summary>
        internal void show(ObjectiveData pObjecitveData, int pIndex, int pType)
        {
            
            if (mObjectiveData != null)
            {
                mObjectiveData.onProgressChanged -= onProgressChanged;
            }

            mObjectiveData = pObjecitveData;
            mIndex = pIndex;
            mType = pType;
            mPlayingFX = false;
            mObjectiveData.onProgressChanged += onProgressChanged;

            updateInfo();
        }

        /// <summary>
        /// Skips the rebind when the row already shows this index and type, e.g. a scroll event
        /// that leaves row 5 at index 5 costs no redraw; pForceRefresh bypasses the check.
        /// </summary>
        internal void SetInfo(int pIndex, int pType, bool pForceRefresh = false)
        {
            if (pType == mType && pIndex == mIndex && !pForceRefresh) return;

            ObjectiveData objectiveData = mObjectivePanel.getObjectiveData(pIndex, pType);
            show(objectiveData, pIndex, pType);
        }

        internal int getIndex()
        {
            return mIndex;
        }

        internal ObjectiveData getData()
        {
            return mObjectiveData;
        }

        internal int getType()
        {
            return mType;
        }

        internal void removeEvents()
        {
            if (mObjectiveData != null)
            {
                mObjectiveData.onProgressChanged -= onProgressChanged;
            }

            mBtnClaim.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Redraws the whole row from the bound entry; requires show to have set mObjectiveData
        /// first. Example: indices 0 and 2 get mDarkColor, 1 and 3 get mLightColor.
        /// </summary>
        private void updateInfo()
        {
            if (mIndex % 2 == 0)
            {
                mImgBackground.color = mDarkColor;
            } else
            {
                mImgBackground.color = mLightColor;
            }

            // Both reward widgets are hidden first and each case turns on only the one it uses, so
            // a reward type with no case leaves both hidden.
            mTxtRewardCurrency.transform.parent.gameObject.SetActive(false);
            mImgRewardIcon.gameObject.SetActive(false);

            mTxtRewardDes.SetActive(false);
            int rewardId = mObjectiveData.rewardId;
            int rewardAmount = mObjectiveData.getRewardAmount();
            int rewardType = mObjectiveData.rewardType;
            var gameData = GameData.getInstance();
            var alliesGroup = gameData.getAlliesGroup();
            bool isFinished = mObjectiveData.isFinished();

            // Only the achievement header icon uses this, to pick a numbered icon.
            int currentTaget = mObjectiveData.getCurrentTarget();

            // Gem, gold, food and crystal show an amount with a currency icon while shouldDisplay
            // is true. Otherwise they fall back to the icon image, which setRewardIcon then
            // replaces with the lock icon. Every other reward type always uses the icon image.
            switch (rewardType)
            {
                case REWARD_GEM:
                    if (!mObjectiveData.shouldDisplay())
                    {
                        mImgRewardIcon.gameObject.SetActive(true);
                        // The cast selects the Sprite overload; because shouldDisplay is false on
                        // this branch, that overload assigns the lock icon and the null is never
                        // used.
                        setRewardIcon((Sprite)null);
                    } else
                    {
                        mTxtRewardCurrency.transform.parent.gameObject.SetActive(true);
                        mTxtRewardCurrency.text = rewardAmount.ToString();
                        mImgRewardCurrency.sprite = SpritesCollection.instance.GetOtherIcon("iconGem");
                        mTxtRewardCurrency.color = Utils.hexToColor("E880FFFF");
                    }
                    break;

                case REWARD_GOLD:
                    if (!mObjectiveData.shouldDisplay())
                    {
                        mImgRewardIcon.gameObject.SetActive(true);
                        setRewardIcon((Sprite)null);
                    }
                    else
                    {
                        mTxtRewardCurrency.transform.parent.gameObject.SetActive(true);
                        // Gold and crystal amounts go through formatUnit with 3, while gem and
                        // food amounts are shown as plain integers.
                        mTxtRewardCurrency.text = LogicGeneral.formatUnit(rewardAmount.ToString(), 3);
                        mImgRewardCurrency.sprite = SpritesCollection.instance.GetOtherIcon("iconGold");
                        mTxtRewardCurrency.color = Utils.hexToColor("FFB800FF");
                    }
                    break;

                case REWARD_FOOD:
                    if (!mObjectiveData.shouldDisplay())
                    {
                        mImgRewardIcon.gameObject.SetActive(true);
                        setRewardIcon((Sprite)null);
                    }
                    else
                    {
                        mTxtRewardCurrency.transform.parent.gameObject.SetActive(true);
                        mTxtRewardCurrency.text = rewardAmount.ToString();
                        mImgRewardCurrency.sprite = SpritesCollection.instance.GetOtherIcon("iconFood");
                        mTxtRewardCurrency.color = Utils.hexToColor("67E8FBFF");
                    }
                    break;

                case REWARD_CHEST:
                    mImgRewardIcon.gameObject.SetActive(true);

                    // rewardId 0, 1 and 2 pick the chest tier; any other id falls back to the same
                    // icon as 0.
                    if (rewardId == 0)
                        setRewardIcon("iconChestWooden");
                    else if (rewardId == 1)
                        setRewardIcon("iconChestSilver");
                    else if (rewardId == 2)
                        setRewardIcon("iconChestGolden");
                    else
                        setRewardIcon("iconChestWooden");
                
                    break;

                case REWARD_ITEM:
                    mImgRewardIcon.gameObject.SetActive(true);

                    // rewardId -1 means no specific item and shows a generic icon; otherwise the
                    // item's own icon is used, and when no item matches the id no sprite is set
                    // here.
                    if (rewardId == -1)
                        setRewardIcon("reward_item");
                    else
                    {
                        var itemAtt = gameData.getItemAtt(rewardId);
                        if (itemAtt != null)
                            setRewardIcon(itemAtt.getIcon());
                    }

                    break;

                case REWARD_NORMAL_CARD:
                case REWARD_RARE_CARD:
                case REWARD_EPIC_CARD:
                case REWARD_RANDOM_CARD:
                case REWARD_RANDOM_CARD_FROM_GALAXY:
                    
                    mImgRewardIcon.gameObject.SetActive(true);

                    // With rewardId -1, only the normal, rare and epic types have a generic icon;
                    // the random types get the placeholder and a log line.
                    if (rewardId == -1)
                    {
                        if (rewardType == REWARD_NORMAL_CARD) setRewardIcon("reward_normal_card");
                        else if (rewardType == REWARD_RARE_CARD) setRewardIcon("reward_rare_card");
                        else if (rewardType == REWARD_EPIC_CARD) setRewardIcon("reward_epic_card");
                        else
                        {
                            setRewardIcon("square32");
                            Debug.Log("this type does not have icon yet!");
                        }
                    }
                    else
                    {
                        var characterData = alliesGroup.getCharacterById(rewardId);
                        if (characterData != null)
                        {
                            // A finished objective always shows the character's unlocked icon; an
                            // unfinished one shows the black-and-white icon only for the galaxy
                            // random card.
                            if (isFinished)
                            {
                                setRewardIcon(characterData.getUnlockedIcon());
                            }
                            else
                            {
                                if (rewardType == REWARD_RANDOM_CARD_FROM_GALAXY)
                                    setRewardIcon(characterData.GetBWIcon());
                                else
                                    setRewardIcon(characterData.getUnlockedIcon()); //don't need b&w icon for other cases
                            }
                        }
                    }
                    break;

                case TYPE_UNLEASH_CARD:
                    mImgRewardIcon.gameObject.SetActive(true);

                    // The unleash reward shows the black-and-white character icon whether or not
                    // the objective is finished.
                    if (rewardId == -1)
                    {
                        setRewardIcon("BgLock");
                        Debug.Log("this type does not have icon yet!");
                    }
                    else
                    {
                        var characterData = alliesGroup.getCharacterById(rewardId);
                        if (characterData != null)
                        {
                            setRewardIcon(characterData.GetBWIcon());
                        }
                    }
                    break;

                // Both rewardId -1 and an id with no power-up data end on the same placeholder
                // sprite.
                case REWARD_POWERUP:
                    mImgRewardIcon.SetActive(true);

                    if (rewardId == -1)
                    {
                        setRewardIcon("square32");
                        Debug.Log("this type does not have icon yet!");
                    }
                    else
                    {
                        var powerUpGroup = gameData.getPowerUpGroup();
                        var powerUpData = powerUpGroup.getPowerUpById(rewardId);
                        if (powerUpData != null)
                        {
                            setRewardIcon(powerUpData.getIcon());
                        }
                        else 
                            setRewardIcon("square32");
                    }
                    break;

                // These three reward types show a fixed icon and ignore rewardId.
                case TYPE_LUCKY_SPINS:
                    mImgRewardIcon.SetActive(true);
                    setRewardIcon("iconLuckySpin");

                    break;

                case TYPE_RUNE:
                    mImgRewardIcon.SetActive(true);
                    setRewardIcon("iconUnlockBossMode");

                    break;

                case TYPE_UNLOCK_SLOT:
                    mImgRewardIcon.SetActive(true);
                    setRewardIcon("iconPlusSlot");

                    break;

                case REWARD_CRYSTAL:
                    if (!mObjectiveData.shouldDisplay())
                    {
                        mImgRewardIcon.gameObject.SetActive(true);
                        setRewardIcon((Sprite)null);
                    }
                    else
                    {
                        mTxtRewardCurrency.transform.parent.gameObject.SetActive(true);
                        mTxtRewardCurrency.text = LogicGeneral.formatUnit(rewardAmount.ToString(), 3);
                        mImgRewardCurrency.sprite = SpritesCollection.instance.GetOtherIcon("iconEmerald");
                        mTxtRewardCurrency.color = Utils.hexToColor("33FF00FF");
                    }
                    
                    break;
            }

            mTxtDescription.text = mObjectiveData.getDescription();
            mTxtTitle.text = mObjectiveData.getName();
            // Resetting the fill to 0 means that, when the progress bar is hidden, the header icon
            // switch below reads 0 and picks the not-reached icon.
            mImgProgressValue.fillAmount = 0f;

            mTxtCompleted.SetActive(false);
            // The button is shown by default; finished objectives hide it below, and enableButton
            // hides it for milestones.
            mBtnClaim.SetActive(true);
            // Locked objectives swap the progress bar for the plain bar and get a disabled button.
            if (!mObjectiveData.shouldDisplay())
            {
                mProcessBar.SetActive(false);
                mNonProcessBar.SetActive(true);
                enableButton(false);
            } else
            {
                mProcessBar.SetActive(true);
                mNonProcessBar.SetActive(false);
                mTxtProgress.text = mObjectiveData.getCurrentProgressText();
                mImgProgressValue.fillAmount = mObjectiveData.getCurrentProgress();

                mImgProgressValue.transform.parent.gameObject.SetActive(true);
                // Example: progress 0.6 gives a disabled button; 1.0 on an unfinished objective
                // enables it; a finished objective shows the completed label and hides the button
                // and bar.
                if (mImgProgressValue.fillAmount >= 1f && !mObjectiveData.isFinished())
                {
                    enableButton(true);
                } else
                {
                    enableButton(false);
                }

                if (mObjectiveData.isFinished())
                {
                    mImgProgressValue.transform.parent.gameObject.SetActive(false);
                    mTxtCompleted.SetActive(true);
                    mBtnClaim.SetActive(false);
                }
            }

            // Achievements take their header icon from the current target number: with
            // currentTarget 3, fill 0.4 gives "iconAchievement2" and fill 1 gives
            // "iconAchievement3". Quests and milestones switch between a 0 and a 1 variant.
            string iconId = string.Empty;
            switch (mType)
            {
                case TYPE_ACHIEVEMENTS:
                    if (mImgProgressValue.fillAmount >= 1f)
                    {
                        iconId = string.Format("iconAchievement{0}", currentTaget);
                    } else
                    {
                        iconId = string.Format("iconAchievement{0}", currentTaget - 1);
                    }
                    break;

                case TYPE_DAILY_QUEST:
                    if (mImgProgressValue.fillAmount >= 1f)
                    {
                        iconId = "iconDailyquest1";
                    }
                    else
                    {
                        iconId = "iconDailyquest0";
                    }
                    break;

                case TYPE_MILESTONE:
                    if (mImgProgressValue.fillAmount >= 1f)
                    {
                        iconId = "iconMilestone1";
                    }
                    else
                    {
                        iconId = "iconMilestone0";
                    }
                    break;
            }

            setCompleteIcon(iconId);
        }

        /// <summary>
        /// Milestones never show a claim button, whatever the value passed.
        /// </summary>
        private void enableButton(bool pValue)
        {
            if (mType == TYPE_MILESTONE) {
                mBtnClaim.SetActive(false);
                return;
            }

            // The work runs only when the state actually changes, so repeated calls with the same
            // value don't restart the bar effect or the animator. Turning off the Button component
            // keeps it visible but unclickable.
            if (mBtnClaim.enabled != pValue)
            {
                mBtnClaim.enabled = pValue;
                if (pValue)
                {
                    mProcessFX.activeFX(true);
                    mAnimatorButton.enabled = true;
                    mBtnClaim.GetComponent<Image>().sprite = SpritesCollection.instance.GetOtherIcon("btnGreenSquare");
                    mBtnClaim.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("10581DFF");
                }
                else
                {
                    mProcessFX.activeFX(false);
                    // Rebind returns the animator to its default pose before it is disabled, so
                    // the button is not left frozen partway through its animation.
                    mAnimatorButton.Rebind();
                    mAnimatorButton.enabled = false;
                    mBtnClaim.GetComponent<Image>().sprite = SpritesCollection.instance.GetOtherIcon("btnGreenSquareDisable");
                    mBtnClaim.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
                }
            }
        }

        private void setCompleteIcon(string pIconName)
        {
            mIcon.sprite = SpritesCollection.instance.GetOtherIcon(pIconName);
        }

        /// <summary>
        /// While shouldDisplay is false, both overloads show the lock icon and ignore their
        /// argument.
        /// </summary>
        private void setRewardIcon (string pIconName)
        {
            if (!mObjectiveData.shouldDisplay())
            {
                mImgRewardIcon.sprite = SpritesCollection.instance.GetOtherIcon("iconLockReward");
            } else
            {
                mImgRewardIcon.sprite = SpritesCollection.instance.GetOtherIcon(pIconName);
            }
        }

        private void setRewardIcon(Sprite pIcon)
        {
            if (!mObjectiveData.shouldDisplay())
            {
                mImgRewardIcon.sprite = SpritesCollection.instance.GetOtherIcon("iconLockReward");
            }
            else
            {
                mImgRewardIcon.sprite = pIcon;
            }
        }

        /// <summary>
        /// Any progress change on the bound entry redraws the whole row.
        /// </summary>
        private void onProgressChanged()
        {
            updateInfo();
        }

        /// <summary>
        /// Presses are ignored on finished objectives and during the slide effect. Every reward
        /// type starts its particles at the currency widget's position, even when that widget is
        /// hidden.
        /// </summary>
        private void btnClaim_Pressed()
        {
            if (mObjectiveData.isFinished() || mPlayingFX) return;

            int _rewardType = mObjectiveData.rewardType;

            switch (_rewardType)
            { 
                case REWARD_GEM:
                    CustomParticleFX fxGem = CanvasFX.playGemMinimalFX(mTxtRewardCurrency.transform.parent.position);
                    // The hub's display update is delayed by the same 0.3 start delay plus the
                    // distance-scaled duration given to the movement coroutine; the finish
                    // callback sets the delay back to 0.
                    float distanceGem = Vector2.Distance(fxGem.container.transform.position, mObjectivePanel.getGemHub().transform.position) * 0.08f;
                    mObjectivePanel.getGemHub().setDelayUpdate(0.3f + distanceGem);
                    StartCoroutine(fxGem.iEmoveEmitsSeparately(mObjectivePanel.getGemHub().transform, 0.3f, distanceGem, LeanTweenType.easeInCirc));
                    fxGem.onFinishedMovement = () => {
                        fxGem.clear();
                        fxGem.stop();

                        mObjectivePanel.getGemHub().setDelayUpdate(0f);
                    };

                    // Only gem rewards are logged to analytics, split by objective category.
                    if (RFirebaseManager.analytics != null)
                    {
                        if (mType == TYPE_MILESTONE)
                        {
                            RFirebaseManager.analytics.LogEvent("total_gem_from_milestones", "total_gem", mObjectiveData.rewardAmount);
                        } else if (mType == TYPE_ACHIEVEMENTS)
                        {
                            RFirebaseManager.analytics.LogEvent("total_gem_from_achievements", "total_gem", mObjectiveData.rewardAmount);
                        } else if (mType == TYPE_DAILY_QUEST)
                        {
                            RFirebaseManager.analytics.LogEvent("total_gem_from_daily_quests", "total_gem", mObjectiveData.rewardAmount);
                        }
                    }

                    break;

                case REWARD_GOLD:
                    CustomParticleFX fxGold = CanvasFX.playGoldMinimalFX(mTxtRewardCurrency.transform.parent.position);
                    float distancGold = Vector2.Distance(fxGold.container.transform.position, mObjectivePanel.getGoldHub().transform.position) * 0.08f;
                    mObjectivePanel.getGoldHub().setDelayUpdate(0.3f + distancGold);
                    StartCoroutine(fxGold.iEmoveEmitsSeparately(mObjectivePanel.getGoldHub().transform, 0.3f, distancGold, LeanTweenType.easeInCirc));
                    fxGold.onFinishedMovement = () => {
                        fxGold.clear();
                        fxGold.stop();

                        mObjectivePanel.getGoldHub().setDelayUpdate(0f);
                    };
                    break;

                case REWARD_FOOD:
                    CanvasFX.playRuneMinimalFX(mTxtRewardCurrency.transform.parent.position);
                    break;

                case REWARD_CRYSTAL:
                    CanvasFX.playCrytalMinimalFX(mTxtRewardCurrency.transform.parent.position);
                    break;

                default:
                    CanvasFX.playStarMinimalFX(mTxtRewardCurrency.transform.parent.position);
                    break;
            }

            // hasNextTarget is read before claim, so it describes the entry as it was when the
            // button was pressed.
            if (mObjectiveData.hasNextTarget())
                PlayClaimFX();

            mObjectiveData.claim();
            SoundManager.getInstance().onRewardClaimed();
        }

        /// <summary>
        /// Example: with a width of 600 and x at 0, the clone slides from 0 to 600 over 1s after a
        /// 0.25s delay and is then deactivated. Meanwhile the row itself jumps to -600 and slides
        /// back to 0 on the same timing. The clone's completion clears mPlayingFX.
        /// </summary>
        private void PlayClaimFX()
        {
            mPlayingFX = true;
            var rect = GetComponent<RectTransform>();
            var originalWidth = rect.sizeDelta.x;

            var clone = mObjectivePanel.CloneObj(this);

            clone.transform.position = transform.position;

            var cloneRect = clone.GetComponent<RectTransform>();

            LeanTween.value(cloneRect.anchoredPosition.x, cloneRect.anchoredPosition.x + originalWidth, 1f)
                .setDelay(0.25f)
                .setEase(LeanTweenType.easeInOutCubic)
                .setOnUpdate((float val) =>
                {
                    cloneRect.SetX(val);
                }).setOnComplete(() => {
                    mPlayingFX = false;
                    clone.SetActive(false);
                });

            // The row is moved left first so that the tween's start value, read on the next line,
            // is one width left of where the row ends.
            rect.SetX(rect.anchoredPosition.x - originalWidth);
            LeanTween.value(rect.anchoredPosition.x, rect.anchoredPosition.x + originalWidth, 1f)
                .setDelay(0.25f)
                .setEase(LeanTweenType.easeInOutCubic)
                .setOnUpdate((float val) =>
                {
                    mPlayingFX = false;
                    rect.SetX(val);
                });
        }
    }
}
