/*
 * Looks up UI text from per-language key=value files in one folder, with the language fixed to the
 * calling thread's UI culture at creation. The constructor walks the culture chain from specific
 * to neutral and loads each file that exists. Text then searches those dictionaries in the same
 * order and returns the first match.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace Mirorel.Enterprise.Localization
{
    /// <summary>
    /// 本地化文本管理器工厂
    /// </summary>
    public static class LocalizationManagerFactory
    {
        /// <summary>
        /// 创建读取指定目录下文本文件的管理器
        /// </summary>
        /// <param name="folder">目录，每种语言一个文件：&lt;语言名&gt;.txt（如zh-CN.txt、zh.txt），UTF-8，每行key=value</param>
        public static ILocalizationManager CreateInstance(string folder)
        {
            return new FileLocalizationManager(folder, Thread.CurrentThread.CurrentUICulture);
        }

        /// <summary>
        /// 基于文本文件的管理器：先查当前语言的文件，再依次查其父语言（中性语言）的文件
        /// </summary>
        private class FileLocalizationManager : ILocalizationManager
        {
            /// <summary>
            /// One dictionary per language file found, most specific first; empty when no file
            /// exists, in which case Text echoes every key.
            /// </summary>
            private List<Dictionary<string, string>> texts = new List<Dictionary<string, string>>();

            public FileLocalizationManager(string folder, CultureInfo culture)
            {
                // Parent walking ends at the invariant culture, whose Name is empty. For zh-CN it
                // tries zh-CN.txt and then zh.txt.
                for (var c = culture; !string.IsNullOrEmpty(c.Name); c = c.Parent)
                {
                    var file = Path.Combine(folder, c.Name + ".txt");
                    if (System.IO.File.Exists(file))
                    {
                        texts.Add(Load(file));
                    }
                }
            }

            private static Dictionary<string, string> Load(string file)
            {
                var dict = new Dictionary<string, string>();
                foreach (var line in System.IO.File.ReadAllLines(file, Encoding.UTF8))
                {
                    var l = line.Trim();
                    int eq = l.IndexOf('=');
                    // Skips blank lines, lines starting with '#', lines without '=' and lines
                    // starting with '='.
                    if (l.Length == 0 || l[0] == '#' || eq <= 0)
                    {
                        continue;
                    }
                    // Key and value are both trimmed, and a later duplicate key overwrites an
                    // earlier one. A literal backslash-n becomes a line break, so "title =
                    // Hello\nWorld" stores "Hello" and "World" on two lines.
                    dict[l.Substring(0, eq).Trim()] = l.Substring(eq + 1).Trim().Replace("\\n", "\n");
                }
                return dict;
            }

            public string Text(string key)
            {
                string value;
                foreach (var dict in texts)
                {
                    if (dict.TryGetValue(key, out value))
                    {
                        return value;
                    }
                }
                // A key found in no file is returned unchanged.
                return key;
            }

            public void Dispose()
            {
                // After clearing, every lookup falls through and returns its key.
                texts.Clear();
            }
        }
    }
}
