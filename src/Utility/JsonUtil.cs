/*
 * Loads configuration tables from JSON text assets with LitJson and adds strict conversions on
 * JsonData. GetConfig turns each asset named after the target type into a map from top-level key
 * to a deserialized object. ToObject fills a new object's public fields from a JSON object, using
 * a per-type field cache and totype. The To* extension methods return a value only when the stored
 * JSON kind matches, and throw JsonException otherwise.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Utility
{
    public static class JsonUtil
    {
        static Type int32Type = typeof(int);
        static Type floatType = typeof(float);
        static Type strType = typeof(string);
        static Type boolType = typeof(bool);
        static Type doubleType = typeof(double);
        /// <summary>
        /// Caches each type's public fields for ToObject, so reflection runs once per type; entries
        /// are never removed.
        /// </summary>
        static Dictionary<Type, FieldInfo[]> classInfoMap = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// 解析数值配置
        /// </summary>
        /// <typeparam name="T">类名</typeparam>
        /// <param name="textList">数值的文本列表,文件名字与类名一致才解析</param>
        public static Dictionary<string, T> GetConfig<T>(List<TextAsset> textList) where T : new()
        {
            Type type = typeof(T);
            Dictionary<string, T> result = new Dictionary<string, T>();
            foreach (TextAsset item in textList)
            {
                // Every asset is parsed before its name is checked, so each asset in the list has
                // to hold valid JSON.
                IDictionary jsonData = JsonMapper.ToObject(item.ToString());
                // Names must match exactly, and type.Name has no namespace, e.g. an asset named
                // ItemConfig feeds only GetConfig<ItemConfig>.
                if (item.name != type.Name)
                {
                    continue;
                }
                foreach (var key in jsonData.Keys)
                {
                    // Empty keys are skipped. Each other key's value is written back to JSON text
                    // and mapped to T by LitJson.
                    if (string.IsNullOrEmpty(key.ToString()))
                    {
                        continue;
                    }
                    var data = JsonMapper.ToObject<T>(((JsonData)jsonData[key]).ToJson());
                    if (data != null)
                    {
                        // Add throws on a key it has already seen, so two matching assets cannot
                        // share a key; for example, a key 1 in both would fail on the second.
                        result.Add(key.ToString(), data);
                    }
                }
            }
            return result;
        }

        public static T ToObject<T>(JsonData jsonData) where T : new()
        {
            // default(T) is null only for reference types, which then get a new instance; a value
            // type keeps its default.
            T tObj = default(T);
            if (tObj == null)
            {
                tObj = new T();
            }
            Type type = typeof(T);
            FieldInfo[] fields = null;
            // The first use of a type fills the cache with Type.GetFields, which returns its
            // public fields.
            if (!classInfoMap.ContainsKey(type))
            {
                fields = type.GetFields();
                classInfoMap.Add(type, fields);
            }
            fields = classInfoMap[type];
            IDictionary json = jsonData;

            for (int i = 0; i < fields.Length; i++)
            {
                // Fields are matched by exact name. A field with no key keeps the value that new
                // T() gave it.
                if (json.Contains(fields[i].Name))
                {
                    // Each value passes through its text form, so a JSON 5 reaches an int field as
                    // the text 5 and is parsed by totype.
                    var result = jsonData[fields[i].Name].ToString();
                    fields[i].SetValue(tObj, totype(fields[i].FieldType, result));
                }
            }
            return tObj;
        }

        /// <summary>
        /// 转换数值
        /// </summary>
        static object totype(Type type, string value)
        {
            if (type == strType)
            {
                return value;
            }
            // The Parse calls use the current culture and throw FormatException on text they
            // cannot read.
            if (type == floatType)
            {
                return float.Parse(value);
            }
            if (type == int32Type)
            {
                return int.Parse(value);
            }
            if (type == boolType)
            {
                return bool.Parse(value);
            }
            if (type == doubleType)
            {
                return double.Parse(value);
            }
            // Any type not listed above is converted from its text form, e.g. a long.
            return Convert.ChangeType(value, type);
        }

        /// <summary>
        /// Each To* method checks the stored JSON kind first, so nothing is converted between
        /// kinds.
        /// </summary>
        public static int ToInt(this JsonData jsonData)
        {
            if (jsonData.IsInt)
            {
                return (int)jsonData;
            }
            throw new JsonException("can't transfrom to int");
        }

        public static long ToLong(this JsonData jsonData)
        {
            if (jsonData.IsLong)
            {
                return (long)jsonData;
            }
            throw new JsonException("can't transfrom to long");
        }

        public static double ToDouble(this JsonData jsonData)
        {
            if (jsonData.IsDouble)
            {
                return (double)jsonData;
            }
            throw new JsonException("can't transfrom to double");
        }

        public static float ToFloat(this JsonData jsonData)
        {

            return (float)jsonData.ToDouble();
        }

        public static bool ToBool(this JsonData jsonData)
        {
            if (jsonData.IsBoolean)
            {
                return (bool)jsonData;
            }
            throw new JsonException("can't transfrom to bool");
        }

        public static string ToStr(this JsonData jsonData)
        {
            if (jsonData.IsString)
            {
                return (string)jsonData;
            }
            throw new JsonException("can't transfrom to string");
        }

        public static List<JsonData> ToArray(this JsonData jsonData)
        {
            if (jsonData.IsArray)
            {
                // Copies the elements by index into a new list, so adding to or removing from the
                // result leaves jsonData unchanged.
                List<JsonData> jsonDataList = new List<JsonData>();
                for (int i = 0; i < jsonData.Count; i++)
                {
                    jsonDataList.Add(jsonData[i]);
                }
                return jsonDataList;
            }
            throw new JsonException("can't transfrom to List");
        }
    }
}
