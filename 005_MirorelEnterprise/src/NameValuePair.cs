/*
 * Holds named values and merges two arrays of them. Combine keeps source1's entries in order,
 * appends names that only source2 has, and lets source2's value win when a name appears in both.
 * The non-generic NameValuePair fixes the value type to string.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Mirorel.Enterprise
{
    public class NameValuePair<T>
    {
        public string Name { get; set; }
        public T Value { get; set; }

        public static NameValuePair<T>[] Combine(NameValuePair<T>[] source1, NameValuePair<T>[] source2)
        {
            List<NameValuePair<T>> list = new List<NameValuePair<T>>();
            // Both null gives null, not an empty array. When only one is null, the result is a new
            // array with the other's elements.
            if (source1 == null && source2 == null)
                return null;
            if (source1 == null && source2 != null)
                list.AddRange(source2);
            else if (source1 != null && source2 == null)
                list.AddRange(source1);
            else
            {
                list.AddRange(source1);
                foreach (NameValuePair<T> pair in source2)
                {
                    // Names are matched with ==, and a match is updated in place, so the objects
                    // from source1 are changed. Example: source1 {a=1} and source2 {a=2, b=3} give
                    // [a=2, b=3], and source1[0].Value also becomes 2.
                    NameValuePair<T> existsItem = list.Where(d => d.Name == pair.Name).FirstOrDefault();
                    if (existsItem == null)
                        list.Add(pair);
                    else
                        existsItem.Value = pair.Value;
                } //foreach
            }
            return list.ToArray();
        }
    }
    //-------------------------------------
    public class NameValuePair : NameValuePair<string> { }
    //-------------------------------------
}
