using System;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace ralderix
{
    /// <summary>
    /// Extensions for components, transforms, lists of pooled views, Spine skeletons and a few
    /// values.
    /// </summary>
    public static class ComponentExtension
    {
        public static T SetActive<T>(this T pComponent, bool pActive) where T : Component
        {
            pComponent.gameObject.SetActive(pActive);
            return pComponent;
        }

        public static void Reset(this Transform pTransform)
        {
            UIHelper.resetTransform(pTransform);
        }

        public static void SetX(this Transform pTransform, float pX)
        {
            Vector3 position = pTransform.position;
            position.x = pX;
            pTransform.position = position;
        }

        public static void SetY(this Transform pTransform, float pY)
        {
            Vector3 position = pTransform.position;
            position.y = pY;
            pTransform.position = position;
        }

        /// <summary>
        /// On a RectTransform the anchored position is set.
        /// </summary>
        public static void SetX(this RectTransform pTransform, float pX)
        {
            pTransform.anchoredPosition = new Vector2(pX, pTransform.anchoredPosition.y);
        }

        public static void SetY(this RectTransform pTransform, float pY)
        {
            pTransform.anchoredPosition = new Vector2(pTransform.anchoredPosition.x, pY);
        }

        public static void SetLocalX(this Transform pTransform, float pX)
        {
            Vector3 position = pTransform.localPosition;
            position.x = pX;
            pTransform.localPosition = position;
        }

        public static void SetScaleY(this Transform pTransform, float pY)
        {
            Vector3 scale = pTransform.localScale;
            scale.y = pY;
            pTransform.localScale = scale;
        }

        /// <summary>
        /// Faces right for a positive direction, left for a negative one.
        /// </summary>
        public static void FlipX(this Transform pTransform, float pDirection)
        {
            Vector3 scale = pTransform.localScale;
            scale.x = Math.Abs(scale.x) * Math.Sign(pDirection);
            pTransform.localScale = scale;
        }

        /// <summary>
        /// Hides every item, so obtain hands them out again.
        /// </summary>
        public static void free<T>(this List<T> pList) where T : Component
        {
            for (int i = 0; i < pList.Count; i++)
            {
                pList[i].gameObject.SetActive(false);
            }
        }

        public static void free(this List<GameObject> pList)
        {
            for (int i = 0; i < pList.Count; i++)
            {
                pList[i].SetActive(false);
            }
        }

        /// <summary>
        /// An inactive item of the list, moved under pParent, or else a copy of pTemplate added to
        /// the list. The item comes back inactive: the caller fills it, then shows it.
        /// </summary>
        public static T obtain<T>(this List<T> pList, GameObject pTemplate, Transform pParent) where T : Component
        {
            for (int i = 0; i < pList.Count; i++)
            {
                if (!pList[i].gameObject.activeSelf)
                {
                    pList[i].transform.SetParent(pParent, false);
                    return pList[i];
                }
            }
            T item = UnityEngine.Object.Instantiate(pTemplate, pParent, false).GetComponent<T>();
            item.gameObject.SetActive(false);
            pList.Add(item);
            return item;
        }

        /// <summary>
        /// As above with the first item as the template; a new copy is named pName when given.
        /// </summary>
        public static T obtain<T>(this List<T> pList, Transform pParent, string pName = null) where T : Component
        {
            T item = obtain(pList, pList[0].gameObject, pParent);
            if (pName != null)
            {
                item.name = pName;
            }
            return item;
        }

        /// <summary>
        /// As above; when no item is free, pCount copies are made at once.
        /// </summary>
        public static T obtain<T>(this List<T> pList, Transform pParent, int pCount) where T : Component
        {
            if (pList.Find(item => !item.gameObject.activeSelf) == null)
            {
                prepare(pList, pList[0], pParent, pCount - 1);
            }
            return obtain(pList, pList[0].gameObject, pParent);
        }

        /// <summary>
        /// Adds pCount inactive copies of pPrefab to the list.
        /// </summary>
        public static void prepare<T>(this List<T> pList, T pPrefab, Transform pParent, int pCount) where T : Component
        {
            for (int i = 0; i < pCount; i++)
            {
                T item = UnityEngine.Object.Instantiate(pPrefab, pParent, false);
                item.gameObject.SetActive(false);
                pList.Add(item);
            }
        }

        /// <summary>
        /// As above, one copy per frame on pOwner's coroutines, so a large batch does not stall a
        /// frame.
        /// </summary>
        public static void prepare<T>(this List<T> pList, T pPrefab, Transform pParent, MonoBehaviour pOwner, int pCount) where T : Component
        {
            pOwner.StartCoroutine(iEPrepare(pList, pPrefab, pParent, pCount));
        }

        private static IEnumerator iEPrepare<T>(List<T> pList, T pPrefab, Transform pParent, int pCount) where T : Component
        {
            for (int i = 0; i < pCount; i++)
            {
                prepare(pList, pPrefab, pParent, 1);
                yield return null;
            }
        }

        public static T random<T>(this List<T> pList)
        {
            return MathUtils.random(pList);
        }

        public static void shuffle<T>(this List<T> pList)
        {
            for (int i = pList.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T swap = pList[i];
                pList[i] = pList[j];
                pList[j] = swap;
            }
        }

        public static int max(this int pValue, int pOther)
        {
            return Math.Max(pValue, pOther);
        }

        public static Color hexToColor(this string pHex)
        {
            return Utils.hexToColor(pHex);
        }

        /// <summary>
        /// The game's short number display, as LogicGeneral.formatUnit.
        /// </summary>
        public static string formatUnit(this string pValue)
        {
            return IdleDefense.LogicGeneral.formatUnit(pValue);
        }

        /// <summary>
        /// Sets the animation on track 0, mixing from the current pose; pOnStart runs at once,
        /// pOnComplete at each end of a pass and pOnEvent at each event of the animation.
        /// </summary>
        public static void play(this SkeletonAnimation pSkeleton, string pAnimation, bool pLoop = false, Action pOnStart = null,
            Spine.AnimationState.TrackEntryDelegate pOnComplete = null, Spine.AnimationState.TrackEntryEventDelegate pOnEvent = null)
        {
            play(pSkeleton.AnimationState, pAnimation, pLoop, pOnStart, pOnComplete, pOnEvent);
        }

        public static void play(this SkeletonGraphic pSkeleton, string pAnimation, bool pLoop = false, Action pOnStart = null,
            Spine.AnimationState.TrackEntryDelegate pOnComplete = null, Spine.AnimationState.TrackEntryEventDelegate pOnEvent = null)
        {
            play(pSkeleton.AnimationState, pAnimation, pLoop, pOnStart, pOnComplete, pOnEvent);
        }

        /// <summary>
        /// As play, after clearing the tracks, so nothing of the previous animation carries over.
        /// </summary>
        public static void playFromStart(this SkeletonAnimation pSkeleton, string pAnimation, bool pLoop = false, Action pOnStart = null,
            Spine.AnimationState.TrackEntryDelegate pOnComplete = null, Spine.AnimationState.TrackEntryEventDelegate pOnEvent = null)
        {
            pSkeleton.AnimationState.ClearTracks();
            play(pSkeleton.AnimationState, pAnimation, pLoop, pOnStart, pOnComplete, pOnEvent);
        }

        public static void playFromStart(this SkeletonGraphic pSkeleton, string pAnimation, bool pLoop = false, Action pOnStart = null,
            Spine.AnimationState.TrackEntryDelegate pOnComplete = null, Spine.AnimationState.TrackEntryEventDelegate pOnEvent = null)
        {
            pSkeleton.AnimationState.ClearTracks();
            play(pSkeleton.AnimationState, pAnimation, pLoop, pOnStart, pOnComplete, pOnEvent);
        }

        private static void play(Spine.AnimationState pState, string pAnimation, bool pLoop, Action pOnStart,
            Spine.AnimationState.TrackEntryDelegate pOnComplete, Spine.AnimationState.TrackEntryEventDelegate pOnEvent)
        {
            TrackEntry entry = pState.SetAnimation(0, pAnimation, pLoop);
            if (pOnComplete != null)
            {
                entry.Complete += pOnComplete;
            }
            if (pOnEvent != null)
            {
                entry.Event += pOnEvent;
            }
            if (pOnStart != null)
            {
                pOnStart();
            }
        }
    }
}

/// <summary>
/// The extensions that game files without "using ralderix" call (ProcessBarFX, SelectItemView,
/// NewItemNotification, NewItemNotificationPanel), reachable from every namespace; each hands on
/// to ralderix.ComponentExtension or ralderix.UIHelper.
/// </summary>
public static class ComponentExtension
{
    public static T SetActive<T>(this T pComponent, bool pActive) where T : Component
    {
        return ralderix.ComponentExtension.SetActive(pComponent, pActive);
    }

    public static void setText(this UnityEngine.UI.Text pText, string pValue)
    {
        ralderix.UIHelper.setText(pText, pValue);
    }

    public static void setSprite(this UnityEngine.UI.Image pImage, Sprite pSprite)
    {
        ralderix.UIHelper.setSprite(pImage, pSprite);
    }

    public static void free<T>(this List<T> pList) where T : Component
    {
        ralderix.ComponentExtension.free(pList);
    }

    public static void free(this List<GameObject> pList)
    {
        ralderix.ComponentExtension.free(pList);
    }

    public static void playFromStart(this SkeletonAnimation pSkeleton, string pAnimation, bool pLoop = false, Action pOnStart = null,
        Spine.AnimationState.TrackEntryDelegate pOnComplete = null, Spine.AnimationState.TrackEntryEventDelegate pOnEvent = null)
    {
        ralderix.ComponentExtension.playFromStart(pSkeleton, pAnimation, pLoop, pOnStart, pOnComplete, pOnEvent);
    }
}
