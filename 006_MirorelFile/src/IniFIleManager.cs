using System;
using System.Collections.Generic;
using System.IO;

namespace Mirorel.File
{
    /// <summary>
    /// 基于Key-Value的ini文件加载/保存类, 它遵循如下格式:  Key = Value 且 #符号为注释标识
    /// </summary>
    public class IniFileManager
    {
        /// <summary>
        /// key-value对, 可调用类似字典的功能
        /// </summary>
        private Dictionary<string, string> keyvals;

        /// <summary>
        /// 记录初始Ini界面的全文件路径
        /// </summary>
        private string iniFilePath;

        /// <summary>
        /// 初始化IniFileManager类的新实例
        /// </summary>
        /// <param name="path">ini文件物理路径</param>
        private IniFileManager(string path)
        {
            keyvals = new Dictionary<string, string>();
            iniFilePath = path;
        }

        /// <summary>
        /// 从Ini文件中初始化IniFileManager类的新实例
        /// </summary>
        /// <param name="path">key-value对构成的ini文件</param>
        /// <returns></returns>
        public static IniFileManager FromIniFile(string path)
        {
            // Lines starting with "#" or "[" are skipped, so section headers are dropped and keys
            // from all sections share one flat dictionary.
            var inifile = new IniFileManager(path);
            var strs = System.IO.File.ReadAllLines(path);
            foreach (var l in strs)
            {
                if (!l.StartsWith("#") && !l.StartsWith("["))
                {
                    // Splitting on the first '=' only, so "a=b=c" is read as key a with value b=c.
                    var kv = l.Split(new[] { '=' }, 2);
                    if (kv.Length >= 2)
                    {
                        // A repeated key (even in another section) takes the value of its last line.
                        inifile.keyvals[kv[0].Trim()] = kv[1].Trim();
                    }
                }
            }
            return inifile;
        }

        /// <summary>
        /// 获取与指定的键相关联的Value
        /// </summary>
        /// <param name="key">要从中检索值的Key</param>
        /// <returns>与指定的键相关联的Value</returns>
        public string GetValue(string key)
        { 
            // An absent key throws KeyNotFoundException rather than returning null.
            return keyvals[key];
        }

        /// <summary>
        /// 将指定的键设置为指定的值
        /// </summary>
        /// <param name="key">要设置的最终key</param>
        /// <param name="value">要设置的最终value</param>
        public void SetValue(string key, string value)
        {
            if (keyvals.ContainsKey(key))
            {
                keyvals[key] = value;
            }
            else
            {
                keyvals.Add(key, value);
            }
        }

        /// <summary>
        /// 将key-value对构成的ini文件保存到文件
        /// </summary>
        public void Store()
        {
            // Overwrites the whole file; comments, section headers and original order are not
            // preserved on save.
            using (StreamWriter file = new StreamWriter(iniFilePath))
            {
                foreach (var key in keyvals.Keys)
                {
                    file.WriteLine(key + "=" + keyvals[key]);
                }
                file.Flush();
            }
        }
    }
}
