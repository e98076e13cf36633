// Stand-in for Unity's engine (headless): Object.Instantiate. A GameObject is copied with its children
// and components; serialized fields are copied (lists, arrays and [Serializable] values deeply), and a
// reference to an object of the original hierarchy points at its copy. Awake/OnEnable run on the copy
// when it ends up active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static T instantiate<T>(T pOriginal, Transform pParent, bool pWorldSpace, Vector3? pPosition, Quaternion? pRotation) where T : Object
        {
            if (pOriginal == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject lSource = pOriginal as GameObject ?? (pOriginal as Component)?.gameObject;
            Dictionary<Object, Object> lMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (lSource == null)
            {
                Object lCopy = (Object)Serialization.create(pOriginal.GetType());
                copyFields(pOriginal, lCopy, lMap, 0);
                lCopy.name = pOriginal.name + "(Clone)";
                return (T)lCopy;
            }

            GameObject lRoot = cloneTree(lSource, lMap);
            foreach (KeyValuePair<Object, Object> lPair in lMap)
            {
                if (lPair.Key is Component && !(lPair.Key is Transform))
                {
                    copyFields(lPair.Key, lPair.Value, lMap, 0);
                    // A stand-in's fields left blank past the placeholder depth: a prefab's copy
                    // is complete, so they are filled now, before it wakes.
                    if (((Component)lPair.Value).gameObject.mIsPlaceholder)
                    {
                        Placeholders.fill((Component)lPair.Value);
                    }
                    if (lPair.Key is Behaviour lB)
                    {
                        ((Behaviour)lPair.Value).enabled = lB.enabled;
                    }
                }
            }
            lRoot.name = lSource.name + "(Clone)";
            // A stand-in that the game copies was a template (a prefab, a scene row): the copy
            // carries what the game asks of it, as a stand-in prefab's copy does.
            lRoot.mIsPrefabPlaceholder |= lRoot.mIsPlaceholder;

            // A stand-in template is kept inactive only so that it does not run where it stands. A
            // copy of it built into a hidden object (a panel being made) is one of its parts, as
            // active as its prefab's root is saved (active, unless the layout data says not); a
            // copy put under a shown object waits for the game to show it.
            bool lActive = lRoot.mActiveSelf || lSource.mIsPlaceholder && (lSource.mLayout == null || lSource.mLayout.savedActive)
                && pParent != null && !pParent.gameObject.activeInHierarchy;
            lRoot.mActiveSelf = false;
            Transform lT = lRoot.transform;
            if (pPosition.HasValue)
            {
                lT.SetParent(pParent, false);
                lT.position = pPosition.Value;
                lT.rotation = pRotation.Value;
            }
            else if (pParent == null || pWorldSpace)
            {
                lT.localPosition = lSource.transform.position;
                lT.localRotation = lSource.transform.rotation;
                lT.localScale = lSource.transform.lossyScale;
                lT.SetParent(pParent, true);
            }
            else
            {
                lT.SetParent(pParent, false);
            }
            lRoot.mActiveSelf = lActive;
            if (lRoot.activeInHierarchy)
            {
                Lifecycle.hierarchyActivityChanged(lRoot, true);
            }
            return (T)lMap[pOriginal];
        }

        /// New objects and components for the tree, registered but not yet awake; transforms copied.
        private static GameObject cloneTree(GameObject pSource, Dictionary<Object, Object> pMap)
        {
            GameObject lCopy = new GameObject(pSource.name);
            lCopy.mActiveSelf = pSource.mActiveSelf;
            lCopy.mIsPlaceholder = pSource.mIsPlaceholder;
            lCopy.mIsPrefabPlaceholder = pSource.mIsPrefabPlaceholder;
            lCopy.mBlank = pSource.mBlank;
            lCopy.mLayout = pSource.mLayout;
            pMap[pSource] = lCopy;
            RectTransform lFrom = (RectTransform)pSource.transform, lTo = (RectTransform)lCopy.transform;
            pMap[lFrom] = lTo;
            lTo.localPosition = lFrom.localPosition;
            lTo.localRotation = lFrom.localRotation;
            lTo.localScale = lFrom.localScale;
            lTo.sizeDelta = lFrom.sizeDelta;
            lTo.pivot = lFrom.pivot;
            foreach (Component lC in pSource.mComponents)
            {
                if (lC is Transform || lC.mDestroyed)
                {
                    continue;
                }
                Component lNew = (Component)Activator.CreateInstance(lC.GetType(), true);
                lNew.attach(lCopy);
                lCopy.mComponents.Add(lNew);
                EngineLoop.registerComponent(lNew);
                pMap[lC] = lNew;
            }
            foreach (Transform lChild in pSource.transform.mChildren)
            {
                GameObject lChildCopy = cloneTree(lChild.gameObject, pMap);
                lChildCopy.transform.mParent = lTo;
                lTo.mChildren.Add(lChildCopy.transform);
            }
            return lCopy;
        }

        private static void copyFields(object pFrom, object pTo, Dictionary<Object, Object> pMap, int pDepth)
        {
            foreach (FieldInfo lF in Serialization.fields(pFrom.GetType()))
            {
                lF.SetValue(pTo, copyValue(lF.GetValue(pFrom), pMap, pDepth));
            }
        }

        private static object copyValue(object pValue, Dictionary<Object, Object> pMap, int pDepth)
        {
            if (pValue == null || pDepth > 10)
            {
                return null;
            }
            if (pValue is Object lObj)
            {
                return pMap.TryGetValue(lObj, out Object lCopy) ? lCopy : lObj;
            }
            Type lType = pValue.GetType();
            if (lType.IsPrimitive || lType.IsEnum || pValue is string)
            {
                return pValue;
            }
            if (pValue is Array lArray)
            {
                Array lNew = Array.CreateInstance(lType.GetElementType(), lArray.Length);
                for (int i = 0; i < lArray.Length; i++)
                {
                    lNew.SetValue(copyValue(lArray.GetValue(i), pMap, pDepth + 1), i);
                }
                return lNew;
            }
            if (pValue is IList lList && lType.IsGenericType)
            {
                IList lNew = (IList)Activator.CreateInstance(lType);
                foreach (object lItem in lList)
                {
                    lNew.Add(copyValue(lItem, pMap, pDepth + 1));
                }
                return lNew;
            }
            if (lType.IsValueType)
            {
                return pValue;
            }
            object lResult = Serialization.create(lType);
            copyFields(pValue, lResult, pMap, pDepth + 1);
            return lResult;
        }
    }
}
