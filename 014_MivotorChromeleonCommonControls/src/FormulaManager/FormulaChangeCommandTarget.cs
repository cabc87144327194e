/*
 * Adapts an IFormulaCheckObject to the command-target interface. Commands and status queries named
 * by FormulaCommands strings are passed on to the current check object. Its selection, change and
 * delete events are relayed as StatusChanged notifications with matching status ids. Replacing the
 * object through the property detaches the handlers from the old one and raises a status change,
 * but handlers are attached to the new one only when HookEventHandler is called afterwards. With
 * no object set, Execute does nothing, MayExecute reports ShowDisabled and QueryStatus returns
 * null.
 */
using Mivotor.Common.LogicUtil.Commands;
using System;

namespace Mivotor.Chromeleon.CommonControls.FormulaManager
{
    internal class FormulaChangeCommandTarget : IChangeCommandTarget
    {
        public FormulaChangeCommandTarget()
        {
            // Subscribing an empty handler keeps StatusChanged non-null, so the relay methods and
            // the property setter can raise it without a null check.
            this.StatusChanged += (s, e) => { };
        }

        public IFormulaCheckObject FormulaCheckObject
        {
            get { return m_FormulaCheckObject; }
            // Handlers must be removed while the field still refers to the old object, so the
            // unhook comes before the assignment. The FormulaCheckObjectChanged status is raised
            // even when the new value is null or the same instance.
            set { UnhookEventHandler(); m_FormulaCheckObject = value; StatusChanged(this, new StatusChangedEventArgs(FormulaCommands.StatusId_FormulaCheckObjectChanged)); }
        }

        public void UnhookEventHandler()
        {
            if (m_FormulaCheckObject != null)
            {
                m_FormulaCheckObject.SelectionChanged -= OnFormulaCheckObject_SelectionChanged;
                m_FormulaCheckObject.FormulasChanged -= OnFormulaCheckObject_FormulasChanged;
                m_FormulaCheckObject.FormulasDeleted -= OnFormulaCheckObject_FormulasDeleted;
            }
        }

        public void HookEventHandler()
        {
            // Removing first means a second call, or a call after an earlier hook, does not attach
            // each handler twice and double every StatusChanged notification.
            UnhookEventHandler();
            if (m_FormulaCheckObject != null)
            {
                m_FormulaCheckObject.SelectionChanged += OnFormulaCheckObject_SelectionChanged;
                m_FormulaCheckObject.FormulasChanged += OnFormulaCheckObject_FormulasChanged;
                m_FormulaCheckObject.FormulasDeleted += OnFormulaCheckObject_FormulasDeleted;
            }
        }

        void OnFormulaCheckObject_SelectionChanged(object sender, EventArgs e)
        {
            StatusChanged(this, new StatusChangedEventArgs(FormulaCommands.StatusId_SelectionChanged));
        }

        void OnFormulaCheckObject_FormulasChanged(object sender, FormulasChangedEventArgs e)
        {
            // The changed sequence is wrapped in a FormulasChanged status, so listeners get the
            // affected formulas together with the id.
            StatusChanged(this, new FormulasStatusChangedEventArgs(e.ChangedFormulas));
        }

        void OnFormulaCheckObject_FormulasDeleted(object sender, FormulasDeletedEventArgs e)
        {
            StatusChanged(this, new FormulasDeletedStatusChangedEventArgs(e.DeletedFormulaLocations));
        }

        public void Execute(IChangeCommand command)
        {
            if (FormulaCheckObject == null)
                return;

            // Only the select command acts here. Repair commands go through
            // ExecuteUpdateFormulaCommand, which returns the repaired formula info, and any other
            // id is ignored.
            if (string.Equals(command.CommandId, FormulaCommands.CommandId_SelectFormula))
            {
                var formulaLocationCommand = command as ChangeCommand<IFormulaLocation>;

                FormulaCheckObject.SelectFormula(formulaLocationCommand.Value);
            }
        }

        public IFormulaInfo ExecuteUpdateFormulaCommand(IChangeCommand command)
        {
            if (string.Equals(command.CommandId, FormulaCommands.CommandId_RepairFormula))
            {
                var formulaRepairCommand = command as ChangeCommand<FormulaRepairValue>;

                if (formulaRepairCommand == null)
                    return null;

                // The command's FormulaRepairValue holds the new formula text for this location,
                // as built by FormulaCommands.CreateRepairFormulaCommand.
                return FormulaCheckObject.RepairFormula(formulaRepairCommand.Value.FormulaLocation, formulaRepairCommand.Value.Formula);
            }
            return null;
        }

        public MayExecuteResult MayExecute(IChangeCommand command)
        {
            if (FormulaCheckObject == null)
                return MayExecuteResult.ShowDisabled;

            if (string.Equals(command.CommandId, FormulaCommands.CommandId_SelectFormula))
            {
                return MayExecuteResult.OK;
            }

            if (string.Equals(command.CommandId, FormulaCommands.CommandId_RepairFormula))
            {
                return MayExecuteResult.OK;
            }

            // Unknown command ids yield Hide. A missing check object yields ShowDisabled for every
            // id, including the two handled above.
            return MayExecuteResult.Hide;
        }

        public object QueryStatus(string statusId, object parameter)
        {
            if (FormulaCheckObject == null)
            {
                return null;
            }

            // Each known query id maps to one member of the check object, returned as object for
            // the caller to cast. Unknown ids return null, just as a missing object does.
            if (string.Equals(statusId, FormulaCommands.QueryStatusId_IncorrectFormulas))
            {
                return FormulaCheckObject.GetIncorrectFormulas();
            }

            if (string.Equals(statusId, FormulaCommands.QueryStatusId_SelectedFormulas))
            {
                return FormulaCheckObject.GetSelectedFormulas();
            }

            if (string.Equals(statusId, FormulaCommands.QueryStatusId_CurrentReportContext))
            {
                return FormulaCheckObject.CurrentReportContext;
            }

            if (string.Equals(statusId, FormulaCommands.QueryStatusId_IsFormulaCustomizationAllowed))
            {
                return FormulaCheckObject.IsFormulaCustomizationAllowed;
            }

            return null;
        }

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        private IFormulaCheckObject m_FormulaCheckObject;
    }
}
