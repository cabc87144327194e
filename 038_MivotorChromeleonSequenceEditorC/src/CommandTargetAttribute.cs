/*
 * Marks a command builder method with the SequenceEditorCommands.CommandId it builds; the
 * constructor sets the id, which stays publicly settable.
 */
using System;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    internal class CommandTargetAttribute : Attribute
    {
        #region Public Properties and Indexers

        public SequenceEditorCommands.CommandId CommandId { get; set; }

        #endregion

        #region  Constructors and Destructors

        public CommandTargetAttribute(SequenceEditorCommands.CommandId commandId)
        {
            CommandId = commandId;
        }

        #endregion
    }
}
