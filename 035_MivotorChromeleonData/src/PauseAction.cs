using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data.Properties;
using System.Collections.Specialized;
using System.Collections.Generic;
using System;
	
namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// An <seealso cref="IRCAction">Invariant Recalculation Action</seealso>
    ///  for pausing the recalc and provides a dialog for confirmation of the pause.
    /// </summary>
    [CmDataContract()]
    public class PauseAction : IRCAction
    {
        /// <summary>
        /// <see cref="IRCAction.Name"/>
        /// </summary>
        public override Mivotor.Chromeleon.Common.DataTypes.StringValue Name
        {
            // A new value is built on each call. AddToHash writes it as the action's only content.
            get
            {
                return new Mivotor.Chromeleon.Common.DataTypes.StringValue(
                    new Mivotor.Chromeleon.Common.DataTypes.TypeString(
                        255,
                        ProcessingMethodResources.IRCActionName_Pause,
                        false, true, false));
            }
        }

        /// <summary>
        /// <see cref="IRCAction.ActionType"/>
        /// </summary>
        public override IRCActionType ActionType
        {
            get
            {
                return IRCActionType.Pause;
            }
        }

        /// <summary>
        /// <see cref="IRCAction.DisplayProperties"/>
        /// </summary>
        public override OrderedDictionary DisplayProperties
        {
            // A pause has no settings to show, so every call returns a new empty dictionary.
            get { return new OrderedDictionary(); }
        }

        public override object Clone()
        {
            // The class keeps no state, so a new instance is a full copy.
            return new PauseAction();
        }

        public override void AddToHash(Mivotor.Chromeleon.Common.IHashWriter writer)
        {
            // Only the name is hashed, so every pause action gives the same hash.
            writer.WriteObject(this.Name);
        }
    }
}
