namespace Codepad
{
    /// <summary>
    /// One row of the monitor tree. Value stays "..." until the device has sent it.
    /// </summary>
    internal class Property
    {
        private string Name;

        public PropertyList Nodes { get; }
        public Property Parent { get; }
        public Property Next { get; set; }
        public PropertyKind Kind { get; }
        public int Index { get; }
        public int Level { get; }
        public bool Expanded { get; set; }
        public bool Visible { get; set; } = true;
        public bool Updated { get; set; }
        public string Value { get; set; } = "...";
        public ushort Flags { get; set; }

        public Property(Property parent, PropertyKind kind, string name, int index)
        {
            Parent = parent;
            Kind = kind;
            Name = name;
            Index = index;
            Level = parent != null ? parent.Level + 1 : 0;
            Nodes = new PropertyList(this);
        }

        public bool HasNodes
        {
            get { return Nodes.Count > 0; }
        }

        /// <summary>
        /// This value and up to nine that follow through Next, comma separated, as RegisterDialog
        /// takes them. The list ends at the first value not yet read, so an unread first value
        /// gives "...".
        /// </summary>
        public string Values
        {
            get
            {
                string values = Value;
                var next = Next;
                for (int i = 1; i < 10 && Value != "..." && next != null && next.Value != "..."; i++, next = next.Next)
                {
                    values += "," + next.Value;
                }
                return values;
            }
        }

        /// <summary>
        /// Groups show no value of their own.
        /// </summary>
        public override string ToString()
        {
            return Name + "=" + (HasNodes ? "" : Value);
        }
    }
}
