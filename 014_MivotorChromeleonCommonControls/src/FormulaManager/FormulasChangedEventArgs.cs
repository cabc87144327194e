/*
 * Carries formula change and deletion data in two forms. The check object raises its events with
 * the public EventArgs types. FormulaChangeCommandTarget re-wraps their sequences in the internal
 * StatusChangedEventArgs subclasses, each of which passes a fixed FormulaCommands status id to its
 * base constructor.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.CommonControls.FormulaManager
{
    public class FormulasChangedEventArgs : EventArgs
    {
        public IEnumerable<IFormulaInfo> ChangedFormulas { get; private set; }

        public FormulasChangedEventArgs(IEnumerable<IFormulaInfo> changedFormulas)
        {
            ChangedFormulas = changedFormulas;
        }
    }

    public class FormulasDeletedEventArgs : EventArgs
    {
        public IEnumerable<IFormulaLocation> DeletedFormulaLocations { get; private set; }

        public FormulasDeletedEventArgs(IEnumerable<IFormulaLocation> deletedFormulaLocations)
        {
            DeletedFormulaLocations = deletedFormulaLocations;
        }
    }

    internal class FormulasDeletedStatusChangedEventArgs : StatusChangedEventArgs
    {
        public IEnumerable<IFormulaLocation> DeletedFormulaLocations { get; private set; }

        /// <summary>
        /// Passing the FormulasDeleted id to the base keeps the status id and the payload type in
        /// step, so a listener that checks the id can cast to this class.
        /// </summary>
        public FormulasDeletedStatusChangedEventArgs(IEnumerable<IFormulaLocation> deletedFormulas)
            : base(FormulaCommands.StatusId_FormulasDeleted)
        {
            DeletedFormulaLocations = deletedFormulas;
        }
    }

    internal class FormulasStatusChangedEventArgs : StatusChangedEventArgs
    {
        public IEnumerable<IFormulaInfo> ChangedFormulas { get; private set; }

        public FormulasStatusChangedEventArgs(IEnumerable<IFormulaInfo> changedFormulas)
            : base(FormulaCommands.StatusId_FormulasChanged)
        {
            ChangedFormulas = changedFormulas;
        }
    }
}
