/*
 * Tree node for parsed Gradle script text. Each node holds a name, a parent link and ordered
 * children, and appending a child also sets that child's parent to the node it was appended to.
 */
using System.Collections.Generic;

namespace Peldera.SourceResolver.Gradle.Fallback.Models
{
    public sealed class GradleNode
    {
        private GradleNode _parent;
        private List<GradleNode> _children;

        public GradleNode(string name, GradleNode parent = null)
        {
            Name = name;
            _parent = parent;
            _children = new List<GradleNode>();
        }

        public string Name { get; }

        public void AppendChildNode(GradleNode node)
        {
            if (_children == null)
            {
                _children = new List<GradleNode>();
            }
            _children.Add(node);
            // Re-parents the child even if it was built with a different parent.
            node._parent = this;
        }

        public GradleNode GetParent()
        {
            return _parent;
        }

        /// <summary>
        /// Read-only view over the live list, so later appends show through it.
        /// </summary>
        public IReadOnlyCollection<GradleNode> Children => _children.AsReadOnly();
    }
}
