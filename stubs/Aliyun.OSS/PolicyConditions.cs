// Stand-in for Aliyun.OSS.PolicyConditions of the Aliyun OSS SDK: the conditions of a post policy,
// written as JSON by the OssClient stand-in's GeneratePostPolicy.
using System.Collections.Generic;
using System.Linq;

namespace Aliyun.OSS
{
    public class PolicyConditions
    {
        private readonly List<string> items = new List<string>();

        public void AddConditionItem(string name, long min, long max)
        {
            items.Add(string.Format("[\"{0}\",{1},{2}]", name, min, max));
        }

        internal string Jsonize()
        {
            return string.Join(",", items);
        }
    }
}
