/*
 * Request envelope with a version, a data-type tag, an encryption flag and a payload. ToString
 * serializes the whole object, or, when Encrypted is set, DES-encrypts only the serialized payload
 * and writes the envelope by hand with Data as a quoted string. FromString reverses this: it reads
 * the Encrypted value with a regex, then either deserializes directly or decrypts the Data string
 * and splices the plain text back before deserializing. CreateNew builds an unencrypted JSON
 * envelope at VER_1_0.
 */
using System;
using System.Text.RegularExpressions;

namespace Mirorel.Enterprise
{
    [Serializable]
    public class ServiceParameters<T>
    {
        public const int VER_1_0 = 100;
        /// <summary>
        /// 版本
        /// </summary>
        public int Version { get; set; }
        /// <summary>
        /// 数据类型：XML/JSON/Bytes
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// 标记数据部分是否加密传输，如果是，数据部分采用DES加密算法传输，服务端或受理端，采用DES解密算法，得到的部分才是有效的数据部分
        /// </summary>
        public bool Encrypted { get; set; }
        /// <summary>
        /// 数据
        /// </summary>
        public T Data { get; set; }

        /// <summary>
        /// 重写输出方式，加密与否以及加密规则
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string json;
            if (this.Encrypted)
            {
                // Only Data is encrypted. Version, DataType and Encrypted stay readable so
                // FromString can inspect them before decrypting.
                string encryptedData = HelperRoutines.DESEncrypt(HelperRoutines.SerializeToJSONEx(this.Data, true, false));
                json = "{\"Version\":" + this.Version + ",\"DataType\":\"" + this.DataType + "\",\"Encrypted\":" + this.Encrypted.ToString().ToLower() + ",\"Data\":\"" + encryptedData + "\"}";
            }
            else
            {
                json = HelperRoutines.SerializeToJSONEx(this, true, false);
            }
            return json;
        }

        public static ServiceParameters<T> FromString(string source)
        {
			// The pattern matches "Encrypted": then at most one non-word character, then three or
			// four word characters ending in e, which covers true and false. For "Encrypted":true
			// the part after the colon is "true".
			MatchCollection m = Regex.Matches(source,"\"Encrypted\":\\W?\\w{3,4}e");
			string s = "";
			bool r = false;
			if (m.Count > 0 && m[0].Groups.Count > 0)
			{
				s = m[0].Groups[0].Value;
				s = s.Split(new char[]{':'})[1];
			}
			// A missing or unparsable Encrypted field falls through to return null.
			if (!String.IsNullOrEmpty(s))
			{
				if (Boolean.TryParse(s,out r))
				{
                    if (!r)
                    {
                        return HelperRoutines.DeserializeFromJSONEx<ServiceParameters<T>>(source);
                    }
                    else
                    {
                        // .+ is greedy and runs to the last quote it can reach, so Data must be
                        // the final quoted value, as ToString writes it. Example: "Data":"ABC"}
                        // matches "Data":"ABC", the split keeps "ABC" with its quotes, and
                        // Substring strips them to ABC.
                        m = Regex.Matches(source,"\"Data\":\\W?\".+\"");
                        if (m.Count > 0 && m[0].Groups.Count > 0)
                        {
                            string c = m[0].Groups[0].Value;
                            c = c.Split(new char[]{':'})[1];
                            c = c.Substring(1,c.Length - 2);
                            string d = HelperRoutines.DESDecrypt(c);
                            // For JSON data the quoted cipher text is replaced by the decrypted
                            // JSON without quotes, so Data parses as an object. Otherwise only the
                            // text inside the quotes is replaced, so Data stays a string.
                            if (Regex.IsMatch(source,"\"DataType\":\\W?\"JSON\""))
                            {
                                return HelperRoutines.DeserializeFromJSONEx<ServiceParameters<T>>(source.Replace("\"" + c + "\"",d));
                            }
                            else
                            {
                                return HelperRoutines.DeserializeFromJSONEx<ServiceParameters<T>>(source.Replace(c,d));
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 根据数据数据创建一个实例
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ServiceParameters<T> CreateNew(T data)
        {
            // Starts unencrypted, so ToString uses plain serialization.
            return new ServiceParameters<T>() { Data = data, DataType = "JSON", Encrypted = false, Version = VER_1_0 };
        }
    }//class ServiceParameters<T> 
}
