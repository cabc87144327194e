// Written from the callers in 038.
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager
{
    /// <summary>One type definition a column's field offers: its name and the type.</summary>
    public class TypeInformation
    {
        public TypeInformation(string name, IType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }

        public IType Type { get; private set; }
    }
}
