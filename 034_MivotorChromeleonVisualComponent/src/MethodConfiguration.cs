/*
 * Lets the user pick an instrument method, processing method, report definition and data
 * presentation layout in one wizard page, and writes each choice into a shared run context. The
 * context arrives through Initialize, which also hides the rows for kinds the sequence definition
 * already supplies. Each browse button opens an object picker filtered to one item type. All four
 * buttons share one context menu, whose Clear entry resets whichever selection belongs to the
 * button that opened it. The two wizard buttons create new methods instead of picking existing
 * ones.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.InstrumentMethodEditor;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.CommonControls.ProcessingMethodControls.ProcessingMethodCreationWizard;
using Mivotor.Common.Controls;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
	/// <summary>
	/// This is the GUI control for the method configuration page of the "Create Sequence Using Method" wizard.
	/// The wizard lets user select the Instrument Method, Processing Method, 
	/// Report Definition and Data Presentation Layout for the Sequence.
	/// It also gives user the option to run the sequence immediately after the creation and
	/// to open the Chromeleon built-in Instrument Method and Processing Method Wizard if needed.	
	/// </summary>
	public partial class MethodConfiguration : WizardControlBase, IProcedureWizardControl
	{
		#region Members

		private const string NewInstrumentMethodName = "NewInstrumentMethod";

		/// <summary>
		/// Set only in Initialize. All handlers except the run-sequence checkbox use it without a
		/// null check, so Initialize must run before the user can interact with the page.
		/// </summary>
		private IProcedureRunContext m_Context;
		/// <summary>
		/// Parent folder of the last item picked, shared by all four browse kinds, so the picker
		/// reopens where the previous pick was made, whatever its type.
		/// </summary>
		private Uri m_LastBrowseForMethodUri;

		#endregion Members

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public MethodConfiguration()
		{
			// Wires up every event handler while m_Context is still null; this is why
			// OnRunSequenceAfterCreationCheckedChanged guards against null.
			InitializeComponent();
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Overrides <see cref="WizardControlBase.Title"/> for being displayed in wizard navigation pane
		/// in the upper left corner of the wizard.
		/// </summary>
		public override string Title
		{
			get
			{
				return Properties.Resources.MethodConfigurationTitle;
			}
		}

		/// <summary>
		/// Overrides <see cref="WizardControlBase.Description"/> for being displayed in wizard navigation
		/// pane in the upper left corner of the wizard.
		/// </summary>
		public override string Description
		{
			get
			{
				return Properties.Resources.MethodConfigurationDescription;
			}
		}

		#endregion Properties

		#region Private Methods

		/// <summary>
		/// Private method which helps to browse either a processing, instrument method, report definition
		/// or display layout method.
		/// </summary>
		/// <typeparam name="T">It is type of Chromeleon data item.</typeparam>
		/// <returns>Method of type Chromeleon data item.</returns>
		private T BrowseForMethod<T>()
			where T : class, IDataItem
		{
			// Stays null when the dialog is cancelled; every caller checks for null and then
			// leaves the current selection unchanged.
			T method = null;

			ObjectPickerDialog dialog = new ObjectPickerDialog();
			// Until a first successful pick, the picker opens at its own default location.
			if (m_LastBrowseForMethodUri != null)
				dialog.InitialUrl = m_LastBrowseForMethodUri;

			dialog.Title = Chromeleon.VisualComponents.Procedures.Properties.Resources.PickerSelectMethodTitle;
			dialog.PickButtonText = Chromeleon.VisualComponents.Procedures.Properties.Resources.PickerSelectPickButtonText;

			// Maps the requested interface to its item type so the picker shows only items of that
			// kind.
			Data.Common.ItemTypeId itemTypeId = Data.Common.ItemTypeCollection.KnownTypes[typeof(T)].ItemTypeId;
			dialog.AddFilter(itemTypeId);
			dialog.DefaultView = ObjectPickerView.BigIcon;

			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				// Only the first selected URL is used. The cast with as yields null if the cached
				// item is not a T, and callers treat that the same as a cancel.
				Uri url = dialog.SelectedUrls[0];
				method = ItemCache.GetItem(url) as T; ;
				m_LastBrowseForMethodUri = dialog.SelectedParentUrl;
			}

			return method;
		}

		/// <summary>
		/// Method to hide or reorganize components in reponse to the changes of selected sequence.
		/// </summary>
		private void SetDynamicLayout()
		{
			// Sums the height plus the top and bottom margins of each row that stays visible. For
			// example, two kept panels 60 pixels high with 3 pixel margins give 132. The sum
			// becomes the minimum scroll height, so scrollbars appear when the page is shorter
			// than its content.
			int height = 0;

			this.SuspendLayout();

			// The row is looked up again just before each removal because removing a row can shift
			// later rows. An index below zero means the panel is no longer in the table, so a
			// repeated call skips rows already removed.
			int index = m_LayoutPanel.GetRow(m_InstrumentMethodPanel);
			if (index >= 0)
			{
				// A row is removed when the sequence definition already has items of that kind;
				// otherwise its height counts toward the scroll size.
				if (m_Context.Procedure.SequenceDefinition.AssociatedInstrumentMethods.Count > 0)
					m_LayoutPanel.RemoveRow(index);
				else
					height += m_InstrumentMethodPanel.Height + m_InstrumentMethodPanel.Margin.Top + m_InstrumentMethodPanel.Margin.Bottom;
			}

			index = m_LayoutPanel.GetRow(m_ProcessingMethodPanel);
			if (index >= 0)
			{
				if (m_Context.Procedure.SequenceDefinition.AssociatedProcessingMethods.Count > 0)
					m_LayoutPanel.RemoveRow(index);
				else
					height += m_ProcessingMethodPanel.Height + m_ProcessingMethodPanel.Margin.Top + m_ProcessingMethodPanel.Margin.Bottom;
			}

			index = m_LayoutPanel.GetRow(m_ReportTemplatePanel);
			if (index >= 0)
			{
				if (m_Context.Procedure.SequenceDefinition.AssociatedReportDefinitions.Count > 0)
					m_LayoutPanel.RemoveRow(index);
				else
					height += m_ReportTemplatePanel.Height + m_ReportTemplatePanel.Margin.Top + m_ReportTemplatePanel.Margin.Bottom;
			}

			index = m_LayoutPanel.GetRow(m_ViewSettingsPanel);
			if (index >= 0)
			{
				if (m_Context.Procedure.SequenceDefinition.AssociatedDataPresentationLayouts.Count > 0)
					m_LayoutPanel.RemoveRow(index);
				else
					height += m_ViewSettingsPanel.Height + m_ViewSettingsPanel.Margin.Top + m_ViewSettingsPanel.Margin.Bottom;
			}

			// The run option stays only on the last wizard page, where NextPage is null. Without a
			// WizardPage the row is left in place but not counted in the height.
			if (this.WizardPage != null)
			{
				index = m_LayoutPanel.GetRow(m_RunPanel);

				if (index >= 0)
				{
					if (this.WizardPage.NextPage != null)
						m_LayoutPanel.RemoveRow(index);
					else
						height += m_RunPanel.Height + m_RunPanel.Margin.Top + m_RunPanel.Margin.Bottom;
				}
			}

			// Only the height is recomputed; the existing minimum width is kept.
			AutoScrollMinSize = new Size(AutoScrollMinSize.Width, height);
			this.ResumeLayout(true);
		}

		/// <summary>
		/// Method to initialize the tooltip for a control.
		/// </summary>
		/// <param name="ctrl">The control of which to initialize the tooltip.</param>
		/// <param name="text">The tooltip text.</param>
		private void SetToolTip(Control ctrl, string text)
		{
			// Callers pass an empty string to blank the tooltip after a selection is cleared or
			// replaced.
			ToolTipInfo info = new ToolTipInfo();
			info.Body.Text = text;
			m_ToolTip.SetToolTip(ctrl, info);
		}

		/// <summary>
		/// Save all the ISpectraLibrary objects associated with the processing method with its context.
		/// </summary>
		/// <param name="procMethod">The processing method which associated with ISpectraLibrary.</param>
		private void ApplySpectralLibraryReferences(IProcessingMethod procMethod)
		{
			try
			{
				if (procMethod != null)
				{
					// Only relative library references are resolved; absolute ones are skipped.
					// Each remaining reference is matched by its file name without extension, so
					// "sub/MyLib.lib" looks for a library named "MyLib" in the method's parent
					// folder, with a case-sensitive comparison.
					var userSpectraLibraries = procMethod.SpectraLibraryScreening.LibraryReferences.Where(item => !item.Url.IsAbsoluteUri);
					foreach (var item in userSpectraLibraries)
					{
						// A method with no parent contributes no libraries.
						if (procMethod.Parent != null)
						{
							var procMethodHomeDirectory = procMethod.Parent.Children.SpectraLibraries;
							var spectraLib = procMethodHomeDirectory.FirstOrDefault(lib => lib.Name.Equals(Path.GetFileNameWithoutExtension(item.Url.ToString())));
							if (spectraLib != null)
								m_Context.SpectralLibraries.Add(spectraLib);
						}
					}
				}
			}
			catch (Exception ex)
			{
				//ignore and continue
				m_Context.Log.Error("Failed to add the spectral libraries associated with the corresponding processing method", ex);
			}
		}

		#endregion Private Methods

		#region Event Handlers

		private void OnContextMenuStripOpening(object sender, CancelEventArgs e)
		{
			ContextMenuStripEx contextMenuStrip = sender as ContextMenuStripEx;
			if (contextMenuStrip != null)
			{
				// Clear starts enabled and is disabled only when the text box paired with the
				// button that opened the menu is empty.
				m_ClearToolStripMenuItem.Enabled = true;

				if (contextMenuStrip.SourceControl == m_BrowseInstrumentMethod)
				{
					if (string.IsNullOrEmpty(m_InstrumentMethods.Text))
					{
						m_ClearToolStripMenuItem.Enabled = false;
						return;
					}
				}
				else if (contextMenuStrip.SourceControl == m_BrowseProcessingMethod)
				{
					if (string.IsNullOrEmpty(m_ProcessingMethods.Text))
					{
						m_ClearToolStripMenuItem.Enabled = false;
						return;
					}
				}
				else if (contextMenuStrip.SourceControl == m_BrowseReportDefinition)
				{
					if (string.IsNullOrEmpty(m_ReportDefinitions.Text))
					{
						m_ClearToolStripMenuItem.Enabled = false;
						return;
					}
				}
				else if (contextMenuStrip.SourceControl == m_BrowseDataPresentationLayout)
				{
					if (string.IsNullOrEmpty(m_DataPresentationLayouts.Text))
					{
						m_ClearToolStripMenuItem.Enabled = false;
						return;
					}
				}
			}
		}

		private void OnToolStripMenuItemClearClick(object sender, EventArgs e)
		{
			ToolStripMenuItem item = sender as ToolStripMenuItem;

			if (item != null)
			{
				// The item's parent is the shared menu, whose SourceControl identifies which of
				// the four buttons the Clear applies to.
				ContextMenuStripEx contextMenuStrip = item.GetCurrentParent() as ContextMenuStripEx;
				if (contextMenuStrip != null)
				{
					if (contextMenuStrip.SourceControl == m_BrowseInstrumentMethod)
					{
						this.SetToolTip(m_InstrumentMethods, string.Empty);
						m_InstrumentMethods.Text = string.Empty;
						m_Context.InstrumentMethod = null;
						return;
					}
					else if (contextMenuStrip.SourceControl == m_BrowseProcessingMethod)
					{
						this.SetToolTip(m_ProcessingMethods, string.Empty);
						m_ProcessingMethods.Text = string.Empty;
						m_Context.ProcessingMethod = null;
						// Libraries collected from the cleared processing method are dropped with
						// it.
						m_Context.SpectralLibraries.Clear();
						return;
					}
					else if (contextMenuStrip.SourceControl == m_BrowseReportDefinition)
					{
						this.SetToolTip(m_ReportDefinitions, string.Empty);
						m_ReportDefinitions.Text = string.Empty;
						m_Context.ReportDefinition = null;
						// The link checkbox is disabled because there is nothing to link, but its
						// Checked state and the matching context flag stay as they were.
						m_PreferredReportLinkCtrl.Enabled = false;
						return;
					}
					else if (contextMenuStrip.SourceControl == m_BrowseDataPresentationLayout)
					{
						this.SetToolTip(m_DataPresentationLayouts, string.Empty);
						m_DataPresentationLayouts.Text = string.Empty;
						m_Context.DataPresentationLayout = null;
						m_PreferredPresentationLayoutLinkCtrl.Enabled = false;
						return;
					}
				}
			}
		}

		private void OnRunInstrumentMethodWizardClick(object sender, EventArgs e)
		{
			InstrumentMethodWizardForm dialog = new InstrumentMethodWizardForm();
			dialog.WizardControl.Options.FinishOptions = InstrumentMethodWizardFinishOptions.None;
			if (dialog.ShowWizard(this, m_Context.SelectedInstrument) == DialogResult.OK)
			{
				// The new method's name is shown; the tooltip is not updated here.
				m_Context.InstrumentMethod = dialog.WizardControl.DataItem;
				m_InstrumentMethods.Text = m_Context.InstrumentMethod.Name;
			}
		}

		private void OnRunProcessingMethodWizardClick(object sender, EventArgs e)
		{
			ProcessingMethodCreationWizardForm dialog = new ProcessingMethodCreationWizardForm(null);
			if (dialog.ShowDialog(this) != DialogResult.OK)
				return;

			// Drops libraries from any previous method. None are collected for a method made by
			// this wizard.
			m_Context.SpectralLibraries.Clear();
			m_Context.ProcessingMethod = dialog.Context.CreateProcessingMethod();
			m_ProcessingMethods.Text = dialog.Context.SelectedName.Trim();
			// The newly created method has no URL to show, so the tooltip is blanked.
			this.SetToolTip(m_ProcessingMethods, string.Empty);
		}

		private void OnBrowseInstrumentMethodClick(object sender, EventArgs e)
		{
			IInstrumentMethod method = BrowseForMethod<IInstrumentMethod>();

			if (method != null)
			{
				m_Context.InstrumentMethod = method;
				m_InstrumentMethods.Text = method.Name;
				// Shows the full URL with escapes decoded, so "%20" appears as a space.
				this.SetToolTip(m_InstrumentMethods, Uri.UnescapeDataString(method.Url.ToString()));
			}
		}

		private void OnBrowseProcessingMethodClick(object sender, EventArgs e)
		{
			IProcessingMethod method = BrowseForMethod<IProcessingMethod>();

			if (method != null)
			{
				// Clears, then collects the libraries before storing the method, so the context
				// holds only the new method's libraries. A failure inside collection is logged and
				// does not block the selection.
				m_Context.SpectralLibraries.Clear();
				ApplySpectralLibraryReferences(method);
				m_Context.ProcessingMethod = method;
				m_ProcessingMethods.Text = method.Name;
				this.SetToolTip(m_ProcessingMethods, Uri.UnescapeDataString(method.Url.ToString()));
			}
		}

		private void OnBrowseDataPresentationLayoutClick(object sender, EventArgs e)
		{
			IDataPresentationLayout layout = BrowseForMethod<IDataPresentationLayout>();

			if (layout != null)
			{
				m_Context.DataPresentationLayout = layout;
				m_DataPresentationLayouts.Text = layout.Name;
				this.SetToolTip(m_DataPresentationLayouts, Uri.UnescapeDataString(layout.Url.ToString()));
				// The link checkbox is enabled only once a layout has been chosen.
				m_PreferredPresentationLayoutLinkCtrl.Enabled = true;
			}
		}

		private void OnBrowseReportDefinitionClick(object sender, EventArgs e)
		{
			IReportDefinition reportDefinition = BrowseForMethod<IReportDefinition>();

			if (reportDefinition != null)
			{
				m_Context.ReportDefinition = reportDefinition;
				m_ReportDefinitions.Text = reportDefinition.Name;
				this.SetToolTip(m_ReportDefinitions, Uri.UnescapeDataString(reportDefinition.Url.ToString()));
				// The link checkbox is enabled only once a report definition has been chosen.
				m_PreferredReportLinkCtrl.Enabled = true;
			}
		}

		/// <summary>
		/// Event handler for the Data Presentation CheckBox that is Checked changed.
		/// </summary>
		/// <param name="sender">Data Presentation CheckBox</param>
		/// <param name="e">Event arguments.</param>
		private void OnLinkDataPresentationCheckedChanged(object sender, EventArgs e)
		{
			// Mirrors the checkbox into the context; it also fires when Initialize sets Checked,
			// writing back the same value.
			m_Context.SaveLinkToDataPresentationLayout = m_PreferredPresentationLayoutLinkCtrl.Checked;
		}

		/// <summary>
		/// Event handler for the Report Definition CheckBox that is Checked changed.
		/// </summary>
		/// <param name="sender">Report Definition CheckBox</param>
		/// <param name="e">Event arguments.</param>
		private void OnLinkReportTemplateCheckedChanged(object sender, EventArgs e)
		{
			m_Context.SaveLinkToReportDefinition = m_PreferredReportLinkCtrl.Checked;
		}

		/// <summary>
		/// Event handler for the RunSequenceAfterCreaton CheckBox that is Checked changed.
		/// Set RunSequenceAfterCreation property to true if the CheckBox is checked, false otherwise.
		/// </summary>
		/// <param name="sender">RunSequenceAfterCreaton CheckBox</param>
		/// <param name="e">Event arguments.</param>
		private void OnRunSequenceAfterCreationCheckedChanged(object sender, EventArgs e)
		{
			// Guards against CheckedChanged firing before Initialize has supplied a context.
			if (m_Context != null)
				m_Context.RunSequenceAfterCreation = m_RunSequenceAfterCreation.Checked;
		}

		#endregion

		#region IProcedureWizardControl Members

		void IProcedureWizardControl.Initialize(IProcedureRunContext context)
		{
			// Must be assigned first: SetDynamicLayout reads the context, and setting Checked
			// below raises handlers that write to it.
			m_Context = context;

			SetDynamicLayout();

			// The checkboxes start from the context's stored link flags, so reopening the page
			// shows the earlier choices.
			m_PreferredPresentationLayoutLinkCtrl.Checked = context.SaveLinkToDataPresentationLayout;
			m_PreferredReportLinkCtrl.Checked = context.SaveLinkToReportDefinition;
		}

		HelpTopicId IProcedureWizardControl.HelpId
		{
			get
			{
				return HelpTopicId.ProcedurePath_CreateSequence_MethodConfiguration_VC;
			}
		}

		#endregion
	}
}
