using System;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands
{
    /// <summary>
    /// An undoable command that acts on the report view itself (its tables, their formats and view
    /// options) rather than on one table. The report view executes it and puts it on the undo stack;
    /// undoing it executes its inverse, which the command attaches on its first execution.
    /// </summary>
    internal abstract class ReportViewCommand : IInverseChangeCommand
    {
        public const string ReportViewCommandId = "ReportViewCommand";

        /// <summary>The name the undo and redo lists show.</summary>
        public string Name { get; protected set; }

        /// <summary>The command that undoes this one; null until attached.</summary>
        public ReportViewCommand InverseCommand { get; private set; }

        protected abstract void DoExecute(ReportViewControl reportView);

        public void Execute(ReportViewControl reportView)
        {
            DoExecute(reportView);
        }

        /// <summary>Whether the command may run on the report view now.</summary>
        public virtual bool MayExecute(ReportViewControl reportView)
        {
            return reportView != null;
        }

        /// <summary>Attaches the command that undoes this one; it gets this one as its own inverse when it has none.</summary>
        protected void AttachInverseCommand(ReportViewCommand inverse)
        {
            if (inverse == null)
            {
                throw new ArgumentNullException("inverse");
            }
            InverseCommand = inverse;
            if (inverse.InverseCommand == null)
            {
                inverse.InverseCommand = this;
            }
        }

        #region IChangeCommand Members

        public string CommandId
        {
            get { return ReportViewCommandId; }
        }

        public string UndoCommandId
        {
            get { return ReportViewCommandId; }
        }

        public string Description
        {
            get { return Name; }
        }

        public string UndoDescription
        {
            get { return InverseCommand != null ? InverseCommand.Name : Name; }
        }

        public IChangeCommand CreateInverse()
        {
            if (InverseCommand == null)
            {
                throw new InvalidOperationException("The inverse command has not been built by executing the command (" + Name + ").");
            }
            return InverseCommand;
        }

        #endregion
    }
}
