/*
 * Popup for choosing between a character's current item and a new one, shown in two SelectItemView
 * panes. initialize wires the pane buttons and builds the panes, setData fills in the character
 * and item info, and OnEnable shows both panes. Keeping the current item hides the new pane and
 * plays a gold effect at its position. The kept pane then slides to its local origin and the popup
 * hides after a delay, and hidePanel clears the effect.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class SelectItemPopup : BasePanel
    {
        [Header("* Item info")]
        [SerializeField] private Text mCharacterName;
        [SerializeField] private Image mCharacterIcon;
        [SerializeField] private SelectItemView mCurrentItemView;
        [SerializeField] private SelectItemView mNewItemView;
        [SerializeField] private Transform mGoldIconPoint;

        private CharacterData mCharacterData;
        private Coroutine mCollectCoroutine;
        /// <summary>
        /// The effect started by exchangeItemValue, held so hidePanel can clear and disable it.
        /// </summary>
        private CustomFX mCustomFX;

        protected override void OnEnable()
        {
            base.OnEnable();
            mNewItemView.show();
            mCurrentItemView.show();
        }

        public override void initialize()
        {
            base.initialize();
            mType = PanelType.Popup;

            mCurrentItemView.addBunttonListener(btnKeepCurrentItem_Pressed);

            mNewItemView.addBunttonListener(btnSelectNewItem_Pressed);

            // The panes are created once here; OnEnable only calls show on them.
            mCurrentItemView.create();
            mNewItemView.create();
        }

        public void setData(CharacterData pCharacterData, ItemData pCurrentItem, ItemData pSelectItem)
        {
            mCharacterData = pCharacterData;

            UIHelper.setText(mCharacterName, mCharacterData.getName());
            UIHelper.setSprite(mCharacterIcon, mCharacterData.getUnlockedIcon());

            mCurrentItemView.setData(pCurrentItem);
            mNewItemView.setData(pSelectItem);
        }

        public override void hidePanel()
        {
            onDidHide();

            // The effect is null if the popup closes without an item being kept.
            if (mCustomFX != null)
            {
                mCustomFX.clear();
                mCustomFX.enabled = false;
            }

            mCustomFX = null;
        }

        private void btnKeepCurrentItem_Pressed()
        {
            mCurrentItemView.setActiveButton(false);
            mNewItemView.SetActive(false);

            exchangeItemValue(mNewItemView.transform.position);

            // The pane moves to local zero over 0.25s after a 0.25s wait, so the slide ends at
            // 0.5s, before the hide at 1.25s.
            LeanTween.moveLocal(mCurrentItemView.gameObject, Vector3.zero, 0.25f).setDelay(0.25f);

            // Invoke finds the method by its name, so renaming hidePanel would stop the delayed
            // hide.
            this.Invoke("hidePanel", 1.25f);
        }

        private void btnSelectNewItem_Pressed()
        {
        }

        private void exchangeItemValue(Vector3 pPosition)
        {
            // The value returned by LogicGeneral.addGoldOfCurrentWave is formatted with formatUnit
            // and shown by the gold effect at the given position.
            var _goldValue = LogicGeneral.addGoldOfCurrentWave();
            mCustomFX = CanvasFX.playGoldFX(pPosition, LogicGeneral.formatUnit(_goldValue.ToString(), 3));
        }
    }
}
