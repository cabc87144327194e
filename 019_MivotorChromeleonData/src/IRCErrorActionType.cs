using System.ComponentModel;

using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// the action to take when an error occurs.
    /// </summary>
    [TypeConverter( typeof( EnumDescriptionConverter ) )]
    public enum IRCErrorActionType
    {
        /// <summary>
        /// Display text comes from the Enums resources through EnumDescriptionConverter. Values are
        /// implicit, 0 to 5, so inserting or reordering members changes them.
        /// </summary>
        [ResourceDescription( "ContinueToNextAction", typeof( Enums ) )]
        ContinueToNextAction,
        [ResourceDescription( "ContinueToNextTestCase", typeof( Enums ) )]
        ContinueToNextTestCase,
        [ResourceDescription( "ContinueToNextInjection", typeof( Enums ) )]
        ContinueToNextInjection,
        [ResourceDescription( "AbortQueue", typeof( Enums ) )]
        AbortQueue,
        [ResourceDescription( "PauseQueue", typeof( Enums ) )]
        PauseQueue,
        /// <summary>
        /// UnknownEnumValue is the only member without a ResourceDescription.
        /// </summary>
        UnknownEnumValue,

        // Names the processing method objects use; where an existing value means the same, the name stands for it.
        Pause = PauseQueue,
        NoError = 6
    }
}
