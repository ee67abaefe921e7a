using System.Collections.Generic;
using System.Linq;

namespace TELVENIA.Device
{
    /// <summary>
    /// A node of a radio tree that TreeBuilder builds before Apply writes it to the components.
    /// </summary>
    public class TreeNode
    {
        private TreeNode _parent;
        private readonly List<TreeNode> _children = new List<TreeNode>();

        public TreeNode(Component component)
        {
            Component = component;
            Scores = new Dictionary<TreeNode, decimal>();
        }

        public Component Component { get; private set; }

        /// <summary>
        /// Setting the parent moves the node from the old parent's children to the new one's.
        /// </summary>
        public TreeNode Parent
        {
            get { return _parent; }
            set
            {
                if (_parent == value)
                    return;
                if (_parent != null)
                    _parent._children.Remove(this);
                _parent = value;
                if (_parent != null)
                    _parent._children.Add(this);
            }
        }

        public IEnumerable<TreeNode> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// The ordinary children; repeaters below a parent do not count against MaxChildren.
        /// </summary>
        public int NumChildren
        {
            get { return _children.Count(c => !c.Component.IsParent); }
        }

        /// <summary>
        /// 0 for a root.
        /// </summary>
        public int Level
        {
            get { return _parent == null ? 0 : _parent.Level + 1; }
        }

        /// <summary>
        /// The scores TreeBuilder gave the candidate parents of this node.
        /// </summary>
        public Dictionary<TreeNode, decimal> Scores { get; private set; }
    }
}
