/*
 * Popup describing the skill in one slot. showInfo acts as a toggle: asking again for the slot
 * already shown hides the board. Otherwise it moves the cursor under the tapped card and fills in
 * the texts. mCurrentSlot is -1 whenever the board is hidden.
 */
using IdleDefense;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class SkillInfoBoard : MonoBehaviour
    {
        public Text header1;
        public Text header2;
        public Text description;

        public RectTransform currsorTransform;

        private int mCurrentSlot = -1;

        public void showInfo(SkillIconViewer pCard, int pCurrentSlot)
        {
            // A second tap on the same slot closes the board, and hideBoard resets the slot so the
            // next tap opens it again.
            if (mCurrentSlot == pCurrentSlot)
            {
                hideBoard();
                return;
            }

            mCurrentSlot = pCurrentSlot;
            SkillData lData = pCard.getData();

            if (lData != null)
            {
                UIHelper.setVisible(this, true);
                // Copies the card's local x into the cursor's anchored x and keeps the cursor's
                // own y.
                currsorTransform.anchoredPosition = new Vector2(pCard.transform.localPosition.x, currsorTransform.anchoredPosition.y);

                showSkillInfo(lData);
            }
            else
            {
                hideBoard();
            }
        }

        public void updateInfo(SkillData pData)
        {
            // Updates are ignored while the board is hidden, so they never make it visible.
            if (!gameObject.activeSelf)
            {
                return;
            }
            showSkillInfo(pData);
        }

        private void showSkillInfo(SkillData pData)
        {
            // Whether details appear depends on the skill's character being collectable, not on
            // the skill's own unlock state.
            bool isUnlocked = pData.getCharacter().isCollectable();
            UIHelper.setVisible(header1, isUnlocked);
            UIHelper.setVisible(description, isUnlocked);

            if (isUnlocked)
            {
                UIHelper.setText(header1, pData.getName());
                UIHelper.setText(header2, pData.isActiveType() ? "ACTIVE" : "PASSIVE");
                UIHelper.setText(description, pData.getDescription());
            }
            else
            {
                // When locked, only the second header shows text: localized string 228 formatted
                // with the rank needed.
                UIHelper.setText(header2, Utils.formatString(Lang.get(228), pData.getRankToUnlock()));
            }
        }

        public void hideBoard()
        {
            mCurrentSlot = -1;
            UIHelper.setVisible(this, false);
        }
    }
}
