/*
 * Hosts a report view in the split container's first panel and a collapsible frame-filter box in
 * its second. Initialize binds a frame table, moves the FramesCountUpdated subscription from the
 * old table to the new one, and builds the filter box title from the table's frame counts and
 * query text. Later count updates from the bound table rebuild that title through the same helper.
 * Expanding or collapsing the filter box moves the splitter by the box's height change.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    /// <summary>
    /// The User interface control for a Report table view.
    /// </summary>
    internal partial class ReportTableView : UserControl
    {
        #region Fields

        /// <summary>
        /// Both readonly fields are set once in the constructor; the control is taken from the
        /// object's ReportView, so the two stay paired.
        /// </summary>
        private readonly ReportViewObject m_ReportViewObject;
        private readonly ReportViewControl m_ReportViewControl;

        /// <summary>
        /// Null until Initialize receives a table; while set, this control is subscribed to its
        /// FramesCountUpdated event.
        /// </summary>
        private FrameTable m_Table;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTableView"/> class.
        /// </summary>
        /// <param name="environment">The data presentation environment.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="environment"/> is null.</exception>
        public ReportTableView(IDataPresentationEnvironment environment)
        {
            if (null == environment)
            {
                throw new ArgumentNullException(@"environment");
            }

            // Must run before the lines below, because it creates the split container and category
            // box they use.
            InitializeComponent();

            m_ReportViewObject = new ReportViewObject(environment);
            m_ReportViewControl = m_ReportViewObject.ReportView;

            m_SplitContainer.Panel1.Controls.Add(m_ReportViewControl);
            m_ReportViewControl.Dock = DockStyle.Fill;

            m_CategoryBoxFrameFilter.Text = FrameTableResource.FrameFilterTitle;
            m_CategoryBoxFrameFilter.Collapsed = true;
        }

        #region Properties

        /// <summary>
        /// Gets the Report view container object.
        /// </summary>
        public ReportViewObject ReportViewObject
        {
            get { return m_ReportViewObject; }
        }

        #endregion

        public ReportViewControl ReportViewControl
        {
            get { return m_ReportViewControl; }
        }

        #region Public Methods

        /// <summary>
        /// Initializes this control with the specified frame table.
        /// </summary>
        /// <param name="table">The table.</param>
        public void Initialize(FrameTable table)
        {
            // Rebinding the same table, null included, returns early, so the handler is never
            // attached twice.
            if (m_Table == table)
            {
                return;
            }

            if (null != m_Table)
            {
                // Detaching first keeps updates from a replaced table from overwriting the new
                // table's title.
                m_Table.FramesCountUpdated -= OnFrameTableFramesCountUpdated;
            }

            m_Table = table;

            // The filter view is handed the table even when it is null.
            m_FrameTableFilterView.Initialize(table);

            // With no table these defaults reach UpdateFrameFilterTitle, whose zero check shows
            // the plain title.
            int framesCount = 0;
            int unfilteredFramesCount = 0;
            string queryText = string.Empty;
            if (null != m_Table)
            {
                m_Table.FramesCountUpdated += OnFrameTableFramesCountUpdated;
                framesCount = m_Table.FramesCount;
                unfilteredFramesCount = m_Table.UnfilteredFramesCount;
                queryText = m_Table.Properties.FrameQueryText;
            }

            UpdateFrameFilterTitle(framesCount, unfilteredFramesCount, queryText);
        }

        #endregion

        #region Event handlers

        private void OnCategoryBoxFrameSelectionHelpClicked(object sender, EventArgs e)
        {
            m_FrameTableFilterView.DisplayHelp();
        }

        // Arrange the categories to keep the table view visible.
        private void OnCategoryBoxFrameSelectionCollapsedChanged(object sender, EventArgs e)
        {
            // With an expanded height of 200 and a collapsed height of 30, the delta is 170:
            // collapsing moves the splitter down by 170 to give the report that space, and
            // expanding takes it back.
            int heightDelta = m_CategoryBoxFrameFilter.ExpandedHeight - m_CategoryBoxFrameFilter.CollapsedHeight;
            if (m_CategoryBoxFrameFilter.Collapsed)
            {
                m_SplitContainer.SplitterDistance += heightDelta;
            }
            else
            {
                m_SplitContainer.SplitterDistance -= heightDelta;
            }
        }

        private void OnFrameTableFramesCountUpdated(object sender, Mivotor.Common.Utilities.DataEventArgs<FramesCountUpdatedData> e)
        {
            // The event carries the same three values that Initialize reads directly from the
            // table.
            UpdateFrameFilterTitle(e.Data.FramesCount, e.Data.UnfilteredFramesCount, e.Data.QueryText);
        }

        private void UpdateFrameFilterTitle(int framesCount, int unfilteredFramesCount, string queryText)
        {
            // An unfiltered count of zero shows the bare title, whatever the query text is.
            if (0 == unfilteredFramesCount)
            {
                m_CategoryBoxFrameFilter.Text = FrameTableResource.FrameFilterTitle;
                return;
            }

            // Without a query only the total is shown, since filtered and unfiltered counts need
            // no comparison.
            if (string.IsNullOrEmpty(queryText))
            {
                m_CategoryBoxFrameFilter.Text = String.Format(CultureInfo.CurrentCulture, 
                    FrameTableResource.FrameFilterTitleTotalFrameNumber, 
                    FrameTableResource.FrameFilterTitle,
                    unfilteredFramesCount);
                return;
            }

            // With a query, for example 12 of 340 frames, the title shows both counts and the
            // query text.
            m_CategoryBoxFrameFilter.Text = String.Format(CultureInfo.CurrentCulture,
                FrameTableResource.FrameFilterTitleDetails,
                FrameTableResource.FrameFilterTitle,
                framesCount,
                unfilteredFramesCount,
                queryText);
        }

        #endregion
    }
}
