/*
 * Guides the player to open the store and then the wooden chest's detail popup. iEProcess freezes
 * time, selects a store before the panel opens and points at the store button. Once the panel is
 * active it points at the wooden chest, with scrolling locked until the chest detail popup
 * appears. The step is marked completed only when that popup opens.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

namespace IdleDefense
{
    internal class TutFreeChest : TutStep
    {
        public TutFreeChest(int pId, TutorialManager pTutorialManager)
            : base(pId, pTutorialManager)
        {
        }

        protected override IEnumerator iEProcess()
        {
            Time.timeScale = 0f;

            mTutorialScene.setSceneVisible(true).hideAll();
            mTutorialScene.setTutArrowVisible(false);
            mTutorialScene.setMessageVisible(false);

            MenuScene.instance.hideAllPanels();
            var storePanel = MenuScene.instance.storePanel;
            // The store is chosen before the panel is shown, so the panel opens on it.
            storePanel.setTargetStore(1);

            var btnShop = mTutorialManager.getGameManager().getGameScene().gameUI.btnStorePanel;
            mTutorialScene
                .setBlockInput(true)
                .focusTo(btnShop.transform, new Vector2(3000f, 3000f), new Vector2(200f, 200f), 0.5f, () =>
                {
                    mTutorialScene.setBlockInput(false);
                    mTutorialScene.showArrow(TutorialScene.FocusAlign.TopLeft);
                    mTutorialScene.showMessage(Lang.get(208), TutorialScene.FocusAlign.TopLeft, true);

                    // This runs inside focusTo's callback, together with showing the arrow and the
                    // message.
                    GameData.getInstance().getRewardGroup().cooldownFreeChest(true);
                });

            while (!storePanel.gameObject.activeSelf)
            {
                yield return null;
            }

            yield return null;
            mTutorialScene.setMessageVisible(false);

            var woodenChest = storePanel.getWoodenChest();
            if (woodenChest != null)
            {
                var buyButton = woodenChest.getButton();
                // If the chest is missing or its button is disabled, the step ends without being
                // marked completed and scrolling is never locked.
                if(buyButton.enabled)
                {
                    mTutorialScene.setFocusTarget(woodenChest.transform, 1.5f);
                    mTutorialScene.showArrow(TutorialScene.FocusAlign.Bottom);

                    storePanel.lockScrollView(true);


                    while(!MenuScene.instance.chestDetailPopup.gameObject.activeSelf)
                    {
                        yield return null;
                    }

                    storePanel.lockScrollView(false);
                    setCompleted(true);
                }
            }


            Time.timeScale = 1f;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
