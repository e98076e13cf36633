/*
 * Drives the artifact screen: it lays out artifact cards in rows of five, previews the rune
 * rewards a reset would give, and opens the reset-detail and attribute panels. create must run
 * first, since it builds the card list, instantiates both panels under the scene and subscribes to
 * stage changes; refresh then grows the grid and rebinds cards to slots. OnEnable and
 * onStageChanged apply the same rule to the reset button, enabling it only once the stage for
 * GameConstants.MIN_RESETABLE_WAVE is reached, and OnDestroy drops the stage listener that create
 * added.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class ArtifactView : MonoBehaviour
    {
        /// <summary>
        /// Cards per row; refresh also divides slot counts by it to get row counts.
        /// </summary>
        private const int ITEMS_PER_ROW = 5;
        /// <summary>
        /// Minimum number of rows shown, however few slots are in use.
        /// </summary>
        private const int DEFAULT_ROWS = 4;
        private const int MAX_RESET_REWARD_ROWS = 3;

        public Button buttonReset;
        public Transform artifactContentPanel;

        [Header("Prefabs")]
        public ArtifactRowList artifactRowList;

        [SerializeField]
        private ScrollRect mScrollView;
        
        [Header("* reset detail")]
        [SerializeField]
        private Text mResetNote;

        [SerializeField]
        private ResetDetailPopup mResetDetail;

        [SerializeField]
        private Image mImgResetButton;

        [SerializeField]
        private Transform mArtifactsRewardGrid;

        [SerializeField]
        private ArtifactReward mArtifactRewardPrefab;

        [Header("* attributes detail")]
        [SerializeField]
        private Button mBtnAttributesStatic;

        [SerializeField]
        private Text mTxtAttributesTotal;

        [SerializeField]
        private AttributesStaticPanel mAttributesStaticPanel;

        /// <summary>
        /// Pool of reward widgets for the reset preview; create seeds it with the serialized item,
        /// and refresh passes the first entry's GameObject to obtain whenever it needs a row.
        /// </summary>
        private List<ArtifactReward> mArtifactRewards = new List<ArtifactReward>();

        /// <summary>
        /// Every card across all rows in row order; a card's index is the slot number passed to
        /// setSlot.
        /// </summary>
        private List<ArtifactCard> mArtifactCardList;
        private BigPopUpScene mScene;

        public ArtifactInfoBoard artifactInfoBoard;

        /// <summary>
        /// Looked up on each access rather than cached, so OnDestroy can test for a missing game
        /// instance.
        /// </summary>
        private RGame mRgame { get { return RGame.getInstance(); } }

        /// <summary>
        /// Re-evaluates the reset gate each time the screen opens, because onStageChanged ignores
        /// events while the view is disabled. When locked, the button component is disabled, its
        /// sprite swapped to the greyed one and the note shown.
        /// </summary>
        private void OnEnable()
        {
            if (LogicGeneral.checkReachStage(LogicGeneral.calcStage(GameConstants.MIN_RESETABLE_WAVE)))
            {
                this.mResetNote.enabled = false;
                this.buttonReset.enabled = true;
                this.mImgResetButton.sprite = SpritesCollection.instance.GetOtherIcon("btnGreenBig");
                mImgResetButton.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("10581DFF");
            }
            else
            {
                this.mResetNote.enabled = true;
                this.buttonReset.enabled = false;
                this.mImgResetButton.sprite = SpritesCollection.instance.GetOtherIcon("btnGreenBigDisable");
                mImgResetButton.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
            }
        }
        /// <summary>
        /// Closing the screen also closes the attributes and reset-detail panels, which live under
        /// the scene rather than under this view.
        /// </summary>
        private void OnDisable()
        {
            mAttributesStaticPanel.hidePanel();
            this.mResetDetail.hidePanel();
        }

        private void OnDestroy()
        {
            if (this.mRgame != null)
            {
                this.mRgame.getEventDispatcher().removeListener<StageChangeEvent>(this.onStageChanged);
            }
        }

        /// <summary>
        /// Must be called once, before refresh or getFistArtifactCard, since mArtifactCardList is
        /// only created here.
        /// </summary>
        public void create(BigPopUpScene pScene)
        {
            this.mScene = pScene;
            this.mArtifactCardList = new List<ArtifactCard>();

            // The serialized reward item becomes the pool's first entry and is freed straight
            // away, so it serves as the template for the rows refresh obtains.
            this.mArtifactRewards.Add(this.mArtifactRewardPrefab);
            ralderix.ComponentExtension.free(this.mArtifactRewards);

            this.mRgame.getEventDispatcher().addListener<StageChangeEvent>(this.onStageChanged);

            this.buttonReset.onClick.AddListener(btnReset_pressed);

            this.artifactInfoBoard.create();

            // The popup and attribute panel are cloned under the scene transform and the fields
            // then point at the clones; the reset popup gets a back reference to this view.
            this.mResetDetail = Instantiate(this.mResetDetail, this.mScene.transform);
            this.mResetDetail.initialize();
            mResetDetail.setArtifactView(this);
            mResetDetail.SetActive(false);

            this.mBtnAttributesStatic.onClick.AddListener(btnAttributesStatic_Pressed);

            mAttributesStaticPanel = Instantiate(mAttributesStaticPanel, mScene.transform);

            mResetDetail.SetActive(false);

            this.mResetNote.text = string.Format("Available at stage {0}", LogicGeneral.calcStage(GameConstants.MIN_RESETABLE_WAVE) - 1);
        }

        /// <summary>
        /// The null check is Unity's destroyed-object test, guarding against the event reaching a
        /// view that has already been destroyed; a disabled view returns early and is brought up to
        /// date by OnEnable instead.
        /// </summary>
        private void onStageChanged(StageChangeEvent e)
        {
            if (this == null)
            {
                return;
            }

            if (this.isActiveAndEnabled == false)
            {
                return;
            }
            
            if (LogicGeneral.checkReachStage(LogicGeneral.calcStage(GameConstants.MIN_RESETABLE_WAVE)))
            {
                this.mResetNote.enabled = false;
                this.buttonReset.enabled = true;
                this.mImgResetButton.sprite = SpritesCollection.instance.GetOtherIcon("btnGreenBig");
                mImgResetButton.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("10581DFF");
            }
            else
            {
                this.mResetNote.enabled = true;
                this.buttonReset.enabled = false;
                this.mImgResetButton.sprite = SpritesCollection.instance.GetOtherIcon("btnGreenBigDisable");
                mImgResetButton.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
            }
        }

        /// <summary>
        /// Builds the five summary lines for the reset-detail popup and shows it. Rune amounts
        /// match refresh: bonusRune is the rune value with the allies' RUNE artifact bonus minus
        /// the plain value, so the collected total is base plus bonus plus saved runes. Only the
        /// item line carries a note, and the last two lines carry icons.
        /// </summary>
        private void btnReset_pressed()
        {
            GameData gameData = GameData.getInstance();
            ArtifactGroup artifactGroup = gameData.getArtifactGroup();
            RewardGroup rewardGroup = gameData.getRewardGroup();

            int wave = gameData.getGamePlayGroup().getCurrentWave();

            int stage = LogicGeneral.calcStage(wave);

            float runePoint = LogicGeneral.calcRunePoint(wave);
            float bonusRune = LogicGeneral.calcRunePoint(wave, artifactGroup.getAlliesArtifactBonus().getAttribute(ArtifactData.DETAIL_ATTRIBUTES.RUNE)) - runePoint;

            var adventureLines = new List<ResetDetailPopup.AdventureInfoLine>();

            adventureLines.Add(new ResetDetailPopup.AdventureInfoLine()
            {
                description = string.Format("Defeat {0} bosses", gameData.getPlayTrackingGroup().bossKillCount)
            });

            adventureLines.Add(new ResetDetailPopup.AdventureInfoLine()
            {
                description = string.Format("Complete {0} stages", stage - 1)
            });

            int totalItem = gameData.getAlliesGroup().countTotalItem();
            // Singular for 0 or 1, plural from 2 up, e.g. 1 gives "Found 1 item" and 3 gives
            // "Found 3 items".
            adventureLines.Add(new ResetDetailPopup.AdventureInfoLine()
            {
                description = string.Format(totalItem >= 2 ? "Found {0} items" : "Found {0} item", totalItem),
                note = "(!) Reset after going Home"
            });

            adventureLines.Add(new ResetDetailPopup.AdventureInfoLine()
            {
                description = string.Format("Collect {0}", LogicGeneral.formatUnit((runePoint + bonusRune + rewardGroup.getSavedRune()).ToString("#"), 3)),
                icon = SpritesCollection.instance.GetOtherIcon("iconFoodSmall"),
            });

            PowerUpData power = gameData.getPowerUpGroup().getPowerUpById((int)PowerUpData.PowerUpType.BONUS_RUNE);
            adventureLines.Add(new ResetDetailPopup.AdventureInfoLine()
            {
                description = string.Format("Collect {0}", 1),
                icon = power.getIcon()
            });
            this.mResetDetail.SetActive(true);
            this.mResetDetail.show(adventureLines);
        }

        /// <summary>
        /// Unlike OnDisable, this also hides the hosting scene.
        /// </summary>
        public void hideScene()
        {
            mAttributesStaticPanel.hidePanel();
            this.mResetDetail.hidePanel();
            this.mScene.hideScene();
        }

        internal ResetDetailPopup getResetDetailPanel()
        {
            return mResetDetail;
        }

        /// <summary>
        /// Rebuilds the grid and reward preview from current game data. Row count is slots / 5 + 1
        /// with integer division, capped at max slots / 5 and raised to DEFAULT_ROWS; e.g. 12 slots
        /// with a 30-slot maximum gives 2 + 1 = 3, the cap of 6 is not hit, and the floor lifts it
        /// to 4 rows, 20 cards, so the text reads "12/20". Rows are only ever added, never removed.
        /// </summary>
        public void refresh()
        {
            artifactInfoBoard.hideBoard();

            GameData gameData = GameData.getInstance();
            ArtifactGroup artifactGroup = gameData.getArtifactGroup();

            int totalSlot = artifactGroup.getTotalSlots();

            int rows = MathUtils.floorToInt(totalSlot / ITEMS_PER_ROW) + 1;
            if (rows > artifactGroup.getMaxArtifactSlot() / ITEMS_PER_ROW)
            {
                rows = artifactGroup.getMaxArtifactSlot() / ITEMS_PER_ROW;
            }

            if (rows < DEFAULT_ROWS)
            {
                rows = DEFAULT_ROWS;
            }

            // Existing rows are counted from the panel's children, so the panel must hold nothing
            // but rows.
            int totalRows = artifactContentPanel.childCount;

            if (totalRows < rows)
            {
                for (int i = totalRows; i < rows; i++)
                {
                    var artifactRow = UIHelper.instantiate(artifactRowList, artifactContentPanel).create(this, ITEMS_PER_ROW);
                    ArtifactCard[] cards = artifactRow.getCardsArray();
                    for (int j = 0; j < cards.Length; j++)
                    {
                        mArtifactCardList.Add(cards[j]);
                        // Only newly created cards get the click handler, so each card is wired
                        // exactly once.
                        cards[j].setShowInfoOnclick(showArtifactInfo);
                    }
                }
            }

            int totalcard = mArtifactCardList.Count;
            // Every card, old or new, is rebound to its index on each refresh.
            for (int i = 0; i < totalcard; i++)
            {
                ArtifactCard card = mArtifactCardList[i];
                card.setSlot(i, artifactGroup);
            }

            // All reward widgets are freed before the three preview rows are filled again: base
            // runes for the stage, bonus plus saved runes, and a single power-up.
            ralderix.ComponentExtension.free(this.mArtifactRewards);
            int wave = gameData.getGamePlayGroup().getCurrentWave();

            int stage = LogicGeneral.calcStage(wave);
            float runePoint = LogicGeneral.calcRunePoint(wave);
            float bonusRune = LogicGeneral.calcRunePoint(wave, artifactGroup.getAlliesArtifactBonus().getAttribute(ArtifactData.DETAIL_ATTRIBUTES.RUNE)) - runePoint;

            long savedRune = gameData.getRewardGroup().getSavedRune();

            var artifactRward = ralderix.ComponentExtension.obtain(this.mArtifactRewards, this.mArtifactRewards[0].gameObject, this.mArtifactsRewardGrid);
            artifactRward.setReward(ralderix.Utils.formatString("Stage {0}", stage), runePoint, SpritesCollection.instance.GetOtherIcon("iconFoodSmall"));
            ralderix.ComponentExtension.SetActive(artifactRward, true).transform.Reset();

            artifactRward = ralderix.ComponentExtension.obtain(this.mArtifactRewards, this.mArtifactRewards[0].gameObject, this.mArtifactsRewardGrid);
            artifactRward.setReward("Bonus", bonusRune + savedRune, SpritesCollection.instance.GetOtherIcon("iconFoodSmall"));
            ralderix.ComponentExtension.SetActive(artifactRward, true).transform.Reset();

            PowerUpData powerUpData = gameData.getPowerUpGroup().getPowerUpById((int)PowerUpData.PowerUpType.BONUS_RUNE);
            artifactRward = ralderix.ComponentExtension.obtain(this.mArtifactRewards, this.mArtifactRewards[0].gameObject, this.mArtifactsRewardGrid);
            artifactRward.setReward("Power Up", 1f, powerUpData.getIcon());
            ralderix.ComponentExtension.SetActive(artifactRward, true).transform.Reset();

            mTxtAttributesTotal.text = string.Format("{0}/{1}",totalSlot,totalcard);
        }

        private void showArtifactInfo(ArtifactCard pCard)
        {
            artifactInfoBoard.showInfo(pCard);
        }

        /// <summary>
        /// Returns null when no rows have been built yet, i.e. before the first refresh.
        /// </summary>
        public ArtifactCard getFistArtifactCard()
        {
            if (mArtifactCardList.Count > 0)
            {
                return mArtifactCardList[0];
            }
            return null;
        }

        private void btnAttributesStatic_Pressed()
        {
            mAttributesStaticPanel.SetActive(true);
        }

        /// <summary>
        /// True locks vertical scrolling, false restores it.
        /// </summary>
        public void LockScrollView(bool pValue)
        {
            mScrollView.vertical = !pValue;
        }
    }
}
