// Stand-in for Unity's engine (headless): scenes and prefabs are not here, so when a component is
// added, each serialized field that Unity would have filled from the scene gets a blank stand-in:
// the live scene object for one of the game's own components, otherwise a new inactive child named
// after the field carrying that component (filled the same way, a few levels deep), a blank asset
// (Sprite, AudioClip, Material...), an empty list or array, an empty string, a new [Serializable] value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        private const int MAX_DEPTH = 3;

        [ThreadStatic]
        private static int sDepth;

        internal static void fill(Component pComponent)
        {
            fillFields(pComponent, pComponent.gameObject, isAsset(pComponent.gameObject), 0);
        }

        internal static bool isAsset(GameObject pGo)
        {
            return pGo.transform.root.gameObject.mIsAsset;
        }

        private static void fillFields(object pTarget, GameObject pHost, bool pAsset, int pNesting)
        {
            foreach (FieldInfo lF in Serialization.fields(pTarget.GetType()))
            {
                if (lF.GetValue(pTarget) == null)
                {
                    lF.SetValue(pTarget, create(lF.FieldType, lF.Name, pHost, pAsset, pNesting));
                }
            }
        }

        private static object create(Type pType, string pName, GameObject pHost, bool pAsset, int pNesting)
        {
            if (pType == typeof(string))
            {
                return "";
            }
            if (pType.IsArray)
            {
                return Array.CreateInstance(pType.GetElementType(), 0);
            }
            if (typeof(IList).IsAssignableFrom(pType))
            {
                return Activator.CreateInstance(pType);
            }
            if (!typeof(Object).IsAssignableFrom(pType))
            {
                if (pNesting >= MAX_DEPTH || pType.IsValueType)
                {
                    return null;
                }
                object lValue = Serialization.create(pType);
                fillFields(lValue, pHost, pAsset, pNesting + 1);
                return lValue;
            }
            if (pType == typeof(GameObject) || pType == typeof(Transform) || pType == typeof(RectTransform))
            {
                GameObject lChild = newChild(pName, pHost);
                return pType == typeof(GameObject) ? (object)lChild : lChild.transform;
            }
            if (typeof(Component).IsAssignableFrom(pType))
            {
                if (pType.IsAbstract || pType == typeof(Component) || pType == typeof(Behaviour) || pType == typeof(MonoBehaviour))
                {
                    return null;
                }
                if (!pAsset && pType.Assembly != typeof(Object).Assembly)
                {
                    foreach (Object lLive in EngineLoop.findObjects(pType, true, false))
                    {
                        if (!isAsset(((Component)lLive).gameObject))
                        {
                            return lLive;
                        }
                    }
                }
                if (sDepth >= MAX_DEPTH)
                {
                    return null;
                }
                sDepth++;
                try
                {
                    return newChild(pName, pHost).AddComponent(pType);
                }
                finally
                {
                    sDepth--;
                }
            }
            // A scene's reference to an asset that Resources has loaded is that asset.
            return Resources.loaded(pType) ?? asset(pType, pName);
        }

        private static GameObject newChild(string pName, GameObject pHost)
        {
            GameObject lChild = new GameObject(pName);
            lChild.mIsPlaceholder = true;
            lChild.SetActive(false);
            lChild.transform.SetParent(pHost.transform, false);
            return lChild;
        }

        /// A blank asset of that name: a Sprite, AudioClip, Material..., or for a GameObject or a
        /// component a new inactive prefab (kept across scene loads, never found in the scene).
        internal static Object asset(Type pType, string pName)
        {
            if (pType == typeof(GameObject) || typeof(Component).IsAssignableFrom(pType))
            {
                if (pType.IsAbstract)
                {
                    return null;
                }
                GameObject lPrefab = new GameObject(pName);
                lPrefab.mIsAsset = true;
                lPrefab.mIsPlaceholder = lPrefab.mIsPrefabPlaceholder = true;
                lPrefab.mDontDestroyOnLoad = true;
                lPrefab.SetActive(false);
                return pType == typeof(GameObject) ? lPrefab : (Object)lPrefab.AddComponent(pType);
            }
            if (pType.IsAbstract)
            {
                return null;
            }
            Object lAsset = (Object)Serialization.create(pType);
            lAsset.name = pName;
            return lAsset;
        }
    }
}
