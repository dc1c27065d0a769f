using System.Collections.Generic;

namespace Codepad
{
    /// <summary>
    /// The children of one node of the monitor tree; the top level has no parent.
    /// </summary>
    internal class PropertyList : List<Property>
    {
        private Property Parent;

        public PropertyList(Property parent)
        {
            Parent = parent;
        }

        public Property AddProperty(PropertyKind kind, string name, int index)
        {
            var property = new Property(Parent, kind, name, index);
            Add(property);
            return property;
        }

        /// <summary>
        /// Marks the nodes as not read, so the next request ticks read them again; deep takes
        /// in all their children as well.
        /// </summary>
        public void Invalidate(bool deep)
        {
            foreach (var property in this)
            {
                property.Updated = false;
                if (deep)
                {
                    property.Nodes.Invalidate(true);
                }
            }
        }
    }
}
