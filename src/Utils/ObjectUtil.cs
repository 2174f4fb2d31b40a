/*
 * Collects independent helpers that keep no shared state. They cover deep copying by binary
 * serialization, reflection-based copying of same-named members between objects, XML to JSON
 * conversion, flag-enum splitting and Description attribute lookup. Others handle GZip
 * compression, object lookup in the Spring.NET application context, joining sequences into
 * delimited strings, and turning an object's public properties into a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;
using System.Xml;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.IO.Compression;
using Spring.Context.Support;

namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    public static class ObjectUtil
    {
        /// <summary>  
        /// 深度拷贝  
        /// </summary>  
        /// <typeparam name="T"></typeparam>  
        /// <param name="RealObject"></param>  
        /// <returns></returns>  
        public static T Clone<T>(T RealObject)
        {
            using (Stream objectStream = new MemoryStream())
            {
                //利用 System.Runtime.Serialization序列化与反序列化完成引用对象的复制   
                BinaryFormatter formatter = new BinaryFormatter();
                // Every type in the object graph must be serializable or Serialize throws; the
                // stream is rewound before Deserialize because writing leaves the position at the
                // end.
                formatter.Serialize(objectStream, RealObject);
                objectStream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(objectStream);
            }
        }
        /// <summary>
        /// 拷贝实体
        /// 将src中的值 ，到trg中去
        /// </summary>
        /// <param name="src"></param>
        /// <param name="trg"></param>
        /// <returns></returns>
        public static T CloneEntity<T>(object src, object trg = null) where T : class
        {
            if (src == null)
            {
                return null;
            }

            Type srcType = src.GetType();
            Type trgType = typeof(T);
            if (trg == null)
            {
                // When no target is passed, T needs a public parameterless constructor; a target
                // that is passed must already be a T or the final cast throws.
                trg = Activator.CreateInstance(trgType);
            }
            PropertyInfo[] trgPros = trgType.GetProperties();
            PropertyInfo[] srcPros = srcType.GetProperties();

            foreach (PropertyInfo prop in trgPros)
            {
                if ("EntityKey".Equals(prop.Name) || "EntityState".Equals(prop.Name))
                    continue;
                // Names match exactly or ignoring case, so a source property Name fills a target
                // property NAME; the value must be assignable to the target type or SetValue
                // throws.
                PropertyInfo srcProp = srcPros.FirstOrDefault(o => o.Name == prop.Name || o.Name.ToLower() == prop.Name.ToLower());
                if (srcProp != null && prop.CanWrite)
                {
                    prop.SetValue(trg, srcProp.GetValue(src, null), null);
                }
            }
            // Public fields are matched the same way as properties, but without a writability
            // check.
            FieldInfo[] trgFields = trgType.GetFields();
            FieldInfo[] soureFields = srcType.GetFields();
            foreach (FieldInfo prop in trgFields)
            {
                if ("EntityKey".Equals(prop.Name) || "EntityState".Equals(prop.Name))
                    continue;
                FieldInfo srcField = soureFields.FirstOrDefault(o => o.Name == prop.Name || o.Name.ToLower() == prop.Name.ToLower());
                if (srcField != null)
                {
                    prop.SetValue(trg, srcField.GetValue(src));
                }
            }
            return (T)trg;
        }

        /// <summary>
        /// 将xml字符串转换为Json字符串
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static string ConvertToJson(string xml)
        {
            // Null or empty input, and any text that fails to parse as XML, comes back unchanged,
            // so callers get the input itself rather than an error.
            if (string.IsNullOrEmpty(xml))
                return xml;
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(xml);
                return JsonConvert.SerializeXmlNode(doc);
            }
            catch (System.Exception)
            {
                return xml;
            }
        }
        /// <summary>
        /// Xml-Json
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static string ConvertToJson(this XmlDocument doc)
        {
            return JsonConvert.SerializeXmlNode(doc);
        }
        /// <summary>
        /// 获取枚举类Flags形式特性值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static List<T> GetEnumValueList<T>(object value) where T : struct
        {
            List<T> list = new List<T>();
            if (value != null)
            {
                var enumArray = Enum.GetValues(typeof(T));
                var eType = Enum.GetUnderlyingType(typeof(T));
                foreach (var e in enumArray)
                {
                    // Both values are unboxed as int, so T must have int as its underlying type,
                    // and zero-valued members never match. For flags A=1, B=2, C=4 and value 5,
                    // the list is A and C.
                    if (((int)Convert.ChangeType(value, eType) & (int)Convert.ChangeType(e, typeof(T))) != 0)
                    {
                        list.Add((T)e);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// 获取枚举及实体说明
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetDescription(object obj)
        {
            return GetDescription(obj, false);
        }

        /// <summary>
        /// 获取枚举及实体说明
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="isTop"></param>
        /// <returns></returns>
        public static string GetDescription(object obj, bool isTop)
        {
            if (obj == null)
                return string.Empty;

            try
            {
                Type objType = obj.GetType();

                DescriptionAttribute objDescription = null;
                if (isTop)
                {
                    // With isTop the Description is read from the type itself; otherwise obj is
                    // treated as an enum member and read from its field.
                    objDescription = (DescriptionAttribute)Attribute.GetCustomAttribute(objType, typeof(DescriptionAttribute));
                }
                else
                {
                    objDescription = (DescriptionAttribute)Attribute.GetCustomAttribute(objType.GetField(Enum.GetName(objType, obj)), typeof(DescriptionAttribute));
                }

                if (objDescription != null && !string.IsNullOrEmpty(objDescription.Description))
                {
                    return objDescription.Description;
                }
            }
            catch
            {

            }

            // Reached when no non-empty Description exists or the lookup throws, for example for a
            // non-enum object or a combined flag value that has no member name.
            return obj.ToString();
        }

        /// <summary>
        /// 压缩
        /// </summary>
        /// <param name="inBytes"></param>
        /// <returns></returns>
        public static byte[] Compress(byte[] inBytes)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (MemoryStream inputStream = new MemoryStream(inBytes))
                using (GZipStream gzip = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    inputStream.CopyTo(gzip);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// 解压
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static byte[] Decompress(byte[] buffer)
        {
            using (MemoryStream inputStream = new MemoryStream(buffer))
            {
                byte[] output = null;
                using (MemoryStream ms = new MemoryStream(inputStream.ToArray()))
                using (MemoryStream output2 = new MemoryStream())
                using (GZipStream gzip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    // Data that is not valid GZip throws InvalidDataException during the copy.
                    gzip.CopyTo(output2);
                    output = output2.ToArray();
                }
                return output;
            }
        }

        public static object GetObjectById(string id)
        {
            // Returns whatever object the current Spring.NET context registers under id.
            return ContextRegistry.GetContext().GetObject(id);
        }

        /// <summary>
        /// list的扩展方法，把list转化为用指定分隔符分割的string
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="spacer"></param>
        /// <returns></returns>
        public static string Merge<T>(this IEnumerable<T> source, string spacer = ",")
        {
            if (source == null)
                throw new ArgumentNullException("source");
            string resultStr = "";
            foreach (T str in source)
            {
                // A null item adds only the separator, keeping its position: items 1, null, 3 with
                // "," build "1,,3," and become "1,,3" once the trailing separator is cut.
                if (str == null)
                {
                    resultStr += spacer;
                }
                else
                {
                    resultStr = resultStr + str.ToString() + spacer;
                }
            }
            // An empty sequence leaves resultStr empty, which is shorter than a one-character
            // separator, so an empty string is returned.
            if (resultStr.Length >= spacer.Length)
                resultStr = resultStr.Substring(0, resultStr.Length - spacer.Length);
            return resultStr;
        }

        /// <summary>
        /// 将实体属性转为字典
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static IDictionary<string, object> ConvertEntityToMap(object obj)
        {
            // Null yields null rather than an empty dictionary; each public property name maps to
            // its current value.
            if (obj == null) return null;

            PropertyInfo[] props = obj.GetType().GetProperties();
            var map = new Dictionary<string, object>();

            foreach (var prop in props)
            {
                map[prop.Name] = prop.GetValue(obj, null);
            }

            return map;
        }
    }
}
