/*
 * Holds one node's data and its child nodes. The serializers skip a node whose Node is null,
 * together with its whole subtree.
 */
using System.Collections.Generic;

namespace Mirorel.Enterprise.DataConvert
{
    /// <summary>
    /// 树结构节点
    /// </summary>
    /// <typeparam name="TreeNodeDataType">存储节点数据的类型</typeparam>
    public sealed class TreeNode<TreeNodeDataType>
        where TreeNodeDataType : class
    {
        /// <summary>
        /// 节点数据
        /// </summary>
        public TreeNodeDataType Node { get; set; }
        /// <summary>
        /// 子节点
        /// </summary>
        public List<TreeNode<TreeNodeDataType>> SubNodes
        {
            get { return _subNodes; }
        }
        #region fields
        /// <summary>
        /// Created with each node and exposed by a getter only, so SubNodes is never null.
        /// </summary>
        private List<TreeNode<TreeNodeDataType>> _subNodes = new List<TreeNode<TreeNodeDataType>>();
        #endregion

    }
}
