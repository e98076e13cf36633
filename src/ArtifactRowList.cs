/*
 * Builds one row of artifact cards under listHub and sizes its layout element to fit them. The
 * width covers all cards plus the gaps between them. The height is one card plus any extra passed
 * to fitHeight, which the info board uses to open space below the cards.
 */
using UnityEngine;
using ralderix;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ArtifactRowList : MonoBehaviour
    {
        public LayoutElement layoutElement;
        public HorizontalLayoutGroup listHub;
        public ArtifactCard artifactCardPrefab;

        private ArtifactCard[] mCardsArray;
        private float mItemHeight;

        public ArtifactCard[] getCardsArray()
        {
            return mCardsArray;
        }

        public float getItemHeight()
        {
            return mItemHeight;
        }

        /// <summary>
        /// nCards must be at least 1, since the sizes come from the first card. Example: a card
        /// width of 150, spacing of 10 and 5 cards give 150 × 5 + 10 × 4 = 790.
        /// </summary>
        public ArtifactRowList create(ArtifactView pArtifactView, int nCards)
        {
            mCardsArray = new ArtifactCard[nCards];

            for (int i = 0; i < nCards; i++)
            {
                ArtifactCard currentCard = ralderix.UIHelper.instantiate(artifactCardPrefab, listHub.transform).create(this, pArtifactView);
                mCardsArray[i] = currentCard;
                currentCard.name = artifactCardPrefab.name + "_" + i;
            }

            Vector2 lCardSize = mCardsArray[0].selfTransform.sizeDelta;

            float lCardWidth = lCardSize.x;
            mItemHeight = lCardSize.y;

            float lSpacing = listHub.spacing;
            layoutElement.preferredWidth = (lCardWidth * nCards) + (lSpacing * (nCards - 1));
            
            fitHeight(0);
            return this;
        }

        /// <summary>
        /// Extra height added to one card's height; 0 collapses the row back to card height.
        /// </summary>
        public void fitHeight(float pExtends)
        {
            layoutElement.preferredHeight = mItemHeight + pExtends;
        }
    }
}
