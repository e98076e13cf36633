// Stand-in for Unity's engine (headless): adding components and sending the lifecycle messages
// (Awake, OnEnable, OnDisable, OnDestroy...) found by name on the component's class, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> sMethods = new Dictionary<(Type, string, int), MethodInfo>();

        /// The method of that name and parameter count, private ones of base classes included.
        internal static MethodInfo findMethod(Type pType, string pName, int pArgCount)
        {
            var lKey = (pType, pName, pArgCount);
            if (!sMethods.TryGetValue(lKey, out MethodInfo lMethod))
            {
                for (Type lT = pType; lT != null && lT != typeof(Object) && lMethod == null; lT = lT.BaseType)
                {
                    foreach (MethodInfo lM in lT.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (lM.Name == pName && lM.GetParameters().Length == pArgCount && !lM.IsGenericMethodDefinition)
                        {
                            lMethod = lM;
                            break;
                        }
                    }
                }
                sMethods[lKey] = lMethod;
            }
            return lMethod;
        }

        /// Calls the message on the object if its class has it; an exception is logged and the caller goes on.
        internal static void send(Object pTarget, string pName, params object[] pArgs)
        {
            MethodInfo lMethod = findMethod(pTarget.GetType(), pName, pArgs.Length);
            if (lMethod == null)
            {
                return;
            }
            try
            {
                object lResult = lMethod.Invoke(pTarget, pArgs);
                // Any message that returns an IEnumerator is started as a coroutine here,
                // including Awake and OnEnable. In Unity, those two cannot be coroutines.
                if (lResult is IEnumerator lRoutine && pTarget is MonoBehaviour lBehaviour)
                {
                    lBehaviour.StartCoroutine(lRoutine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static Component addComponent(GameObject pGo, Type pType, bool pFill)
        {
            foreach (RequireComponent lRequire in pType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (pGo.GetComponent(lRequire.mType) == null)
                {
                    pGo.AddComponent(lRequire.mType);
                }
            }
            Component lComponent = (Component)Activator.CreateInstance(pType, true);
            lComponent.attach(pGo);
            pGo.mComponents.Add(lComponent);
            EngineLoop.registerComponent(lComponent);
            if (pFill)
            {
                Placeholders.fill(lComponent);
            }
            if (pGo.activeInHierarchy)
            {
                awaken(lComponent);
            }
            return lComponent;
        }

        /// Awake, then OnEnable if enabled: the first time the component is on an active object.
        internal static void awaken(Component pComponent)
        {
            if (!(pComponent is MonoBehaviour lBehaviour) || lBehaviour.mAwoken || lBehaviour.mDestroyed)
            {
                return;
            }
            lBehaviour.mAwoken = true;
            send(lBehaviour, "Awake");
            if (lBehaviour.isActiveAndEnabled)
            {
                send(lBehaviour, "OnEnable");
            }
        }

        internal static void enabledChanged(Behaviour pBehaviour, bool pEnabled)
        {
            if (pBehaviour is MonoBehaviour lBehaviour && lBehaviour.mAwoken)
            {
                send(lBehaviour, pEnabled ? "OnEnable" : "OnDisable");
            }
        }

        /// The object turned active or inactive in the hierarchy: its subtree hears of it, except
        /// parts that stay inactive on their own.
        internal static void hierarchyActivityChanged(GameObject pGo, bool pActive)
        {
            foreach (Component lC in pGo.mComponents.ToArray())
            {
                if (!(lC is MonoBehaviour lBehaviour) || lBehaviour.mDestroyed || pGo.activeInHierarchy != pActive)
                {
                    continue;
                }
                if (pActive)
                {
                    if (!lBehaviour.mAwoken)
                    {
                        awaken(lBehaviour);
                    }
                    else if (lBehaviour.enabled)
                    {
                        send(lBehaviour, "OnEnable");
                    }
                }
                else
                {
                    if (lBehaviour.mAwoken && lBehaviour.enabled)
                    {
                        send(lBehaviour, "OnDisable");
                    }
                    lBehaviour.StopAllCoroutines();
                }
            }
            foreach (Transform lChild in pGo.transform.mChildren.ToArray())
            {
                if (lChild.gameObject.mActiveSelf)
                {
                    hierarchyActivityChanged(lChild.gameObject, pActive);
                }
            }
        }

        internal static void destroy(Object pObj)
        {
            if (pObj.mDestroyed)
            {
                return;
            }
            if (pObj is GameObject lGo)
            {
                foreach (Transform lChild in lGo.transform.mChildren.ToArray())
                {
                    destroy(lChild.gameObject);
                }
                foreach (Component lC in lGo.mComponents.ToArray())
                {
                    if (!(lC is Transform))
                    {
                        destroy(lC);
                    }
                }
                Transform lT = lGo.transform;
                if (lT.mParent != null)
                {
                    lT.mParent.mChildren.Remove(lT);
                    lT.mParent = null;
                }
                lT.mDestroyed = true;
                lGo.mDestroyed = true;
                EngineLoop.unregisterObject(lGo);
                return;
            }
            // Destroying a Transform on its own is silently ignored here. Unity refuses it too,
            // but it logs an error saying to destroy the GameObject instead.
            if (pObj is Transform)
            {
                return;
            }
            if (pObj is MonoBehaviour lBehaviour)
            {
                if (lBehaviour.mAwoken)
                {
                    if (lBehaviour.isActiveAndEnabled)
                    {
                        send(lBehaviour, "OnDisable");
                    }
                    send(lBehaviour, "OnDestroy");
                }
                lBehaviour.StopAllCoroutines();
                lBehaviour.CancelInvoke();
            }
            else if (pObj is ScriptableObject)
            {
                send(pObj, "OnDestroy");
            }
            if (pObj is Component lComponent && lComponent.mGameObject != null)
            {
                lComponent.mGameObject.mComponents.Remove(lComponent);
                EngineLoop.unregisterComponent(lComponent);
            }
            pObj.mDestroyed = true;
        }
    }
}
