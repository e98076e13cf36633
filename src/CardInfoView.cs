/*
 * Draws a character card's rank, collection progress bar, frame and collect status from a
 * CharacterData. setData stores the data and redraws. refresh redraws with the stored data, and
 * setVisible toggles all five display elements together. With null data nothing is redrawn.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class CardInfoView : MonoBehaviour
    {
        #region Fields
        public Text rankText;
        public Image cardProgress;
        public RectTransform cardProgressRoot;
        public Image cardProgressFrame;
        public Text cardCollectStatus;

        [HeaderAttribute("Assign Fields")]
        public Sprite normalProgressFrame;
        public Sprite rareProgressFrame;
        public Sprite epicProgressFrame;
        public Sprite lockProgressFrame;

        private CharacterData mData;
        #endregion

        public CardInfoView setData(CharacterData pData)
        {
            mData = pData;
            updateInfo();
            return this;
        }

        public CardInfoView setVisible(bool pVisible)
        {
            rankText.setVisible(pVisible);
            cardProgress.setVisible(pVisible);
            cardProgressRoot.setVisible(pVisible);
            cardProgressFrame.setVisible(pVisible);
            cardCollectStatus.setVisible(pVisible);
            return this;
        }

        private void updateInfo()
        {
            bool isAvailable = mData != null;
            if (isAvailable)
            {
                if (cardProgressFrame != null)
                {
                    // A locked card uses the lock frame. If that sprite is unassigned, the frame
                    // falls back to the rarity sprite as if unlocked: rarity 1 is rare, rarity 2
                    // is epic, and anything else is normal.
                    Sprite spriteFrame = lockProgressFrame;
                    if (mData.isUnlocked() || spriteFrame == null)
                    {
                        int rarity = mData.getRarity();
                        if (rarity == 1)
                        {
                            spriteFrame = rareProgressFrame;
                        }
                        else if (rarity == 2)
                        {
                            spriteFrame = epicProgressFrame;
                        }
                        else
                        {
                            spriteFrame = normalProgressFrame;
                        }
                    }
                    cardProgressFrame.setSprite(spriteFrame);
                }

                if (rankText)
                {
                    rankText.setVisible(mData.isUnlocked() || mData.isCollectable());
                    // The rank is shown as at least 1, so a rank of 0 displays "1". The outline
                    // takes the rarity color only when the card is unlocked and is black
                    // otherwise.
                    rankText.setText(ralderix.Utils.formatString("{0}", ralderix.MathUtils.max(1, mData.getCurrentRank())));
                    Outline outline = rankText.GetComponent<Outline>();
                    if (outline)
                    {
                        if (mData.isUnlocked())
                        {
                            outline.effectColor = LogicGeneral.getRarityColorOutline(mData.getRarity());
                        }
                        else
                        {
                            outline.effectColor = Color.black;
                        }
                    }
                }

                if (cardProgress != null)
                {
                    cardProgress.color = LogicGeneral.getRarityColor(mData.getRarity());
                    Vector2 size = cardProgress.rectTransform.sizeDelta;
                    // The bar width is the collected fraction times the root width, with the
                    // height kept. For example, progress 0.25 on a 200-wide root gives a 50-wide
                    // bar.
                    cardProgress.rectTransform.sizeDelta = new Vector2(
                        mData.getCollectedProgress() * cardProgressRoot.sizeDelta.x,
                        size.y);
                }
                // Status text, like the rank, is visible only for an unlocked or collectable card.
                cardCollectStatus.setVisible(mData.isUnlocked() || mData.isCollectable());
                cardCollectStatus.setText(mData.getCardCollectStatus());
            }
        }

        public void refresh()
        {
            setData(mData);
        }
    }
}
