/*
 * Shows a world-space animated notice for an item a character received, putting the hero icon and
 * item icon on a Spine skeleton beside a quantity label. show reads the item info vector, wires
 * the given UI button to open the equip screen for that character, and plays the show-off
 * animation once. When the animation ends, both this object and its related UI object are hidden.
 * Update keeps the notice pinned to the related UI object every frame.
 */
using TMPro;
using UnityEngine;

namespace IdleDefense
{
    public class NewItemNotification : MonoBehaviour
    {
        [SerializeField]
        private Spine.Unity.SkeletonAnimation mSkeleton;
        [SerializeField]
        private SpriteRenderer mSpriteAttacher1;
        [SerializeField]
        private SpriteRenderer mSpriteAttacher2;
        [SerializeField]
        private TextMeshPro mTxtQuantity;
        [SerializeField]
        [Spine.Unity.SpineAnimation]
        private string mShowoffAnimation;
        private Transform mRelatedUIObj;

        public void show(CharacterData pCharacterData, Vector2 pItemInfo, Transform pRelatedUIObj, UnityEngine.UI.Button pButton)
        {
            // The vector packs the item type in x and the quantity in y, both truncated to int;
            // e.g. (2, 3) means item type 2, quantity 3.
            int itemType = (int)pItemInfo.x;
            int quantity = (int)pItemInfo.y;

            mRelatedUIObj = pRelatedUIObj;

            // The label is hidden for quantities of one or less, but its text is still set, e.g.
            // "x1".
            if(quantity <= 1)
            {
                mTxtQuantity.SetActive(false);
            } else
            {
                mTxtQuantity.SetActive(true);
            }

            mTxtQuantity.text = string.Format("x{0}", quantity);

            pButton.onClick.RemoveAllListeners();
            pButton.onClick.AddListener(() => 
            {
                MenuScene.instance.showEquipCharacterScene();
                MenuScene.instance.equipCharacterScene.equipCharacterView.showCharacter(pCharacterData);
            });
            this.gameObject.SetActive(true);
            var heroIcon = pCharacterData.getIcon();
            var itemIcon = GameData.getInstance().getItemIcon(pCharacterData, itemType);
            mSpriteAttacher1.sprite = heroIcon;
            mSpriteAttacher2.sprite = itemIcon;
            // The completion callback hides the related UI root and this notice together, which
            // makes both inactive and so reusable by the panel's pools.
            mSkeleton.playFromStart(mShowoffAnimation, false, null, (trackEntry) => {
                if(mRelatedUIObj != null)
                {
                    mRelatedUIObj.gameObject.SetActive(false);
                }
                this.gameObject.SetActive(false);
            });
            SoundManager.getInstance().onItemReceived();
        }

        /// <summary>
        /// Disabling by any path also hides the related UI root, so the root is released together
        /// with the notice.
        /// </summary>
        private void OnDisable()
        {
            if(mRelatedUIObj != null)
            {
                mRelatedUIObj.gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            this.transform.position = mRelatedUIObj.position;
            // Scale is the inverse of the camera size ratio, e.g. a ratio of 2 gives half scale.
            // The icon rotations are reset every frame to keep them upright.
            transform.localScale = Vector3.one / CameraRenderer.instance.getCameraSizeRatio(); 
            mSpriteAttacher1.transform.rotation = Quaternion.identity;
            mSpriteAttacher2.transform.rotation = Quaternion.identity;
        }
    }
}
