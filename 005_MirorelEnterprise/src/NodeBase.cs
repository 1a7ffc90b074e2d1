/*
 * Base tree node holding a value, a parent link and a child list that the constructor sets to
 * empty, so children can be added at once.
 */
using System.Collections.Generic;

namespace Mirorel.Enterprise
{
    public abstract class NodeBase<T> : INode<T>
    {
        public T Data { get; set; }
        public INode<T> Parent { get; set; }
        public List<INode<T>> Children { get; set; }

        protected NodeBase()
        {
            Children = new List<INode<T>>();
        }
    }
}
