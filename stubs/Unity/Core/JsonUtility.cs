// Stand-in for Unity's engine (headless): JsonUtility, handing on to System.Text.Json with Unity's
// rules: public and [SerializeField] fields (base classes included), arrays, lists, nested
// [Serializable] values, classes without a parameterless constructor. An engine object is written
// as its name and read back as a blank asset of that name (a prefab written as an object carries
// the components it names).
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions sOptions = createOptions(false);
        private static readonly JsonSerializerOptions sPrettyOptions = createOptions(true);

        private static JsonSerializerOptions createOptions(bool pPretty)
        {
            DefaultJsonTypeInfoResolver lResolver = new DefaultJsonTypeInfoResolver();
            lResolver.Modifiers.Add(useSerializedFields);
            JsonSerializerOptions lOptions = new JsonSerializerOptions
            {
                TypeInfoResolver = lResolver,
                WriteIndented = pPretty,
                NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals | JsonNumberHandling.AllowReadingFromString,
            };
            lOptions.Converters.Add(new ObjectReferenceConverter());
            return lOptions;
        }

        private static void useSerializedFields(JsonTypeInfo pInfo)
        {
            // Dictionaries and other non-object kinds keep System.Text.Json's own handling, so a
            // dictionary gets written, whereas Unity's JsonUtility leaves dictionaries out. Engine
            // objects go to ObjectReferenceConverter instead.
            if (pInfo.Kind != JsonTypeInfoKind.Object || typeof(Object).IsAssignableFrom(pInfo.Type))
            {
                return;
            }
            pInfo.Properties.Clear();
            foreach (FieldInfo lF in Serialization.fields(pInfo.Type))
            {
                JsonPropertyInfo lProperty = pInfo.CreateJsonPropertyInfo(lF.FieldType, lF.Name);
                lProperty.Get = lF.GetValue;
                lProperty.Set = lF.SetValue;
                pInfo.Properties.Add(lProperty);
            }
            if (pInfo.CreateObject == null && !pInfo.Type.IsValueType && !pInfo.Type.IsAbstract)
            {
                Type lType = pInfo.Type;
                pInfo.CreateObject = () => Serialization.create(lType);
            }
        }

        public static string ToJson(object pObj)
        {
            return ToJson(pObj, false);
        }

        public static string ToJson(object pObj, bool pPrettyPrint)
        {
            if (pObj == null)
            {
                return "";
            }
            JsonSerializerOptions lOptions = pPrettyPrint ? sPrettyOptions : sOptions;
            if (!(pObj is Object))
            {
                // Any non-engine value is serialized as a whole, a top-level array or list
                // included, which Unity's JsonUtility does not support.
                return JsonSerializer.Serialize(pObj, pObj.GetType(), lOptions);
            }
            JsonObject lRoot = new JsonObject();
            foreach (FieldInfo lF in Serialization.fields(pObj.GetType()))
            {
                lRoot[lF.Name] = JsonSerializer.SerializeToNode(lF.GetValue(pObj), lF.FieldType, lOptions);
            }
            return lRoot.ToJsonString(lOptions);
        }

        public static T FromJson<T>(string pJson)
        {
            return (T)FromJson(pJson, typeof(T));
        }

        public static object FromJson(string pJson, Type pType)
        {
            if (typeof(Object).IsAssignableFrom(pType) && !typeof(ScriptableObject).IsAssignableFrom(pType))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + pType.Name + ".'");
            }
            if (string.IsNullOrEmpty(pJson))
            {
                return null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(pType))
            {
                object lObj = ScriptableObject.CreateInstance(pType);
                FromJsonOverwrite(pJson, lObj);
                return lObj;
            }
            return JsonSerializer.Deserialize(pJson, pType, sOptions);
        }

        /// Sets the fields named in the JSON on an existing object (an engine object included).
        public static void FromJsonOverwrite(string pJson, object pTarget)
        {
            using (JsonDocument lDoc = JsonDocument.Parse(pJson))
            {
                foreach (FieldInfo lF in Serialization.fields(pTarget.GetType()))
                {
                    if (lDoc.RootElement.TryGetProperty(lF.Name, out JsonElement lValue))
                    {
                        lF.SetValue(pTarget, lValue.Deserialize(lF.FieldType, sOptions));
                    }
                }
            }
        }

        /// An engine object inside the JSON: its name; read back as a blank asset of that name.
        private class ObjectReferenceConverter : JsonConverterFactory
        {
            public override bool CanConvert(Type pType)
            {
                return typeof(Object).IsAssignableFrom(pType);
            }

            public override JsonConverter CreateConverter(Type pType, JsonSerializerOptions pOptions)
            {
                return (JsonConverter)Activator.CreateInstance(typeof(Converter<>).MakeGenericType(pType));
            }

            private class Converter<T> : JsonConverter<T> where T : Object
            {
                public override T Read(ref Utf8JsonReader pReader, Type pType, JsonSerializerOptions pOptions)
                {
                    if (pReader.TokenType == JsonTokenType.StartObject)
                    {
                        // A prefab written {"name": ..., "components": {"Type": {fields}}} carries
                        // those components with those serialized fields, as the prefab did (its
                        // own component of that type, if it has one: a bullet's hit box).
                        using (JsonDocument lDoc = JsonDocument.ParseValue(ref pReader))
                        {
                            T lAsset = (T)Placeholders.asset(pType, lDoc.RootElement.GetProperty("name").GetString());
                            GameObject lGo = lAsset as GameObject ?? (lAsset as Component)?.gameObject;
                            foreach (JsonProperty lC in lDoc.RootElement.GetProperty("components").EnumerateObject())
                            {
                                FromJsonOverwrite(lC.Value.GetRawText(), lGo.GetComponent(componentType(lC.Name)));
                            }
                            return lAsset;
                        }
                    }
                    if (pReader.TokenType != JsonTokenType.String)
                    {
                        pReader.Skip();
                        return null;
                    }
                    return (T)Placeholders.asset(pType, pReader.GetString());
                }

                private static Type componentType(string pName)
                {
                    foreach (Assembly lAssembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        foreach (Type lType in lAssembly.GetTypes())
                        {
                            if (lType.Name == pName && typeof(Component).IsAssignableFrom(lType))
                            {
                                return lType;
                            }
                        }
                    }
                    throw new ArgumentException("No component type " + pName);
                }

                public override void Write(Utf8JsonWriter pWriter, T pValue, JsonSerializerOptions pOptions)
                {
                    if (pValue == null)
                    {
                        pWriter.WriteNullValue();
                    }
                    else
                    {
                        // Writes the object's name, where Unity writes an object reference as
                        // {"instanceID": n}. Read turns that name back into a blank asset from
                        // Placeholders.asset.
                        pWriter.WriteStringValue(pValue.name);
                    }
                }
            }
        }
    }
}
