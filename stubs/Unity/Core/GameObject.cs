// Stand-in for Unity's engine (headless): GameObject, a named holder of components with an active flag.
// Every GameObject here carries a RectTransform (a Transform), so UI and world objects share one kind.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mDontDestroyOnLoad;
        internal bool mIsAsset;
        // A blank stand-in for scene or prefab content (see Placeholders), and whether it is a prefab.
        internal bool mIsPlaceholder;
        internal bool mIsPrefabPlaceholder;
        // A placeholder whose activity the game has not set yet.
        internal bool mBlank;
        // The layout of the prefab that a placeholder template stands for, if the data gives one.
        internal Placeholders.LayoutEntry mLayout;
        private readonly RectTransform mTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string pName)
        {
            name = pName;
            mTransform = new RectTransform();
            mTransform.attach(this);
            mComponents.Add(mTransform);
            EngineLoop.registerObject(this);
        }

        public Transform transform
        {
            get { return mTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform lT = mTransform; lT != null; lT = lT.parent)
                {
                    if (!lT.gameObject.mActiveSelf)
                    {
                        return false;
                    }
                }
                return !mDestroyed;
            }
        }

        public void SetActive(bool pValue)
        {
            mBlank = false;
            if (mActiveSelf == pValue)
            {
                return;
            }
            bool lWasActive = activeInHierarchy;
            mActiveSelf = pValue;
            bool lIsActive = activeInHierarchy;
            if (lWasActive != lIsActive)
            {
                Lifecycle.hierarchyActivityChanged(this, lIsActive);
            }
        }

        // --- components ---

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type pType)
        {
            if (pType == typeof(Transform) || pType == typeof(RectTransform))
            {
                return mTransform;
            }
            return Lifecycle.addComponent(this, pType, true);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type pType)
        {
            foreach (Component lC in mComponents)
            {
                if (pType.IsInstanceOfType(lC) && !lC.mDestroyed)
                {
                    return lC;
                }
            }
            // What the missing scene or prefab would have carried: a blank component, for an engine
            // type on any stand-in object, for any type on a stand-in prefab and its copies.
            if (mIsPlaceholder && !pType.IsAbstract && !typeof(Transform).IsAssignableFrom(pType)
                && (mIsPrefabPlaceholder || pType.Assembly == typeof(GameObject).Assembly))
            {
                return AddComponent(pType);
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> lResult = new List<T>();
            collect(this, typeof(T), lResult, false);
            return lResult.ToArray();
        }

        public T GetComponentInChildren<T>(bool pIncludeInactive = false)
        {
            return (T)(object)GetComponentInChildren(typeof(T), pIncludeInactive);
        }

        public Component GetComponentInChildren(Type pType, bool pIncludeInactive = false)
        {
            List<Component> lResult = new List<Component>();
            collectInChildren(this, pType, lResult, pIncludeInactive, true);
            // If nothing is found in the tree, the lookup falls back to GetComponent on this
            // object. That happens, for example, when the object is inactive and pIncludeInactive
            // is false. In that case it can return an inactive object's own component, and on a
            // placeholder it adds a blank one. Unity returns a component only from an active
            // GameObject unless inactive ones are included.
            return lResult.Count > 0 ? lResult[0] : GetComponent(pType);
        }

        public T[] GetComponentsInChildren<T>(bool pIncludeInactive = false)
        {
            List<T> lResult = new List<T>();
            collectInChildren(this, typeof(T), lResult, pIncludeInactive, false);
            return lResult.ToArray();
        }

        private static bool collect<T>(GameObject pGo, Type pType, List<T> pResult, bool pFirstOnly)
        {
            foreach (Component lC in pGo.mComponents)
            {
                if (pType.IsInstanceOfType(lC) && !lC.mDestroyed)
                {
                    pResult.Add((T)(object)lC);
                    if (pFirstOnly)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool collectInChildren<T>(GameObject pGo, Type pType, List<T> pResult, bool pIncludeInactive, bool pFirstOnly)
        {
            if (!pIncludeInactive && !pGo.activeInHierarchy)
            {
                return false;
            }
            if (collect(pGo, pType, pResult, pFirstOnly))
            {
                return true;
            }
            foreach (Transform lChild in pGo.mTransform.mChildren.ToArray())
            {
                if (collectInChildren(lChild.gameObject, pType, pResult, pIncludeInactive, pFirstOnly))
                {
                    return true;
                }
            }
            return false;
        }

    }
}
