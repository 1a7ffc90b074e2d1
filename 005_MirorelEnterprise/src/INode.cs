/*
 * Generic tree node contract that links each node's data to its parent and child nodes.
 */
using System.Collections.Generic;

namespace Mirorel.Enterprise
{
    /// <summary>
    /// 树节点
    /// </summary>
    public interface INode<T>
    {
        T Data { get; set; }
        INode<T> Parent { get; set; }
        List<INode<T>> Children { get; set; }
    }
}
