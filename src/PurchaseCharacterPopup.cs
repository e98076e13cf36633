/*
 * Popup that grows a character's card collection and animates the card progress bar through every
 * rank-up this causes. It is filled by setInfo, and the cards then come from one of two gem-paid
 * options (1 or 10 cards, priced from the daily offer buy count) or from rewardCharacter. process
 * cancels earlier tweens and the running coroutine, then starts iEProcess. iEProcess writes the
 * cards to CharacterData at once and then replays the gain as tweens. After each rank reached it
 * runs the overridable iEPlayRankUpFX. setInfo must run before any purchase or reward, because
 * updateProgress writes to the ObservedValue created there.
 */
using Firebase.Analytics;
using ralderix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class PurchaseCharacterPopup : BasePanel
    {
        /// <summary>
        /// DESCRIPTION_1 is used when at most one card remains and DESCRIPTION_2 otherwise; both
        /// take the remaining count and the next rank to reach.
        /// </summary>
        private const string DESCRIPTION_1 = "{0} more card to rank {1}";
        private const string DESCRIPTION_2 = "{0} more cards to rank {1}";
        private const string DESCRIPTION_3 = "Need at least 1 card to be available";
        private const int OPTION_1_QUANTITY = 1;
        private const int OPTION_2_QUANTITY = 10;
        [SerializeField] Sprite normalBarSprite;
        [SerializeField] Sprite rareBarSprite;
        [SerializeField] Sprite epicBarSprite;
        [Header("Info")]
        [SerializeField] GameObject mInfoBox;
        [SerializeField] Text mTxtName;
        [SerializeField] protected Text mTxtBarValue;
        [SerializeField] Image mImgProcessBorder;
        [SerializeField] Image mImgProcessValue;
        [SerializeField] Text mTxtProcessValue;
        [SerializeField] Image mImgIcon;

        [SerializeField] protected Text mTxtDescription;
        [SerializeField] protected GameObject mRankUpInfo;
        [SerializeField] protected Text mTxtRankUpHP;
        [SerializeField] protected Text mTxtRankUpAtk;
        [SerializeField] protected Image mImgSkillIcon;
        [SerializeField] protected CanvasGroup mRankUpAuraFX;

        [Header("Options")]
        [SerializeField] Button mBtnOption1;
        [SerializeField] Text mTxtOption1Price;
        [SerializeField] Button mBtnOption2;
        [SerializeField] Text mTxtOption2Price;
        [SerializeField] Text mTxtOption1;
        [SerializeField] Text mTxtOption2;

        [Header("FX")]
        [SerializeField] protected Image mImgProcessBarBloom;
        [SerializeField] Image mImgIconBloom;


        /// <summary>
        /// Ids of running LeanTween tweens; process cancels all of them before starting a new run
        /// so an old animation cannot keep writing to the bar.
        /// </summary>
        protected System.Collections.Generic.List<int> mLeanIds = new List<int>();
        Coroutine mProcessCoroutine;
        /// <summary>
        /// True only while process is preparing a run; iEProcess clears it before its first yield,
        /// so it covers the data update rather than the whole animation.
        /// </summary>
        bool mIsProcessing = false;
        protected CharacterData mCharacterData = null;

        int mOption1Cost = 0;
        int mOption2Cost = 0;
        /// <summary>
        /// A negative index means the popup is not tied to a daily offer; costs and buy counts are
        /// then left untouched.
        /// </summary>
        int mDailyOfferIndex = -1;

        /// <summary>
        /// Rebuilt in setInfo for each character, starting at the current card count;
        /// updateProgress feeds it truncated bar values.
        /// </summary>
        ObservedValue<int> observedProgress = null;
        int leanIdAuraFX = 0;


        #region BASE_PANEL
        protected override void OnEnable()
        {
            base.OnEnable();
            // Resets the rank-up parts each time the popup opens, so a previous rank-up does not
            // stay on screen.
            mRankUpInfo.SetActive(false);
            mTxtDescription.SetActive(true);
            mRankUpAuraFX.SetActive(false);
            mImgSkillIcon.transform.parent.SetActive(false);
        }

        public override void initialize()
        {
            base.initialize();
            mType = PanelType.Popup;
            mBtnOption1.onClick.AddListener(btnOption1_Pressed);
            mBtnOption2.onClick.AddListener(btnOption2_Pressed);
            // Button labels are set once here from the quantity constants that process also uses,
            // so the label and the delivered count stay in step.
            mTxtOption1.text = string.Format("Buy {0} card", OPTION_1_QUANTITY);
            mTxtOption2.text = string.Format("Buy {0} cards", OPTION_2_QUANTITY);
        }


        internal virtual void setInfo(CharacterData pCharacterData, int pDailyOfferIndex)
        {
            mBtnOption1.gameObject.SetActive(true);
            mBtnOption2.gameObject.SetActive(true);
            mDailyOfferIndex = pDailyOfferIndex;
            mCharacterData = pCharacterData;
            // updateInfo writes a progress description first; for rank 0 it is then replaced with
            // DESCRIPTION_3, so this order matters.
            updateInfo(mCharacterData);
            if (mDailyOfferIndex >= 0)
            {
                // Prices are computed only for daily offers; otherwise the option costs keep their
                // previous values.
                updateCosts(mCharacterData.getRarity());
            }
            if (mCharacterData.getCurrentRank() == 0)
            {
                mTxtDescription.text = DESCRIPTION_3;
            }
            switch (mCharacterData.getRarity())
            {
                case Rarity.COMMON:
                    mImgProcessValue.color = Utils.hexToColor("57D2FFFF");
                    mImgProcessBorder.sprite = normalBarSprite;
                    break;
                case Rarity.RARE:
                    mImgProcessValue.color = Utils.hexToColor("E84FFFFF");
                    mImgProcessBorder.sprite = rareBarSprite;
                    break;
                case Rarity.EPIC:
                    mImgProcessValue.color = Utils.hexToColor("F6C547FF");
                    mImgProcessBorder.sprite = epicBarSprite;
                    break;
            }
            Color lBloomColor = Color.white;
            lBloomColor.a = 0;
            // Bloom images start fully transparent so later highlights fade in from nothing.
            mImgProcessBarBloom.color = lBloomColor;
            if (mImgIconBloom != null)
            {
                mImgIconBloom.color = lBloomColor;
            }
            if (mImgIcon != null)
            {
                mImgIcon.transform.localScale = Vector3.one;
            }


            observedProgress = new ObservedValue<int>((int)mCharacterData.getCardCollected());
            // The rising-bar sound is attached to the fresh observed value, so the bar tweens in
            // iEProcess play it as they move.
            observedProgress.onValueChange = () => { SoundManager.PlayUISFX(SoundsCollection.KEY.upgrade_bar_run); };

        }

        internal void rewardCharacter(int pQuantity)
        {
            // Reward mode hides both purchase buttons and passes true, so the panel hides itself
            // two seconds after the animation ends.
            mBtnOption1.gameObject.SetActive(false);
            mBtnOption2.gameObject.SetActive(false);
            process(pQuantity, true);
        }
        #endregion BASE_PANEL

        #region PRIVATE_METHODS

        void btnOption1_Pressed()
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
            // payGem's result gates everything: on false no cards are given, no sound plays and
            // nothing is logged.
            if (currencyGroup.payGem(BigNumberAlpha.Create(mOption1Cost)))
            {
                SoundManager.PlayUISFX(SoundsCollection.KEY.card_offer_bought);
                process(OPTION_1_QUANTITY, false);
                if (RFirebaseManager.analytics != null)
                    RFirebaseManager.analytics.LogEvent("total_gem_spent_to_offer", "total_gem", mOption1Cost);
            }
        }


        void btnOption2_Pressed()
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
            if (currencyGroup.payGem(BigNumberAlpha.Create(mOption2Cost)))
            {
                SoundManager.PlayUISFX(SoundsCollection.KEY.card_offer_bought);
                process(OPTION_2_QUANTITY, false);
                if (RFirebaseManager.analytics != null)
                    RFirebaseManager.analytics.LogEvent("total_gem_spent_to_offer", "total_gem", mOption2Cost);
            }
        }


        void process(int pQuantity, bool pAutoHide)
        {
            // A second call made while a run is being prepared is dropped rather than queued.
            if (mIsProcessing == true)
            {
                return;
            }
            mIsProcessing = true;
            Color lBloomColor = Color.white;
            lBloomColor.a = 0;
            if (mImgIconBloom != null)
            {
                mImgIconBloom.color = lBloomColor;
            }
            if (mImgIcon != null)
            {
                mImgIcon.transform.localScale = Vector3.one;
            }

            // Cancelling tweens and stopping the old coroutine lets a new purchase restart the
            // animation from the data's current state.
            foreach (var iD in mLeanIds)
            {
                LeanTween.cancel(iD);
            }
            mLeanIds.Clear();
            if (mProcessCoroutine != null)
            {
                StopCoroutine(mProcessCoroutine);
            }
            // The coroutine runs synchronously up to its first yield, so by the time this returns
            // the cards are already collected and mIsProcessing is false again.
            mProcessCoroutine = StartCoroutine(iEProcess(pQuantity, pAutoHide));
            mRankUpAuraFX.SetActive(false);

            // The same event is logged for gem purchases and for rewards.
            if (RFirebaseManager.analytics != null)
                RFirebaseManager.analytics.LogEvent("buy_hero", new Parameter[]
                {
                    new Parameter("hero_rarity", mCharacterData.getRarityName()),
                new Parameter("hero_name", mCharacterData.getName())
                });
        }

        IEnumerator iEProcess(int pQuantity, bool pAutoHide)
        {
            updateInfo(mCharacterData);
            int lCurrentRank = mCharacterData.getCurrentRank();
            // Collected count and target are captured before collectCard so the animation can
            // replay the gain from the old state.
            int lCurrentCollected = (int)mCharacterData.getCardCollected();
            int lNextTarget = (int)mCharacterData.getNextTarget();
            // A rank-0 character gains one extra rank on its first rank-up, going from 0 to 2, and
            // formatRank shows rank 0 as 1.
            int lOffsetRank = lCurrentRank == 0 ? 1 : 0;
            int quantity = pQuantity;
            mCharacterData.collectCard(quantity);
            DailyOfferData lDailyOfferData = GameData.getInstance().getDailyOfferData();
            if (mDailyOfferIndex >= 0)
            {
                lDailyOfferData.addBuyCount(mDailyOfferIndex, quantity);
            }
            // Recomputed after addBuyCount, because the daily offer price depends on how many were
            // already bought today.
            updateCosts(mCharacterData.getRarity());
            mIsProcessing = false;
            // Example: rank 1, 3 of 5 cards, 10 bought. 13 ≥ 5, so the bar tweens 3 to 5 and the
            // rank becomes 2; quantity becomes 8 and the bar restarts at 0. If rank 2 needs 10
            // cards, the loop ends and the remainder tween below fills 0 to 8.
            while ((quantity + lCurrentCollected) >= lNextTarget)
            {
                bool wait = true;
                // The bar is moved by a tween and the coroutine polls wait each frame until the
                // completion callback clears it; ignoring time scale keeps it running when the
                // game is paused.
                int leanId = LeanTween.value(lCurrentCollected, lNextTarget, getTimeTween(lNextTarget - lCurrentCollected)).setIgnoreTimeScale(true).setOnUpdate((float increaseValue) =>
                {
                    updateProgress(increaseValue, lNextTarget);
                }).setOnComplete(() =>
                {
                    wait = false;
                }).id;
                mLeanIds.Add(leanId);
                while (wait)
                {
                    yield return null;
                }
                updateRankInfo(lNextTarget, lNextTarget, lCurrentRank);
                lCurrentRank++;
                lCurrentRank += lOffsetRank;
                lOffsetRank = 0;
                yield return StartCoroutine(iEPlayRankUpFX(lCurrentRank));
                updateRankInfo(lNextTarget, lNextTarget, lCurrentRank);
                mTxtBarValue.text = formatRank(lCurrentRank);
                updateProgress(0, lNextTarget);
                // Only the cards needed to fill this rank are consumed; the rest carry over to the
                // next rank, starting from an empty bar.
                quantity -= (lNextTarget - lCurrentCollected);
                lCurrentCollected = 0;
                lNextTarget = mCharacterData.getNextTargetOfRank(lCurrentRank);
                updateRankInfo(lCurrentCollected, lNextTarget, lCurrentRank);
            }
            if (quantity > 0)
            {
                bool wait = true;
                int leanId = LeanTween.value(lCurrentCollected, lCurrentCollected + quantity, getTimeTween(quantity)).setIgnoreTimeScale(true).setOnUpdate((float increaseValue) =>
                {
                    updateProgress(increaseValue, lNextTarget);
                }).setOnComplete(() =>
                {
                    wait = false;
                }).id;
                mLeanIds.Add(leanId);
                while (wait)
                {
                    yield return null;
                }
                updateRankInfo(lCurrentCollected + quantity, lNextTarget, lCurrentRank);
            }
            // Ends by resyncing every field from CharacterData, the source of truth, in case the
            // animated values differ from it.
            updateInfo(mCharacterData);
            if (pAutoHide == true)
            {
                // Invoke looks up hidePanel by name after two seconds; it goes through the
                // override, which still checks mIsProcessing.
                Invoke("hidePanel", 2);
            }
        }

        protected virtual IEnumerator iEPlayRankUpFX(int pRank)
        {
            SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);
            if (mImgIconBloom != null)
            {
                // Highlight tween ids go into mLeanIds so that a new process run can cancel them.
                int lLeanId = FXController.SingleHightLight(mImgIconBloom, 0.5f);
                mLeanIds.Add(lLeanId);
            }
            mRankUpInfo.SetActive(true);
            mTxtDescription.SetActive(false);
            mTxtRankUpAtk.text = string.Format("+{0}%", getRankUpValue(pRank));
            mTxtRankUpHP.text = string.Format("+{0}%", getRankUpValue(pRank));
            showRankUpAuraFX(true);
            SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);
            // At most one skill icon is shown: the first of the three skills whose unlock rank
            // equals the new rank.
            SkillData lNewSkill = getNewSkill(pRank);
            if (lNewSkill != null)
            {
                mImgSkillIcon.transform.parent.SetActive(true);
                mImgSkillIcon.sprite = SpritesCollection.instance.GetSkillIcon(lNewSkill.getSkillIconName());
            }
            else
            {
                mImgSkillIcon.transform.parent.SetActive(false);
            }
            // The pauses add up to 0.95 seconds per rank-up, and iEProcess waits for all of them
            // before it moves the bar again.
            yield return new WaitForSeconds(0.25f);
            int lLeanId2 = FXController.SingleHightLight(mImgProcessBarBloom, 0.7f);
            mLeanIds.Add(lLeanId2);
            yield return new WaitForSeconds(0.35f);
            int lNextTarget = mCharacterData.getNextTargetOfRank(pRank);
            updateRankInfo(lNextTarget, lNextTarget, pRank);
            mTxtBarValue.text = formatRank(pRank);
            updateProgress(0, lNextTarget);
            yield return new WaitForSeconds(0.35f);
        }

        protected void updateProgress(double value, long target)
        {
            mTxtProcessValue.text = string.Format("{0}/{1}", (int)value, target);
            // Both values are doubles, so this is fractional: 4 of 10 gives 0.4.
            mImgProcessValue.fillAmount = (float)(value / target);
            observedProgress.Value = (int)value;
        }

        void updateInfo(CharacterData pData)
        {
            if (mImgIcon != null)
            {
                mImgIcon.sprite = pData.getUnlockedIcon();
            }
            mTxtName.text = pData.getName();
            int lCurrentRank = pData.getCurrentRank();
            long lCardCollected = pData.getCardCollected();
            long lNextTarget = pData.getNextTarget();
            mTxtBarValue.text = formatRank(lCurrentRank);
            mImgProcessValue.fillAmount = pData.getCollectedProgress();
            mTxtProcessValue.text = string.Format("{0}/{1}", lCardCollected, lNextTarget);
            updateRankInfo(lCardCollected, lNextTarget, lCurrentRank);
        }

        protected string getRankUpValue(int pRank)
        {
            // The cast applies to the power before the multiplication: rank 2 gives (int)1.5 × 100
            // = 100, and rank 3 gives (int)2.25 × 100 = 200.
            return LogicGeneral.formatUnit(string.Format("{0}", (int)Mathf.Pow(1.5f, (pRank - 1)) * 100), 3);
        }

        protected void updateRankInfo(long currentCollected, long nextTarget, int currentRank)
        {
            // Zero or one remaining card takes the singular text; the target is rank 2 when the
            // current rank is 0, otherwise the current rank plus one.
            if (nextTarget - currentCollected <= 1)
            {
                mTxtDescription.text = string.Format(DESCRIPTION_1, (nextTarget - currentCollected), formatRank(currentRank == 0 ? 2 : currentRank + 1));
            }
            else
            {
                mTxtDescription.text = string.Format(DESCRIPTION_2, (nextTarget - currentCollected), formatRank(currentRank == 0 ? 2 : currentRank + 1));
            }
        }

        float getTimeTween(long value)
        {
            // 0.1 seconds per card, capped at 0.6: 3 cards take 0.3 seconds, and 10 cards take
            // 0.6.
            float lTimeTween = value * 0.1f;
            if (lTimeTween > 0.6f)
            {
                lTimeTween = 0.6f;
            }
            return lTimeTween;
        }

        void updateCosts(int rarity)
        {
            if (mDailyOfferIndex < 0)
            {
                return;
            }
            DailyOfferData dailyOfferData = GameData.getInstance().getDailyOfferData();
            int lBuyCount = dailyOfferData.getToDayBuyCount(mDailyOfferIndex);
            // Each price covers the buy counts from today's count up to that count plus the
            // option's quantity, so prices follow how many were already bought today.
            mOption1Cost = LogicGeneral.calcDailyOfferCosts(rarity, lBuyCount, lBuyCount + OPTION_1_QUANTITY);
            mOption2Cost = LogicGeneral.calcDailyOfferCosts(rarity, lBuyCount, lBuyCount + OPTION_2_QUANTITY);
            mTxtOption1Price.text = mOption1Cost.ToString();
            mTxtOption2Price.text = mOption2Cost.ToString();
            checkPrice();
        }
        void checkPrice()
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
            // Button colours show whether the player can currently afford each option; clicks are
            // still gated by payGem.
            if (currencyGroup.canPayGem(BigNumberAlpha.Create(mOption1Cost)))
            {
                mBtnOption1.SwitchPurpleButtonColor_M(true);
            }
            else
            {
                mBtnOption1.SwitchPurpleButtonColor_M(false);
            }
            if (currencyGroup.canPayGem(BigNumberAlpha.Create(mOption2Cost)))
            {
                mBtnOption2.SwitchPurpleButtonColor_M(true);
            }
            else
            {
                mBtnOption2.SwitchGreenButtonColor_M(false);
            }
        }

        protected string formatRank(int rank)
        {
            // Ranks below 1 are shown as 1, so a rank-0 character displays as rank 1.
            return Utils.formatString("{0}", MathUtils.max(1, rank));
        }

        public override void hidePanel()
        {
            // Hiding is refused while a run is being prepared; once iEProcess has yielded, the
            // panel can hide during the animation.
            if (mIsProcessing == true)
            {
                return;
            }
            base.hidePanel();
        }

        protected SkillData getNewSkill(int pRank)
        {
            HeroSkill lHeroSkill = mCharacterData.getSkillData();
            // Checks skill indices 0 to 2 and returns the first whose unlock rank matches; null
            // means this rank unlocks no skill.
            for (int iIndex = 0; iIndex < 3; iIndex++)
            {
                SkillData lSkillData = lHeroSkill.getSkillByIndex(iIndex);
                int lRankToUnlock = lSkillData.getRankToUnlock();
                if (lRankToUnlock == pRank)
                {
                    return lSkillData;
                }
            }
            return null;
        }

        protected void showRankUpAuraFX(bool pValue)
        {
            if (pValue == true)
            {
                // Showing when already active, or hiding when already inactive, returns early so a
                // fade is not restarted.
                if (mRankUpAuraFX.gameObject.activeSelf == true)
                {
                    return;
                }
                mRankUpAuraFX.SetActive(true);
                LeanTween.cancel(leanIdAuraFX);
                // The object is activated before fading in so the fade is visible; when hiding, it
                // is deactivated only in the fade-out's completion callback.
                leanIdAuraFX = LeanTween.value(0, 1, 0.5f).setOnUpdate((float val) =>
                {
                    mRankUpAuraFX.alpha = val;
                }).setOnComplete(() =>
                {
                }).id;
            }
            else
            {
                if (mRankUpAuraFX.gameObject.activeSelf == false)
                {
                    return;
                }
                LeanTween.cancel(leanIdAuraFX);
                leanIdAuraFX = LeanTween.value(1, 0, 0.5f).setOnUpdate((float val) =>
                {
                    mRankUpAuraFX.alpha = val;
                }).setOnComplete(() =>
                {
                    mRankUpAuraFX.SetActive(false);
                }).id;
            }
        }
        #endregion PRIVATE_METHODS
    }
}
