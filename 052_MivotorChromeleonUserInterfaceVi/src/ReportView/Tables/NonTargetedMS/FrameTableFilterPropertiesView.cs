/*
 * Shows a titled frame filter editor and keeps it bound to the current frame table. A change of
 * command target, or a "CommandTargetListChanged" status, runs Initialize, which fetches the table
 * with GetTable and passes it to the inner filter view.
 */
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Common.InjectionQuery.Sieve;
using Mivotor.Chromeleon.UserInterface.DataTypeControls;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    /// <summary>
    /// Layout as frame filter query
    /// </summary>
    internal partial class FrameTableFilterPropertiesView : FrameTablePropertiesView
    {
        public FrameTableFilterPropertiesView()
        {
            InitializeComponent();
            m_LabelTitle.Text = FrameTableResource.FrameFilterTitle;
        }

        protected override void HandleCommandTargetChanged()
        {
            base.HandleCommandTargetChanged();
            Initialize();
        }

        protected override void OnCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
        {
            base.OnCommandTargetStatusChanged(sender, e);

            if (e.StatusId == "CommandTargetListChanged")
            {
                Initialize();
            }
        }

        private void Initialize()
        {
            var table = GetTable();

            // Passing the same table again does nothing; passing null disables the filter view
            // until a table arrives.
            m_FrameTableFilterView.Initialize(table);
        }
    }
}
