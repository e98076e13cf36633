/*
 * Shows received-item notices as pairs of objects: a UI root taken from a pool under mGrid, and a
 * world-space NewItemNotification taken from a second pool and tied to that root. When a source
 * transform is given, an icon first flies from the source's position to the root, and the notice
 * appears when it lands; otherwise the notice appears at once. Both pools reuse an inactive
 * instance before creating a new one. The panel hides itself four seconds after the latest show
 * call.
 */
using Fabric.Crashlytics;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class NewItemNotificationPanel : BasePanel
    {
        [Header("List Item")]
        [SerializeField]
        private Transform mGrid;
        [SerializeField]
        private GameObject mRelatedUIObj;
        [SerializeField]
        private NewItemNotification mNonUINotificationPrefab;
        [SerializeField]
        private Image mFlyingIcon;
        [SerializeField]
        private Transform mStarsGrid;

        private List<NewItemNotification> mNoticesOnBattle = new List<NewItemNotification>();
        private List<GameObject> rootNotices = new List<GameObject>();

        public override void initialize()
        {
            base.initialize();
            mType = PanelType.None;
        }

        /// <summary>
        /// Keys are character ids, each mapped to that character's item infos (x item type, y
        /// quantity). One UI root is taken per character and shared by all of that character's
        /// items.
        /// </summary>
        public void show(Dictionary<int, List<Vector2>> pNewItems, Transform pFromEgg)
        {
            if (pFromEgg != null)
            {
                Vector3 pPos = CameraRenderer.instance.getCorrespondingPositionInUICamera(pFromEgg);

                mFlyingIcon.gameObject.SetActive(true);
                mFlyingIcon.transform.position = pPos;
            }

            foreach (var pNewItem in pNewItems)
            {
                GameObject rootObj = getFreeUIRootObject();
                rootObj.SetActive(true);
                
                CharacterData hero = GameData.getInstance().getAlliesGroup().getCharacterById(pNewItem.Key);
                List<Vector2> pItemInfos = pNewItem.Value;
                for (int i = 0; i < pItemInfos.Count; i++)
                {
                    Vector2 itemInfo = pItemInfos[i];

                    if (pFromEgg != null)
                    {
                        showAnimationFx(hero, itemInfo, rootObj);
                    } else
                    {
                        var notification = getFreeNonUINotice();
                        notification.show(hero, itemInfo, rootObj.transform, rootObj.GetComponent<Button>());
                    }
                }
            }

            // Cancelling first restarts the four-second hide timer, so a burst of calls hides the
            // panel four seconds after the last one.
            CancelInvoke("hidePanel");
            Invoke("hidePanel", 4f);
        }

        public void show(int pCharacterID, Vector2 pItemInfo, Transform pFromEgg)
        {
            if (pFromEgg != null)
            {
                Vector3 pPos = CameraRenderer.instance.getCorrespondingPositionInUICamera(pFromEgg);

                mFlyingIcon.gameObject.SetActive(true);
                mFlyingIcon.transform.position = pPos;
            }

            // The root is activated even when no hero matches pCharacterID; in that case no notice
            // is created for it.
            GameObject rootObj = getFreeUIRootObject();
            rootObj.SetActive(true);

            CharacterData hero = GameData.getInstance().getAlliesGroup().getCharacterById(pCharacterID);
            if (hero != null)
            {
                if (pFromEgg != null)
                {
                    showAnimationFx(hero, pItemInfo, rootObj);
                }
                else
                {
                    var notification = getFreeNonUINotice();
                    notification.show(hero, pItemInfo, rootObj.transform, rootObj.GetComponent<Button>());
                }
            }

            CancelInvoke("hidePanel");
            Invoke("hidePanel", 4f);
        }

        /// <summary>
        /// Flies the single shared icon from its current position to the UI root, then shows the
        /// notice there.
        /// </summary>
        private void showAnimationFx(CharacterData characterData, Vector2 pItemInfo, GameObject canvasRealtedObj)
        {
            int itemType = (int)pItemInfo.x;
            int quantity = (int)pItemInfo.y;

            mFlyingIcon.sprite = GameData.getInstance().getItemIcon(characterData, itemType);
            // There is only one flying icon, so starting a flight cancels any tween already
            // running on it, and that earlier flight's completion callback does not run.
            LeanTween.cancel(mFlyingIcon.gameObject);

            // The flight lasts 0.25 s. The notice is shown only on landing, using the same root
            // for both its position and its button.
            LeanTween.move(mFlyingIcon.gameObject, canvasRealtedObj.transform, 0.25f)
                .setOnComplete(() =>
                {
                    mFlyingIcon.gameObject.SetActive(false);
                    var notification = getFreeNonUINotice();
                    notification.show(characterData, pItemInfo, canvasRealtedObj.transform, canvasRealtedObj.GetComponent<Button>());
                });
        }

        /// <summary>
        /// Frees both pools when the panel is disabled. An exception raised there is reported to
        /// Crashlytics with its stack trace instead of propagating.
        /// </summary>
        protected override void OnDisable()
        {
            try
            {
                mNoticesOnBattle.free();
                rootNotices.free();
            } catch(Exception e)
            {
                Crashlytics.RecordCustomException("My Custom Exception", string.Empty, e.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Reuses the first inactive root and moves it to the last sibling, so it takes the last
        /// place among mGrid's children just as a new one would. A new root is instantiated under
        /// mGrid only when every root is active.
        /// </summary>
        public GameObject getFreeUIRootObject()
        {
            for (int i = 0; i < rootNotices.Count; i++)
            {
                if (!rootNotices[i].gameObject.activeSelf)
                {
                    rootNotices[i].transform.SetAsLastSibling();
                    return rootNotices[i];
                }
            }
            var go = Instantiate(mRelatedUIObj, this.mGrid);
            rootNotices.Add(go);
            return go;
        }

        /// <summary>
        /// Same reuse rule as the UI roots, but new notices are instantiated without a parent.
        /// </summary>
        public NewItemNotification getFreeNonUINotice()
        {
            for (int i = 0; i < mNoticesOnBattle.Count; i++)
            {
                if (!mNoticesOnBattle[i].gameObject.activeSelf)
                {
                    return mNoticesOnBattle[i];
                }
            }
            var go = Instantiate(mNonUINotificationPrefab.gameObject).GetComponent<NewItemNotification>();
            mNoticesOnBattle.Add(go);
            return go;
        }
    }
}
