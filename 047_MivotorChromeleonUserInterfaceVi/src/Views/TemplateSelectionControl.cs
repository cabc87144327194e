using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil;
using IReportDefinition = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;
using IChromeleonReportDefinition = Mivotor.Chromeleon.Data.IReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	/// <summary>
	///     User control to pick template files
	/// </summary>
	public partial class TemplateSelectionControl : UserControl
	{
		#region Private Members

		/// <summary>
		///     Currently selected report template for preview.
		/// </summary>
		private IReportDefinition m_SelectedReportTemplate;

		/// <summary>
		///     the object picker control
		/// </summary>
		private ObjectPickerControl m_ObjectPickerControl;

		/// <summary>
		/// Shown instead of the object picker when a category lists template files as thumbnails.
		/// Only one of the two pickers is visible at a time.
		/// </summary>
		private TemplateFilePickerControl m_FilePickerControl;

		#endregion

		#region Construction & Destruction

		/// <summary>
		/// Both pickers fill the same area. The object picker starts visible and the file picker
		/// hidden, and picks from either one go through SelectReportTemplate.
		/// </summary>
		public TemplateSelectionControl()
		{
			InitializeComponent();

			m_ObjectPickerControl = new ObjectPickerControl();
			m_ObjectPickerControl.AddFilter(ItemTypeId.ReportDefinition);
			m_ObjectPickerControl.ShowDetails = false;
			m_ObjectPickerControl.ObjectNameEditable = false;
			m_ObjectPickerControl.MultiSelect = false;

			Controls.Add(m_ObjectPickerControl);
			m_ObjectPickerControl.Visible = true;
			m_ObjectPickerControl.Dock = DockStyle.Fill;
			// Brought to front so that, being docked last, it fills only the space left by the
			// category panel rather than lying under it.
			m_ObjectPickerControl.BringToFront();
			m_ObjectPickerControl.Picked += ObjectPickerControlOnPicked;
			// A plain selection change is handled like a pick, so single-clicking an item previews
			// it.
			m_ObjectPickerControl.SelectionChanged += ObjectPickerControlOnPicked;
			// Moving into another folder or workflow previews that container's first template.
			m_ObjectPickerControl.SelectedParentItemChanged += ObjectPickerControlOnSelectedParentItemChanged;

			// create the file picker
			m_FilePickerControl = new TemplateFilePickerControl();

			Controls.Add(m_FilePickerControl);
			m_FilePickerControl.Visible = false;
			m_FilePickerControl.Dock = DockStyle.Fill;
			m_FilePickerControl.BringToFront();
			m_FilePickerControl.ReportTemplatePicked += OnReportTemplatePicked;
			m_FilePickerControl.ReportTemplateDoublePicked += OnReportTemplateDoublePicked;
		}

		/// <summary>
		///     Releases the unmanaged and optionally the managed resources
		/// </summary>
		/// <param name="disposing">Indicates that the managed resources should be disposed in addition to unmanaged reources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			// Detaches the pick handlers so the child pickers no longer call back into this
			// control.
			m_ObjectPickerControl.Picked -= ObjectPickerControlOnPicked;
			m_ObjectPickerControl.SelectionChanged -= ObjectPickerControlOnPicked;

			m_FilePickerControl.ReportTemplatePicked -= OnReportTemplatePicked;
			m_FilePickerControl.ReportTemplateDoublePicked -= OnReportTemplateDoublePicked;

			base.Dispose(disposing);
		}

		#endregion

		#region Public Properties

		/// <summary>
		///     Gets the data presentation environment.
		/// </summary>
		/// <value>The environment.</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IDataPresentationEnvironment Environment { get; set; }

		/// <summary>
		///     Gets or sets the current report template in the Report Designer.
		///     This template will be shown in the combo box "Template List" when a category "Current Object" is specified.
		/// </summary>
		/// <value>The current report template.</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IReportDefinition CurrentReportTemplateInReportDesigner { get; set; }

		/// <summary>
		///     Gets the selected report template.
		/// </summary>
		/// <value>The selected report template.</value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IReportDefinition SelectedReportTemplate
		{
			get
			{
				return m_SelectedReportTemplate;
			}
		}

		#endregion

		#region Public methods

		public ObjectPickerView ListViewMode
		{
			get
			{
				return m_ObjectPickerControl.DefaultView;
			}
			set
			{
				m_ObjectPickerControl.DefaultView = value;
			}
		}

		public Size ThumbnailSize
		{
			get
			{
				return m_FilePickerControl.ThumbnailSize;
			}
			set
			{
				m_FilePickerControl.ThumbnailSize = value;
			}
		}

		public bool DrawThumbnailBorder
		{
			get
			{
				return m_FilePickerControl.DrawThumbnailBorder;
			}
			set
			{
				m_FilePickerControl.DrawThumbnailBorder = value;
			}
		}

		/// <summary>
		/// Returns the URL to highlight in the object picker for the selected template. A template
		/// inside a folder gives its own URL. Otherwise it is the method URL of the current
		/// workflow's association whose method has the same CopiedId. Returns null when neither
		/// applies.
		/// </summary>
		private Uri GetUrlOfSelectedReportTemplate()
		{
			if (m_SelectedReportTemplate != null && m_SelectedReportTemplate.DataItem != null)
			{
				// First try selecting the item in the report navigator.
				if (m_SelectedReportTemplate.DataItem.Parent != null)
				{
					return m_SelectedReportTemplate.DataItem.Url;
				}

				// The report template is an associated Report. We can  try searching for it in
				// the Associated ReportDefinitions of the current eworkflow
				if (Environment != null)
				{
					var dataPresentationContextHelper = new DataPresentationContextHelper(Environment.Context);
					if (dataPresentationContextHelper.CurrentEWorkflow != null)
					{
						var associations = dataPresentationContextHelper.CurrentEWorkflow.AssociatedReportDefinitions;

						var association = associations.FirstOrDefault(
							r => r.Method.CopiedId.Equals(m_SelectedReportTemplate.DataItem.CopiedId));

						if (association != null)
						{
							return association.MethodUrl;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Makes report the previewed template and raises ReportTemplatePicked, or
		/// ReportTemplateDoublePicked when selectedByDoubleClick is true. A null report clears the
		/// preview. The previous template is disposed last, after listeners have been told of the
		/// new one.
		/// </summary>
		private void SelectReportTemplate(IChromeleonReportDefinition report, bool selectedByDoubleClick)
		{
			// If we are double clicking, we are clearly done, and don't need to do anything.
			// But even if we are not double clicking, if the report is already selected, we don't want to create
			// a new report (which would be highly confusing).
			// Therefore, we just fire the double click event for selecting and return. We also want to ensure that the associated
			// item is still highlighted that way

			if (m_SelectedReportTemplate != null && m_SelectedReportTemplate.DataItem == report)
			{
				if (selectedByDoubleClick)
				{
					if (ReportTemplateDoublePicked != null)
					{
						ReportTemplateDoublePicked(this, new EventArgs());
					}
				}

				// The highlight is added again because ObjectPickerControlOnPicked clears
				// SelectedUrls after every pick.
				Uri urlToSelect = GetUrlOfSelectedReportTemplate();
				if (urlToSelect != null)
				{
					m_ObjectPickerControl.SelectedUrls.Add(urlToSelect);
					m_ObjectPickerControl.HighlightItemOfSelectedUrl();
				}

				return;
			}

			// Kept so it can be disposed after its replacement is set up and announced.
			var oldReport = m_SelectedReportTemplate;

			// A template open in the designer with unsaved edits is cloned from the designer's
			// instance, so the preview includes those edits instead of being rebuilt from the data
			// item.
			if (CurrentReportTemplateInReportDesigner != null
				&& CurrentReportTemplateInReportDesigner.IsModified
				&& report == CurrentReportTemplateInReportDesigner.DataItem)
			{
				// Preload the spreadsheet of the current workbook
				using (new SuppressCurrentSheetChange(CurrentReportTemplateInReportDesigner.Renderer))
				{
					m_SelectedReportTemplate = CurrentReportTemplateInReportDesigner.Clone() as IReportDefinition;
					// The clone gets this panel's environment, as the factory path below does.
					m_SelectedReportTemplate.Environment = Environment;
				}
			}
			else if (report != null)
			{
				// This call is actually creating a clone of the report template, we do so that modification can be
				// made without affecting the original one.
				m_SelectedReportTemplate = ReportDefinitionFactory.CreateReportDefinition(report, Environment);
			}
			else
			{
				m_SelectedReportTemplate = null;
			}

			// Cleared first so that at most one URL, the new template's, stays selected.
			m_ObjectPickerControl.SelectedUrls.Clear();
			if (m_SelectedReportTemplate != null)
			{
				// The preview copy keeps its commands off the undo stack and hides sheet object
				// markers.
				m_SelectedReportTemplate.AddCommandsToUndoStack = false;
				m_SelectedReportTemplate.ShowSheetObjectMarkers = false;

				Uri urlToSelect = GetUrlOfSelectedReportTemplate();
				if (urlToSelect != null)
				{
					m_ObjectPickerControl.SelectedUrls.Add(urlToSelect);
					m_ObjectPickerControl.HighlightItemOfSelectedUrl();
				}
			}

			if (selectedByDoubleClick)
			{
				if (ReportTemplateDoublePicked != null)
				{
					ReportTemplateDoublePicked(this, new EventArgs());
				}
			}
			else if (ReportTemplatePicked != null)
			{
				ReportTemplatePicked(this, new EventArgs());
			}

			if (oldReport != null)
			{
				oldReport.Dispose(false);
			}
		}

		public void SetItemSpace(int space)
		{
			m_FilePickerControl.SetItemSpace(space);
		}

		/// <summary>
		/// Categories appear in the combo box in call order. Making a category the selected item
		/// raises SelectedIndexChanged, which opens it at once.
		/// </summary>
		public void AddTemplateCategory(TemplateCategoryInfo templateCategory, bool isDefault)
		{
			comboBoxTemplates.Items.Add(templateCategory);
			if (isDefault)
			{
				comboBoxTemplates.SelectedItem = templateCategory;
			}
		}

		#endregion

		/// <summary>
		///     Selects the first available report template.
		/// </summary>
		public void SelectFirstAvailableReportTemplate()
		{
			// Without an environment nothing is previewed and the current selection stays.
			if (Environment == null)
			{
				return;
			}

			if (m_ObjectPickerControl.Visible)
			{
				// get the folder/eworkflow
				Uri url = m_ObjectPickerControl.SelectedParentUrl;
				// The container is taken from the picker's current parent, then its initial URL,
				// then the cache root.
				if (url == null)
				{
					url = m_ObjectPickerControl.InitialUrl;
					if (url == null)
					{
						url = ItemCache.RootItem.Url;
					}
				}

				// if the currently previewed item belongs to the same eworkflow/folder, use it.
				bool useCurrent = false;
				// The designer's own template is preferred when it is stored in this container, or
				// when the container is the parent of the current workflow.
				if (CurrentReportTemplateInReportDesigner != null)
				{
					if (CurrentReportTemplateInReportDesigner.DataItem.Parent != null && url.Equals(CurrentReportTemplateInReportDesigner.DataItem.Parent.Url))
					{
						useCurrent = true;
					}
					else if (Environment != null)
					{
						var dataPresentationContextHelper = new DataPresentationContextHelper(Environment.Context);
						if (dataPresentationContextHelper.CurrentEWorkflow != null && dataPresentationContextHelper.CurrentEWorkflow.Parent.Url.Equals(url))
						{
							useCurrent = true;
						}
					}
				}

				if (useCurrent)
				{
					SelectReportTemplate(CurrentReportTemplateInReportDesigner.DataItem, false);
					return;
				}

				// else choose a new one
				IDataItem item;
				// Takes the first report definition of a folder, sequence or injection query. An
				// item that is itself a report definition previews itself. Other item types, or
				// empty lists, give null, which clears the preview. When the URL doesn't resolve,
				// nothing changes.
				if (ItemCache.TryGetItem(url, out item))
				{
					IChromeleonReportDefinition first = null;
					var folder = item as IFolder;
					if (folder != null)
					{
						if (folder.ReportDefinitions.Count > 0)
						{
							first = folder.ReportDefinitions[0];
						}
					}
					else
					{
						var sequence = item as ISequence;
						if (sequence != null && sequence.ReportDefinitions.Count > 0)
						{
							first = sequence.ReportDefinitions[0];
						}
						else
						{
							var querySequence = item as IInjectionQueryDataItem;
							if (querySequence != null && querySequence.ReportDefinitions.Count > 0)
							{
								first = querySequence.ReportDefinitions[0];
							}
							else
							{
								// try creating the preview using the reportdefinition
								first = item as IChromeleonReportDefinition;
							}
						}
					}

					// null is ok, to remove preview
					SelectReportTemplate(first, false);
				}
			}
			else
			{
				m_FilePickerControl.SelectFirstAvailableReportTemplate();
			}
		}

		#region Event Handling

		/// <summary>
		///     Occurs when the report template has been picked.
		/// </summary>
		public event EventHandler ReportTemplatePicked;

		/// <summary>
		///     Occurs when the report template has been double picked.
		/// </summary>
		public event EventHandler ReportTemplateDoublePicked;

		#endregion

		#region Private methods

		/// <summary>
		/// Shows the picker the category asks for and then previews its first template. This still
		/// runs for a null category or a null URL. Data store URLs resolve through ItemCache, and
		/// an unresolved URL falls back to the root item. File URLs load the file picker from the
		/// local path.
		/// </summary>
		private void OpenTemplateCategory(TemplateCategoryInfo templateCategory)
		{
			if (templateCategory != null && templateCategory.Url != null)
			{
				if (!templateCategory.Url.IsFile)
				{
					Uri url = null;
					IFolder folder = null;

					// resolve the item

					IDataItem item;
					if (ItemCache.TryGetItem(templateCategory.Url, out item))
					{
						url = templateCategory.Url;

						// if its a folder set it as parent
						folder = item as IFolder;
						if (folder == null)
						{
							// if its a report set its parent
							var report = item as IChromeleonReportDefinition;
							if (report != null && report.Parent != null)
							{
								// use the report parent as url and folder. The picker control will highlight the report then
								folder = report.Parent as IFolder;
								url = report.Parent.Url;
							}
						}
					}
					else if (ItemCache.RootItem != null)
					{
						url = ItemCache.RootItem.Url;
					}

					// setup the UI
					if (url != null)
					{
						if (templateCategory.View == TemplateCategoryInfo.TemplateView.ObjectPicker)
						{
							m_ObjectPickerControl.Visible = true;
							m_FilePickerControl.Visible = false;

							m_ObjectPickerControl.InitialUrl = url;
							m_ObjectPickerControl.NavigateToInitialUrl();
						}
						else if (templateCategory.View == TemplateCategoryInfo.TemplateView.TemplatePicker)
						{
							m_FilePickerControl.Visible = true;
							m_ObjectPickerControl.Visible = false;

							m_FilePickerControl.LoadTemplates(folder);
						}
					}
				}
				else
				{
					// selected path
					string folderpath = Uri.UnescapeDataString(templateCategory.Url.AbsolutePath);
					// AbsolutePath keeps percent escapes, such as %20 for a space, so it is
					// unescaped before being used as a file system path.
					if (System.IO.File.Exists(folderpath))
					{
						m_FilePickerControl.Visible = true;
						m_ObjectPickerControl.Visible = false;

						m_FilePickerControl.LoadTemplates(folderpath);
					}
				}
			}

			SelectFirstAvailableReportTemplate();
		}

		/// <summary>
		/// Returns the name of the folder at location. Returns an empty string when the URL doesn't
		/// resolve to a folder or the lookup throws; no exception escapes.
		/// </summary>
		internal static string GetFolderName(Uri location)
		{
			try
			{
				IDataItem item;
				if (ItemCache.TryGetItem(location, out item))
				{
					var folder = item as IFolder;
					if (folder != null)
					{
						return folder.Name;
					}
				}
			}
			catch
			{
			}

			return string.Empty;
		}

		private void ObjectPickerControlOnPicked(object sender, EventArgs eventArgs)
		{
			// Only the first selected URL counts, since MultiSelect is turned off in the
			// constructor.
			if (m_ObjectPickerControl.SelectedUrls.Count > 0)
			{
				Uri url = m_ObjectPickerControl.SelectedUrls[0];

				try
				{
					IDataItem item;
					if (ItemCache.TryGetItem(url, out item))
					{
						var report = item as IChromeleonReportDefinition;
						if (report != null)
						{
							// Items that aren't report definitions, such as folders, leave the
							// preview unchanged.
							SelectReportTemplate(report, false);
						}
					}
				}
				finally
				{
					// set the focus off the template to allow to preview new item on selection from other categories
					// and prevent the user from loading a template by selecting one of a different template because
					// the selection index has not changed but the one to load has
					m_ObjectPickerControl.SelectedUrls.Clear();
				}
			}
		}

		private void OnReportTemplatePicked(object sender, EventArgs eventArgs)
		{
			// A null selection is passed through and clears the preview. The double-pick handler
			// below ignores null instead.
			SelectReportTemplate(m_FilePickerControl.SelectedReportTemplateData, false);
		}

		private void OnReportTemplateDoublePicked(object sender, EventArgs eventArgs)
		{
			if (m_FilePickerControl.SelectedReportTemplateData != null)
			{
				SelectReportTemplate(m_FilePickerControl.SelectedReportTemplateData, true);
			}
		}

		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			if (sender == comboBoxTemplates)
			{
				OpenTemplateCategory(comboBoxTemplates.SelectedItem as TemplateCategoryInfo);
			}
		}

		private void ObjectPickerControlOnSelectedParentItemChanged(object sender, EventArgs eventArgs)
		{
			SelectFirstAvailableReportTemplate();
		}

		#endregion
	}
}
