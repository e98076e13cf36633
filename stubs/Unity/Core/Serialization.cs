// Stand-in for Unity's engine (headless): which fields Unity's serializer keeps. Public or
// [SerializeField] instance fields (base classes included) of a serializable type; used by
// Instantiate, JsonUtility and the scene placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

        /// The serialized fields of the type, base classes first; the engine's own base classes
        /// (Object, Component, Behaviour, MonoBehaviour, ScriptableObject) add none.
        internal static FieldInfo[] fields(Type pType)
        {
            if (!sFields.TryGetValue(pType, out FieldInfo[] lResult))
            {
                List<FieldInfo> lList = new List<FieldInfo>();
                for (Type lT = pType; lT != null && !isEngineBase(lT); lT = lT.BaseType)
                {
                    List<FieldInfo> lOwn = new List<FieldInfo>();
                    foreach (FieldInfo lF in lT.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((lF.IsPublic || lF.IsDefined(typeof(SerializeField), false)) && !lF.IsInitOnly
                            && !lF.IsNotSerialized && isSerializable(lF.FieldType))
                        {
                            lOwn.Add(lF);
                        }
                    }
                    lList.InsertRange(0, lOwn);
                }
                lResult = lList.ToArray();
                sFields[pType] = lResult;
            }
            return lResult;
        }

        private static bool isEngineBase(Type pType)
        {
            return pType == typeof(Object) || pType == typeof(Component) || pType == typeof(Behaviour)
                || pType == typeof(MonoBehaviour) || pType == typeof(ScriptableObject) || pType == typeof(object)
                || pType == typeof(Transform) || pType == typeof(ValueType);
        }

        internal static bool isSerializable(Type pType)
        {
            if (pType.IsPrimitive || pType.IsEnum || pType == typeof(string) || typeof(Object).IsAssignableFrom(pType))
            {
                return true;
            }
            if (pType.IsArray)
            {
                return pType.GetArrayRank() == 1 && isSerializable(pType.GetElementType());
            }
            if (pType.IsGenericType)
            {
                return pType.GetGenericTypeDefinition() == typeof(List<>) && isSerializable(pType.GetGenericArguments()[0]);
            }
            return isSerializableClass(pType);
        }

        /// A [Serializable] class or struct of the game, or a value type or class of the engine stand-ins.
        internal static bool isSerializableClass(Type pType)
        {
            if (pType.IsAbstract || pType.IsInterface || typeof(Delegate).IsAssignableFrom(pType) || pType.IsPointer)
            {
                return false;
            }
            bool lGameSerializable = pType.IsDefined(typeof(SerializableAttribute), false) && pType.Assembly != typeof(object).Assembly;
            return lGameSerializable || pType.Assembly == typeof(Object).Assembly && (pType.IsValueType || pType.GetConstructor(Type.EmptyTypes) != null);
        }

        /// A new instance by its parameterless constructor (even a private one), or without one.
        internal static object create(Type pType)
        {
            if (pType.IsValueType || pType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(pType, true);
            }
            return RuntimeHelpers.GetUninitializedObject(pType);
        }
    }
}
