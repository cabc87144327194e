// The texts a value of a type can be chosen from (IUserInterfaceHelper.GetChoiceList of 035's types, the numeric
// types' TypeNumericUserInterfaceHelper). Moved here from 035 (its "Added" value editing interfaces): the callers
// in 034 and 039 name it with Mivotor.Chromeleon.Common.DataTypes alone.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivotor.Chromeleon.Common.DataTypes
{
    /// <summary>The texts a value can be chosen from.</summary>
    public interface IChoiceCollection : IList<string>
    {
    }

    public class ChoiceCollection : Collection<string>, IChoiceCollection
    {
    }
}
