using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;

using Mivotor.Common.Serialization;
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    [CmDataContract]
    internal class SheetSetup : Setup, ISheetSetup
    {
        readonly ISheetDescription m_SheetDescription;

        public SheetSetup(ISheetDescription sheetDescription, ExecutionMode mode)
            : base(sheetDescription.Name, mode)
        {
            m_SheetDescription = sheetDescription;
        }

        public ISheetDescription SheetDescription
        {
            get { return m_SheetDescription; }
        }

        #region ISetup

        /// <summary>
        /// The name always comes from the sheet description, not from the value passed to the base
        /// constructor, so a renamed sheet stays in step.
        /// </summary>
        public override string Name
        {
            get { return this.SheetDescription.Name; }
        }

        public override ExecutionMode Mode
        {
            get { return base.Mode; }
            // Switching to CurrentInjection marks the sheet active only if its report has it
            // selected. Other modes leave IsActiveForCurrentInjection as it was.
            internal set
            {
                // The sheet a format's parameters make up for themselves (GAML, CMBX) belongs to no
                // report: it has no selection to take and keeps its flag.
                if (value == ExecutionMode.CurrentInjection && this.SheetDescription.Parent != null)
                {
                    if (this.SheetDescription.Parent.SelectedSheets.Contains(this.SheetDescription))
                        this.IsActiveForCurrentInjection = true;
                    else
                        this.IsActiveForCurrentInjection = false;
                }
                base.Mode = value;
            }
        }
        #endregion
    }
}
