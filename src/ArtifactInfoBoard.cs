/*
 * Detail panel for the selected artifact card. It moves itself into that card's row, grows the row
 * to make room, and shows the name, description and reroll cost. The reroll button computes a
 * candidate through LogicGeneral and opens the reroll panel when the artifact passes its upgrade
 * check. create wires the button and starts hidden, and hideBoard undoes the row expansion.
 */
using UnityEngine;
using ralderix;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ArtifactInfoBoard : MonoBehaviour
    {
        public Text artifactName;
        public Text artifactRarity;
        public Text artifactDescription;
        public Text artifactRemakeCost;
        public Button buttonRemake;
        public RectTransform currsorTransform;
        public RectTransform selfTransform;

        private ArtifactCard mArtifactCard;
        ArtifactRowList mArtifactRow;

        private float mCost;

        private bool mFirstTimeReroll;

        public ArtifactInfoBoard setFirstTimeReroll(bool pFirst)
        {
            mFirstTimeReroll = pFirst;
            return this;
        }

        public void create()
        {
            buttonRemake.onClick.AddListener(rerollArtifact);
            hideBoard();
        }

        /// <summary>
        /// Only one row is expanded at a time: the previously used row shrinks back to card height
        /// before the new row grows by 120 to hold the board. A card without data just hides the
        /// board.
        /// </summary>
        public void showInfo(ArtifactCard pCard)
        {
            mArtifactCard = pCard;
            ArtifactData lArtifactData = mArtifactCard.getData();
            if (lArtifactData != null)
            {
                if (mArtifactRow)
                {
                    mArtifactRow.fitHeight(0);
                    mArtifactRow = null;
                }
                mArtifactRow = pCard.getRowParent();
                mArtifactRow.fitHeight(120);


                transform.SetParent(mArtifactRow.transform);
                
                UIHelper.setVisible(this, true);
                selfTransform.anchoredPosition = new Vector3(0, -345, 0);
                // Aligns the cursor with the card's local x so that it points at the clicked card.
                currsorTransform.anchoredPosition = new Vector2(pCard.transform.localPosition.x, currsorTransform.anchoredPosition.y);

                UIHelper.setText(artifactName, lArtifactData.getName());
                UIHelper.setText(artifactDescription, lArtifactData.getInfo());
                UIHelper.setVisible(artifactRarity, false);
                mCost = lArtifactData.getUpgradeCost();
                upateCostView();
            }
            else
            {
                hideBoard();
            }
        }

        /// <summary>
        /// The first-reroll flag is cleared after the first candidate is computed, even when the
        /// upgrade check fails and no panel opens.
        /// </summary>
        void rerollArtifact()
        {
            if (mArtifactCard != null)
            {

                GameData lGameData = GameData.getInstance();
                var artifactGroup = lGameData.getArtifactGroup();
                ArtifactData lArtifactData = mArtifactCard.getData();
                ArtifactData lNewData = LogicGeneral.calcRerollArtifact(lArtifactData, artifactGroup, mFirstTimeReroll);
                mFirstTimeReroll = false;

                if (lArtifactData.checkUpgradeable(lGameData.getCurrencyGroup(), artifactGroup))
                {
                    MenuScene.instance.showRerollArtifactPanel(lArtifactData, lNewData, mArtifactCard);
                }
            }
        }

        public void hideBoard()
        {
            if (mArtifactRow)
            {
                mArtifactRow.fitHeight(0);
                mArtifactRow = null;
            }
            UIHelper.setVisible(this, false);
        }

        /// <summary>
        /// The cost is rounded by the "#" format before formatUnit, and the button style follows
        /// whether the current rune covers mCost.
        /// </summary>
        void upateCostView()
        {
            
            UIHelper.setText(artifactRemakeCost, LogicGeneral.formatUnit(mCost.ToString("#"), 3));
            CurrencyGroup lCurrencyGroup = GameData.getInstance().getCurrencyGroup();
            if (lCurrencyGroup.getCurrentRune() >= mCost)
            {
                buttonRemake.SwitchGreenButtonColor_M(true);
            }
            else
            {
                buttonRemake.SwitchGreenButtonColor_M(false);
            }
        }
    }
}
