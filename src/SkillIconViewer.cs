/*
 * Shows one skill slot: its icon, a lock overlay and a required-rank label, or a placeholder
 * sprite when the slot is empty. Tapping it through toggleInfoBoardShow passes this viewer and its
 * slot number to SkillInfoBoard, which reads the skill back through getData.
 */
using IdleDefense;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class SkillIconViewer:MonoBehaviour
    {
        public Image iconImg;
        public Transform lockView;
        public Text rankRequire;
        public SkillInfoBoard infoBoard;

        public Sprite nullSkillSprite;

        private SkillData mData;
        private int mSlot;

        public void setData(SkillData pData, int pSlot)
        {
            mData = pData;
            mSlot = pSlot;

            // With no data all three views are hidden, and the icon alone is then re-shown with
            // the placeholder sprite.
            UIHelper.setVisible(iconImg, mData != null);
            UIHelper.setVisible(lockView, mData != null);
            UIHelper.setVisible(rankRequire, mData != null);

            if (mData != null)
            {
                // Locked skills use the sprite named after the skill icon with a "D" suffix.
                UIHelper.setSprite(iconImg, pData.isUnlocked() ? SpritesCollection.instance.GetSkillIcon(pData.getSkillIconName()) : SpritesCollection.instance.GetSkillIcon(pData.getSkillIconName() + "D"));
                UIHelper.setVisible(lockView, !pData.isUnlocked());
                UIHelper.setText(rankRequire, "rank " + pData.getRankToUnlock());
            }
            else
            {
                UIHelper.setVisible(iconImg, true);
                UIHelper.setSprite(iconImg, nullSkillSprite);
            }
        }

        public SkillData getData()
        {
            return mData;
        }

        /// <summary>
        /// Empty slots never open the board.
        /// </summary>
        public void toggleInfoBoardShow()
        {
            if (mData != null)
            {
                infoBoard.showInfo(this, mSlot);
            }
        }
    }
}
