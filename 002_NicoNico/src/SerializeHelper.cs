/*
 * Converts objects to and from XML text, XML files that may be Deflate-compressed, and
 * Deflate-compressed BinaryFormatter bytes or files. The XML string methods are the base: the file
 * overloads encode that text as UTF-16, compress it if asked, and write the raw bytes, and reading
 * reverses those steps through DecompressBinary. Binary output is always compressed, and binary
 * reading passes through TypeBinder, which limits the types the formatter may build. A writer and
 * reader of the same file must agree on the compression flag and the root attribute.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.Compression;

namespace NicoNico
{
    /// <summary>
    /// xmlファイルのシリアル化と逆シリアル化を自動化します。
    /// </summary>
    internal static class SerializeHelper
    {
        #region メソッド

        /// <summary>
        /// XML文書にシリアル化します。
        /// </summary>
        /// <param name="source">シリアライズの対象</param>
        /// <returns>XML文書</returns>
        internal static string XmlSerialize(object source)
        {
            // A null root makes the serializer take its root element from the type.
            return SerializeHelper.XmlSerialize(source, null);
        }

        /// <summary>
        /// XML文書にシリアル化します。
        /// </summary>
        /// <param name="source">シリアライズの対象</param>
        /// <param name="root">ルートの情報</param>
        /// <returns>XML文書</returns>
        internal static string XmlSerialize(object source, XmlRootAttribute root)
        {
            using (var ms = new StringWriter())
            {
                // Uses the runtime type of source, so a derived object is written as itself; a
                // null source throws here.
                var xs = root == null ? new XmlSerializer(source.GetType()) : new XmlSerializer(source.GetType(), root);
                xs.Serialize(ms, source);
                // Writing to a StringWriter makes the XML declaration say utf-16, which matches
                // the Encoding.Unicode bytes the file overloads produce.
                return ms.ToString();
            }
        }

        /// <summary>
        /// XMLファイルにシリアル化し、ファイルで保存します。
        /// </summary>
        /// <param name="source">シリアライズの対象</param>
        /// <param name="path">保存先のパス</param>
        /// <param name="compression">圧縮をかけるかどうか</param>
        internal static void XmlSerialize(object source, string path, bool compression)
        {
            SerializeHelper.XmlSerialize(source, null, path, compression);
        }

        /// <summary>
        /// XMLファイルにシリアル化し、保存します。
        /// </summary>
        /// <param name="source">シリアライズの対象</param>
        /// <param name="root">ルートの情報</param>
        /// <param name="path">保存先のパス</param>
        /// <param name="compression">圧縮をかけるかどうか</param>
        internal static void XmlSerialize(object source, XmlRootAttribute root, string path, bool compression)
        {
            // The whole document is built in memory first, so a serialization error occurs before
            // the target file is opened or truncated.
            string document = SerializeHelper.XmlSerialize(source, root);
            // UTF-16 little-endian with no byte order mark; for example, 4 characters become 8
            // bytes.
            var binaries = Encoding.Unicode.GetBytes(document);

            // 圧縮
            if (compression)
            {
                using (var stream = new MemoryStream())
                {
                    // leaveOpen keeps the MemoryStream alive, and closing the DeflateStream before
                    // ToArray flushes the final compressed block; reading the array inside the
                    // inner using would lose it.
                    using (var deflate = new DeflateStream(stream, CompressionMode.Compress, true))
                    { deflate.Write(binaries, 0, binaries.Length); }
                    binaries = stream.ToArray();
                }
            }

            // ファイルへの保存
            using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            using (var bw = new BinaryWriter(fileStream, Encoding.Unicode))
            { bw.Write(binaries); }
        }

        /// <summary>
        /// XMLにシリアライズされたファイルを逆シリアルライズ化し、オブジェクトリストを返します。
        /// </summary>
        /// <param name="source">XMLファイル</param>
        /// <returns>オブジェクトリスト</returns>
        internal static object XmlDeserialize(string source, Type type)
        {
            // Delegates with a null root, so the document's root element must match the type's
            // default root name.
            return XmlDeserialize(source, type, null);
        }

        /// <summary>
        /// XMLにシリアライズされたファイルを逆シリアルライズ化し、オブジェクトリストを返します。
        /// </summary>
        /// <param name="source">XMLファイル</param>
        /// <param name="type">オブジェクトの型（typeof(ファイル名型)）</param>
        /// <param name="root">ルートノードの情報</param>
        /// <returns>オブジェクトリスト</returns>
        internal static object XmlDeserialize(string source, Type type, XmlRootAttribute root)
        {
            using (StringReader ms = new StringReader(source))
            {
                // The root must match the one used when serializing, or Deserialize throws
                // InvalidOperationException.
                var xs = root == null ? new XmlSerializer(type) : new XmlSerializer(type, root);
                // Returns object, so callers cast it to the type they passed.
                return xs.Deserialize(ms);
            }
        }

        /// <summary>
        /// XMLにシリアライズされたファイルを逆シリアルライズ化し、オブジェクトリストを返します。
        /// </summary>
        /// <param name="type">オブジェクトの型（typeof(ファイル名型)）</param>
        /// <param name="path">XMLファイル</param>
        /// <param name="compressed">圧縮かけているか</param>
        /// <returns>オブジェクトリスト</returns>
        internal static object XmlDeserialize(Type type, string path, bool compressed)
        {
            // Same as the full overload, with a null root.
            return XmlDeserialize(type, null, path, compressed);
        }

        /// <summary>
        /// XMLにシリアライズされたファイルを逆シリアルライズ化し、オブジェクトリストを返します。
        /// </summary>
        /// <param name="type">オブジェクトの型（typeof(ファイル名型)）</param>
        /// <param name="root">ルートノードの情報</param>
        /// <param name="path">XMLファイル</param>
        /// <param name="compressed">圧縮かけているか</param>
        /// <returns>オブジェクトリスト</returns>
        internal static object XmlDeserialize(Type type, XmlRootAttribute root, string path, bool compressed)
        {
            // ファイルの読み込み
            string source = string.Empty;
            byte[] binaries;
            // Reads the whole file at once, with its length cast to int, so the file must fit in
            // an int byte count.
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (var br = new BinaryReader(fileStream, Encoding.Unicode))
            { binaries = br.ReadBytes((int)fileStream.Length); }

            // 解凍
            if (compressed)
            {
                // With compressed true, bytes that are not Deflate data make decompression throw
                // InvalidDataException; ToArray takes the full contents regardless of position.
                var ms = DecompressBinary(binaries);
                source = Encoding.Unicode.GetString(ms.ToArray());
            }
            else
            {
                source = Encoding.Unicode.GetString(binaries);
            }

            // Hands the decoded text to the string overload, which applies the same root rule.
            return SerializeHelper.XmlDeserialize(source, type, root);
        }
        #endregion メソッド

        #region バイナリ

        /// <summary>
        /// バイナリファイルにシリアライズを行います。
        /// </summary>
        /// <param name="source">シリアライズの対象</param>
        internal static byte[] BinarySerialize(object source)
        {
            // Unlike the XML path, binary output is always compressed, as raw Deflate data with no
            // header.
            using (var ms = new MemoryStream())
            {
                // The DeflateStream must close before ToArray so that the final block is flushed;
                // leaveOpen keeps the MemoryStream usable.
                using (var gzip = new DeflateStream(ms, CompressionMode.Compress, true))
                { new BinaryFormatter().Serialize(gzip, source); }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// バイナリファイルにシリアライズを行い、保存します。
        /// </summary>
        internal static void BinarySerialize(object source, string path)
        {
            // FileMode.Create overwrites the file, and BinaryWriter.Write(byte[]) adds no length
            // prefix, so the file holds exactly the compressed bytes that the path overload of
            // BinaryDeserialize reads back whole.
            using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            using (var bw = new BinaryWriter(fileStream, Encoding.Unicode))
            { bw.Write(SerializeHelper.BinarySerialize(source)); }
        }

        /// <summary>
        /// バイナリにシリアライズされているオブジェクトを復元します。
        /// </summary>
        /// <param name="type">オブジェクトの型（typeof(ファイル名型)）</param>
        internal static object BinaryDeserialize(byte[] source, Type type)
        {
            // The binder lets the formatter build only type and the types it is made of.
            using (var ms = DecompressBinary(source))
            { return new BinaryFormatter { Binder = new TypeBinder(type) }.Deserialize(ms); }
        }

        /// <summary>
        /// バイナリファイルにシリアライズされているオブジェクトを復元します。
        /// </summary>
        /// <param name="type">オブジェクトの型（typeof(ファイル名型)）</param>
        internal static object BinaryDeserialize(Type type, string path)
        {
            // Reads the entire file in one call and hands the bytes to the byte-array overload, so
            // the same type limits apply.
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (var br = new BinaryReader(fileStream, Encoding.Unicode))
            { return BinaryDeserialize(br.ReadBytes((int)fileStream.Length), type); }
        }

        #endregion バイナリ

        #region インターナル

        /// <summary>
        /// Binds only the expected type, this program's own types, primitive types, strings, and
        /// arrays and System.Collections.Generic types of these; any other type is refused.
        /// </summary>
        private sealed class TypeBinder : SerializationBinder
        {
            /// <summary>
            /// The type the caller asked to deserialize; it is allowed even when it comes from
            /// another assembly.
            /// </summary>
            private readonly Type _type;

            internal TypeBinder(Type type)
            {
                _type = type;
            }

            /// <summary>
            /// Called by the formatter for each type named in the stream; throwing aborts the whole
            /// Deserialize call.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType returns null for an unknown type rather than throwing, so unknown
                // types are refused by the same check as disallowed ones.
                Type found = Type.GetType(typeName + ", " + assemblyName);
                if (found == null || !Allowed(found))
                    throw new SerializationException(typeName + " is not allowed here.");
                return found;
            }

            /// <summary>
            /// Checks recursively. For example, List&lt;string&gt;[] goes to List&lt;string&gt;,
            /// then to string, and is allowed; List&lt;object&gt; is refused unless object is the
            /// requested type.
            /// </summary>
            private bool Allowed(Type type)
            {
                if (type.IsArray) return Allowed(type.GetElementType());
                // Every generic argument must pass too, so Dictionary<string, int> is allowed,
                // while a Dictionary with a value type from outside this program is refused.
                if (type.IsGenericType && type.Namespace == "System.Collections.Generic")
                    return Array.TrueForAll(type.GetGenericArguments(), Allowed);
                // DateTime and decimal are not primitive types, so they are refused unless they
                // are the requested type or defined in this program's assembly.
                return type == _type || type.Assembly == typeof(SerializeHelper).Assembly || type.IsPrimitive || type == typeof(string);
            }
        }

        /// <summary>
        /// Inflates all of source into a new MemoryStream that the caller owns and must dispose.
        /// </summary>
        private static MemoryStream DecompressBinary(byte[] source)
        {
            var ms_unzip = new MemoryStream();
            using (var ms = new MemoryStream(source))
            {
                using (var gzip = new DeflateStream(ms, CompressionMode.Decompress, true))
                {
                    int bytesRead = 0;
                    var buffer = new Byte[1024];
                    do
                    {
                        // Copies up to 1024 bytes per pass until Read returns 0; that last pass
                        // writes nothing.
                        bytesRead = gzip.Read(buffer, 0, buffer.Length);
                        ms_unzip.Write(buffer, 0, bytesRead);
                    } while (bytesRead > 0);
                }
            }
            // Writing leaves the position at the end, so the stream is rewound; otherwise
            // BinaryFormatter would start reading at the end and find no data.
            ms_unzip.Seek(0, SeekOrigin.Begin);
            return ms_unzip;
        }

        #endregion インターナル
    }
}
