// Stand-in for Unity's engine (headless): scenes and prefabs are not here, so when a component is
// added, each serialized field that Unity would have filled from the scene gets a blank stand-in:
// the live scene object for one of the game's own components, otherwise a new inactive child named
// after the field carrying that component (filled the same way, a few levels deep), a blank asset
// (Sprite, AudioClip, Material...), a list or array of objects holding one blank one (other lists
// empty), an empty string, a new [Serializable] value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        private const int MAX_DEPTH = 3;
        private const string LAYOUT_PATH = "Collections/PrefabLayout";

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
                // A field that its prefab leaves empty stays empty.
                if (pHost.mLayout != null && Array.IndexOf(pHost.mLayout.emptyFields, lF.Name) >= 0)
                {
                    continue;
                }
                // A scene's saved list stands in for the empty one of the field's initializer.
                object lValue = lF.GetValue(pTarget);
                if (lValue == null || lValue is IList lList && lList.Count == 0)
                {
                    lF.SetValue(pTarget, create(lF.FieldType, lF.Name, pHost, pAsset, pNesting, lF));
                }
            }
        }

        private static object create(Type pType, string pName, GameObject pHost, bool pAsset, int pNesting, FieldInfo pField = null)
        {
            if (pType == typeof(string))
            {
                return "";
            }
            if (pType.IsArray || typeof(IList).IsAssignableFrom(pType))
            {
                // A scene's list of objects holds at least one (a pool's template, a frame, a
                // star): a blank one of its own, never a live scene object; so does a list of
                // strings (a toggle's labels, beside its list of texts); other lists are empty.
                Type lItem = pType.IsArray ? pType.GetElementType() : pType.IsGenericType ? pType.GetGenericArguments()[0] : typeof(object);
                object lFirst = typeof(Object).IsAssignableFrom(lItem) || lItem == typeof(string) ? create(lItem, pName, pHost, true, pNesting) : null;
                if (pType.IsArray)
                {
                    Array lArray = Array.CreateInstance(lItem, lFirst == null ? 0 : 1);
                    if (lFirst != null)
                    {
                        lArray.SetValue(lFirst, 0);
                    }
                    return lArray;
                }
                IList lList = (IList)Activator.CreateInstance(pType);
                if (lFirst != null)
                {
                    lList.Add(lFirst);
                }
                return lList;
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
                // Inactive until the game shows it, or puts an object under it (a container,
                // active in the scene: see Transform.SetParent).
                lChild.mBlank = true;
                return pType == typeof(GameObject) ? (object)lChild : lChild.transform;
            }
            if (typeof(Component).IsAssignableFrom(pType))
            {
                if (pType.IsAbstract || pType == typeof(Component) || pType == typeof(Behaviour) || pType == typeof(MonoBehaviour))
                {
                    return null;
                }
                // A prefab refers to its own parts, never to a scene's objects.
                if (!pAsset && !pHost.mIsPrefabPlaceholder && pType.Assembly != typeof(Object).Assembly)
                {
                    foreach (Object lLive in EngineLoop.findObjects(pType, true, false))
                    {
                        // Not the blank made for another field of this object (three toggles of
                        // one panel are three objects), nor a part of another blank (the slots of
                        // one card are not those of the next).
                        GameObject lLiveGo = ((Component)lLive).gameObject;
                        Transform lLiveParent = lLiveGo.transform.parent;
                        if (!isAsset(lLiveGo) && !(lLiveGo.mIsPlaceholder && lLiveParent != null
                            && (lLiveParent == pHost.transform || lLiveParent.gameObject.mIsPlaceholder)))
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
                    // An Animator's clip events reach the components on its own object: the
                    // component that receives them sits there, as in a prefab.
                    Animator lAnimator = Animator.receives(pType) ? pHost.GetComponentInChildren<Animator>(true) : null;
                    if (lAnimator != null)
                    {
                        return lAnimator.gameObject.AddComponent(pType);
                    }
                    // A UI graphic (a text, an image) sits in a frame of its own, as in a prefab.
                    GameObject lChild = newChild(pName, typeof(UI.Graphic).IsAssignableFrom(pType) ? frame(pName, pHost) : pHost);
                    lChild.mLayout = pField == null ? null : layout(pField);
                    // A scene's or prefab's renderer is shown (a Spine skeleton sits on one, or is
                    // a UI graphic, and only plays while active); so are the parts of a copy the
                    // game made of a prefab (an egg falls on its physics).
                    // An Animator, too, only plays while active.
                    if (typeof(Renderer).IsAssignableFrom(pType) || typeof(Spine.Unity.ISkeletonAnimation).IsAssignableFrom(pType)
                        || pType == typeof(Animator)
                        || pHost.mIsPrefabPlaceholder && !isAsset(pHost))
                    {
                        lChild.SetActive(true);
                    }
                    return lChild.AddComponent(pType);
                }
                finally
                {
                    sDepth--;
                }
            }
            // A scene's reference to an asset that Resources has loaded is that asset.
            return Resources.loaded(pType) ?? asset(pType, pName);
        }

        // Layout facts of the scenes' prefabs that a blank cannot guess, read from
        // Resources/Collections/PrefabLayout.json: for the prefab that a field ("Type.field") refers
        // to, whether its root is saved active, and which of its own fields it leaves empty.
        private class Layout : ScriptableObject
        {
            public LayoutEntry[] prefabs = new LayoutEntry[0];
        }

        [Serializable]
        internal class LayoutEntry
        {
            public string field = "";
            public bool savedActive = true;
            public string[] emptyFields = new string[0];
        }

        private static LayoutEntry layout(FieldInfo pField)
        {
            Layout lLayout = Resources.Load<Layout>(LAYOUT_PATH);
            return lLayout == null ? null : Array.Find(lLayout.prefabs, e => e.field == pField.DeclaringType.Name + "." + pField.Name);
        }

        private static GameObject frame(string pName, GameObject pHost)
        {
            GameObject lFrame = newChild(pName + "Frame", pHost);
            lFrame.SetActive(true);
            return lFrame;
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
