/*
 * Changes the view options of one report table as an undoable command: the constructor keeps the
 * table index plus the options before and after the change, and DoExecute applies the "after"
 * options to that table. On its first run it attaches an inverse command that has the two option
 * sets swapped, so undo goes through the same code and restores the earlier options.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands
{
    #region ChangeViewOptionsCommand


    /// <summary>
    /// Command for changing the <see cref="ViewOptions"/>.
    /// </summary>
    internal class ChangeViewOptionsCommand : ReportViewCommand
    {
        private ViewOptions Previous
        {
            get;
            set;
        }

        private ViewOptions Modified
        {
            get;
            set;
        }

        private int TableIndex
        {
            get;
            set;
        }

        public ChangeViewOptionsCommand(string name, int tableIndex, ViewOptions previous, ViewOptions modified)
        {
            Name = name;
            TableIndex = tableIndex;

            // Name and TableIndex are set before these checks, but a throw here discards the whole
            // object, so the order does not matter.
            if (previous == null)
            {
                throw new ArgumentNullException("previous");
            }

            if (modified == null)
            {
                throw new ArgumentNullException("modified");
            }

            Previous = previous;
            Modified = modified;
        }

        protected override void DoExecute(ReportViewControl reportView)
        {
            if (reportView == null)
            {
                throw new ArgumentNullException("reportView");
            }
            
            ReportTables reportTables = reportView.ReportTables; 
            // The stored index is made current first, so the options go to the table this command
            // was built for and not to whichever table is current now.
            reportTables.CurrentTableIndex = TableIndex;
            if (reportTables.CurrentTable == null)
            {
                throw new InvalidOperationException("No report table is active");
            }

            // The inverse is attached only once, so executing the command again reuses the same
            // inverse.
            if (InverseCommand == null)
            {
                AttachInverseCommand(new ChangeViewOptionsCommand(Name, TableIndex, Modified, Previous));
            }

            // The options are set on the tables object and also written into the workbook, so both
            // places stay in step.
            reportTables.CurrentViewOptions = Modified;
            Modified.WriteValuesTo(reportTables.Workbook);
            reportView.Environment.VisualizationData.VisualizationModified = true;
        }
    }
    #endregion
}
