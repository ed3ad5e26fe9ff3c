// Stand-in for the engine's JsonUtility: overwrites an object's serialized fields from JSON (object references are left alone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                Fill(objectToOverwrite, document.RootElement);
            }
        }

        private static void Fill(object target, JsonElement json)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(flags))
                {
                    bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized && !field.IsInitOnly;
                    if (serialized && !IsObjectReference(field.FieldType) && json.TryGetProperty(field.Name, out JsonElement value))
                        field.SetValue(target, Read(value, field.FieldType, field.GetValue(target)));
                }
            }
        }

        private static bool IsObjectReference(Type type)
        {
            if (type.IsArray)
                type = type.GetElementType();
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                type = type.GetGenericArguments()[0];
            return typeof(Object).IsAssignableFrom(type);
        }

        private static object Read(JsonElement value, Type type, object existing)
        {
            // An enum is accepted as its name as well as its number, while Unity's JsonUtility
            // reads enums as numbers only.
            if (type.IsEnum)
                return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString()) : Enum.ToObject(type, value.GetInt64());

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return value.GetBoolean();
                case TypeCode.Int32: return value.GetInt32();
                case TypeCode.UInt32: return value.GetUInt32();
                case TypeCode.Int64: return value.GetInt64();
                case TypeCode.UInt64: return value.GetUInt64();
                case TypeCode.Byte: return value.GetByte();
                case TypeCode.Single: return value.GetSingle();
                case TypeCode.Double: return value.GetDouble();
                case TypeCode.String: return value.GetString();
            }

            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                Array array = Array.CreateInstance(elementType, value.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in value.EnumerateArray())
                    array.SetValue(Read(item, elementType, null), i++);
                return array;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in value.EnumerateArray())
                    list.Add(Read(item, elementType, null));
                return list;
            }

            if (value.ValueKind == JsonValueKind.Object)
            {
                object nested = existing ?? Activator.CreateInstance(type, true);
                Fill(nested, value);
                return nested;
            }

            // Fields of type short, ushort, sbyte or char reach this line and throw, though
            // Unity's JsonUtility reads them.
            throw new NotSupportedException("JsonUtility stand-in cannot read " + type + " from " + value.ValueKind);
        }
    }
}
