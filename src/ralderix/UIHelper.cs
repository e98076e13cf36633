using UnityEngine;
using UnityEngine.UI;

namespace ralderix
{
    /// <summary>
    /// Object and view helpers; the setters also serve as extension methods.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// A copy of pPrefab under pParent; by default it keeps its local placement.
        /// </summary>
        public static T instantiate<T>(this T pPrefab, Transform pParent, bool pWorldPositionStays = false) where T : Object
        {
            return Object.Instantiate(pPrefab, pParent, pWorldPositionStays);
        }

        public static T instantiate<T>(this T pPrefab, string pName, Transform pParent) where T : Object
        {
            T copy = Object.Instantiate(pPrefab, pParent, false);
            copy.name = pName;
            return copy;
        }

        public static GameObject createGameObject(string pName, Transform pParent)
        {
            GameObject gameObject = new GameObject(pName);
            gameObject.transform.SetParent(pParent, false);
            return gameObject;
        }

        /// <summary>
        /// A missing component is skipped.
        /// </summary>
        public static void setVisible<T>(this T pComponent, bool pVisible) where T : Component
        {
            if (pComponent != null)
            {
                pComponent.gameObject.SetActive(pVisible);
            }
        }

        public static bool isVisible(this Component pComponent)
        {
            return pComponent.gameObject.activeSelf;
        }

        public static void setText(this Text pText, string pValue)
        {
            pText.text = pValue;
        }

        public static void setSprite(this Image pImage, Sprite pSprite)
        {
            pImage.sprite = pSprite;
        }

        /// <summary>
        /// The world width and height an orthographic camera shows.
        /// </summary>
        public static Vector2 getCameraSize(Camera pCamera)
        {
            float height = pCamera.orthographicSize * 2f;
            return new Vector2(height * pCamera.aspect, height);
        }

        /// <summary>
        /// The sprite's size in world units.
        /// </summary>
        public static Vector2 getSpriteSize(Sprite pSprite)
        {
            return new Vector2(pSprite.rect.width / pSprite.pixelsPerUnit, pSprite.rect.height / pSprite.pixelsPerUnit);
        }

        public static void resetTransform(Transform pTransform)
        {
            pTransform.localPosition = Vector3.zero;
            pTransform.localRotation = Quaternion.identity;
            pTransform.localScale = Vector3.one;
        }
    }
}
