/*
 * Pairs a list of rows with a total count so one page of results and the overall number travel
 * together. Wrap builds an instance, and ToString turns it into JSON through
 * HelperRoutines.SerializeToJSONEx.
 */
using System.Collections.Generic;

namespace Mirorel.Enterprise
{
    public class JSONCollectionWrapper<T>
    {
        /// <summary>
        /// 集合的数量
        /// </summary>
        public int total { get; set; }
        /// <summary>
        /// 集合对象
        /// </summary>
        public List<T> rows { get; set; }

        /// <summary>
        /// 静态类创建对象实例
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public static JSONCollectionWrapper<T> Wrap(List<T> rows, int total = -1)
        {
            JSONCollectionWrapper<T> t = new JSONCollectionWrapper<T>();
            // -1 means no total was passed. Wrap(three rows) stores total 3, while Wrap(three
            // rows, 120) keeps 120. A null list with the default total throws on rows.Count.
            if (total == -1)
            {
                total = rows.Count;
            }
            t.total = total;
            t.rows = rows;
            return t;
        }
        /// <summary>
        /// 重写
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return HelperRoutines.SerializeToJSONEx(this, true, false);
        }
    }
}
