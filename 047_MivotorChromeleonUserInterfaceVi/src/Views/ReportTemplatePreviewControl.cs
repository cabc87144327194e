using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	/// <summary>
	/// This class represents the Control for report template preview
	/// </summary>
	public partial class ReportTemplatePreviewControl : UserControl
	{
		#region Private members

		/// <summary>
		/// The renderer's workbook feeds the sheet previewer, which the preview control displays.
		/// Dispose releases them in the reverse order: control, then previewer, then renderer.
		/// </summary>
		private FormulaOneSpreadsheet m_PreviewRenderer;
		private SheetPreviewer m_SheetPreviewer;
		private SheetPreviewControl m_PrintPreviewControl;
		private ProgressAnimator m_ProgressAnimator;

		#endregion

		#region Construction & Destruction

		public ReportTemplatePreviewControl()
		{
			InitializeComponent();

			m_PreviewRenderer = new FormulaOneSpreadsheet();
			m_SheetPreviewer = new SheetPreviewer(m_PreviewRenderer.Workbook);

			// Reading ProgressAnimator here creates the animator inside panelProgress, so this
			// must come after InitializeComponent has created that panel.
			m_PrintPreviewControl = new SheetPreviewControl(m_SheetPreviewer, ProgressAnimator);
			m_PrintPreviewControl.ShowTabs = true;

			Controls.Add(m_PrintPreviewControl);
			m_PrintPreviewControl.Dock = DockStyle.Fill;

			m_SheetPreviewer.StatusChanged += SheetPreviewerOnStatusChanged;
		}

		/// <summary>
		/// Releases the unmanaged and optionally the managed resources
		/// </summary>
		/// <param name="disposing">Indicates that the managed resources should be disposed in addition to unmanaged reources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			if (m_PrintPreviewControl != null)
			{
				m_PrintPreviewControl.Dispose();
				m_PrintPreviewControl = null;
			}

			if (m_SheetPreviewer != null)
			{
				m_SheetPreviewer.StatusChanged -= SheetPreviewerOnStatusChanged;
				((IDisposable)m_SheetPreviewer).Dispose();
				m_SheetPreviewer = null;
			}

			if (m_PreviewRenderer != null)
			{
				m_PreviewRenderer.Dispose();
				m_PreviewRenderer = null;
			}

			base.Dispose(disposing);
		}

		#endregion
	
		/// <summary>
		/// Gets the progress animator.
		/// </summary>
		/// <value>The progress animator.</value>
		private ProgressAnimator ProgressAnimator
		{
			get
			{
				if (m_ProgressAnimator == null)
				{
					//ProgressAnimator's constructor would add a control to panelProbress.Controls. 
					//We should construct ProgressAnimator when it is first used
					m_ProgressAnimator = new ProgressAnimator(panelProgress);
				}

				return m_ProgressAnimator;
			}
		}

		/// <summary>
		/// Gets or sets the label text "No report template found"
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LabelNoReportTemplateFound
		{
			get
			{
				return this.labelNoReportTemplateFound.Text;
			}

			set
			{
				this.labelNoReportTemplateFound.Text = value;
			}
		}

		/// <summary>
		/// Gets the report template definition.
		/// </summary>
		/// <value>The report template.</value>
		public IReportDefinition ReportTemplate { get; private set; }

		#region Public methods

		/// <summary>
		/// Previews the specified report template.
		/// </summary>
		/// <param name="reportTemplate">The report template.</param>
		public virtual void Preview(IReportDefinition reportTemplate)
		{
			// A null template hides the preview and shows the "no report template found" label.
			// ReportTemplate is updated only after the previewer has been given the new template.
			ProgressAnimator.StartProgress(String.Empty);

			m_PrintPreviewControl.Visible = reportTemplate != null;
			this.labelNoReportTemplateFound.Visible = !m_PrintPreviewControl.Visible;

			m_SheetPreviewer.Preview(reportTemplate);

			ReportTemplate = reportTemplate;

			ProgressAnimator.StopProgress();
		}
		#endregion

		#region Event Handling

		/// <summary>
		/// Occurs when [current sheet changed].
		/// </summary>
		public event EventHandler CurrentSheetChanged;

		#endregion

		#region Event handling implementation

		private void SheetPreviewerOnStatusChanged(object sender, StatusChangedEventArgs e)
		{
			// Only the "SheetChanged" status is forwarded, with the previewer as sender.
			if (CurrentSheetChanged != null
				&& e.StatusId.Equals("SheetChanged"))
			{
				CurrentSheetChanged(sender, new EventArgs());
			}
		}

		#endregion
	}
}
