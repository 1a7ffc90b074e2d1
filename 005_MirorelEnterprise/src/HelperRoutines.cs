/*
 * Groups unrelated static helpers: random codes, Unix-epoch time conversion, manual big- and
 * little-endian integer packing, JSON and binary serialization, byte array search and hex text,
 * hashing, DES and AES encryption, validation, GZip, machine environment variables and Windows
 * service control. Most methods stand alone, but some chain: HexStringToByteArray strips
 * decoration and hands off to PlainHexStringToByteArray, HashFile goes through HashStream and then
 * ToHexString, ConvertFromJSON ends in DeserializeFromJSONEx, and CreateOrOpenSemaphore relies on
 * DoActionSecurity's catch routine as its fallback path. Shared state lives in public mutable
 * static fields: the date format strings, the converters array and the default DES key and IV.
 * Changing any of them affects every later caller in the process.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Mirorel.Enterprise
{
    /// <summary>
    /// Static holder, so every member is process-wide; the extension methods here apply to byte[],
    /// string, string[], DateTime, Exception and NameValueCollection wherever this namespace is
    /// imported.
    /// </summary>
    public static class HelperRoutines
    {
        /// <summary>
        /// Alphabet for GenerateRandomCode: 26 upper-case letters at indexes 0 to 25, then the
        /// digits 0 to 9 at indexes 26 to 35, so 36 symbols in all.
        /// </summary>
        private static char[] source = new[]
                                           {
                                               'A',
                                               'B',
                                               'C',
                                               'D',
                                               'E',
                                               'F',
                                               'G',
                                               'H',
                                               'I',
                                               'J',
                                               'K',
                                               'L',
                                               'M',
                                               'N',
                                               'O',
                                               'P',
                                               'Q',
                                               'R',
                                               'S',
                                               'T',
                                               'U',
                                               'V',
                                               'W',
                                               'X',
                                               'Y',
                                               'Z',
                                               '0',
                                               '1',
                                               '2',
                                               '3',
                                               '4',
                                               '5',
                                               '6',
                                               '7',
                                               '8',
                                               '9'
                                           };

        /// <summary>
        /// <p> 按给定长度产生一随机字符串，可作为Session Key或加密Key使用 </p>
        /// </summary>
        public static string GenerateRandomCode(int length)
        {
            // Built by repeated concatenation; a length of zero or less skips the loop and returns
            // this empty string.
            string str = "";
            using (var random = RandomNumberGenerator.Create())
            {
                // Four fresh bytes are drawn for every output character, so each character is
                // picked independently.
                var buffer = new byte[4];
                for (int i = 0; i < length; i++)
                {
                    random.GetBytes(buffer);
                    // The four bytes are read as a uint and reduced modulo 36 to index the
                    // alphabet; for example a value of 100 gives 100 % 36 = 28, which is '2'.
                    str = str + source[(int) (BitConverter.ToUInt32(buffer, 0)%(uint) source.Length)].ToString();
                }
            }
            return str;
        }

        /// <summary>
        /// Runs the action and swallows any exception it throws, handing it to catchRoutine when
        /// one is given; with no routine the error is simply dropped. A null action does nothing,
        /// and an exception thrown by catchRoutine itself propagates to the caller.
        /// </summary>
        public static void DoActionSecurity(Action action, Action<Exception> catchRoutine = null)
        {
            try
            {
                if (action != null)
                {
                    action();
                }
            }
            catch (Exception error)
            {
                if (catchRoutine != null)
                {
                    catchRoutine(error);
                }
            }
        }

        /// <summary>
        /// Date-only pattern used by ToDbDateString and ToDateString; being public and static, a
        /// reassignment changes all later output.
        /// </summary>
        public static string DateFormatString = "yyyy-MM-dd";

        // <summary>
        /// <para> 当前地区时间 如：1986-08-15 16:35:00 </para>
        /// </summary>
        public static string DateTimeFormatString = "yyyy-MM-dd HH:mm:ss";

        public static string TimeFormatString = "HH:mm:ss";

        #region $ 数据转换：时间，2进制数据，json序列换 $

        /// <summary>
        /// Treats ms as milliseconds since the epoch in UTC: ms*10000 turns milliseconds into
        /// 100-nanosecond ticks, the result is marked Utc and then shifted to local time. For
        /// example 0 becomes local midnight plus the zone offset, such as 08:00 in a UTC+8 zone.
        /// </summary>
        public static DateTime ConvertFromMillisecond(long ms)
        {
            return
                new DateTime(new DateTime(1970, 1, 1).Ticks + ms*10000, DateTimeKind.Utc).ToLocalTime();
        }

        /// <summary>
        /// Inverse of ConvertFromMillisecond: the value is first moved to UTC (an Unspecified kind
        /// is treated as local by ToUniversalTime), then the epoch ticks are subtracted and the
        /// fraction of a millisecond is cut off by the cast.
        /// </summary>
        public static long ConvertToMillisecond(DateTime datetime)
        {
            var dtStart = new DateTime(1970, 1, 1);
            var ts = new TimeSpan(datetime.ToUniversalTime().Ticks - dtStart.Ticks);
            return (long) ts.TotalMilliseconds;
        }

        /// <summary>
        /// Unlike ConvertFromMillisecond, no UTC or local shift is applied and the result has
        /// Unspecified kind; it pairs with ConvertToMillisecond1970, not with ConvertToMillisecond.
        /// </summary>
        public static DateTime ConvertFromMillisecond1970(long ms)
        {
            return new DateTime(new DateTime(1970, 1, 1).Ticks + ms*10000);
        }

        public static DateTime ConvertFromMillisecond1970Seconds(long s)
        {
            // Seconds are scaled to milliseconds, e.g. 2 s becomes 2000 ms before the tick
            // conversion.
            return ConvertFromMillisecond1970(s*1000);
        }

        /// <summary>
        /// Subtracts the epoch from the wall-clock value as given, ignoring Kind, and the cast
        /// truncates toward zero.
        /// </summary>
        public static long ConvertToMillisecond1970(DateTime datetime)
        {
            var dtStart = new DateTime(1970, 1, 1);
            return (long) datetime.Subtract(dtStart).TotalMilliseconds;
        }

        /// <summary>
        /// Same wall-clock subtraction in whole seconds; 1.9 s of difference yields 1.
        /// </summary>
        public static long ConvertToSecond1970(DateTime datetime)
        {
            var dtStart = new DateTime(1970, 1, 1);
            return (long) datetime.Subtract(dtStart).TotalSeconds;
        }

        #endregion

        #region $ 基于[.net Framework原生平台]的C#实现，序列化与反序列化 $

        /// <summary>
        /// Always big-endian: 0x01020304 becomes {0x01,0x02,0x03,0x04}. A negative input such as -1
        /// gives four 0xFF bytes, because the byte cast keeps only the low 8 bits of each shifted
        /// value.
        /// </summary>
        public static byte[] Int2ByteArray(int source)
        {
            var bRet = new byte[4];
            bRet[0] = (byte) (source >> 3*8);
            bRet[1] = (byte) (source >> 2*8);
            bRet[2] = (byte) (source >> 1*8);
            bRet[3] = (byte) source;
            return bRet;
        }

        /// <summary>
        /// bigend defaults to true, giving most significant byte first; with false the order flips,
        /// so 0x0A0B0C0D becomes {0x0D,0x0C,0x0B,0x0A}.
        /// </summary>
        public static byte[] UInt2ByteArray(uint source, bool bigend = true)
        {
            byte[] bRet = null;
            if (bigend)
            {
                bRet = new byte[4];
                bRet[0] = (byte) (source >> 3*8);
                bRet[1] = (byte) (source >> 2*8);
                bRet[2] = (byte) (source >> 1*8);
                bRet[3] = (byte) source;
            }
            else
            {
                bRet = new byte[4];
                bRet[0] = (byte) source;
                bRet[1] = (byte) (source >> (1*8));
                bRet[2] = (byte) (source >> (2*8));
                bRet[3] = (byte) (source >> (3*8));
            }
            return bRet;
        }

        /// <summary>
        /// 64-bit form of UInt2ByteArray with the same byte order choice, shifting in steps of 8
        /// from 56 down to 0 or up again.
        /// </summary>
        public static byte[] UInt642ByteArray(ulong source, bool bigend = true)
        {
            byte[] bRet = null;
            if (bigend)
            {
                bRet = new byte[8];
                bRet[0] = (byte) (source >> 7*8);
                bRet[1] = (byte) (source >> 6*8);
                bRet[2] = (byte) (source >> 5*8);
                bRet[3] = (byte) (source >> 4*8);
                bRet[4] = (byte) (source >> 3*8);
                bRet[5] = (byte) (source >> 2*8);
                bRet[6] = (byte) (source >> 1*8);
                bRet[7] = (byte) source;
            }
            else
            {
                bRet = new byte[8];
                bRet[0] = (byte) source;
                bRet[1] = (byte) (source >> 1*8);
                bRet[2] = (byte) (source >> 2*8);
                bRet[3] = (byte) (source >> 3*8);
                bRet[4] = (byte) (source >> 4*8);
                bRet[5] = (byte) (source >> 5*8);
                bRet[6] = (byte) (source >> 6*8);
                bRet[7] = (byte) (source >> 7*8);
            }
            return bRet;
        }

        /// <summary>
        /// Reads the first four bytes only, so source needs at least four elements or indexing
        /// throws. A set top bit yields a negative int, e.g. {0x80,0,0,0} in big-endian order is
        /// int.MinValue.
        /// </summary>
        public static int ByteArray2Int(byte[] source, bool bigend = true)
        {
            int iRet;
            if (bigend)
            {
                iRet = ((source[0] & 0xFF) << 3*8)
                       | ((source[1] & 0xFF) << 2*8)
                       | ((source[2] & 0xFF) << 1*8)
                       | (source[3] & 0xFF);
            }
            else
            {
                iRet = ((source[3] & 0xFF) << 3*8)
                       | ((source[2] & 0xFF) << 2*8)
                       | ((source[1] & 0xFF) << 1*8)
                       | (source[0] & 0xFF);
            }
            return iRet;
        }

        /// <summary>
        /// Same as the overload above but starting at index, so index + 3 must be inside the array.
        /// </summary>
        public static int ByteArray2Int(byte[] source, int index, bool bigend = true)
        {
            int iRet;
            if (bigend)
            {
                iRet = ((source[index + 0] & 0xFF) << 3*8)
                       | ((source[1 + index] & 0xFF) << 2*8)
                       | ((source[2 + index] & 0xFF) << 1*8)
                       | (source[3 + index] & 0xFF);
            }
            else
            {
                iRet = ((source[3 + index] & 0xFF) << 3*8)
                       | ((source[2 + index] & 0xFF) << 2*8)
                       | ((source[1 + index] & 0xFF) << 1*8)
                       | (source[0 + index] & 0xFF);
            }
            return iRet;
        }

        /// <summary>
        /// Unsigned counterpart reading four bytes from index; each byte is shifted into its place
        /// and the parts are OR-ed together.
        /// </summary>
        public static uint ByteArray2UInt(byte[] source, int index, bool bigend = true)
        {
            uint iRet;
            if (bigend)
            {
                iRet = (uint) ((source[index + 0] & 0xFF) << 3*8)
                       | (uint) ((source[1 + index] & 0xFF) << 2*8)
                       | (uint) ((source[2 + index] & 0xFF) << 1*8)
                       | (uint) source[3 + index] & 0xFF;
            }
            else
            {
                iRet = (uint) ((source[3 + index] & 0xFF) << 3*8)
                       | (uint) ((source[2 + index] & 0xFF) << 2*8)
                       | (uint) ((source[1 + index] & 0xFF) << 1*8)
                       | (uint) (source[0 + index] & 0xFF);
            }
            return iRet;
        }

        /// <summary>
        /// Each byte is cast to ulong before shifting, because a shift on an int uses only the low
        /// 5 bits of the count and shifts of 32 or more would land in the wrong place.
        /// </summary>
        public static ulong ByteArray2Int64(byte[] source, bool bigend = true)
        {
            ulong iRet;
            if (bigend)
            {
                iRet = ((ulong) source[0] << 7*8)
                       | ((ulong) source[1] << 6*8)
                       | ((ulong) source[2] << 5*8)
                       | ((ulong) source[3] << 4*8)
                       | ((ulong) source[4] << 3*8)
                       | ((ulong) source[5] << 2*8)
                       | ((ulong) source[6] << 1*8)
                       | (ulong) source[7];
            }
            else
            {
                iRet = ((ulong) source[7] << 7*8)
                       | ((ulong) source[6] << 6*8)
                       | ((ulong) source[5] << 5*8)
                       | ((ulong) source[4] << 4*8)
                       | ((ulong) source[3] << 3*8)
                       | ((ulong) source[2] << 2*8)
                       | ((ulong) source[1] << 1*8)
                       | (ulong) source[0];
            }
            return iRet;
        }

        /// <summary>
        /// Offset form of the eight-byte read; bytes index through index + 7 must exist.
        /// </summary>
        public static ulong ByteArray2Int64(byte[] source, int index, bool bigend = true)
        {
            ulong iRet;
            if (bigend)
            {
                iRet = ((ulong) source[0 + index] << 7*8)
                       | ((ulong) source[1 + index] << 6*8)
                       | ((ulong) source[2 + index] << 5*8)
                       | ((ulong) source[3 + index] << 4*8)
                       | ((ulong) source[4 + index] << 3*8)
                       | ((ulong) source[5 + index] << 2*8)
                       | ((ulong) source[6 + index] << 1*8)
                       | (ulong) source[7 + index];
            }
            else
            {
                iRet = ((ulong) source[7 + index] << 7*8)
                       | ((ulong) source[6 + index] << 6*8)
                       | ((ulong) source[5 + index] << 5*8)
                       | ((ulong) source[4 + index] << 4*8)
                       | ((ulong) source[3 + index] << 3*8)
                       | ((ulong) source[2 + index] << 2*8)
                       | ((ulong) source[1 + index] << 1*8)
                       | (ulong) source[0 + index];
            }
            return iRet;
        }

        /// <summary>
        /// Big-endian only; unlike the int and uint writers there is no byte order flag, so callers
        /// needing little-endian must reverse the result.
        /// </summary>
        public static byte[] Short2ByteArray(short source)
        {
            var bRet = new byte[2];
            bRet[0] = (byte) (source >> 1*8);
            bRet[1] = (byte) source;
            return bRet;
        }

        /// <summary>
        /// Same two-byte big-endian layout for an unsigned value, e.g. 0x1234 becomes {0x12,0x34}.
        /// </summary>
        public static byte[] UShort2ByteArray(ushort source)
        {
            var bRet = new byte[2];
            bRet[0] = (byte) (source >> 1*8);
            bRet[1] = (byte) source;
            return bRet;
        }

        /// <summary>
        /// The bytes are combined as an int and then cast to short, so {0xFF,0xFE} in big-endian
        /// order is 0xFFFE, which reads as -2.
        /// </summary>
        public static short ByteArray2Short(byte[] source, bool bigend = true)
        {
            short sRet;
            if (bigend)
            {
                sRet = (short) (((source[0] & 0xFF) << 1*8)
                                | (source[1] & 0xFF));
            }
            else
            {
                sRet = (short) (((source[1] & 0xFF) << 1*8)
                                | (source[0] & 0xFF));
            }
            return sRet;
        }

        /// <summary>
        /// Offset form; reads source[index] and source[index + 1].
        /// </summary>
        public static short ByteArray2Short(byte[] source, int index, bool bigend = true)
        {
            short sRet;
            if (bigend)
            {
                sRet = (short) (((source[index + 0] & 0xFF) << 1*8)
                                | (source[1 + index] & 0xFF));
            }
            else
            {
                sRet = (short) (((source[index + 1] & 0xFF) << 1*8)
                                | (source[index + 0] & 0xFF));
            }
            return sRet;
        }

        /// <summary>
        /// Keeps only the low 8 bits of each UTF-16 char, so 'A' gives 0x41 while a character above
        /// 0xFF such as U+20AC gives 0xAC.
        /// </summary>
        public static byte[] CharArr2ByteArr(char[] source)
        {
            var bRet = new byte[source.Length];
            for (int i = 0; i < source.Length; i++)
            {
                bRet[i] = (byte) source[i];
            }
            return bRet;
        }

        public static byte[] CharArr2ByteArr(char[] source, int index)
        {
            // The result holds the chars from index to the end; an index larger than the array
            // length gives a negative size and the allocation throws.
            var bRet = new byte[source.Length - index];
            for (int i = index; i < source.Length; i++)
            {
                bRet[i - index] = (byte) source[i];
            }
            return bRet;
        }

        /// <summary>
        /// Opens an existing named system semaphore; when opening throws for any reason, a new one
        /// is created with the given counts. The counts only matter on creation, an opened one
        /// keeps its own, and an exception from the creation escapes because it is thrown inside
        /// DoActionSecurity's catch block.
        /// </summary>
        public static Semaphore CreateOrOpenSemaphore(int initialCount, int maximumCount, String name)
        {
            Semaphore semaphore = null;
            DoActionSecurity(
                () => { semaphore = Semaphore.OpenExisting(name); },
                ex => { semaphore = new Semaphore(initialCount, maximumCount, name); }
                );
            return semaphore;
        }

        /// <summary>
        /// 基于MICROSOFT的实现。当Model包含应用到实现IDictionary<> interface的集合属性时，不稳定！！！
        /// 慎用
        /// </summary>
        [Obsolete("Using SerializeToJSONEx() instead of.")]
        public static string SerializeToJSON<sourceType>(sourceType source) where sourceType : class, new()
        {
            // A null source returns an empty string rather than "null".
            if (source == null)
            {
                return string.Empty;
            }
            var jsonString = string.Empty;
            // DataContractJsonSerializer writes UTF-8 into the memory stream, which is decoded
            // back to a string after writing.
            var json = new DataContractJsonSerializer(typeof (sourceType));
            using (var ms = new MemoryStream())
            {
                json.WriteObject(ms, source);
                jsonString = Encoding.UTF8.GetString(ms.ToArray());
            }
            return jsonString;
        }

        /// <summary>
        /// 基于MICROSOFT的实现。当源jsonString与targetType属性数据类型不一致时，不稳定！！！
        /// 慎用
        /// </summary>
        [Obsolete("Using DeserializeFromJSONEx() instead of.")]
        public static targetType DeserializeFromJSON<targetType>(string jsonString) where targetType : class, new()
        {
            // Null or empty text returns null without calling the serializer.
            if (string.IsNullOrEmpty(jsonString))
            {
                return default(targetType);
            }
            var t = default(targetType);
            var json = new DataContractJsonSerializer(typeof (targetType));
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString)))
            {
                t = (targetType) json.ReadObject(ms);
            }
            return t;
        }

        #endregion

        #region $ ConvertAndDeconvert $

        /// <summary>
        /// 序列化为JSON（includeNull为false时不输出值为null的成员；unescaped为false时非ASCII字符输出为\uXXXX）
        /// </summary>
        public static string SerializeToJSONEx(this object source, bool removeRN = true, bool ignoreRefLoop = false, bool includeNull = true, bool unescaped = true)
        {
            // Both branches end with dates in DateTimeFormatString: without ignoreRefLoop a
            // converter is added, with it the same pattern goes into DateFormatString along with
            // loop ignoring. The pattern is read from the static field at call time.
            var dateTimeConverter = new IsoDateTimeConverter {DateTimeFormat = DateTimeFormatString};
            var settings = new JsonSerializerSettings
                {
                    NullValueHandling = includeNull ? NullValueHandling.Include : NullValueHandling.Ignore,
                    StringEscapeHandling = unescaped ? StringEscapeHandling.Default : StringEscapeHandling.EscapeNonAscii
                };
            // Output is always indented; with removeRN only the line breaks are stripped
            // afterwards, so indentation spaces stay inside the text.
            string returnValue = null;
            if (!ignoreRefLoop)
            {
                settings.Converters.Add(dateTimeConverter);
            }
            else
            {
                settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                settings.DateFormatString = DateTimeFormatString;
            }
            returnValue = JsonConvert.SerializeObject(source, Newtonsoft.Json.Formatting.Indented, settings);
            if (removeRN)
            {
                returnValue = returnValue.Replace(Environment.NewLine, "");
            }
            return returnValue;
        }

        /// <summary>
        /// Wraps the serialized value as {"total":N,"data":...}; total is whatever the caller
        /// passes and is not counted from the array.
        /// </summary>
        public static string SerializeArrayToJSONEx(object arraySource, int total, bool removeRN = true)
        {
            string json = JsonConvert.SerializeObject(arraySource, Newtonsoft.Json.Formatting.Indented);
            if (removeRN)
            {
                // Only the two-character "\r\n" pair is removed here, not Environment.NewLine as
                // in SerializeToJSONEx.
                json = json.Replace("\r\n", "");
            }
            return "{\"total\":" + total + ",\"data\":" + json + "}";
        }

        /// <summary>
        /// Items are serialized one by one and comma-joined inside [ ]; when rootName is given the
        /// array becomes the value of that key. The doubled braces are escapes for string.Format,
        /// so the final text has single braces.
        /// </summary>
        public static string SerializeToJSON<T>(List<T> source, String rootName) where T : class
        {
            var format = "";
            var listValue = "";

            if (!string.IsNullOrEmpty(rootName))
                format = "{{\"" + rootName + "\":[{0}]}}";
            else
                format = "[{0}]";

            foreach (var p in source)
            {
                listValue += "," + JsonConvert.SerializeObject(p, Newtonsoft.Json.Formatting.Indented);
            }
            // Drops the leading comma added before the first item; an empty list leaves listValue
            // empty and produces "[]" or {"root":[]}.
            if (listValue.Length > 0)
                listValue = listValue.Substring(1);
            return string.Format(format, listValue);
        }

        /// <summary>
        /// Produces {"total":count,"rows":[...]} with count taken from the list itself.
        /// </summary>
        public static string SerializeToJSONWithCount<T>(List<T> source) where T : class
        {
            var format = "{\"total\":{0},\"rows\":[{1}]}";
            var listValue = "";

            foreach (var p in source)
            {
                listValue += "," + JsonConvert.SerializeObject(p, Newtonsoft.Json.Formatting.Indented);
            }
            if (listValue.Length > 0)
                listValue = listValue.Substring(1);
            // Replace is used instead of string.Format because the template holds unescaped
            // literal braces that Format would reject; for two items this gives
            // {"total":2,"rows":[item1,item2]}.
            return format.Replace("{0}", source.Count.ToString()).Replace("{1}", listValue);
        }

        /// <summary>
        /// Null or empty text returns default(targetType), null for reference types and zero-like
        /// for value types; otherwise the shared converters are applied.
        /// </summary>
        public static targetType DeserializeFromJSONEx<targetType>(this string jsonString)
        {
            return string.IsNullOrEmpty(jsonString)
                       ? default(targetType)
                       : JsonConvert.DeserializeObject<targetType>(jsonString, converters);
        }

        /// <summary>
        /// Non-generic form for a type known only at run time; it mirrors the generic overload's
        /// default handling.
        /// </summary>
        public static object DeserializeFromJSONEx(string jsonString, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("参数type为null");
            }

            // Empty input mimics default(T): Activator.CreateInstance yields a zeroed value-type
            // instance, reference types get null.
            if (string.IsNullOrEmpty(jsonString))
            {
                if (type.IsValueType)
                    return Activator.CreateInstance(type);
                else
                    return null;
            }

            return JsonConvert.DeserializeObject(jsonString, type, converters);
        }

        /// <summary>
        /// Shared converter list used by both DeserializeFromJSONEx overloads and
        /// DeserializeFromBSON; it is public and mutable, so adding an entry affects all of them.
        /// </summary>
        public static JsonConverter[] converters = new JsonConverter[]
        {
            new Newtonsoft.Json.Converters.BsonObjectIdConverter(),
            new ObjectIdConverter()
        };

        /// <summary>
        /// Turns shell-style document text into plain JSON by stripping wrapper calls, then
        /// deserializes with the shared converters. Null or empty text returns default(targetType).
        /// </summary>
        public static targetType DeserializeFromBSON<targetType>(string bsonString)
        {
            if (string.IsNullOrEmpty(bsonString))
            {
                return default(targetType);
            }
            int start = 0;
            // ObjectId("…") keeps its quoted text, NumberLong(…) its number
            foreach (var wrapper in new[] { "ObjectId(\"", "NumberLong(" })
            {
                while (true)
                {
                    // The search restarts from the beginning each time, and the loop runs until no
                    // occurrence is left; each wrapper needs a later ')', since a missing one
                    // makes IndexOf return -1 and Remove throw.
                    start = bsonString.IndexOf(wrapper);
                    if (start <= -1)
                    {
                        break;
                    }
                    bsonString = bsonString.Remove(start, wrapper.IndexOf('(') + 1);
                    start = bsonString.IndexOf(")", start);
                    bsonString = bsonString.Remove(start, 1);
                }
            }

            // flag records whether any ISODate( wrapper was removed, so the extra date converter
            // is only added when dates were present.
            var flag = false;
            while (true)
            {
                start = bsonString.IndexOf("ISODate(");
                if (start <= -1)
                {
                    break;
                }
                flag = true;
                // Removes the 8 characters of ISODate( and then the next ')', so ISODate("x")
                // becomes "x".
                bsonString = bsonString.Remove(start, 8);
                start = bsonString.IndexOf(")", start);
                bsonString = bsonString.Remove(start, 1);
            }

            var jsSettings = new JsonSerializerSettings();
            foreach (var converter in converters)
                jsSettings.Converters.Add(converter);
            if (flag)
            {
                // The pattern expects three fraction digits and a literal Z, matching the text
                // left behind by the unwrapping; it is added after the shared converters.
                var isoConvert = new IsoDateTimeConverter {DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fff'Z'"};
                jsSettings.Converters.Add(isoConvert);
            }
            return JsonConvert.DeserializeObject<targetType>(bsonString, jsSettings);
        }

        /// <summary>
        /// 结构体转byte数组
        /// </summary>
        /// <param name="structObj">要转换的结构体</param>
        /// <returns>转换后的byte数组</returns>
        public static byte[] StructToBytes(Object structObj)
        {
            //得到结构体的大小
            int size = Marshal.SizeOf(structObj);
            //创建byte数组
            var bytes = new byte[size];
            //分配结构体大小的内存空间
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            // finally frees the unmanaged buffer whether or not marshaling throws; the false
            // argument is because the freshly allocated block holds no earlier structure to clean
            // up.
            try
            {
                //将结构体拷到分配好的内存空间
                Marshal.StructureToPtr(structObj, structPtr, false);
                //从内存空间拷到byte数组
                Marshal.Copy(structPtr, bytes, 0, size);
                //返回byte数组
                return bytes;
            }
            finally
            {
                //释放内存空间
                Marshal.FreeHGlobal(structPtr);
            }
        }

        /// <summary>
        /// byte数组转结构体
        /// </summary>
        /// <param name="bytes">byte数组</param>
        /// <param name="strcutType">结构体类型</param>
        /// <returns>转换后的结构体</returns>
        public static object BytesToStruct(byte[] bytes, Type strcutType)
        {
            //得到结构体的大小
            int size = Marshal.SizeOf(strcutType);
            //分配结构体大小的内存空间
            IntPtr structPtr = Marshal.AllocHGlobal(size);
            // Exactly Marshal.SizeOf bytes are copied into the unmanaged block, so a shorter array
            // makes the copy throw and any extra bytes are ignored; finally releases the block in
            // every case.
            try
            {
                //将byte数组拷到分配好的内存空间
                Marshal.Copy(bytes, 0, structPtr, size);
                //将内存空间转换为目标结构体
                return Marshal.PtrToStructure(structPtr, strcutType);
            }
            finally
            {
                //释放内存空间
                Marshal.FreeHGlobal(structPtr);
            }
        }

        #endregion

        #region $ ByteArray $

        /// <summary>
        /// Linear scan over [index, index + length) returning the absolute position of the first
        /// match or -1; there is no bounds check, so a range past the end throws.
        /// </summary>
        public static int Search(this byte[] target, int index, int length, byte value)
        {
            for (var i = index; i < index + length; i++)
            {
                if (target[i] == value) return i;
            }
            return -1;
        }

        /// <summary>
        /// Naive pattern search returning the absolute start of the first full match. An empty or
        /// null pattern gives -1 rather than index. For example, target {1,2,3,4}, index 0, length
        /// 4 and value {3,4} tries starts 0, 1 and 2 and returns 2.
        /// </summary>
        public static int SearchArray(this byte[] target, int index, int length, byte[] value)
        {
            if (value == null || value.Length == 0)
            {
                return -1;
            }
            // A window shorter than the pattern cannot hold it, so -1 is returned before any
            // comparison.
            if (length < value.Length)
                return -1;
            if (target.Length - index < value.Length)
                return -1;

            // The last start tried is index + length - value.Length, the final position where the
            // whole pattern still fits inside the window.
            for (var i = index; i <= index + length - value.Length; i++)
            {
                var isMatch = true;
                for (var j = 0; j < value.Length; j++)
                {
                    if (target[i + j] != value[j])
                    {
                        isMatch = false;
                        break;
                    }
                }
                if (isMatch)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Single-byte overload with the same behavior as Search.
        /// </summary>
        public static int SearchArray(this byte[] target, int index, int length, byte value)
        {
            for (var i = index; i < index + length; i++)
            {
                if (target[i] == value) return i;
            }
            return -1;
        }

        /// <summary>
        /// Element-by-element equality: a null source gives false, different lengths give false,
        /// and two empty arrays give true. target must not be null, because its Length is read.
        /// </summary>
        public static bool EqualsTo(this byte[] target, byte[] source)
        {
            if (source == null)
                return false;
            if (target.Length != source.Length)
                return false;

            for (var i = 0; i < target.Length; i++)
                if (target[i] != source[i])
                    return false;
            return true;
        }

        /// <summary>
        /// Generic form using IEquatable&lt;T&gt;.Equals for each pair; same null and length rules
        /// as the byte version.
        /// </summary>
        public static bool EqualsTo<T>(this T[] target, T[] source) where T : IEquatable<T>
        {
            if (source == null)
                return false;
            if (target.Length != source.Length)
                return false;

            for (var i = 0; i < target.Length; i++)
                if (!target[i].Equals(source[i]))
                    return false;
            return true;
        }

        /// <summary>
        /// Decimal list in brackets, e.g. {1,20} becomes "[1,20]" and an empty array "[]"; the
        /// leading comma is removed after the loop.
        /// </summary>
        public static string ToArrayString(this byte[] target)
        {
            string result = "";
            for (int i = 0; i < target.Length; i++)
            {
                result += "," + target[i].ToString();
            }
            if (!String.IsNullOrEmpty(result))
            {
                result = result.Substring(1);
            }
            return "[" + result + "]";
        }

        /// <summary>
        /// Two-digit upper-case hex per byte: {10,255} becomes "[0A,FF]".
        /// </summary>
        public static string ToHexArrayString(this byte[] target)
        {
            string result = "";
            for (int i = 0; i < target.Length; i++)
            {
                result += "," + String.Format("{0:X2}", target[i]);
            }
            if (!String.IsNullOrEmpty(result))
            {
                result = result.Substring(1);
            }
            return "[" + result + "]";
        }

        /// <summary>
        /// Digits are not zero-padded, so 10 prints as A; the loop runs from start while i &lt;
        /// length.
        /// </summary>
        public static string ToHexArrayString(this byte[] target, int start, int length)
        {
            string result = "";
            for (int i = start; i < length; i++)
            {
                result += "," + String.Format("{0:X}", target[i]);
            }
            if (!String.IsNullOrEmpty(result))
            {
                result = result.Substring(1);
            }
            return "[" + result + "]";
        }

        /// <param name="prefix">0x</param>
        /// <param name="split">" "(print in decimal)/","/","(print in plain hex)/""</param>
        public static string ToHexArrayString(this byte[] target, string prefix, string split, bool arrayWrapped,
                                              bool lowercase)
        {
            // Covers the whole array by delegating with start 0 and the full length.
            return ToHexArrayString(target, 0, target.Length, prefix, split, arrayWrapped, lowercase);
        }

        /// <summary>
        /// Each byte becomes split + prefix + two hex digits, and the leading split is cut off
        /// afterwards. For example {0x71,0x01} with prefix "0x", split ",", arrayWrapped true and
        /// upper case gives "[0x71,0x01]". The loop runs from start through start + length - 1.
        /// </summary>
        public static string ToHexArrayString(this byte[] target, int start, int length, string prefix,
                                              string split, bool arrayWrapped, bool lowercase)
        {
            string result = "";

            for (var i = start; i < length + start; i++)
            {
                result += (String.IsNullOrEmpty(split) ? "" : split) +
                          String.Format((String.IsNullOrEmpty(prefix) ? "" : prefix)
                                        + "{0:" + (lowercase ? "x" : "X") + "2}", target[i]);
            }
            // With an empty split nothing was prepended, so nothing needs trimming.
            if (!String.IsNullOrEmpty(result) && !String.IsNullOrEmpty(split))
            {
                result = result.Substring(split.Length);
            }

            return arrayWrapped ? "[" + result + "]" : result;
        }

        /// <summary>
        /// Same output as ToArrayString: comma-separated decimal values in brackets.
        /// </summary>
        public static string ToDecimalArrayString(this byte[] target)
        {
            string result = "";
            for (int i = 0; i < target.Length; i++)
            {
                result += "," + target[i].ToString();
            }
            if (!String.IsNullOrEmpty(result))
            {
                result = result.Substring(1);
            }
            return "[" + result + "]";
        }

        /// <summary>
        /// A null split is treated as empty; {1,20} with "-" gives "1-20" and with no split "120".
        /// </summary>
        public static string ToDecimalString(this byte[] target, string split)
        {
            string result = "";
            if (String.IsNullOrEmpty(split))
            {
                split = "";
            }
            for (int i = 0; i < target.Length; i++)
            {
                result += split + target[i].ToString();
            }
            if (!String.IsNullOrEmpty(result))
            {
                result = result.Substring(split.Length);
            }
            return result;
        }

        #endregion

        #region $ String $

        /// <summary>
        /// 转换数据为BYTE数组(无分隔符，无前缀，偶数2位)
        /// </summary>
        /// <param name="hexString">格式(no space,0x prefix,hex value)：710100000BFB</param>
        /// <returns></returns>
        public static byte[] PlainHexStringToByteArray(string hexString)
        {
            // Needs an even-length string; null, empty or odd input returns null rather than an
            // empty array. Each pair is parsed in base 16, so "0BFB" gives {0x0B,0xFB}, and a
            // non-hex pair throws FormatException.
            byte[] returnBytes = null;
            if (!String.IsNullOrEmpty(hexString) && hexString.Length%2 == 0)
            {
                returnBytes = new byte[hexString.Length/2];
                for (int i = 0; i < hexString.Length; i += 2)
                    returnBytes[i/2] = Convert.ToByte(hexString.Substring(i, 2), 16);
            }
            return returnBytes;
        }

        /// <param name="hexString">[0x71,0x01,0x00,0x00,0x11]</param>
        /// <param name="prefix">0x</param>
        /// <param name="split">,</param>
        /// <param name="arrayWrapped">true</param>
        public static byte[] HexStringToByteArray(string hexString, string prefix, string split, bool arrayWrapped)
        {
            // Removes decoration in a fixed order (brackets, then split, then prefix) and parses
            // what is left: "[0x71,0x01]" becomes "0x710x01", then "7101", then {0x71,0x01}.
            // TrimStart and TrimEnd drop every leading '[' and trailing ']'.
            string hexStr = hexString;
            if (arrayWrapped)
            {
                //remove [ and ]
                hexStr = hexStr.TrimStart('[').TrimEnd(']');
            }
            if (!String.IsNullOrEmpty(split))
            {
                //other than(" ",","), split string
                hexStr = hexStr.Replace(split, "");
            }
            if (!String.IsNullOrEmpty(prefix))
            {
                //remove 0x
                hexStr = hexStr.Replace(prefix, "");
            }

            return PlainHexStringToByteArray(hexStr);
        }

        /// <summary>
        /// 以16进制输出无间隔字符串
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static string ToPlainHexString(this byte[] target)
        {
            // Upper-case pairs with no separator, the inverse of PlainHexStringToByteArray:
            // {0x0B,0xFB} gives "0BFB".
            string result = "";
            for (int i = 0; i < target.Length; i++)
            {
                result += String.Format("{0:X2}", target[i]);
            }
            return result;
        }

        #endregion

        #region $ Hashmethod $

        /// <summary>
        /// The UTF-8 bytes are hashed and returned as Base64; the 20-byte SHA-1 digest always gives
        /// 28 characters. A null source throws from GetBytes.
        /// </summary>
        public static string CalculateHashWithSHA1(string source)
        {
            var sha1 = SHA1.Create();
            byte[] bytes = sha1.ComputeHash(Encoding.UTF8.GetBytes(source));
            sha1.Clear();
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Same scheme as CalculateHashWithSHA1; the 16-byte MD5 digest gives 24 Base64 characters,
        /// ending in "==".
        /// </summary>
        public static string CalculateHashWithMD5(this string source)
        {
            var md5 = MD5.Create();
            byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(source));
            md5.Clear();
            return Convert.ToBase64String(bytes);
        }

        #endregion

        #region $ String Array OPs $

        /// <summary>
        /// Wraps and joins items: {"a","b"} with wrapChar '\'' gives "'a','b'". The trailing split
        /// is cut off; an empty array gives "", and a null array throws.
        /// </summary>
        public static string JoinWrapItems(this string[] source, char wrapChar, char split = ',')
        {
            string returnValue = "";
            for (int i = 0; i < source.Length; i++)
            {
                var item = source[i];
                returnValue += wrapChar + item + wrapChar + split;
            }
            if (!string.IsNullOrEmpty(returnValue))
            {
                returnValue = returnValue.Substring(0, returnValue.Length - 1);
            }
            return returnValue;
        }

        /// <summary>
        /// Joins items with split; a null array returns "". An array of one empty string gives ""
        /// after the trailing separator is cut.
        /// </summary>
        public static string JoinItems(this string[] source, char split = ',')
        {
            string returnValue = "";
            if (source == null)
            {
                return returnValue;
            }
            for (int i = 0; i < source.Length; i++)
            {
                var item = source[i];
                returnValue += item + split;
            }
            if (!string.IsNullOrEmpty(returnValue))
            {
                returnValue = returnValue.Substring(0, returnValue.Length - 1);
            }
            return returnValue;
        }

        /// <summary>
        /// Adds up string hash codes; a null array gives 0 and a null element throws.
        /// </summary>
        public static int GetItemHashSum(this string[] source)
        {
            var sum = 0;
            if (source == null)
            {
                return 0;
            }
            for (int i = 0; i < source.Length; i++)
            {
                sum += source[i].GetHashCode();
            }
            return sum;
        }

        /// <summary>
        /// Compares the two hash sums; since addition ignores order, {"a","b"} and {"b","a"}
        /// compare equal, and a null array equals an empty one since both sum to 0.
        /// </summary>
        public static bool ItemEqualsNoOrder(this string[] source, string[] target)
        {
            return GetItemHashSum(source) == GetItemHashSum(target);
        }

        /// <summary>
        /// True when every string of target occurs in source; duplicates are not counted, and an
        /// empty target gives true.
        /// </summary>
        public static bool Contains(this string[] source, string[] target)
        {
            foreach (string s in target)
            {
                if (!source.Contains(s))
                {
                    return false;
                }
            }
            return true;
        }


        #endregion

        #region $ String OPs $

        /// <summary>
        /// Accepts surrounding whitespace, a local part of letters, digits, '_' and '-' with
        /// optional dot groups, one or more domain labels and a final label of 2 to 10 word
        /// characters; a null email throws inside Regex.
        /// </summary>
        public static bool ValidateEmailAddress(string email)
        {
            return
                Regex.IsMatch(email,
                              @"^\s*([A-Za-z0-9_-]+(\.\w+)*@([\w-]+\.)+\w{2,10})\s*$");
        }

        public static string ToDbDateTimeString(this DateTime dt)
        {
            // Produces a single-quoted literal for SQL text; the ':' in the pattern is the current
            // culture's time separator.
            return "'" + dt.ToString(DateTimeFormatString) + "'";
        }

        public static string ToDbDateString(this DateTime dt)
        {
            // Date-only variant in DateFormatString, also quoted.
            return "'" + dt.ToString(DateFormatString) + "'";
        }

        #endregion

        #region $ Encryption $

        //默认密钥向量
        // 密钥必须为8位
        public static string DefaultDESKey = "CHANGEME";
        // 加密向量必须为8位
        public static string DefaultDESIV = "CHANGEME"; 

        /// <summary>
        /// <para> 使用加密密钥对象DESCryptoServiceProvider对象加密</para>
        /// <para> key,iv均为长度8的字符串</para>
        /// </summary>
        /// <param name="source">明文字符串</param>
        /// <param name="key">加密密钥(需长度为8)</param>
        /// <param name="iv">加密向量(需长度为8)</param>
        public static string DESEncrypt(string source, string key, string iv)
        {
            // Rejects empty input and any key or IV not exactly 8 characters with an
            // ArgumentException. The check counts characters, while DES needs 8 bytes, so
            // non-ASCII characters that expand in UTF-8 fail later inside the provider.
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(key) || string.IsNullOrEmpty(iv) || key.Length != 8 || iv.Length != 8)
            {
                throw new ArgumentException("");
            }
            var keyBytes = Encoding.UTF8.GetBytes(key);
            var ivBytes = Encoding.UTF8.GetBytes(iv);
            // The provider keeps its default mode and padding; CreateEncryptor receives the key
            // and IV explicitly.
            var dcsp = new DESCryptoServiceProvider();
            using (var ms = new MemoryStream())
            {
                var sourceBytes = Encoding.UTF8.GetBytes(source);
                try
                {
                    using (
                        var cStream = new CryptoStream(ms, dcsp.CreateEncryptor(keyBytes, ivBytes),
                                                       CryptoStreamMode.Write))
                    {
                        // FlushFinalBlock writes the padded last block before ms is read. Padding
                        // always adds at least one byte, so 5 plaintext bytes give 8 bytes of
                        // ciphertext and 8 give 16, shown as 24 Base64 characters.
                        cStream.Write(sourceBytes, 0, sourceBytes.Length);
                        cStream.FlushFinalBlock();
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
                catch
                {
                    throw;
                }
            }
        }

        public static string DESEncrypt(string source)
        {
            return DESEncrypt(source, DefaultDESKey, DefaultDESIV);
        }

        /// <summary>
        /// Same argument rules as DESEncrypt. Invalid Base64 throws FormatException, because
        /// decoding happens before the try.
        /// </summary>
        public static string DESDecrypt(string source, string key, string iv)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(key) || string.IsNullOrEmpty(iv) || key.Length != 8 || iv.Length != 8)
            {
                throw new ArgumentException("");
            }
            var keyBytes = Encoding.UTF8.GetBytes(key);
            var ivBytes = Encoding.UTF8.GetBytes(iv);
            var dcsp = new DESCryptoServiceProvider();
            using (var ms = new MemoryStream())
            {
                var sourceBytes = Convert.FromBase64String(source);
                try
                {
                    using (
                        var cStream = new CryptoStream(ms, dcsp.CreateDecryptor(keyBytes, ivBytes),
                                                       CryptoStreamMode.Write))
                    {
                        cStream.Write(sourceBytes, 0, sourceBytes.Length);
                        cStream.FlushFinalBlock();
                    }
                    // The decrypted bytes are read back as UTF-8.
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
                catch
                {
                    // Any decryption failure, such as a wrong key or bad padding, returns the
                    // input unchanged, so a caller cannot tell failure from a result that happens
                    // to equal the input.
                    return source;
                }
            }
        }

        public static string DESDecrypt(string source)
        {
            return DESDecrypt(source, DefaultDESKey, DefaultDESIV);
        }

        /// <summary>
        /// <para> 使用AES加密 </para>
        /// </summary>
        /// <param name="source">明文字符串</param>
        /// <param name="key">密钥(key长度为16位)</param>
        public static string AESEncrypt(string source, string key)
        {
            // ECB with PKCS7 padding and a key taken from the UTF-8 bytes of key. Setting Key
            // resizes the key to the given bytes, so 16, 24 or 32 bytes are accepted; other
            // lengths throw from the initializer, which is outside the try.
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("");
            }
            var alg = new RijndaelManaged
                {
                    KeySize = 128, //算法将使用的密钥的大小。
                    BlockSize = 128, //算法操作的块大小。
                    Mode = CipherMode.ECB,
                    //指定加密过程中使用的块操作模式。
                    //ECB,每个分组都是独立加密的。
                    Padding = PaddingMode.PKCS7,
                    //指定加密过程中应用的填充模式。
                    //PKCS7说明：设Nb表示一分组的字节数，Nr表示明文最后一个分组的字节数。
                    //要填充的字节数 m = 1 - Nr + kNb。
                    //填充的实质内容是字节“0x0m”。
                    Key = Encoding.UTF8.GetBytes(key)
                    //密钥
                };

            // Filled before the streams close; output grows to the next multiple of 16, e.g. 5
            // bytes give 16 and 16 give 32.
            byte[] temp = null;
            try
            {
                //AES加密（准备阶段）
                var buffer = Encoding.UTF8.GetBytes(source);
                //要加密的明文
                using (var ms = new MemoryStream())
                {
                    //使用关联到内存的数据流来创建文件存储流对象
                    using (
                        var cStream = new CryptoStream(ms, alg.CreateEncryptor(),
                                                       //CreateEncryptor方法创建加密对象，并指定数据流为只写模式
                                                       CryptoStreamMode.Write)
                        )
                    {
                        cStream.Write(buffer, 0, buffer.Length);
                        //将加密数据写入到数据流
                        cStream.FlushFinalBlock();
                        //刷新数据流的缓冲区，将缓冲区的字节全部写入数据流
                        temp = ms.ToArray();
                        //从MemoryStream提取字符串，即密文

                        cStream.Close();
                        //关闭加密流
                        ms.Close();
                        //关闭文件存储流
                    }
                }
                // When encryption throws inside the try, the catch below returns the original
                // plaintext string instead of ciphertext.
                return Convert.ToBase64String(temp);
            }
            catch
            {
                return source;
            }
        }

        /// <summary>
        /// Byte version of the ECB/PKCS7 encryption; a failure inside the try is swallowed and null
        /// is returned.
        /// </summary>
        public static byte[] AESEncrypt(byte[] source, string key)
        {
            if (source==null || source.Length == 0 || string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("");
            }
            var alg = new RijndaelManaged
            {
                KeySize = 128, //算法将使用的密钥的大小。
                BlockSize = 128, //算法操作的块大小。
                Mode = CipherMode.ECB,
                //指定加密过程中使用的块操作模式。
                //ECB,每个分组都是独立加密的。
                Padding = PaddingMode.PKCS7,
                //指定加密过程中应用的填充模式。
                //PKCS7说明：设Nb表示一分组的字节数，Nr表示明文最后一个分组的字节数。
                //要填充的字节数 m = 1 - Nr + kNb。
                //填充的实质内容是字节“0x0m”。
                Key = Encoding.UTF8.GetBytes(key)
                //密钥
            };

            byte[] temp = null;
            try
            {
                //AES加密（准备阶段）
                using (var ms = new MemoryStream())
                {
                    //使用关联到内存的数据流来创建文件存储流对象
                    using (
                        var cStream = new CryptoStream(ms, alg.CreateEncryptor(),
                                                       //CreateEncryptor方法创建加密对象，并指定数据流为只写模式
                                                       CryptoStreamMode.Write)
                        )
                    {
                        cStream.Write(source, 0, source.Length);
                        //将加密数据写入到数据流
                        cStream.FlushFinalBlock();
                        //刷新数据流的缓冲区，将缓冲区的字节全部写入数据流
                        temp = ms.ToArray();
                        //从MemoryStream提取字符串，即密文

                        cStream.Close();
                        //关闭加密流
                        ms.Close();
                        //关闭文件存储流
                    }
                }
              
            }
            catch
            {
            }
            return temp;
        }

        /// <summary>
        /// <para> 使用AES解密 </para>
        /// </summary>
        /// <param name="key">密钥(key长度为16位)</param>
        public static string AESDecrypt(string source, string key)
        {
            // Mode and Key are set explicitly; block size and padding keep their defaults, which
            // match AESEncrypt's 128-bit block and PKCS7.
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("");
            }
            Encoding.UTF8.GetBytes(key);
            var alg = new RijndaelManaged();
            alg.Mode = CipherMode.ECB;
            alg.Key = Encoding.UTF8.GetBytes(key);
            byte[] temp = null;
            using (var ms = new MemoryStream())
            {
                // Base64 decoding sits outside the try, so malformed text throws FormatException
                // instead of falling back.
                var buffer = Convert.FromBase64String(source);
                try
                {
                    using (
                        //初始化一个CryptoStream对象，允许完成AES加密算法
                        var cStream = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        //写入一个指定字节数组的字节块到当前的cStream流
                        //并向基础数据流推进此流内的当前位置
                        cStream.Write(buffer, 0, buffer.Length);
                        //刷新cStream加密流
                        cStream.FlushFinalBlock();
                        //从MemoryStream提取字符串
                        temp = ms.ToArray();

                        cStream.Close();
                        ms.Close();
                    }
                    //从MemoryStream提取字符串，即明文
                    return Encoding.UTF8.GetString(temp);
                }
                catch
                {
                    // A failed decryption returns the Base64 input unchanged.
                    return source;
                }
            }
        }

        /// <summary>
        /// Byte version of AESDecrypt; any failure inside the try leaves temp null, which is
        /// returned.
        /// </summary>
        public static byte[] AESDecrypt(byte[] source, string key)
        {
            if (source==null || source.Length == 0 || string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("");
            }
            Encoding.UTF8.GetBytes(key);
            var alg = new RijndaelManaged();
            alg.Mode = CipherMode.ECB;
            alg.Key = Encoding.UTF8.GetBytes(key);
            byte[] temp = null;
            using (var ms = new MemoryStream())
            {
                try
                {
                    using (
                        //初始化一个CryptoStream对象，允许完成AES加密算法
                        var cStream = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        //写入一个指定字节数组的字节块到当前的cStream流
                        //并向基础数据流推进此流内的当前位置
                        cStream.Write(source, 0, source.Length);
                        //刷新cStream加密流
                        cStream.FlushFinalBlock();
                        //从MemoryStream提取字符串
                        temp = ms.ToArray();

                        cStream.Close();
                        ms.Close();
                    }
                }
                catch
                {
                }
            }
            return temp;
        }

        #endregion

        #region $ Validation $

        /// <summary>
        /// 验证str_Email是否为合法的Email格式；是、返回；否、返回false； Email至少大于5小于100
        /// </summary>
        /// <param name="str_Email">需要判断的Email地址</param>
        /// <returns>是返回true，否返回false</returns>
        public static bool IsEmail(string str_Email)
        {
            if (string.IsNullOrEmpty(str_Email) || str_Email.Length < 5 || str_Email.Length > 100)
            {
                return false;
            }

            int s = str_Email.IndexOf('@');
            return s > 0 && s < str_Email.Length - 1;
        }

        /// <summary> 
        /// 验证IP是否合法(IP正则验证) 
        /// </summary> 
        /// <param name="ip">IP地址</param> 
        /// <returns>合法返回true否则返回false</returns> 
        public static bool IsIP(string ip)
        {
            // Each octet alternative covers 250-255, 200-249, any three digits starting with 0 or
            // 1 (so leading zeros such as 001 pass) and 0-99; the pattern is anchored on both ends
            // with four dotted groups.
            var reg = @"(25[0-5]|2[0-4]\d|[0-1]\d{2}|[1-9]?\d)"; //构造正则表达式 
            return Regex.IsMatch(ip, "^" + reg + "\\." + reg + "\\." + reg + "\\." + reg + "$"); //返回匹配结果 
        }

        /// <summary> 
        /// 判断URL 
        /// </summary> 
        public static bool IsUrl(string str_url)
        {
            // The pattern is not anchored, so text that merely contains an http or https URL
            // anywhere returns true; a null argument throws.
            return Regex.IsMatch(str_url, @"http(s)?://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?");
        }

        #endregion

        #region $ Object pool $

        /// <summary>
        /// Clears the slots of the array it receives, then forces a full garbage collection and
        /// blocks until pending finalizers have run.
        /// </summary>
        public static void ReleaseObjects(params object[] objs)
        {
            if (objs != null && objs.Length != 0)
            {
                for (int i = 0; i < objs.Length; i++)
                {
                    objs[i] = null;
                }
            }
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Shallow copy by public property name: each target property with a same-named source
        /// property receives that value, so reference-typed values are shared. A null source gives
        /// null; a type mismatch or a target property without a setter makes SetValue throw.
        /// </summary>
        public static TTarget CopyFrom<TSource, TTarget>(TSource source)
            where TSource : class
            where TTarget : class, new()
        {
            if (source == null)
            {
                return default(TTarget);
            }
            var target = new TTarget();
            var targetProperties = typeof (TTarget).GetProperties();
            var sourceProperties = typeof (TSource).GetProperties();

            foreach (var targetProperty in targetProperties)
            {
                var sourceProperty = sourceProperties.Where(prop => prop.Name == targetProperty.Name).FirstOrDefault();
                if (sourceProperty != null)
                {
                    targetProperty.SetValue(target, sourceProperty.GetValue(source, null), null);
                }
            }

            return target;
        }

        #endregion

        #region $ Debug Helper $

        public static bool PrintLisence(string licFileExtension = ".xlic")
        {
            // The license file sits next to the entry module with the extension appended, e.g.
            // App.exe.xlic.
            string fileName = Assembly.GetEntryAssembly().GetModules()[0].FullyQualifiedName + licFileExtension;
            if (!File.Exists(fileName))
            {
                return false;
            }
            // Returns true only when every line was written to the console; a read failure returns
            // false.
            try
            {
                string[] lines = File.ReadAllLines(fileName);
                foreach (string line in lines)
                {
                    Console.WriteLine(line);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Walks the InnerException chain from outer to inner, joining messages with "&lt;="; outer
        /// "A" wrapping inner "B" gives "A&lt;=B". A null exception returns null.
        /// </summary>
        public static string PrintExceptionMessageGraph(this Exception source)
        {
            if (source == null)
            {
                return null;
            }
            string rtValue = "";
            Exception current = source;
            while (current != null)
            {
                rtValue += current.Message + "<=";
                current = current.InnerException;
            }
            if (!String.IsNullOrEmpty(rtValue))
            {
                // Removes the trailing "<=" left by the last iteration.
                rtValue = rtValue.Substring(0, rtValue.Length - 2);
            }
            return rtValue;
        }

        #endregion

        #region $ Web Extension $

        /// <summary>
        /// An empty culture uses the current thread culture; an unknown culture name makes
        /// CreateSpecificCulture throw. Text without an offset is read as local time, and
        /// unparsable text returns null.
        /// </summary>
        public static DateTime? ToDateTime(this string src, string culture = "")
        {
            System.Globalization.CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            if (!string.IsNullOrEmpty(culture))
            {
                currentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
            }
            DateTime dt;

            if (DateTime.TryParse(src, currentCulture, DateTimeStyles.AssumeLocal, out dt))
            {
                return dt;
            }
            return null;
        }

        /// <summary>
        /// Default "en" resolves to the specific culture en-US; passing "" or null uses the thread
        /// culture instead.
        /// </summary>
        public static string ToDateString(this DateTime dt, string culture = "en")
        {
            System.Globalization.CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            if (!string.IsNullOrEmpty(culture))
            {
                currentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
            }
            return dt.ToString(DateFormatString, currentCulture);
        }

        /// <summary>
        /// Same culture handling as ToDateString, using DateTimeFormatString.
        /// </summary>
        public static string ToDateTimeString(this DateTime dt, string culture = "en")
        {
            System.Globalization.CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            if (!string.IsNullOrEmpty(culture))
            {
                currentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
            }
            return dt.ToString(DateTimeFormatString, currentCulture);
        }

        #endregion

        #region $ Generate a HashString from A File $

        /// <summary>
        /// Returns null when the file is missing or the algorithm name is unsupported; otherwise
        /// hex of the digest, 40 characters for SHA-1 or 32 for MD5, lower-cased unless lowercase
        /// is false.
        /// </summary>
        public static string HashFile(string fileName, string algName, bool lowercase = true)
        {
            if (!File.Exists(fileName))
            {
                return null;
            }

            byte[] buf = null;
            using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                buf = HashStream(fileStream, algName);
                fileStream.Close();
                fileStream.Dispose();
            }
            if (buf == null)
            {
                return null;
            }
            string result = buf.ToHexString();
            return lowercase ? result.ToLower() : result;
        }

        /// <summary>
        /// Hashes from the stream's current position to its end; the stream is not closed here.
        /// </summary>
        public static string HashFile(Stream stream, string algName, bool lowercase = true)
        {
            if (stream == null)
            {
                return null;
            }

            byte[] buf = HashStream(stream, algName);
            if (buf == null)
            {
                return null;
            }
            string result = buf.ToHexString();
            return lowercase ? result.ToLower() : result;
        }

        /// <summary>
        /// An empty name falls back to "sha1"; names compare case-insensitively, so "SHA1" and
        /// "Md5" work, and any other name returns null.
        /// </summary>
        public static byte[] HashStream(Stream stream, string algName)
        {
            if (string.IsNullOrEmpty(algName))
            {
                algName = "sha1";
            }

            HashAlgorithm hashAlg = null;
            if (string.Compare(algName, "sha1", true) == 0)
            {
                hashAlg = SHA1.Create();
            }
            else if (string.Compare(algName, "md5", true) == 0)
            {
                hashAlg = MD5.Create();
            }
            else
            {
                return null;
            }

            // ComputeHash reads the stream to its end.
            return hashAlg.ComputeHash(stream);
        }

        public static string ToHexString(this byte[] buf)
        {
            // Null or empty input gives null rather than ""; BitConverter's "0A-FF" loses its
            // dashes to become "0AFF".
            return buf == null || buf.Length == 0 ? null : BitConverter.ToString(buf).Replace("-", "");
        }

        #endregion

        #region $ Object Formatter Serializer $

        /// <summary>
        /// A null object gives null; the object graph must be marked serializable or
        /// BinaryFormatter throws.
        /// </summary>
        public static byte[] BinarySerialize(this object obj)
        {
            if (obj == null)
            {
                return null;
            }

            byte[] returnBuf = null;
            var binFormatter = new BinaryFormatter();

            using (var ms = new MemoryStream())
            {
                binFormatter.Serialize(ms, obj);
                returnBuf = ms.ToArray();
                ms.Close();
                ms.Dispose();
            }

            return returnBuf;
        }

        /// <summary>
        /// Null or empty data returns null before any formatter work.
        /// </summary>
        public static object BinaryDeserialize(this byte[] data)
        {
            object returnObject = null;
            if (data == null || data.Length == 0)
            {
                return null;
            }
            var binFormatter = new BinaryFormatter();

            using (var ms = new MemoryStream(data))
            {
                returnObject = binFormatter.Deserialize(ms);
                ms.Close();
                ms.Dispose();
            }

            return returnObject;
        }

        #endregion

        #region $ Control Panel $

        /// <summary>
        /// 获取系统环境变量。
        /// </summary>
        /// <param name="varName">windows环境变量名。</param>
        /// <returns>如果变量不存在返回null,否则返回环境变量的值。</returns>
        public static string GetEnvVariable(string varName)
        {
            // Reads only the machine-level store, not process or user variables.
            return Environment.GetEnvironmentVariable(varName, EnvironmentVariableTarget.Machine);
        }

        /// <summary>
        /// 添加环境变量。
        /// </summary>
        /// <param name="varName">windows环境变量名。</param>
        /// <param name="initVal">windows环境变量的初始值。</param>
        /// <returns>true：环境变量添加成功；false：环境变量添加失败，当环境变量已存在时失败。</returns>
        public static bool AddEnvVariable(string varName, string initVal)
        {
            //初始值不为空
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable(varName, EnvironmentVariableTarget.Machine)))
            {
                // An existing non-empty machine variable is left alone and false is returned; an
                // empty value counts as missing.
                return false;
            }
            Environment.SetEnvironmentVariable(varName, initVal, EnvironmentVariableTarget.Machine);
            return true;
        }

        /// <summary>
        /// 设置windows环境变量。
        /// </summary>
        /// <param name="varName">windows环境变量名。</param>
        /// <param name="val">windows环境变量设置的值。</param>
        public static void SetEnvVariable(string varName, string val)
        {
            // Writes at machine scope; by Environment.SetEnvironmentVariable's rules a null or
            // empty value deletes the variable.
            Environment.SetEnvironmentVariable(varName, val, EnvironmentVariableTarget.Machine);
        }

        /// <summary>
        /// 添加windows环境变量的值。
        /// </summary>
        /// <param name="varName">windows环境变量名。</param>
        /// <param name="val">要添加windows环境变量的新值。</param>
        /// <returns>true：添加windows环境变量的值添加成功；false：添加windows环境变量值时失败，这发生在环境变量不存在时。</returns>
        public static bool AddEnvVariableValue(string varName, string val)
        {
            // Appends to a list-style machine variable; a missing or empty variable returns false.
            var oldVal = Environment.GetEnvironmentVariable(varName, EnvironmentVariableTarget.Machine);
            if (string.IsNullOrEmpty(oldVal))
            {
                return false;
            }
            // Splitting and rejoining on ';' keeps the old items and adds val ending in ';': old
            // "A;B" with val "C" becomes "A;B;C;". An existing item is not checked, so adding it
            // again appends a duplicate.
            var vars = oldVal.Split(';').ToList();
            vars.Add(val + (val.EndsWith(";") ? "" : ";"));
            Environment.SetEnvironmentVariable(varName, String.Join(";", vars), EnvironmentVariableTarget.Machine);
            return true;
        }

        /// <summary>
        /// 启动windows服务
        /// </summary>
        /// <param name="serviceName">服务。</param>
        /// <returns></returns>
        public static bool StartWindowsService(string serviceName)
        {
            // Returns false unless the service runs in its own process and is currently stopped.
            // Any exception, including an unknown service name or a start that is not complete
            // within one minute, returns false.
            try
            {
                //根据当前的服务类型，启动特定的服务
                var serviceController = new ServiceController(serviceName);
                if (serviceController.ServiceType != ServiceType.Win32OwnProcess)
                {
                    return false; //不是windows 服务
                }
                if (serviceController.Status != ServiceControllerStatus.Stopped)
                {
                    return false;
                }
                serviceController.Start();
                //等待服务启动完毕后再继续
                serviceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 1, 0));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 停止windows服务
        /// </summary>
        /// <param name="serviceName">服务。</param>
        /// <returns></returns>
        public static bool StopWindowsService(string serviceName)
        {
            // Returns false unless the service runs in its own process, accepts stop requests and
            // is running; waits up to one minute for Stopped, and any exception returns false.
            try
            {
                //根据当前的服务类型，停止特定的服务
                var serviceController = new ServiceController(serviceName);
                if (serviceController.ServiceType != ServiceType.Win32OwnProcess)
                {
                    return false; //不是windows 服务
                }
                if (!serviceController.CanStop || serviceController.Status != ServiceControllerStatus.Running)
                {
                    return false;
                }
                serviceController.Stop();

                //等待服务停止完毕后再继续
                serviceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 1, 0));
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region $ Other $

        public static string ChangeSpecialCharacters(string source)
        {
            // Replaces every '+' with the marker "[ADD]": "a+b" becomes "a[ADD]b".
            return source.Replace("+", "[ADD]");
        }

        public static string RestoreSpecialCharacters(string source)
        {
            // Reverses ChangeSpecialCharacters: every "[ADD]" becomes '+'.
            return source.Replace("[ADD]", "+");
        }

        /// <summary>
        /// 计算校验和(Checksum)小包的末尾一定有一个校验和，用于检验整个数据包在传输过程中是否正确。
        /// 其算法是采用异或运算，即从SerialPortID到ParameterData所有的数据进行异或运算（2个8位16进制数据异或成为16位16进制数）。
        /// </summary>
        /// <param name="data">要校验的byte数组</param>
        /// <param name="offset"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public static byte CalculateCRC(this byte[] data, int offset, int size)
        {
            // XOR of the size bytes starting at offset: {0x01,0x02,0x03} with offset 0 and size 3
            // gives 0x01^0x02 = 0x03, then 0x03^0x03 = 0x00. With size 0 or 1 the loop does not
            // run and data[offset] itself is returned.
            var checksum = data[offset];
            for (int i = offset + 1; i < size + offset; i++)
            {
                checksum = (byte) (checksum ^ data[i]);
            }
            return checksum;
        }

        #endregion

        #region $ ASP.NET WebAPI $

        /// <summary>
        /// 自定义反序列化json字符串到实体类（适用于ASP.NET WEBAPI）
        /// <para>ignoredProperty不空时，进行属性重置</para>
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="ignoredProperty"></param>
        /// <param name="paramName"></param>
        /// <returns></returns>
        public static TModel ConvertFromJSON<TModel>(NameValueCollection parameters, string ignoredProperty = "",
                                                     string paramName = "parameters")
        {
            // Reads the JSON from parameters[paramName], with "parameters" as the default key; a
            // missing or empty value returns default(TModel).
            var str = parameters[paramName];
            if (string.IsNullOrEmpty(str))
            {
                return default(TModel);
            }
            //属性重载
            if (!string.IsNullOrEmpty(ignoredProperty))
            {
                // Textual rename of the key: with ignoredProperty "Id", {"Id":5} becomes
                // {"Ignored":5}, so the model's Id is not set from the input. Every matching key
                // is renamed, nested ones too, and only when the colon follows the closing quote
                // directly.
                str = str.Replace("\"" + ignoredProperty + "\":", "\"Ignored\":");
            }
            return DeserializeFromJSONEx<TModel>(str);
        }

        #endregion

        /// <summary>
        /// 用NameValueCollection到类型 (适用于ASP.NET WEBAPI)
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static NameValueCollection ToNameValueCollection(this string source)
        {
            // Splits on '&' and then at the first '=' of each piece, trimming key and value; no
            // URL decoding is done. A piece without '=' becomes an untrimmed key with an empty
            // value. Repeated keys accumulate, so "a=1&a=3" reads back as "1,3".
            var ncRet = new NameValueCollection();
            if (!string.IsNullOrEmpty(source))
            {
                string[] pars = source.Split('&');
                foreach (string str in pars)
                {
                    int i = str.IndexOf('=');
                    if (i < 0)
                    {
                        ncRet.Add(str, "");
                    }
                    else
                    {
                        ncRet.Add(str.Substring(0, i).Trim(), str.Substring(i + 1).Trim());
                    }
                }
            }
            return ncRet;
        }

        /// <summary>
        /// 用NameValueCollection到类型 (适用于ASP.NET WEBAPI)
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string ToHttp(this NameValueCollection param)
        {
            // Rebuilds key=value pairs joined by '&' with no URL encoding; a key holding several
            // values emits them comma-joined as the indexer returns them.
            var pairs = new List<string>();
            foreach (var key in param.AllKeys)
            {
                pairs.Add(key + "=" + param[key]);
            }
            return String.Join("&", pairs);
        }

        /// <summary>
        /// The key must have at least 16 characters or null is returned; a missing IV becomes the
        /// first 16 characters of the key. Key and IV are set outside the try, so UTF-8 lengths the
        /// algorithm rejects (a key other than 16, 24 or 32 bytes, an IV other than 16) throw
        /// instead of returning null.
        /// </summary>
        public static byte[] AESEncrypt(byte[] source, CipherMode cipherMode, PaddingMode paddingMode, string key,
                                        string iv = "")
        {
            if (string.IsNullOrEmpty(key) || key.Length < 16)
            {
                return null;
            }
            if (string.IsNullOrEmpty(iv))
            {
                iv = key.Substring(0, 16);
            }
            byte[] result = null;
            using (var alg = new RijndaelManaged())
            {
                alg.Mode = cipherMode;
                alg.Padding = paddingMode;
                alg.IV = Encoding.UTF8.GetBytes(iv);
                alg.Key = Encoding.UTF8.GetBytes(key);
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        using (
                            var cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(source, 0, source.Length);
                            cs.FlushFinalBlock();
                            result = ms.ToArray();
                            cs.Close();
                            ms.Close();
                        }
                    }
                }
                catch
                {
                    // Failures during encryption, such as non-block-aligned input with no padding,
                    // return null.
                    return null;
                }
            }
            return result;
        }

        /// <summary>
        /// Mirror of the cipher-mode AESEncrypt with the same key and IV rules; decryption failures
        /// such as bad padding return null.
        /// </summary>
        public static byte[] AESDecrypt(byte[] source, CipherMode cipherMode, PaddingMode paddingMode, string key,
                                        string iv = "")
        {
            if (string.IsNullOrEmpty(key) || key.Length < 16)
            {
                return null;
            }
            if (string.IsNullOrEmpty(iv))
            {
                iv = key.Substring(0, 16);
            }
            byte[] result = null;
            using (var alg = new RijndaelManaged())
            {
                alg.Mode = cipherMode;
                alg.Padding = paddingMode;
                alg.IV = Encoding.UTF8.GetBytes(iv);
                alg.Key = Encoding.UTF8.GetBytes(key);
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        using (
                            var cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(source, 0, source.Length);
                            cs.FlushFinalBlock();
                            result = ms.ToArray();
                            cs.Close();
                            ms.Close();
                        }
                    }
                }
                catch
                {
                    return null;
                }
            }
            return result;
        }


        /// <summary>
        /// Parses a string into a value type or string; any other reference type returns null at
        /// once. For a generic type such as int? the first type argument is parsed. Parsing uses
        /// the current culture, and a parse failure falls back to a default instance of the
        /// original type.
        /// </summary>
        public static object To(this string value, Type type)
        {
            if (type.IsValueType == false && type != typeof(string)) return null;

            var originalType = type;
            if (originalType.IsGenericType)
            {
                type = type.GetGenericArguments().FirstOrDefault();

                if (type == null) return null;
            }

            // A null value is returned as is; the instance check only succeeds for string, since
            // value is always a string.
            if (value == null || type.IsInstanceOfType(value)) return value;

            var typeCode = Type.GetTypeCode(type);
            switch (typeCode)
            {
                case TypeCode.Empty:
                    return null;
                // Value types without a dedicated type code, such as Guid, get the raw string back
                // rather than a parsed value.
                case TypeCode.Object:
                    return (value);
                case TypeCode.DBNull:
                    return null;
                case TypeCode.Boolean:
                    bool b;
                    if (bool.TryParse(value, out b))
                        return b;
                    break;
                case TypeCode.SByte:
                    sbyte i;
                    if (sbyte.TryParse(value, out i))
                        return i;
                    break;
                case TypeCode.Byte:
                    byte i2;
                    if (byte.TryParse(value, out i2))
                        return i2;
                    break;
                case TypeCode.Int16:
                    Int16 i3;
                    if (short.TryParse(value, out i3))
                        return i3;
                    break;
                case TypeCode.UInt16:
                    UInt16 i4;
                    if (UInt16.TryParse(value, out i4))
                        return i4;
                    break;
                case TypeCode.Int32:
                    Int32 i5;
                    if (Int32.TryParse(value, out i5))
                        return i5;
                    break;
                case TypeCode.UInt32:
                    UInt32 i6;
                    if (UInt32.TryParse(value, out i6))
                        return i6;
                    break;
                case TypeCode.Int64:
                    Int64 i7;
                    if (Int64.TryParse(value, out i7))
                        return i7;
                    break;
                case TypeCode.UInt64:
                    UInt64 i8;
                    if (UInt64.TryParse(value, out i8))
                        return i8;
                    break;
                case TypeCode.Single:
                    Single i9;
                    if (Single.TryParse(value, out i9))
                        return i9;
                    break;
                case TypeCode.Double:
                    Double i10;
                    if (Double.TryParse(value, out i10))
                        return i10;
                    break;
                case TypeCode.Decimal:
                    Decimal i11;
                    if (Decimal.TryParse(value, out i11))
                        return i11;
                    break;
                case TypeCode.DateTime:
                    DateTime i12;
                    if (DateTime.TryParse(value, out i12))
                        return i12;
                    break;
                case TypeCode.String:
                    return value;
                default:
                    break;
            }
            // Reached after a failed parse or an unhandled code such as Char: "abc" for int gives
            // 0, and for int? Activator.CreateInstance yields null.
            return Activator.CreateInstance(originalType);
        }

        #region $ GZip $

        /// <summary>
        /// The GZipStream must be disposed before ToArray, since disposal writes the final
        /// compressed block and footer; disposing it also closes ms, whose ToArray still works
        /// after closing.
        /// </summary>
        public static byte[] GZipCompressBytes(byte[] bytes)
        {
            using (var ms = new MemoryStream())
            {
                using (var gzip = new GZipStream(ms, CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return ms.ToArray();
            }
        }


        /// <summary>
        /// UTF-8 bytes are compressed the same way and returned as Base64.
        /// </summary>
        public static string GZipCompressStringToBase64(string source)
        {
            var sourceBytes = Encoding.UTF8.GetBytes(source);
            using (var ms = new MemoryStream())
            {
                using (var gzip = new GZipStream(ms, CompressionMode.Compress))
                {
                    gzip.Write(sourceBytes, 0, sourceBytes.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// CopyTo reads the whole decompressed stream; data that is not valid GZip throws
        /// InvalidDataException.
        /// </summary>
        public static byte[] GZipDecompressBytes(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            {
                using (var gzip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    using (var outMs = new MemoryStream())
                    {
                        gzip.CopyTo(outMs);
                        return outMs.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of GZipCompressStringToBase64: Base64 decoding, decompression, then UTF-8
        /// decoding.
        /// </summary>
        public static string GZipDecompressStringFromBase64(string source)
        {
            var sourceBytes = Convert.FromBase64String(source);
            return Encoding.UTF8.GetString(GZipDecompressBytes(sourceBytes));
        }

        #endregion

        #region  $ string comparing $
        /// <summary>
        /// Inclusive range test under the current culture's string ordering: "b" lies between "a"
        /// and "c", and both endpoints themselves pass. A null val throws.
        /// </summary>
        public static bool Between(this string val, string begin, string end)
        {
            return val.CompareTo(begin) > -1 && val.CompareTo(end) < 1;
        }
        #endregion
    }
}
