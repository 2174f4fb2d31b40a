/*
 * Extends JavaScriptSerializer with JSON helpers that register three converters before each use:
 * DateTime values are written as yyyy-MM-dd, byte arrays as an object with a Base64String member,
 * and Point or PointF as X and Y. Serialization also renames _JavaType keys to @type.
 * RestClientPoxy uses these helpers for request bodies and typed responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using Jalnovik.EDS.ExcelAddIn.Commons;

namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    public static class DateTimeUtil
    {
        /// <summary>
        /// The standard F format gives the full date and long time in the current culture.
        /// </summary>
        private const string DateTimeFormat = "F";

        public static string GetNowAsString()
        {
            return DateTime.Now.ToString(DateTimeFormat);
        }

        /// <summary>
        /// Parses without a target type into dictionaries, lists and primitives. Any failure is
        /// logged with the input and yields null, while the typed overload below lets exceptions
        /// reach the caller.
        /// </summary>
        public static object DeserializeCustom(this JavaScriptSerializer jser, string json)
        {
            try
            {
                if (json == null)
                {
                    return null;
                }
                jser.MaxJsonLength = int.MaxValue;
                jser.RegisterConverters(new JavaScriptConverter[] { new DateTimeConverter(), new BinaryConverter(), new PointConverter() });
                return jser.DeserializeObject(json);
            }
            catch (System.Exception e)
            {
                EdsLoggers.Debug("EdsLogger", e);
                EdsLoggers.Debug("EdsLogger", "JSON:" + json);
                return null;
            }
        }

        public static object DeserializeCustom(this JavaScriptSerializer jser, string json, Type type)
        {
            
            if (json == null)
            {
                return null;
            }
            jser.MaxJsonLength = int.MaxValue;
            jser.RegisterConverters(new JavaScriptConverter[] { new DateTimeConverter(), new BinaryConverter(), new PointConverter() });
            return jser.Deserialize(json, type);
        }
        public static string SerializeCustom(this JavaScriptSerializer jser, object obj)
        {
            if (obj == null)
            {
                return null;
            }
            jser.MaxJsonLength = int.MaxValue;
            jser.RegisterConverters(new JavaScriptConverter[] { new DateTimeConverter(), new BinaryConverter(), new PointConverter() });
            // The rename runs over the whole JSON text, so the same characters inside a string
            // value change too.
            return jser.Serialize(obj).Replace("\"_JavaType\":", "\"@type\":");
        }
    }

    public class PointConverter : JavaScriptConverter
    {
        /// <summary>
        /// A fresh serializer without converters does the default mapping, so this converter is not
        /// entered again for the same type.
        /// </summary>
        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            return new JavaScriptSerializer()
            {
                MaxJsonLength = int.MaxValue,
            }.ConvertToType(dictionary, type);
        }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            if (obj == null)
            {
                return null;
            }
            var result = new Dictionary<string, object>();
            // dynamic lets one path read X and Y from both Point, whose coordinates are int, and
            // PointF, whose coordinates are float.
            dynamic point = (obj is System.Drawing.Point) ?  ((System.Drawing.Point)obj) :  ((System.Drawing.PointF)obj);
            result["X"] = point.X;
            result["Y"] = point.Y;
            return result;
        }

        public override IEnumerable<Type> SupportedTypes
        {
            get { return new Type[] { typeof(System.Drawing.Point),typeof(System.Drawing.PointF) }; }
        }
    }

    public class BinaryConverter : JavaScriptConverter
    {
        /// <summary>
        /// Finds the base64string key in any letter case. A missing or empty value gives null, and
        /// prefixing "" turns a null value into empty text. Example: a Base64String of AQI= gives
        /// bytes 1 and 2. Dictionaries without that key get the default conversion.
        /// </summary>
        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            if (dictionary != null)
            {
                if (dictionary.Keys.Any(o => o.ToLower() == "base64string"))
                {
                    string base64String = "" +
                        dictionary.FirstOrDefault(o => o.Key.ToLower() == "base64string").Value;
                    if (string.IsNullOrEmpty(base64String))
                    {

                        return null;
                    }
                    return Convert.FromBase64String(base64String);
                }
            }
            return new JavaScriptSerializer()
            {
                MaxJsonLength = int.MaxValue,
            }.ConvertToType(dictionary, type);
        }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            // An empty array encodes to empty text and, like a non-array, yields null instead of a
            // dictionary.
            if (!(obj is byte[]))
            {
                return null;
            }
            var base64String = Convert.ToBase64String(obj as byte[]);
            if (string.IsNullOrEmpty(base64String))
            {
                return null;
            }
            return new Dictionary<string, object>
            {
                { "Base64String", base64String }
            };
        }

        public override IEnumerable<Type> SupportedTypes
        {
            get { return new Type[] { typeof(byte[]) }; }
        }
    }

    public class DateTimeConverter : JavaScriptConverter
    {
        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            return new JavaScriptSerializer()
            {
                MaxJsonLength = int.MaxValue,
            }.ConvertToType(dictionary, type);
        }

        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            if (!(obj is DateTime))
            {
                return null;
            }
            // Only the date part is written, so any time of day is lost in requests.
            return new CustomString(((DateTime)obj).ToString("yyyy-MM-dd"));
        }

        public override IEnumerable<Type> SupportedTypes
        {
            get { return new Type[] { typeof(DateTime),typeof(DateTime?) }; }
        }
    }
}
