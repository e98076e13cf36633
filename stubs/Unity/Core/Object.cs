// Stand-in for Unity's engine (headless): UnityEngine.Object, the base of every engine object.
// A destroyed object compares equal to null and converts to false, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int sNextId;
        private readonly int mInstanceId = ++sNextId;
        private string mName = "";
        internal bool mDestroyed;

        /// A component's name is its GameObject's.
        public string name
        {
            get { return this is Component lC && lC.mGameObject != null ? lC.mGameObject.name : mName; }
            set
            {
                if (this is Component lC && lC.mGameObject != null)
                {
                    lC.mGameObject.name = value;
                }
                else
                {
                    mName = value;
                }
            }
        }

        public int GetInstanceID()
        {
            return mInstanceId;
        }

        public override string ToString()
        {
            // This reads the object's own name field rather than the name property, so a component
            // prints without its GameObject's name. Unity shows the GameObject's name for a
            // component.
            return mName + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object pOther)
        {
            if (pOther is Object lObj)
            {
                return this == lObj;
            }
            return pOther == null && mDestroyed;
        }

        public override int GetHashCode()
        {
            return mInstanceId;
        }

        private static bool isNull(Object pObj)
        {
            return ReferenceEquals(pObj, null) || pObj.mDestroyed;
        }

        public static bool operator ==(Object pA, Object pB)
        {
            bool lANull = isNull(pA), lBNull = isNull(pB);
            if (lANull || lBNull)
            {
                return lANull && lBNull;
            }
            return ReferenceEquals(pA, pB);
        }

        public static bool operator !=(Object pA, Object pB)
        {
            return !(pA == pB);
        }

        public static implicit operator bool(Object pObj)
        {
            return !isNull(pObj);
        }

        // --- creation and destruction ---

        public static T Instantiate<T>(T pOriginal) where T : Object
        {
            return Cloner.instantiate(pOriginal, null, false, null, null);
        }

        public static T Instantiate<T>(T pOriginal, Transform pParent) where T : Object
        {
            return Cloner.instantiate(pOriginal, pParent, false, null, null);
        }

        public static T Instantiate<T>(T pOriginal, Transform pParent, bool pInstantiateInWorldSpace) where T : Object
        {
            return Cloner.instantiate(pOriginal, pParent, pInstantiateInWorldSpace, null, null);
        }

        public static T Instantiate<T>(T pOriginal, Vector3 pPosition, Quaternion pRotation) where T : Object
        {
            return Cloner.instantiate(pOriginal, null, true, pPosition, pRotation);
        }

        public static T Instantiate<T>(T pOriginal, Vector3 pPosition, Quaternion pRotation, Transform pParent) where T : Object
        {
            return Cloner.instantiate(pOriginal, pParent, true, pPosition, pRotation);
        }

        /// Destroys the object at the end of the current frame (or after pDelay seconds of game time).
        public static void Destroy(Object pObj, float pDelay = 0f)
        {
            if (isNull(pObj))
            {
                return;
            }
            EngineLoop.scheduleDestroy(pObj, pDelay);
        }

        public static void DontDestroyOnLoad(Object pTarget)
        {
            GameObject lGo = pTarget as GameObject ?? (pTarget as Component)?.gameObject;
            if (lGo != null)
            {
                lGo.transform.root.gameObject.mDontDestroyOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type pType)
        {
            if (EngineLoop.findObjects(pType, false, true) is var lList && lList.Count > 0)
            {
                return lList[0];
            }
            // A scene's blank that nothing turns on (a HUD the scene shows from the start) is found
            // while inactive too; a blank prefab is not.
            foreach (Object lObj in EngineLoop.findObjects(pType, true, false))
            {
                if (lObj is Component lC && lC.gameObject.mIsPlaceholder && !Placeholders.isAsset(lC.gameObject))
                {
                    return lObj;
                }
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<Object> lFound = EngineLoop.findObjects(typeof(T), false, false);
            T[] lResult = new T[lFound.Count];
            for (int i = 0; i < lFound.Count; i++)
            {
                lResult[i] = (T)lFound[i];
            }
            return lResult;
        }
    }

    /// Data asset. Made blank by CreateInstance, or read from Resources/<path>.json by Resources.Load.
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type pType)
        {
            ScriptableObject lObj = (ScriptableObject)Activator.CreateInstance(pType, true);
            Lifecycle.send(lObj, "Awake");
            Lifecycle.send(lObj, "OnEnable");
            return lObj;
        }
    }
}
