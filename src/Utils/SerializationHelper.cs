/*
 * Converts objects to and from text or bytes: XML through XmlSerializer, JSON through
 * Newtonsoft.Json or through JavaScriptSerializer wrapped by DateTimeUtil, and compressed
 * BinaryFormatter bytes, which also carry clipboard contents. The byte paths come in pairs:
 * SerializeToJsonBuf with DeserializeBufToJsonObj, Serialize with Deserialize, and
 * ClipbordToBuffer with CopyBufferToClipbord. Each reader also accepts input that was not
 * compressed. On the reading side, two nested classes limit which types may be created, one based
 * on the expected target type and one on a list of data kinds. The file ends with a
 * separator-based dictionary parser and a structural XML comparison.
 */
namespace Jalnovik.EDS.ExcelAddIn.Core.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using System.Xml.Serialization;
    using Newtonsoft.Json;
    using System.Xml.Linq;
    using System.Web.Script.Serialization;

    public class SerializationHelper
    {
        public static string XmlSerialize<T>(T obj)
        {
            var xml = string.Empty;
            var xserializer = new XmlSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                xserializer.Serialize(stream, obj);
                xml= Encoding.UTF8.GetString(stream.ToArray());
            }
            return xml;
        }

        public static T XmlDeserialize<T>(string xmlString)
        {
            T result = default(T);
            // Null or empty text returns default(T), which is null for reference types, instead of
            // throwing.
            if (string.IsNullOrEmpty(xmlString))
                return result;

            var serializer = new XmlSerializer(typeof(T));
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xmlString)))
            {
                using (var reader = XmlReader.Create(stream))
                {              
                    result = (T)serializer.Deserialize(reader);
                }
            }
            return result;
        }

        public static string SerializeToJson_new(object obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj, new JsonSerializerSettings()
            {
                MetadataPropertyHandling = MetadataPropertyHandling.Ignore

            });
        }

        /// <summary>
        /// MetadataPropertyHandling.Ignore means properties such as $type and $id are not read as
        /// metadata, so the JSON cannot choose which type gets created.
        /// </summary>
        public static T DeserializeJson_new<T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings()
            {
                MetadataPropertyHandling = MetadataPropertyHandling.Ignore

            });
        }
        public static string SerializeToJson(object obj)
        {
            // MaxJsonLength is raised to int.MaxValue to lift JavaScriptSerializer's default limit
            // on JSON length; each JavaScriptSerializer below is set the same way.
            return DateTimeUtil.SerializeCustom(new JavaScriptSerializer() { MaxJsonLength = int.MaxValue }, obj);
        }

        public static T DeserializeJson<T>(string json)
        {
            return (T)DateTimeUtil.DeserializeCustom(new JavaScriptSerializer() { MaxJsonLength = int.MaxValue }, json, typeof(T));
        }

        public static object DeserializeJsonToObj(string json)
        {
            return DateTimeUtil.DeserializeCustom(new JavaScriptSerializer() { MaxJsonLength = int.MaxValue }, json);
        }

        public static T DeserializeBufToJsonObj<T>(byte[] buf)where T:class
        {
            try
            {
                // When Decompress throws, buf keeps its old value, so a buffer that is not
                // compressed is read directly as UTF-8 JSON.
                buf = ObjectUtil.Decompress(buf);
            }
            catch (Exception ex)
            {

            }
            var content = Encoding.UTF8.GetString(buf);
            // ExpectedTypeResolver accepts only type names that fit T's object graph. The as T
            // cast gives null when the result is not a T.
            return DateTimeUtil.DeserializeCustom(new JavaScriptSerializer(new ExpectedTypeResolver(typeof(T))) { MaxJsonLength = int.MaxValue }, content) as T;
        }

        public static byte[] SerializeToJsonBuf(object obj)
        {
            if (obj == null)
            {
                return null;
            }
         
            // SimpleTypeResolver writes each object's type name into the JSON, and the resolver in
            // DeserializeBufToJsonObj reads it back. If compression throws, the uncompressed UTF-8
            // bytes are returned, which the reader also accepts.
            var content = DateTimeUtil.SerializeCustom(new JavaScriptSerializer(new SimpleTypeResolver()) { MaxJsonLength = int.MaxValue }, obj);
            var buf = Encoding.UTF8.GetBytes(content);
            try
            {
                buf = ObjectUtil.Compress(buf);
            }
            catch (Exception ex)
            {

            }
            return buf;
        }

        public static byte[] Serialize(object obj)
        {
            using (var memStream = new MemoryStream())
            {
                var bf = new BinaryFormatter();
                bf.Serialize(memStream, obj);
                // The BinaryFormatter output is compressed before it is returned; Deserialize
                // reverses this.
                return ObjectUtil.Compress(memStream.GetBuffer());
            }
        }

        public static object Deserialize(byte[] buffer)
        {
            if (buffer == null)
            {
                return null;
            }
            byte[] uncompressedBuffer;
            try
            {
                // Input that does not decompress is treated as raw BinaryFormatter bytes.
                uncompressedBuffer = ObjectUtil.Decompress(buffer);
            }
            catch (Exception ex)
            {
                uncompressedBuffer = buffer;
            }
            using (var memStream = new MemoryStream(uncompressedBuffer))
            {
                // DataTypeBinder checks each type named in the stream and throws
                // SerializationException for any type outside its allowed kinds.
                BinaryFormatter bf = new BinaryFormatter() { Binder = new DataTypeBinder() };
                return bf.Deserialize(memStream);
            }
        }

        public static void CopyBufferToClipbord(byte[] buf)
        {
            DataObject obj = new DataObject();
            var offset = 0;
            // Reads the records that ClipbordToBuffer writes: a 4-byte length, the ASCII format
            // name, a 4-byte data length, then that many bytes of compressed BinaryFormatter data.
            // Example: the format "Text" with 20 data bytes takes 4+4+4+20 = 32 bytes. The lengths
            // use BitConverter's machine byte order.
            while (offset + 1 < buf.Length)
            {
                int formatLength = BitConverter.ToInt32(buf, offset);
                offset += 4;
                string format = Encoding.ASCII.GetString(buf, offset, formatLength);
                offset += formatLength;

                int len = BitConverter.ToInt32(buf, offset);
                offset += 4;

                byte[] buffer = new byte[len];
                Buffer.BlockCopy(buf, offset, buffer, 0, len);
                offset += len;
                // Each record is restored through Deserialize, so the same type limits apply to
                // clipboard data.
                object obj2 = Deserialize(buffer);
                obj.SetData(format, obj2);
            }
            // Windows Forms clipboard calls must run on an STA thread.
            Clipboard.SetDataObject(obj);
        }

        public static byte[] ClipbordToBuffer()
        {
            var obj = Clipboard.GetDataObject();
            var buffers = new List<byte>();
            // Formats whose data comes back null are skipped. Each non-null value goes through
            // BinaryFormatter, so data that is not serializable makes Serialize throw.
            foreach (var format in obj.GetFormats())
            {
                var data = obj.GetData(format);
                if (data != null)
                {
                    var buf = Serialize(data);

                    buffers.AddRange(BitConverter.GetBytes(Encoding.ASCII.GetByteCount(format)));
                    buffers.AddRange(Encoding.ASCII.GetBytes(format));

                    buffers.AddRange(BitConverter.GetBytes(buf.Length));
                    buffers.AddRange(buf);
                }
            }
            return buffers.ToArray();
        }

        /// <summary>
        /// 只解析目标类型的对象图中声明的类型(或其子类); 报文里的其他类型名不会被实例化
        /// </summary>
        private class ExpectedTypeResolver : SimpleTypeResolver
        {
            /// <summary>
            /// The allowed types, filled once by the constructor. The set also records visited
            /// types, which stops the recursion on cyclic type graphs.
            /// </summary>
            private readonly HashSet<Type> expected = new HashSet<Type>();

            public ExpectedTypeResolver(Type type)
            {
                Expect(type);
            }

            private void Expect(Type type)
            {
                // object is never added, so a member typed as object does not admit every type.
                // Example: for T = List<Order>, where Order has a writable Customer property, the
                // set gets List<Order>, Order and Customer, and so on through their members.
                if (type == null || type == typeof(object) || !expected.Add(type))
                {
                    return;
                }
                // The walk follows array element types, generic arguments, public writable
                // property types and public instance field types.
                Expect(type.GetElementType());
                var members = type.GetProperties().Where(o => o.CanWrite).Select(o => o.PropertyType)
                    .Concat(type.GetFields().Where(o => !o.IsStatic).Select(o => o.FieldType));
                foreach (var item in type.GetGenericArguments().Concat(members))
                {
                    Expect(item);
                }
            }

            public override Type ResolveType(string id)
            {
                var type = base.ResolveType(id);
                // A name is accepted when the resolved type is an expected type or derives from
                // one; anything else resolves to null. Example: with Shape expected, Circle :
                // Shape passes but an unrelated type does not.
                return type != null && expected.Any(o => o.IsAssignableFrom(type)) ? type : null;
            }
        }

        /// <summary>
        /// 二进制反序列化只接受数据类型: 值类型, 字符串, 流, 图像, 泛型集合, 它们的数组, 以及框架以外(本库和调用方)的类型
        /// </summary>
        private class DataTypeBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // throwOnError is true, so a name that does not load throws here rather than
                // returning null.
                var type = Type.GetType(typeName + ", " + assemblyName, true);
                if (!IsDataType(type))
                {
                    throw new SerializationException("不接受的类型: " + type.FullName);
                }
                return type;
            }

            private static bool IsDataType(Type type)
            {
                if (type.IsArray)
                {
                    return IsDataType(type.GetElementType());
                }
                // A type counts as framework if it comes from the core library or from the global
                // assembly cache; types from any other assembly pass as data. Every generic
                // argument must pass as well. Example: List<int> passes, while Hashtable, or
                // Dictionary<string, Hashtable>, is rejected.
                var framework = type.Assembly == typeof(object).Assembly || type.Assembly.GlobalAssemblyCache;
                return type.GetGenericArguments().All(IsDataType) && (!framework || type.IsValueType || type == typeof(string)
                    || type == typeof(MemoryStream) || typeof(Image).IsAssignableFrom(type) || type.Namespace == "System.Collections.Generic");
            }
        }

        public static Dictionary<string, string> ParseParaTo(string paraTo,string groupSplitStr,string itemSplitStr)
        {
            var result = new Dictionary<string, string>();
            // Groups are split on any single character of groupSplitStr, and words on any single
            // character of itemSplitStr. Only groups with exactly two words are kept, and the map
            // runs from the second word to the first; when a second word repeats, the last group's
            // value is kept. Example: "a:x;b:y" with ";" and ":" gives {x: a, y: b}.
            foreach (string item in paraTo.Split(groupSplitStr.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
            {
                var words = item.Split(itemSplitStr.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim());
                if (words.Count() == 2)
                {
                    result[words.ElementAt(1)] = words.ElementAt(0);
                }
            }
            return result;
        }

        /// <summary>
        /// xml比较
        /// </summary>
        /// <param name="firstXml">xml元素a</param>
        /// <param name="secondXml">xml元素b</param>
        /// <returns>是否相等</returns>
        public static bool getChildNodes(XElement firstXml, XElement secondXml)
        {
            if (firstXml.Name != secondXml.Name)
            {
                return false;
            }
            // Value is the joined text of the whole subtree, so a text difference anywhere below
            // fails here, before any child is visited.
            if (firstXml.Value != secondXml.Value)
            {
                return false;
            }
            List<XAttribute> fEntities = firstXml.Attributes().ToList();
            List<XAttribute> sEntities = secondXml.Attributes().ToList();
            if (fEntities.Count() != sEntities.Count())
            {
                return false;
            }
            if (fEntities.Any() && sEntities.Any())
            {
                // Attributes are compared after sorting by local name, so their order in the
                // source does not matter.
                var fs= fEntities.OrderBy(o => o.Name.LocalName).ToArray();
                var ss = sEntities.OrderBy(o => o.Name.LocalName).ToArray();

                for (int i = 0; i < fs.Count(); i++)
                {
                    if (fs[i].Name != ss[i].Name)
                    {
                        return false;
                    }
                    if (fs[i].Value != ss[i].Value)
                    {
                        return false;
                    }
                }

                
            }

            // Children are grouped by name and matched group to group. The order of differently
            // named siblings is ignored, while siblings with the same name are compared in
            // document order. Example: <a><x/><y/></a> equals <a><y/><x/></a>.
            var firstElementGroup = firstXml.Elements().GroupBy(o => o.Name).ToList();
            var secondElementGroup = secondXml.Elements().GroupBy(o => o.Name).ToList();
            if (firstElementGroup.Count() != secondElementGroup.Count())
            {
                return false;
            }
            foreach (var fElementGroup in firstElementGroup)
            {
                var sElementGroup = secondElementGroup.FirstOrDefault(o => o.Key == fElementGroup.Key);
                if (sElementGroup == null || fElementGroup.Count() != sElementGroup.Count())
                {
                    //节点不存在或数量不一样
                    return false;
                }
                for (var i = 0; i < fElementGroup.Count(); i++)
                {
                    var fEle = fElementGroup.ElementAt(i);
                    var sEle = sElementGroup.ElementAt(i);
                    if (!getChildNodes(fEle, sEle))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// xml比较
        /// </summary>
        /// <param name="firstXml">xml字符串a</param>
        /// <param name="secondXml">xml字符串b</param>
        /// <returns>是否相等</returns>
        public static bool XmlCompare(string firstXml, string secondXml)
        {
            try
            {
                // These two checks settle the case where either text is null or empty. Different
                // values give false, and two nulls or two empty strings give true; a null and an
                // empty string count as different.
                if (string.IsNullOrEmpty(firstXml) || string.IsNullOrEmpty(secondXml))
                {
                    if (firstXml != secondXml)
                    {
                        return false;
                    }
                }
                if (string.IsNullOrEmpty(firstXml) || string.IsNullOrEmpty(secondXml))
                {
                    if (firstXml == secondXml)
                    {
                        return true;
                    }
                }

                var fXmlDoc = XDocument.Parse(firstXml);
                var sXmlDoc = XDocument.Parse(secondXml);


                if (fXmlDoc.Root == null || sXmlDoc.Root == null)
                {
                    return false;
                }

                var rootElementName = fXmlDoc.Root.Name;
                //跟节点不相同
                if (!sXmlDoc.Root.Name.Equals(rootElementName))
                {
                    return false;
                }

                var fDescendands = fXmlDoc.Root.Descendants();
                var sDescendands = sXmlDoc.Root.Descendants();
                // Comparing descendant counts is a quick early exit before the recursive walk.
                if (fDescendands.Count() != sDescendands.Count())
                {
                    return false;
                }

                return getChildNodes(fXmlDoc.Root, sXmlDoc.Root);

                
            }
            catch (Exception ex)
            {
                // Any exception, including malformed XML from Parse, is reported as not equal
                // rather than thrown.
                return false;
            }
        }
    }
}
