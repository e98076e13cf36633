// Stand-in for Unity's engine (headless): the attributes the game's scripts carry. SerializeField and
// RequireComponent are read by the engine; the editor ones only describe the Inspector.
using System;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type mType;

        /// <summary>
        /// Takes one type only, unlike Unity's, which also has constructors taking two or three
        /// required types.
        /// </summary>
        public RequireComponent(Type pType)
        {
            mType = pType;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        /// <summary>
        /// Only menuName here; Unity's attribute also has fileName and order.
        /// </summary>
        public string menuName;
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string pHeader)
        {
            header = pHeader;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;

        public SpaceAttribute(float pHeight = 8f)
        {
            height = pHeight;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float pMin, float pMax)
        {
            min = pMin;
            max = pMax;
        }
    }
}
