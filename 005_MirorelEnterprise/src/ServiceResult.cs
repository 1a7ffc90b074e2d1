/*
 * Service response envelope with version, data-type tag, status, error code, message, encryption
 * flag and payload. ToString either serializes the whole object or, when encrypted, writes every
 * field by hand and DES-encrypts only the serialized payload. FromString reads the Encrypted flag
 * with a regex, decrypts and splices Data back if needed, then deserializes. GenerateServiceResult
 * runs a caller's function, copies its error code and message from the args object, and returns
 * the finished envelope as a string, encrypted by default.
 */
using System;
using System.Text.RegularExpressions;

namespace Mirorel.Enterprise
{
    /// <summary>
    /// 服务应答
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class ServiceResult<T>
    {
        /// <summary>
        /// 当前版本定义为100
        /// </summary>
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
        /// 标识
        /// </summary>
        public bool Status { get; set; }
        /// <summary>
        /// 错误码
        /// </summary>
        public uint ErrorCode { get; set; }
        /// <summary>
        /// 提示性消息
        /// </summary>
        public string Message { get; set; }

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
                string encryptedData = HelperRoutines.DESEncrypt(HelperRoutines.SerializeToJSONEx(this.Data, true, false));
                // Message escapes backslashes before quotes; the reverse order would double the
                // backslashes just added before quotes. Example: a"b\c becomes a\"b\\c. An empty
                // or null Message is written as "".
                json = "{\"Version\":" + this.Version + ",\"DataType\":\"" + this.DataType + "\",\"Status\":" + this.Status.ToString().ToLower() + ",\"ErrorCode\":" + this.ErrorCode + ",\"Message\":" + (string.IsNullOrEmpty(this.Message) ? "\"\"" : "\"" + this.Message.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"") + ",\"Encrypted\":" + this.Encrypted.ToString().ToLower() + ",\"Data\":\"" + encryptedData + "\"}";
            }
            else
            {
                json = HelperRoutines.SerializeToJSONEx(this, true, false);
            }
            return json;
        }

        public static ServiceResult<T> FromString(string source)
        {
			// Same flag pattern as in the request envelope: "Encrypted":true gives "true" after
			// the split on the colon.
			MatchCollection m = Regex.Matches(source,"\"Encrypted\":\\W?\\w{3,4}e");
			string s = "";
			bool r = false;
			if (m.Count > 0 && m[0].Groups.Count > 0)
			{
				s = m[0].Groups[0].Value;
				s = s.Split(new char[]{':'})[1];
			}
			// No readable Encrypted value means no parse at all, and the method returns null.
			if (!String.IsNullOrEmpty(s))
			{
				if (Boolean.TryParse(s,out r))
				{
                    if (!r)
                    {
                        return HelperRoutines.DeserializeFromJSONEx<ServiceResult<T>>(source);
                    }
                    else
                    {
                        // The greedy match reaches the last quote it can, so Data has to come
                        // last, as ToString places it. "Data":"XYZ"} yields XYZ once the quotes
                        // are stripped.
                        m = Regex.Matches(source,"\"Data\":\\W?\".+\"");
                        if (m.Count > 0 && m[0].Groups.Count > 0)
                        {
                            string c = m[0].Groups[0].Value;
                            c = c.Split(new char[]{':'})[1];
                            c = c.Substring(1,c.Length - 2);
                            string d = HelperRoutines.DESDecrypt(c);
                            // With a JSON tag the decrypted text replaces the cipher text and its
                            // quotes, so Data becomes an object. Any other tag keeps the quotes,
                            // so Data becomes a string.
                            if (Regex.IsMatch(source,"\"DataType\":\\W?\"JSON\""))
                            {
                                return HelperRoutines.DeserializeFromJSONEx<ServiceResult<T>>(source.Replace("\"" + c + "\"",d));
                            }
                            else
                            {
                                return HelperRoutines.DeserializeFromJSONEx<ServiceResult<T>>(source.Replace(c,d));
                            }
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// 构造服务应答
        /// </summary>
        /// <param name="func"></param>
        /// <param name="encrypted"></param>
        /// <returns></returns>
        /// <remarks>Encrypted = true可提供比较安全的数据传输</remarks>
        public static string GenerateServiceResult(Func<GenerateServiceResultFuncArgs, T> func, bool encrypted = true)
        {
            ServiceResult<T> sr = new ServiceResult<T>();
            sr.Version = VER_1_0;
            sr.DataType = "JSON";
            sr.Encrypted = encrypted;
            // A null func yields Status false with a not-implemented message.
            if (func == null)
            {
                sr.Data = default(T);
                sr.ErrorCode = 0;//由于无法准确的知道try模块是否成功执行，所以此处错误码应以0为准
                sr.Message = "is not implemented.";
                sr.Status = false;
            }
            else
            {
                try
                {
                    GenerateServiceResultFuncArgs fa = new GenerateServiceResultFuncArgs();
                    // func may set ErrorCode and Message on fa. Status is true only when ErrorCode
                    // stays 0.
                    sr.Data = func(fa);
                    sr.ErrorCode = fa.ErrorCode;
                    sr.Message = fa.Message;
                    sr.Status = sr.ErrorCode == 0;
                }
                catch (Exception exStack)
                {
                    // On an exception, Data keeps default(T), ErrorCode is 0 and Status is false.
                    // Failure therefore shows in Status and Message, not in the code.
                    sr.ErrorCode = 0;
                    sr.Message = exStack.Message;
                    sr.Status = false;
                }
            }
            return sr.ToString();
        }
    }//ServiceResult<T>
}
