using System.ComponentModel;

using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// the way injections are repeated.
    /// </summary>
    [TypeConverter( typeof( EnumDescriptionConverter ) )]
    public enum IRCReinjectionType
    {
        /// <summary>
        /// Display text comes from the Enums resources through EnumDescriptionConverter. Values are
        /// implicit, 0 to 4, so inserting or reordering members changes them.
        /// </summary>
        [ResourceDescription( "RepeatCurrentInjection", typeof( Enums ) )]
        RepeatCurrentInjection,
        [ResourceDescription( "RepeatCompletedInjections", typeof( Enums ) )]
        RepeatCompletedInjections,
        [ResourceDescription( "RepeatFromMostRecentBlock", typeof( Enums ) )]
        RepeatFromMostRecentBlock,
        [ResourceDescription( "RepeatFromMostRecentInjection", typeof( Enums ) )]
        RepeatFromMostRecentInjection,
        /// <summary>
        /// UnknownEnumValue is the only member without a ResourceDescription.
        /// </summary>
        UnknownEnumValue,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        AddToList = 5,
        ExtendRun = 6,
        AddAndExtended = 7
    }
}
