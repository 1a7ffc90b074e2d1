/*
 * Holds a Root node and a separate list of top-level nodes. SerializeTree ignores Root and writes
 * each entry of Leaves under a fixed "Menu Root" entry.
 */
using System.Collections.Generic;

namespace Mirorel.Enterprise.DataConvert
{
    /// <summary>
    /// 树格式
    /// </summary>
    /// <typeparam name="TreeNodeDataType"><see cref="TreeNode"/>类型</typeparam>
    public sealed class Tree<TreeNodeDataType>
        where TreeNodeDataType : class
    {
        /// <summary>
        /// 树干节点
        /// </summary>
        public TreeNode<TreeNodeDataType> Root
        {
            get { return _root; }
            set { _root = value; }
        }
        /// <summary>
        /// 树枝节点
        /// </summary>
        public List<TreeNode<TreeNodeDataType>> Leaves
        {
            // The list has only a getter, so callers fill it in place and it is never replaced.
            get { return _leaves; }
        }
        #region fields
        /// <summary>
        /// 树枝节点集合保存在该列表里
        /// </summary>
        private List<TreeNode<TreeNodeDataType>> _leaves = new List<TreeNode<TreeNodeDataType>>();
        /// <summary>
        /// Root starts as an empty node whose Node is null.
        /// </summary>
        private TreeNode<TreeNodeDataType> _root = new TreeNode<TreeNodeDataType>();
        #endregion

    }
}
