#region ***  Using directives  ***
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;

using Microsoft.Win32;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;

using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Utilities;

using IComponent = Mivotor.Chromeleon.Data.IComponent;
using IReportDefinition = Mivotor.Chromeleon.Data.IReportDefinition;
#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout
{
	/// <summary>
	/// Report template editor control for the printer layout category. As an IChangeCommandTarget
	/// it also receives the page preview and external reference commands recorded on the frame's
	/// undo stack, and Execute, MayExecute and QueryStatus below handle them.
	/// </summary>
	public sealed class PrinterLayoutEditor : UserControl, IChangeCommandTarget
	{
		#region ***  Constructor/Destructor  ***
		/// <summary>
		/// Parameterless default constructor to satisfy designer not to be used at run time
		/// </summary>
		private PrinterLayoutEditor()
		{
			// Builds the child controls, including m_FormulaOneSpreadsheet and progressPanel;
			// every following step uses them, so this call has to come first.
			this.InitializeComponent();

			// Both the spreadsheet and the control itself take the Office 2007 gray form
			// background, so the area around the sheet matches the themed ribbon and context menu.
			Office2007Colors colorTable = Office2007Colors.GetColorTable(Office2007Theme.Gray);
			m_FormulaOneSpreadsheet.BackColor = colorTable.FormBackground;
			this.BackColor = colorTable.FormBackground;

			// Second spreadsheet whose workbook the sheet previewer renders pages into. It is not
			// added to Controls here, so previewing does not draw into the editing workbook.
			m_PagePreviewWorkbookRenderer = new FormulaOneSpreadsheet();

			m_SheetPreviewer = new SheetPreviewer(m_PagePreviewWorkbookRenderer.Workbook);

			// Proxy that routes undo and redo to whichever target is active: the report definition
			// while editing, the sheet previewer while in page preview. The InPrintPreviewMode
			// setter and LoadReportDefinitionData switch it.
			m_UndoRedoChangeCommandTarget = new UndoRedoChangeCommandTargetProxy();

			// The preview control starts hidden. PagePreview docks and shows it, and
			// ClosePagePreviewIntern hides it again. Reading ProgressAnimator here creates the
			// animator on progressPanel.
			m_PrintPreviewControl = new SheetPreviewControl(m_SheetPreviewer, this.ProgressAnimator);
			m_PrintPreviewControl.Visible = false;
			this.Controls.Add(m_PrintPreviewControl);

			// Goes through the setter so that the undo proxy gets its first target; at this point
			// CurrentReportDefinition is still null, so the proxy target is null.
			this.InPrintPreviewMode = false;

			// Ctrl plus mouse wheel zooms the sheet; Dispose removes this handler again.
			m_FormulaOneSpreadsheet.ScrollMouseWheel += this.OnFormulaOneSpreadsheet_ScrollMouseWheel;
		}

		/// <summary>
		/// Runtime constructor. It wires the editor to the frame environment, builds the ribbon
		/// tabs when the frame has a ribbon, requests an initial template from the context and
		/// applies the licence restrictions.
		/// </summary>
		public PrinterLayoutEditor(IDataPresentationEnvironment environment)
			: this()
		{
			// While m_InInitMode is true, LoadReportDefinitionData skips
			// UpdateReportObjectControls; the flag is cleared as the last step of this
			// constructor.
			m_InInitMode = true;
			// Records the main printer layout presence as already active. ActivateRibbonTabs then
			// does not switch to its first tab again while no object tools are present.
			m_ActivatedRibbonPresence = RibbonPresenceId;

			m_Environment = environment;

			// Frames without a message bar controller get no response or link handlers; the
			// message id fields then keep their initial values.
			if (m_Environment.FrameControls.MessageBarController != null)
			{
				m_Environment.FrameControls.MessageBarController.UserResponded += this.OnMessageBarController_UserResponded;
				m_Environment.FrameControls.MessageBarController.NotificationLinkClicked += this.OnMessageBarController_NotificationLinkClicked;
			}
			// The context helper raises ReportDefinitionChanged when the selected template changes
			// elsewhere; OnContextReportDefinitionChanged then caches unsaved edits and loads the
			// new one.
			m_ContextHelper = new DataPresentationContextHelper(environment.Context);
			m_ContextHelper.ReportDefinitionChanged += this.OnContextReportDefinitionChanged;
			m_Environment.Context.OnOtherDataObjectChanged += this.OnContext_OnOtherDataObjectChanged;
			m_Environment.Notify += this.OnEnvironment_Notify;

			// Tabs exist only in frames with a ribbon. The formatting tab receives the insertion
			// tab instance, and the page layout tab's preview button opens page preview.
			if (m_Environment.FrameControls.HasRibbon)
			{
				m_InsertionTab = new InsertionTab(this, m_Environment);
				m_FormattingTab = new FormattingTab(this, m_InsertionTab, m_Environment);
				m_PageLayoutTab = new PageLayoutTab(this, m_Environment);
				m_PageLayoutTab.PagePreviewButtonClicked += this.OnPagePreviewButtonClicked;

				// RibbonTabItems exposes the tabs in this order: formatting, insertion, page
				// layout. It stays null when the frame has no ribbon.
				m_RibbonTabItems = new List<ToolStripTabItem>();
				m_RibbonTabItems.Add(m_FormattingTab.RibbonTab);
				m_RibbonTabItems.Add(m_InsertionTab.RibbonTab);
				m_RibbonTabItems.Add(m_PageLayoutTab.RibbonTab);
			}

			//Initialize with current report definition
			if (m_ContextHelper.CurrentReportDefinition != null)
			{
				// An explicitly selected template wins. Otherwise the preferred or first template
				// of the sequence, the injection query or the current sample's parent is
				// requested; with none of them nothing is requested. The editor is not activated
				// yet, so each of these calls only sets m_ReloadReportDefinition. The deferred
				// load in the Activated setter then reads m_ContextHelper.CurrentReportDefinition,
				// not the argument passed here.
				this.LoadReportDefinitionData(m_ContextHelper.CurrentReportDefinition);
			}
			else if (m_ContextHelper.CurrentSequence != null)
			{
				this.LoadReportDefinitionData(PrinterLayoutEditor.GetPreferredReportDefinitionData(m_ContextHelper.CurrentSequence));
			}
			else if (m_ContextHelper.CurrentInjectionQuery != null)
			{
				this.LoadReportDefinitionData(PrinterLayoutEditor.GetPreferredReportDefinitionData(m_ContextHelper.CurrentInjectionQuery));
			}
			else if (m_ContextHelper.CurrentSample != null)
			{
				// A sample's parent is tried first as a sequence, then as an injection query; a
				// parent of any other type leaves the editor without a template.
				ISequence parentSequence = m_ContextHelper.CurrentSample.Parent as ISequence;
				if (parentSequence != null)
				{
					this.LoadReportDefinitionData(PrinterLayoutEditor.GetPreferredReportDefinitionData(parentSequence));
				}
				else
				{
					IInjectionQueryDataItem parent = m_ContextHelper.CurrentSample.Parent as IInjectionQueryDataItem;
					if (parent != null)
					{
						this.LoadReportDefinitionData(PrinterLayoutEditor.GetPreferredReportDefinitionData(parent));
					}
				}
			}

			// Applies the Pro licence to the workbook, the insertion tab and chart tools before
			// the user can interact.
			this.CheckLicensing();

			#region Subscribe to change notification
			// A licence change at runtime runs CheckLicensing again; Dispose removes this
			// subscription.
			ILicenseClient client = ServiceLocator.GetService<ILicenseClient>();
			client.LicenseChanged += new EventHandler<LicenseChangedEventArgs>(OnLicenseChanged);
			#endregion

			// From here on, each load refreshes the object controls itself.
			m_InInitMode = false;
		}
		#endregion

		#region ***  Fields  ***
		/// <summary>
		/// Registry location and value name read by CheckWorkbookDesignerRegistryKey below
		/// HKEY_CURRENT_USER.
		/// </summary>
		private const string CM7WorkbookDesignerRegistryKey = @"Software\Mivotor\Chromeleon\7\WorkbookDesigner";
		private const string RegistryValueEnabled = @"EnableWorkbookDesigner";
		private const string ReportTemplateModifiedGlobalEventId = "ReportTemplateModifiedGlobalEventId";

		private IDataPresentationEnvironment m_Environment;
		private DataPresentationContextHelper m_ContextHelper;
		private IList<ToolStripTabItem> m_RibbonTabItems;
		/// <summary>
		/// Registry of object tool entries. Keys are typeof(IGraphicalObject).Name,
		/// typeof(IReportFormulaObject).Name, typeof(TableObjectControls).Name, the IPlotObject
		/// type name followed by a plot type, or a report table type string. Entries are created on
		/// first selection and kept until Dispose. Their link targets are emptied and rebuilt on
		/// every selection change.
		/// </summary>
		private Dictionary<string, PrinterLayoutObjectControlsInformation> m_RegisteredObjectInfo = new Dictionary<string, PrinterLayoutObjectControlsInformation>();
		private bool m_IsActivated;
		/// <summary>
		/// Set to false when the user responds to the outdated-references message;
		/// CheckNeedUpdateExternalReferences then no longer adds it for this editor instance.
		/// </summary>
		private bool m_ShowOutdatedExternalReferencesMessage = true;
		/// <summary>
		/// Ids returned by the message bar's AddMessage. They are used to test for, clear and match
		/// user responses to each message this editor shows.
		/// </summary>
		private Guid m_MsgId_OutdatedExternalReferences = Guid.Empty;
		private Guid m_MsgId_ExternalReportTemplateModified = Guid.Empty;
		private Guid m_MsgId_ExternalLinkSource = Guid.Empty;
		private Guid m_MsgId_ExternalLinkTargets = Guid.Empty;
		/// <summary>
		/// Set to false when the user responds to the vertical scale-to-fit message, which then
		/// stays hidden for this editor instance.
		/// </summary>
		private bool m_ShowVerticalScaleToFitIsIgnoredMessage = true;
		private Guid m_MsgId_VerticalScaleToFitIsIgnored = Guid.Empty;
		private Guid m_MsgId_NoDataLoaded = Guid.Empty;
		/// <summary>
		/// Mirrors the Pro licence (see CheckLicensing). While it is false, selected chart objects
		/// get no chart tools entry.
		/// </summary>
		private bool m_AllowGeneralCharting = true;
		private bool m_InPrintPreviewMode;
		private bool m_InInitMode;
		private Label m_ReadOnlyLabel;
		/// <summary>
		/// True while LoadReportDefinitionData runs. Status handlers use it to skip posted
		/// reference updates, formula recalculation and control refreshes triggered by row and
		/// column changes during a load.
		/// </summary>
		private bool m_IsLoadingReportTemplate;
		private FormattingTab m_FormattingTab;
		private InsertionTab m_InsertionTab;
		private PageLayoutTab m_PageLayoutTab;
		private SheetPreviewControl m_PrintPreviewControl;
		private PrintPreviewRibbonTab m_PrintPreviewRibbonTab;
		private SheetPreviewer m_SheetPreviewer;
		/// <summary>
		/// Log entry number of the template as loaded. OnDataItem_DataDisposed compares it with the
		/// saved item's latest entry to decide whether to reload.
		/// </summary>
		private long? m_TransactionNumberOfLoadedReportTemplate;
		/// <summary>
		/// Selection snapshot read by HasSelectedSheetObjectListChanged; null makes the next check
		/// report a change.
		/// </summary>
		private IList<ISheetObject> m_TempSelectedSheetObjectList;
		private ReportDefinition.IReportDefinition m_CurrentReportDefinition;
		private ReportTemplateCreationControl m_ReportTemplateCreationControl;
		private FormulaOneSpreadsheet m_PagePreviewWorkbookRenderer;
		private FormulaCheckDialog m_FormulaCheckDialog;
		private Label m_ReportDesignerErrorLabel;
		private string m_ActivatedRibbonPresence;
		private ProgressAnimator m_ProgressAnimator;
		/// <summary>
		/// Set when a load was requested while inactive, or by ReloadReport.
		/// LoadReportDefinitionData then rebuilds the report object even for the data item that is
		/// already loaded, and a successful load clears the flag.
		/// </summary>
		private bool m_ReloadReportDefinition;
		/// <summary>
		/// Set when the sequence read-only status changed while the editor was inactive; the next
		/// activation runs CheckSequenceReadOnly.
		/// </summary>
		private bool m_CheckSequenceReadOnly;
		/// <summary>
		/// Set when CheckShowExternalReportTemplateModifiedMessage finds the loaded template
		/// changed elsewhere. The next commit reloads the data item and clears the flag.
		/// </summary>
		private bool m_CurrentReportTemplateWasModifiedExternally;
		private UndoRedoChangeCommandTargetProxy m_UndoRedoChangeCommandTarget;
		private HelpManager m_HelpManager;

		/// <summary>
		/// Raised only from Execute, when the auto-update setting for external references changes.
		/// </summary>
		private event EventHandler<StatusChangedEventArgs> m_StatusChanged;

		public event EventHandler<StatusChangedEventArgs> StatusChanged
		{
			add { this.m_StatusChanged += value; }
			remove { this.m_StatusChanged -= value; }
		}

		/// <summary>
		/// Raised by LoadSequenceForEditing after a sequence's injections were put into the
		/// context.
		/// </summary>
		internal event EventHandler SequenceLoadedInStandaloneDesigner;

		/// <summary>
		/// Serializes CheckLicensing, which runs from the constructor and from licence change
		/// events.
		/// </summary>
		private object s_SyncLicensing = new object();
		#endregion

		#region ***  Properties  ***
		public const string ObjectTypeId = "printerlayout";
		/// <summary>
		/// Also the prefix of every object tool presence: the presence key is this id followed by
		/// the registry key, for example "printerlayout" + "IGraphicalObject" gives
		/// "printerlayoutIGraphicalObject".
		/// </summary>
		public const string RibbonPresenceId = "printerlayout";
		public const string PrintPreviewRibbonPresenceId = "printerlayout_printpreview";

		/// <summary>
		/// Null when the frame has no ribbon, since the list is only built in the constructor's
		/// ribbon branch.
		/// </summary>
		public IList<ToolStripTabItem> RibbonTabItems
		{
			get
			{
				return m_RibbonTabItems;
			}
		}

		/// <summary>
		/// Activation drives deferred loading, visibility and message bar content. Only actual
		/// transitions do anything.
		/// </summary>
		public bool Activated
		{
			get
			{
				return m_IsActivated;
			}
			set
			{
				if (m_IsActivated != value)
				{
					m_IsActivated = value;
					// A pending load runs now and takes the context's current template. When
					// deactivating, this call finds Activated false and only sets the reload flag
					// again.
					if (m_ReloadReportDefinition)
					{
						this.LoadReportDefinitionData(m_ContextHelper.CurrentReportDefinition);
					}
					else
					{
						// Without a pending load the existing report is shown or hidden. On
						// activation its current sheet is re-rendered with all sheet objects, and
						// the preview too when it is open.
						if (this.CurrentReportDefinition != null)
						{
							this.CurrentReportDefinition.Visible = value;
							this.UpdateReportObjectControls();
							if (value)
							{
								this.CurrentReportDefinition.CurrentSheet.Render(RenderOptions.RenderAllSheetObjects);
								if (this.InPrintPreviewMode)
								{
									m_SheetPreviewer.RenderCurrentSheet();
								}
							}
						}
						// Completes a read-only check that OnEnvironment_Notify postponed while
						// the editor was inactive.
						if (value && m_CheckSequenceReadOnly)
						{
							this.CheckSequenceReadOnly();
						}
					}

					// Deactivation clears all of this editor's message bar entries and closes the
					// formula check and insert dialogs. Activation re-evaluates every message.
					if (!value)
					{
						this.RemoveMessages();
						this.CloseFormulaCheckDialog();
						m_InsertionTab.CloseInsertDialog();
					}
					else
					{
						this.CheckNeedUpdateExternalReferences();
						this.CheckShowExternalLinkSourceMessage();
						this.CheckShowExternalLinkTargetsMessage();
						this.CheckShowVerticalScaleToFitIsIgnoredMessage();
						this.CheckShowExternalReportTemplateModifiedMessage();
					}
				}
			}
		}

		/// <summary>
		/// Publicly readable; changed only by loading, by template disposal handling and by
		/// Dispose.
		/// </summary>
		public ReportDefinition.IReportDefinition CurrentReportDefinition
		{
			get
			{
				return m_CurrentReportDefinition;
			}
			private set
			{
				// Detaches the old report before switching: unsubscribes its events, empties every
				// report-specific object link, resets the tabs to no report, then disposes it. The
				// undo proxy is cleared only if it still points at the disposed report. In print
				// preview it points at the previewer and stays.
				if (m_CurrentReportDefinition != null)
				{
					m_CurrentReportDefinition.ModifiedChanged -= this.OnCurrentReportDefinition_ModifiedChanged;
					m_CurrentReportDefinition.DataItem.DataDisposed -= this.OnDataItem_DataDisposed;
					m_CurrentReportDefinition.DataItem.Committed -= this.OnDataItem_Committed;
					m_CurrentReportDefinition.StatusChanged -= this.OnWorkbookStatusChanged;
					foreach (KeyValuePair<string, PrinterLayoutObjectControlsInformation> entry in m_RegisteredObjectInfo)
					{
						MultiChangeCommandTargetLink link = entry.Value.PrinterLayoutObjectControls.ChangeCommandTarget as ReportMultiChangeCommandTargetLink;
						if (link != null)
						{
							link.ClearTargets();
						}
					}
					m_FormattingTab.Initialize(null, null, null);
					m_InsertionTab.Initialize(null);
					m_PageLayoutTab.Initialize(null);
					m_CurrentReportDefinition.Dispose();
					if (m_UndoRedoChangeCommandTarget.ActiveChangeCommandTarget == m_CurrentReportDefinition)
					{
						m_UndoRedoChangeCommandTarget.ActiveChangeCommandTarget = null;
					}
				}
				m_CurrentReportDefinition = value;
				// Dropping the snapshot makes the next UpdateReportObjectControls treat the
				// selection as changed.
				m_TempSelectedSheetObjectList = null;
				// Remembers the template's last log entry number. It is null when there is no
				// report, no data item or no log entry yet, and OnDataItem_DataDisposed then
				// reloads on every save.
				if (value != null && value.DataItem != null && value.DataItem.LastUpdateLogEntry != null)
				{
					m_TransactionNumberOfLoadedReportTemplate = m_CurrentReportDefinition.DataItem.LastUpdateLogEntry.Number;
				}
				else
				{
					m_TransactionNumberOfLoadedReportTemplate = null;
				}

				if (m_CurrentReportDefinition != null)
				{
					m_CurrentReportDefinition.ModifiedChanged += this.OnCurrentReportDefinition_ModifiedChanged;
					m_CurrentReportDefinition.DataItem.DataDisposed += this.OnDataItem_DataDisposed;
					m_CurrentReportDefinition.DataItem.Committed += this.OnDataItem_Committed;
					m_CurrentReportDefinition.StatusChanged += this.OnWorkbookStatusChanged;
				}

				// Other views read the loaded report through this context key. It is only
				// published while activated, and a null value is published as well.
				if (this.Activated)
				{
					m_ContextHelper.SetOtherData("CurrentReportDefinitionInPrinterLayout", value);
				}
			}
		}

		/// <summary>
		/// A pending reload reports unmodified, because the loaded instance is about to be replaced
		/// anyway.
		/// </summary>
		public bool IsCurrentReportModified
		{
			get
			{
				if (m_ReloadReportDefinition)
				{
					return false;
				}
				if (this.CurrentReportDefinition == null)
				{
					return false;
				}
				return this.CurrentReportDefinition.IsModified;
			}
		}

		/// <summary>
		/// Changing the mode also redirects undo and redo: to the previewer in preview, otherwise
		/// to the current report.
		/// </summary>
		public bool InPrintPreviewMode
		{
			get
			{
				return m_InPrintPreviewMode;
			}
			private set
			{
				m_InPrintPreviewMode = value;
				if (m_InPrintPreviewMode)
				{
					m_UndoRedoChangeCommandTarget.ActiveChangeCommandTarget = m_SheetPreviewer;
				}
				else
				{
					m_UndoRedoChangeCommandTarget.ActiveChangeCommandTarget = this.CurrentReportDefinition;
				}
			}
		}

		public bool HasSequenceLoadedForEditing { get; private set; }

		/// <summary>
		/// Created on first access, added hidden and docked to fill, with OK and Cancel handlers.
		/// CleanUpCreationControl disposes it and clears the field, so the next access builds a
		/// fresh one.
		/// </summary>
		private ReportTemplateCreationControl ReportTemplateCreationControl
		{
			get
			{
				if (m_ReportTemplateCreationControl == null)
				{
					m_ReportTemplateCreationControl = new ReportTemplateCreationControl(m_Environment);
					this.Controls.Add(m_ReportTemplateCreationControl);
					m_ReportTemplateCreationControl.Visible = false;
					m_ReportTemplateCreationControl.Dock = DockStyle.Fill;
					m_ReportTemplateCreationControl.OkButtonClicked += this.OnReportTemplateCreationControlOkButtonClicked;
					m_ReportTemplateCreationControl.CancelButtonClicked += this.OnReportTemplateCreationControlCancelButtonClicked;
				}
				return m_ReportTemplateCreationControl;
			}
		}

		private HelpManager HelpManager
		{
			get
			{
				if (m_HelpManager == null)
				{
					m_HelpManager = new HelpManager();
				}
				return m_HelpManager;
			}
		}

		private IReportDefinition CurrentReportDefinitionData
		{
			get
			{
				if (this.CurrentReportDefinition == null)
				{
					return null;
				}
				return this.CurrentReportDefinition.DataItem;
			}
		}

		private ProgressAnimator ProgressAnimator
		{
			get
			{
				if (m_ProgressAnimator == null)
				{
					m_ProgressAnimator = new ProgressAnimator(this.progressPanel);
				}
				return m_ProgressAnimator;
			}
		}

		/// <summary>
		/// A sequence takes precedence over an injection query. The result is null when neither is
		/// in context, so callers check CurrentParentItem first.
		/// </summary>
		private IReportDefinitionList ReportDefinitionList
		{
			get
			{
				if (m_ContextHelper.CurrentSequence != null)
				{
					return m_ContextHelper.CurrentSequence.ReportDefinitions;
				}
				else if (m_ContextHelper.CurrentInjectionQuery != null)
				{
					return m_ContextHelper.CurrentInjectionQuery.ReportDefinitions;
				}
				return null;
			}
		}

		/// <summary>
		/// if CurrentReportDefinition is not null then CurrentReportDefintion.DataItem.Parent will be CurrentParentItem
		/// </summary>
		private IParentItem CurrentParentItem
		{
			// Same precedence as ReportDefinitionList; new templates are created under this
			// parent.
			get
			{
				if (m_ContextHelper.CurrentSequence != null)
				{
					return m_ContextHelper.CurrentSequence;
				}
				else if (m_ContextHelper.CurrentInjectionQuery != null)
				{
					return m_ContextHelper.CurrentInjectionQuery;
				}
				return null;
			}
		}

		/// <summary>
		/// Created hidden on first access but not added to Controls here; CheckSequenceReadOnly
		/// adds and removes it.
		/// </summary>
		private Label ReadOnlyLabel
		{
			get
			{
				if (m_ReadOnlyLabel == null)
				{
					m_ReadOnlyLabel = new Label();
					m_ReadOnlyLabel.TextAlign = ContentAlignment.MiddleCenter;
					m_ReadOnlyLabel.Visible = false;
				}
				return m_ReadOnlyLabel;
			}
		}

		/// <summary>
		/// Not a pure getter: every read stores the current selection as the new snapshot, in the
		/// finally block so this also happens after early returns. A second read right after the
		/// first therefore yields false unless the selection changed in between. Table objects are
		/// left out of the membership test. Example: snapshot {A, B} and new selection {A, C} have
		/// the same count, B is not found, so the result is true.
		/// </summary>
		private bool HasSelectedSheetObjectListChanged
		{
			get
			{
				if (this.CurrentReportDefinition == null)
				{
					return false;
				}
				IList<ISheetObject> newValue = this.CurrentReportDefinition.CurrentSheet.SelectedSheetObjects;
				try
				{
					if (m_TempSelectedSheetObjectList == null)
					{
						return true;
					}
					if (m_TempSelectedSheetObjectList.Count != newValue.Count)
					{
						return true;
					}
					foreach (ISheetObject sheetObject in m_TempSelectedSheetObjectList)
					{
						if (!(sheetObject is IReportTableObject)) //Table is always automatically selected in case of column selections -> do not compare tables
						{
							if (newValue.FirstOrDefault(s => s.Id == sheetObject.Id) == null)
							{
								return true;
							}
						}
					}
					return false;
				}
				finally
				{
					m_TempSelectedSheetObjectList = newValue;
				}
			}
		}

		/// <summary>
		/// Created on first access, hidden and docked to fill, and added to Controls at once; load
		/// failures and missing templates are shown through it.
		/// </summary>
		private Label ReportDesignerErrorLabel
		{
			get
			{
				if (m_ReportDesignerErrorLabel == null)
				{
					m_ReportDesignerErrorLabel = new Label();
					m_ReportDesignerErrorLabel.Visible = false;
					m_ReportDesignerErrorLabel.Dock = DockStyle.Fill;
					m_ReportDesignerErrorLabel.TextAlign = ContentAlignment.MiddleCenter;
					this.Controls.Add(m_ReportDesignerErrorLabel);
				}
				return m_ReportDesignerErrorLabel;
			}
		}

		internal Dictionary<string, PrinterLayoutObjectControlsInformation> RegisteredObjectInfo
		{
			get
			{
				return m_RegisteredObjectInfo;
			}
		}

		/// <summary>
		/// True only while a creation control exists and is visible.
		/// </summary>
		internal bool InCreateReportTemplateMode
		{
			get
			{
				if (m_ReportTemplateCreationControl != null && m_ReportTemplateCreationControl.Visible)
				{
					return true;
				}
				return false;
			}
		}
		#endregion

		#region ***  Callbacks  ***
		/// <summary>
		/// Dispatches report status ids. Several ids trigger more than one branch. For example,
		/// ProtectionChanged cancels the format painter, refreshes the object controls, then clears
		/// the snapshot and refreshes again, so the controls are rebuilt even when the selection is
		/// unchanged.
		/// </summary>
		private void OnWorkbookStatusChanged(object sender, StatusChangedEventArgs e)
		{
			if (e.StatusId.Equals("GraphicalObjectSelectionChanged")
				|| e.StatusId.Equals("ProtectionChanged"))
			{
				m_FormattingTab.PainterMode = FormattingTab.FormatPainterMode.None;
			}
			//RowsColumnsChanged is used when Table selection changes.
			//Check change "HasSelectedSheetObjectListChanged" in "UpdateReportObjectControl" does not work in this case,
			//since Table is always automatically selected in case of column selections.
			if (e.StatusId.Equals("ReportDefinitionCurrentSheetChanged")
				|| e.StatusId.Equals("ProtectionChanged")
				|| e.StatusId.Equals("CellsLockChanged")
				|| e.StatusId.Equals("GraphicalObjectLockChanged")
				|| e.StatusId.Equals("SheetObjectRemoved")
				|| e.StatusId.Equals("CurrentCellChanged")
				|| e.StatusId.Equals("CellObjectSelectionChanged")
				|| e.StatusId.Equals("GraphicalObjectSelectionChanged")
				|| e.StatusId.Equals("MouseUp"))
			{
				if (e.StatusId.Equals("ReportDefinitionCurrentSheetChanged"))
				{
					// A whole-sheet selection on a protected sheet is collapsed before the object
					// controls are evaluated for the new sheet.
					ResetFullSelectionIfSheetIsProtected();
				}
				// Mouse-up refreshes only when the cell selection has sub ranges; the other ids in
				// this group always refresh.
				if (e.StatusId == "MouseUp")
				{
					CellRange selection = this.CurrentReportDefinition.CurrentSheet.Renderer.CellRenderer.Selection;
					if (selection != null && selection.NumberOfSubRanges > 0)
					{
						this.UpdateReportObjectControls();
					}
				}
				else
				{
					this.UpdateReportObjectControls();
				}
			}

			if (e.StatusId.Equals("ProtectionChanged")
				|| e.StatusId.Equals("CellsLockChanged")
				|| e.StatusId.Equals("GraphicalObjectLockChanged"))
			{
				m_TempSelectedSheetObjectList = null;
				this.UpdateReportObjectControls();
			}

			// With the report visible and auto-update on, the reference check is posted with
			// BeginInvoke so it runs after this event handler returns, and it is skipped during a
			// template load. In all other cases the check runs at once, which only adds or removes
			// the message bar warning.
			if (e.StatusId.Equals("ReportDefinitionNeedUpdateExternalReferencesChanged"))
			{
				if (CurrentReportDefinition.Visible && CurrentReportDefinition.AutoUpdateExternalReferences)
				{
					if (!m_IsLoadingReportTemplate)
					{
						this.BeginInvoke((MethodInvoker)(() =>
						{
							this.CheckNeedUpdateExternalReferences(true);
						}));
					}
				}
				else
				{
					this.CheckNeedUpdateExternalReferences(true);
				}
				// Excel formula recalculation is likewise posted, and only when the report is
				// visible and no template is loading.
				if (CurrentReportDefinition.Visible && !m_IsLoadingReportTemplate)
				{
					this.BeginInvoke((MethodInvoker)(() =>
					{
						this.RecalculateExcelFormulas();
					}));
				}
			}

			if (e.StatusId.Equals("ExternalLinkSourceNotificationMessageChanged"))
			{
				this.CheckShowExternalLinkSourceMessage();
			}

			if (e.StatusId.Equals("ExternalLinkTargetsNotificationMessageChanged"))
			{
				this.CheckShowExternalLinkTargetsMessage();
			}

			// Sheet switches and page or auto-repeat setup changes can toggle the vertical
			// scale-to-fit warning, so it is re-evaluated.
			if (e.StatusId.Equals("ReportDefinitionCurrentSheetChanged")
				|| e.StatusId.Equals("AutorepeatAreaSetupChanged")
				|| e.StatusId.Equals("PageLayoutChanged")
				|| e.StatusId.Equals("PageSetupChanged"))
			{
				this.CheckShowVerticalScaleToFitIsIgnoredMessage();
			}

			// Row and column changes also signal table selection changes, which the snapshot test
			// cannot detect, so the controls are refreshed unless a template is loading.
			if (e.StatusId.Equals("RowsColumnsChanged"))
			{
				if (!m_IsLoadingReportTemplate)
				{
					this.UpdateReportObjectControls();
				}
			}
		}

		/// <summary>
		/// Returns early when the context already points at the loaded data item, for example after
		/// LoadReportDefinitionData wrote it back. Otherwise it detaches the formula check dialog,
		/// caches unsaved edits of the outgoing template and loads the new one under a wait cursor.
		/// </summary>
		private void OnContextReportDefinitionChanged(object sender, OtherContextData.EventArgs e)
		{
			if (this.CurrentReportDefinition != null && m_ContextHelper.CurrentReportDefinition == this.CurrentReportDefinition.DataItem)
			{
				return;
			}

			try
			{
				this.Cursor = Cursors.WaitCursor;
				if(m_FormulaCheckDialog != null)
				{
					m_FormulaCheckDialog.FormulaCheckObject = null;
				}
				if (this.CurrentReportDefinition != null && this.CurrentReportDefinition.IsModified) //save in "old frame"
				{
					this.SaveToCache();
				}
				// A data object that is not a template gives null; LoadReportDefinitionData then
				// shows the error label or the creation view.
				this.LoadReportDefinitionData(e.Data.DataObject as IReportDefinition);
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Marks the data item as changed for the frame. When the template belongs to a parent
		/// other than the context's sequence or injection query, other frames are notified.
		/// </summary>
		private void OnCurrentReportDefinition_ModifiedChanged(object sender, EventArgs e)
		{
			if (this.IsCurrentReportModified)
			{
				this.CurrentReportDefinition.DataItem.ForceChanged();
				SendStudioNotificationExternalReportTemplateModified();
			}
		}

		private void OnPagePreviewButtonClicked(object sender, EventArgs e)
		{
			this.PagePreview();
		}

		private void OnClosePagePreviewButtonClicked(object sender, EventArgs e)
		{
			this.ClosePagePreview();
		}

		/// <summary>
		/// The preview tab's print button always opens the print dialog; quick print is not used
		/// from there.
		/// </summary>
		private void OnPrintPreviewRibbonTab_PrintButtonClicked(object sender, EventArgs e)
		{
			this.Print(false);
		}


		/// <summary>
		/// Ignored while the frame is closing. A save reloads only if the
		/// template changed after it was loaded. Other disposal reasons reload whenever the item
		/// still exists. Reading LastUpdateLogEntry on a deleted item throws
		/// ItemAlreadyDeletedException, which is what sends the editor to the creation view
		/// instead.
		/// </summary>
		private void OnDataItem_DataDisposed(object sender, DisposeEventArgs e)
		{
			// Example for a save: the template was loaded at log entry 41. If the saved item now
			// reports 42 it is reloaded; if it still reports 41 and a report is loaded, nothing
			// happens. The frame closing skips all of this.
			if (m_Environment.State.EnvironmentState != EnvironmentState.StudioClosing)
			{
				IReportDefinition report = sender as IReportDefinition;
				bool reloadReport = false;
				if (e.Reason == DisposeReason.Saved)
				{
					try
					{
						if (m_TransactionNumberOfLoadedReportTemplate == null || m_TransactionNumberOfLoadedReportTemplate.Value != report.LastUpdateLogEntry.Number || this.CurrentReportDefinition == null)
						{
							reloadReport = true;
						}
					}
					catch (ItemAlreadyDeletedException)
					{
						this.CurrentReportDefinition = null;
						this.New();
					}
				}
				else if (report != null)
				{
					try
					{
						long trNumber = report.LastUpdateLogEntry.Number; //throws ItemAlreadyDeletedException if item was removed
						reloadReport = true;
					}
					catch (ItemAlreadyDeletedException)
					{
						this.CurrentReportDefinition = null;
						this.New();
					}
					catch (NullReferenceException)
					{
						this.CurrentReportDefinition = null;
						this.New();
					}
				}

				// After a reload, the template's undo stack, found by its data item id, is
				// cleared; its commands were recorded against the report instance the reload
				// replaced. The external modification message is then re-evaluated.
				if (reloadReport)
				{
					this.ReloadReport(report, true);
					if (report != null)
					{
						IUndoRedo undoRedo = m_Environment.UndoRedo.FindStack(report.Id.ToString());
						if (undoRedo != null)
						{
							undoRedo.Clear();
						}
					}
					this.CheckShowExternalReportTemplateModifiedMessage();
				}
			}
		}

		/// <summary>
		/// A commit persists the template, so the report's modified flag is cleared. If an external
		/// modification was pending, the data item is reloaded and the message re-evaluated before
		/// the flag is reset.
		/// </summary>
		private void OnDataItem_Committed(object sender, DataItemCommittedEventArgs e)
		{
			if (this.CurrentReportDefinition != null && this.CurrentReportDefinition.IsModified)
			{
				this.CurrentReportDefinition.IsModified = false;
			}
			if (m_CurrentReportTemplateWasModifiedExternally)
			{
				this.CurrentReportDefinitionData.Reload();
				this.CheckShowExternalReportTemplateModifiedMessage();
				m_CurrentReportTemplateWasModifiedExternally = false;
			}
		}

		private void OnLicenseChanged(object sender, LicenseChangedEventArgs e)
		{
			CheckLicensing();
		}

		/// <summary>
		/// Column selections published by another view are applied to the current sheet as a
		/// command when the sheet allows it. A sequence data reload rebuilds the report, unless its
		/// data item holds pending modifications (see ReloadReport).
		/// </summary>
		private void OnContext_OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
		{
			if (e.Id == "SelectedReportTableColumnsInPrinterLayout")
			{
				if(CurrentReportDefinition != null && CurrentReportDefinition.CurrentSheet != null)
				{
					IChangeCommand command = CreateApplyReportTableColumnSelectionCommand();
					if (CurrentReportDefinition.CurrentSheet.MayExecute(command) == MayExecuteResult.OK)
					{
						CurrentReportDefinition.CurrentSheet.Execute(command);
					}
				}
			}
			else if (e.Id == "OtherContextData.SequenceReloadData")
			{
				if (this.CurrentReportDefinition != null)
				{
					ReloadReport(this.CurrentReportDefinition.DataItem, false);
				}
			}
		}

		/// <summary>
		/// Only keys from the spreadsheet with a report loaded are handled: F1 opens context help,
		/// Escape leaves format painter mode.
		/// </summary>
		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (sender == m_FormulaOneSpreadsheet && this.CurrentReportDefinition != null)
			{
				if (e.KeyCode == Keys.F1)
				{
					this.ShowHelp();
				}
				else if (e.KeyCode == Keys.Escape)
				{
					m_FormattingTab.PainterMode = FormattingTab.FormatPainterMode.None;
				}
			}
		}

		/// <summary>
		/// Ctrl plus wheel changes the view scale through the page layout tab's view scale command,
		/// executed on the report only if the report allows it.
		/// </summary>
		private void OnFormulaOneSpreadsheet_ScrollMouseWheel(object sender, ExtendedMouseWheelEventArgs e)
		{
			if (this.CurrentReportDefinition != null && e.Control)
			{
				int oldValue = this.CurrentReportDefinition.CurrentSheet.Renderer.ViewOptions.ViewScale;
				// Delta is divided by 20 and truncated toward zero: a Delta of 120 gives 6, so a
				// scale of 100 becomes 106. A Delta of 10 gives 0 and leaves the scale unchanged.
				int newValue = oldValue + (int)(e.Delta / 20.0); //zoom in steps 5 percent
				IChangeCommand command = m_PageLayoutTab.CreateViewScaleFactorCommand(newValue);
				if (this.CurrentReportDefinition.MayExecute(command) == MayExecuteResult.OK)
				{
					this.CurrentReportDefinition.Execute(command);
				}
			}
		}

		/// <summary>
		/// Rebuilds the spreadsheet context menu each time it opens. The blocks are added in this
		/// order: clipboard items, insertion items, cell format items, tools of each activated
		/// object kind, general format items. The index of the first item of each later block is
		/// recorded and turned into a group separator at the end. Cell format items start their own
		/// group only when there are no insertion items; otherwise they join the insertion group.
		/// </summary>
		private void OnBeforePopupContextMenu(object sender, CancelMouseEventArgs e)
		{
			this.popupMenuSpreadSheet.ParentBarItem.Items.Clear();
			IList<int> listOfPositionForBeginGroups = new List<int>();
			// Tabs refresh their state first, so the reused menu items reflect the current
			// selection.
			if (m_FormattingTab.ShouldUpdateRibbonControls)
			{
				m_FormattingTab.UpdateCurrentState();
			}
			this.popupMenuSpreadSheet.ParentBarItem.Items.AddRange(m_FormattingTab.ContextMenuItemsClipboard);

			BarItems barItemsInsert = m_InsertionTab.ContextMenuItems;
			if (barItemsInsert != null)
			{
				if (m_InsertionTab.ShouldUpdateRibbonControls)
				{
					m_InsertionTab.UpdateRibbonControls();
				}
				listOfPositionForBeginGroups.Add(this.popupMenuSpreadSheet.ParentBarItem.Items.Count);
				this.popupMenuSpreadSheet.ParentBarItem.Items.AddRange(barItemsInsert);
			}

			BarItems barItemsFormatCell = m_FormattingTab.ContextMenuItemsCell;
			if (barItemsFormatCell != null)
			{
				if (barItemsInsert == null)
				{
					listOfPositionForBeginGroups.Add(this.popupMenuSpreadSheet.ParentBarItem.Items.Count);
				}
				this.popupMenuSpreadSheet.ParentBarItem.Items.AddRange(barItemsFormatCell);
			}

			//Object tools
			foreach (KeyValuePair<string, PrinterLayoutObjectControlsInformation> entry in m_RegisteredObjectInfo)
			{
				if (entry.Value.IsActivated)
				{
					BarItems items = entry.Value.PrinterLayoutObjectControls.ContextMenuItems;
					if (items != null)
					{
						listOfPositionForBeginGroups.Add(this.popupMenuSpreadSheet.ParentBarItem.Items.Count);
						this.popupMenuSpreadSheet.ParentBarItem.Items.AddRange(items);
					}
				}
			}

			//Format cells, rows, columns, ...
			BarItems barItemsRest = m_FormattingTab.ContextMenuItemsFormatCells;
			if (barItemsRest != null)
			{
				listOfPositionForBeginGroups.Add(this.popupMenuSpreadSheet.ParentBarItem.Items.Count);
				this.popupMenuSpreadSheet.ParentBarItem.Items.AddRange(barItemsRest);
			}

			// Example: 3 clipboard items and 4 insertion items record index 3; one object tool
			// block of 2 items then records 7. Separators begin at items 3 and 7.
			foreach (int index in listOfPositionForBeginGroups)
			{
				this.popupMenuSpreadSheet.ParentBarItem.BeginGroupAt(this.popupMenuSpreadSheet.ParentBarItem.Items[index]);
			}
		}

		/// <summary>
		/// Copies the chosen template into the current parent. The name comes from
		/// FrameTransactionInfo.CreateUniqueName, applied to the parent's existing templates and
		/// the source name. If the copy does not load, the template the context still holds is
		/// loaded again.
		/// </summary>
		private void OnReportTemplateCreationControlOkButtonClicked(object sender, EventArgs eventArgs)
		{
			ReportDefinition.IReportDefinition newReportDefinition = this.ReportTemplateCreationControl.SelectedReportTemplate;
			if (newReportDefinition != null && newReportDefinition.DataItem != null)
			{
				IList reportDefinitionNames = null;
				if (m_ContextHelper.CurrentSequence != null)
				{
					reportDefinitionNames = m_ContextHelper.CurrentSequence.ReportDefinitions;
				}
				else if (m_ContextHelper.CurrentInjectionQuery != null)
				{
					reportDefinitionNames = m_ContextHelper.CurrentInjectionQuery.ReportDefinitions;
				}
				string name = FrameTransactionInfo.CreateUniqueName(reportDefinitionNames, newReportDefinition.DataItem.Name);
				IReportDefinition originalItem = newReportDefinition.DataItem;
				if (originalItem != null && originalItem.XmlData != null)
				{
					// The creation control is disposed before the load, so the spreadsheet view
					// replaces it.
					this.CleanUpCreationControl();
					if (!this.CreateAndLoadReport(name, string.Empty, false, originalItem))
					{
						this.LoadReportDefinitionData(m_ContextHelper.CurrentReportDefinition);
					}
				}
			}
		}

		/// <summary>
		/// Cancel restores the spreadsheet and reloads the template the context still holds.
		/// </summary>
		private void OnReportTemplateCreationControlCancelButtonClicked(object sender, EventArgs eventArgs)
		{
			m_FormulaOneSpreadsheet.Visible = true;
			this.LoadReportDefinitionData(m_ContextHelper.CurrentReportDefinition);
		}

		/// <summary>
		/// Read-only status changes are handled at once when activated and otherwise deferred
		/// through m_CheckSequenceReadOnly. External template modifications are only checked while
		/// activated.
		/// </summary>
		void OnEnvironment_Notify(object sender, FrameNotification.EventArgs e)
		{
			if (e.Notification.Type == FrameNotification.NotificationType.SequenceReadOnlyStatusChanged)
			{
				if (Activated)
				{
					this.CheckSequenceReadOnly();
				}
				else
				{
					m_CheckSequenceReadOnly = true;
				}
			}
			else if (e.Notification.Type == FrameNotification.NotificationType.ExternalReportTemplateModified && Activated)
			{
				this.CheckShowExternalReportTemplateModifiedMessage();
			}
		}

		/// <summary>
		/// A response to a message dismisses it. The reference and scale warnings stay off for the
		/// editor's lifetime; the link messages are switched off only for the objects that are
		/// currently selected.
		/// </summary>
		private void OnMessageBarController_UserResponded(object sender, UserResponseEventArgs e)
		{
			if (e.MessageId == m_MsgId_OutdatedExternalReferences)
			{
				m_ShowOutdatedExternalReferencesMessage = false;
			}
			if (e.MessageId == m_MsgId_ExternalLinkSource || e.MessageId == m_MsgId_ExternalLinkTargets)
			{
				foreach (var linkSourceObject in this.CurrentReportDefinition.CurrentSheet.SelectedSheetObjects)
				{
					linkSourceObject.ShowExternalLinkMessage = false;
				}
			}
			if (e.MessageId == m_MsgId_VerticalScaleToFitIsIgnored)
			{
				m_ShowVerticalScaleToFitIsIgnoredMessage = false;
			}
		}

		/// <summary>
		/// Link ids have the form sheetId_objectId and are split at the first underscore. For
		/// example "S1_7" switches to sheet S1 and selects its object 7. An id that starts with an
		/// underscore or has none is ignored. Clicking the no-data message opens the sequence
		/// picker.
		/// </summary>
		private void OnMessageBarController_NotificationLinkClicked(object sender, NotificationLinkClickedEventArgs e)
		{
			if (e.MessageId == m_MsgId_ExternalLinkSource || e.MessageId == m_MsgId_ExternalLinkTargets)
			{
				if (!String.IsNullOrEmpty(e.LinkId))
				{
					int separatorPosition = e.LinkId.IndexOf("_");
					if (separatorPosition > 0)
					{
						string sheetId = e.LinkId.Substring(0, separatorPosition);
						string objId = e.LinkId.Substring(separatorPosition + 1);
						if (!String.IsNullOrEmpty(sheetId) && !String.IsNullOrEmpty(objId))
						{
							var linkSourceObjects = CurrentReportDefinition.SheetCollection.Cast<ISheetDescription>().Where(sheet => sheet.Id == sheetId)
								.SelectMany(sheet => sheet.SheetObjectCollection.Cast<ISheetObject>(), (sheet, sheetObject) => new { sheet, sheetObject })
								.Where(a => a.sheetObject.Id == objId).Select(a => a.sheetObject);
							ISheetObject linkSourceObject = linkSourceObjects.ToList().FirstOrDefault();
							if (linkSourceObject != null)
							{
								CurrentReportDefinition.CurrentSheet = linkSourceObject.Parent;
								linkSourceObject.Select(SelectionType.Replace);
							}
						}
					}
				}
			}
			else if (e.MessageId == m_MsgId_NoDataLoaded)
			{
				this.SelectAndLoadSequenceForEditing();
			}
		}
		#endregion

		#region ***  Other Methods  ***
		/// <summary>
		/// Returns the preferred template, otherwise the first in the list, otherwise null; a null
		/// sequence gives null.
		/// </summary>
		private static IReportDefinition GetPreferredReportDefinitionData(ISequence sequence)
		{
			if (sequence == null)
			{
				return null;
			}
			IReportDefinition result = sequence.PreferredReportDefinition;
			if (result == null && sequence.ReportDefinitions.Count > 0)
			{
				result = sequence.ReportDefinitions[0];
			}
			return result;
		}

		/// <summary>
		/// Same rule as the sequence overload, applied to an injection query.
		/// </summary>
		private static IReportDefinition GetPreferredReportDefinitionData(IInjectionQueryDataItem injectionQuery)
		{
			if (injectionQuery == null)
			{
				return null;
			}
			IReportDefinition result = injectionQuery.PreferredReportDefinition;
			if (result == null && injectionQuery.ReportDefinitions.Count > 0)
			{
				result = injectionQuery.ReportDefinitions[0];
			}
			return result;
		}

		/// <summary>
		/// Points every ribbon tab and every already registered object tool at the newly loaded
		/// report, and deactivates all object tool presences so none remains from the previous
		/// report. Object tools registered later are initialized when
		/// InitializeReportObjectControls creates them.
		/// </summary>
		private void InitializeRibbonTabs(ReportDefinition.IReportDefinition reportDefinition)
		{
			if (m_FormattingTab != null)
			{
				m_FormattingTab.Initialize(reportDefinition, m_FormulaOneSpreadsheet.SheetDialogs, reportDefinition.Renderer.ColorTable.Palette); //Initialize must be called before ribbon tab items are added to ribbon control
			}

			if (m_InsertionTab != null)
			{
				m_InsertionTab.Initialize(reportDefinition);
			}

			if (m_PageLayoutTab != null)
			{
				m_PageLayoutTab.Initialize(reportDefinition);
			}

			foreach (KeyValuePair<string, PrinterLayoutObjectControlsInformation> entry in m_RegisteredObjectInfo)
			{
				m_Environment.FrameControls.DeactivateRibbonPresence(PrinterLayoutEditor.RibbonPresenceId + entry.Key);
			}

			//Registered object initialization
			if (m_RegisteredObjectInfo.ContainsKey(typeof(IGraphicalObject).Name))
			{
				GraphicalObjectControls graphicalObjectControls = m_RegisteredObjectInfo[typeof(IGraphicalObject).Name].PrinterLayoutObjectControls as GraphicalObjectControls;
				graphicalObjectControls.RibbonControl.Initialize(reportDefinition, m_FormulaOneSpreadsheet.SheetDialogs, m_FormulaOneSpreadsheet.Workbook.ColorTable.Palette);
			}

			if (m_RegisteredObjectInfo.ContainsKey(typeof(TableObjectControls).Name))
			{
				TableObjectControls tableObjectControls = m_RegisteredObjectInfo[typeof(TableObjectControls).Name].PrinterLayoutObjectControls as TableObjectControls;
				tableObjectControls.RibbonControl.Initialize(reportDefinition, m_FormulaOneSpreadsheet.SheetDialogs, m_FormulaOneSpreadsheet.Workbook.ColorTable.Palette);
			}

			if (m_RegisteredObjectInfo.ContainsKey(typeof(IReportFormulaObject).Name))
			{
				ReportFormulaObjectControls reportFormulaObjectControls = m_RegisteredObjectInfo[typeof(IReportFormulaObject).Name].PrinterLayoutObjectControls as ReportFormulaObjectControls;
				reportFormulaObjectControls.RibbonControl.Initialize(reportDefinition, m_FormulaOneSpreadsheet.SheetDialogs);
			}
		}

		private void UpdateReportObjectControls()
		{
			//we only update report objects if the SelectedSheetObjectList has changed. There are situations, when the
			//CommandTarget changes, but the SelectedSheetObjectList has not changed and all Controls should stay.
			if (!this.HasSelectedSheetObjectListChanged)
				return;

			// Every link is emptied and every entry deactivated first; the loop below adds targets
			// again only for selected objects that qualify.
			foreach (KeyValuePair<string, PrinterLayoutObjectControlsInformation> entry in m_RegisteredObjectInfo)
			{
				MultiChangeCommandTargetLink link = entry.Value.PrinterLayoutObjectControls.ChangeCommandTarget as MultiChangeCommandTargetLink;
				if (link != null)
				{
					link.ClearTargets();
				}

				entry.Value.IsActivated = false;
			}

			// Object tools are offered only for an editable, visible current sheet outside print
			// preview with exactly one sheet selected. Otherwise all links stay empty, and the
			// calls at the end hide the object tools.
			if (this.CurrentReportDefinition != null
					&& this.CurrentReportDefinition.CurrentSheet != null
					&& !Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment.DataPresentation_Extensions.IsReadOnly(m_Environment, this.CurrentReportDefinition.DataItem)
					&& this.CurrentReportDefinition.CurrentSheet.Visible
					&& !this.InPrintPreviewMode
					&& this.CurrentReportDefinition.Renderer.NumberOfSelectedSheets == 1)
			{
				CellRange selection = this.CurrentReportDefinition.CurrentSheet.Renderer.CellRenderer.Selection;

				// On a protected sheet, a protected active cell disables all object tools for this
				// selection.
				bool enableControls = true;

				//In case of a protected sheet, editing of object controls is disabled if the active cell is protected.
				if (this.CurrentReportDefinition.CurrentSheet.Protected && selection != null && this.CurrentReportDefinition.CurrentSheet.Renderer.CellRenderer.IsActiveCellProtected)
				{
					enableControls = false;
				}

				if (enableControls)
				{
					// Homogeneity is computed once for the whole selection; it decides whether the
					// type-specific plot, formula and report table tools are added.
					bool graphicalObjectsHomogen = this.AreSelectedObjectsHomogen(typeof(IGraphicalObject));
					bool cellObjectsHomogen = this.AreSelectedObjectsHomogen(typeof(ICellObject));
					foreach (ISheetObject sheetObject in this.CurrentReportDefinition.CurrentSheet.SelectedSheetObjects)
					{
						bool showObjectControl = false;
						// On an unprotected sheet every selected object qualifies. On a protected
						// sheet only unlocked graphical objects and cell objects that pass the
						// range test below qualify.
						if (!this.CurrentReportDefinition.CurrentSheet.Protected)
						{
							showObjectControl = true;
						}
						else
						{
							IGraphicalObject graphicalObject = sheetObject as IGraphicalObject;
							if (graphicalObject != null && !graphicalObject.Locked)
							{
								showObjectControl = true;
							}
							ICellObject cellObject = sheetObject as ICellObject;
							if (cellObject != null)
							{
								//In case of a protected sheet a cell object can only be selected if the current selection lies within the cell range of the cell object
								if (this.CurrentReportDefinition.CurrentSheet.Protected)
								{
									// Evaluated as (selection without sub ranges that fully
									// contains the object's range) or (selection lying inside the
									// object's range). For example, a selection B2:D5 qualifies an
									// object at C3:C4, and a selection C3 qualifies an object at
									// B2:D5.
									if (selection.NumberOfSubRanges <= 0 && selection.Intersect(cellObject.Range).Equals(cellObject.Range) || selection.IsIncludedBy(cellObject.Range))
									{
										showObjectControl = true;
									}
								}
								else
								{
									showObjectControl = true;
								}
							}
						}
						if (showObjectControl)
						{
							this.InitializeReportObjectControls(sheetObject, graphicalObjectsHomogen, cellObjectsHomogen);
						}
					}
				}
			}

			// The ribbon and the property window are recomputed even when no object qualified,
			// which hides tools left from the previous selection.
			this.ActivateRibbonTabs();
			this.ActivatePropertyWindowContent();
		}

		/// <summary>
		/// For graphical types it returns false as soon as two selected graphical objects differ in
		/// kind: plots compare by plot type, images and shapes by interface name. Other objects are
		/// ignored, and an empty selection counts as homogeneous. For cell types, all tables must
		/// share one id and all formula objects one formula, and their combined ranges must equal
		/// the current cell selection. With no contributing range at all the result is false.
		/// </summary>
		private bool AreSelectedObjectsHomogen(Type type)
		{
			if (type == typeof(IGraphicalObject))
			{
				string objType = "";
				foreach (ISheetObject sheetObject in this.CurrentReportDefinition.CurrentSheet.SelectedSheetObjects)
				{
					IGraphicalObject graphicalObject = sheetObject as IGraphicalObject;
					if (graphicalObject != null)
					{
						IPlotObject plotObject = sheetObject as IPlotObject;
						if (plotObject != null)
						{
							string plotType = plotObject.Plot.PlotType;
							if (!String.IsNullOrEmpty(objType) && objType != plotType)
							{
								return false;
							}
							objType = plotType;
						}
						IImageObject imageObject = sheetObject as IImageObject;
						if (imageObject != null)
						{
							if (!String.IsNullOrEmpty(objType) && objType != typeof(IImageObject).Name)
							{
								return false;
							}
							objType = typeof(IImageObject).Name;
						}
						IShapeObject shapeObject = sheetObject as IShapeObject;
						if (shapeObject != null)
						{
							if (!String.IsNullOrEmpty(objType) && objType != typeof(IShapeObject).Name)
							{
								return false;
							}
							objType = typeof(IShapeObject).Name;
						}
					}
				}
			}
			else if (type == typeof(ICellObject))
			{
				string objType = "";
				IList<CellRange> rangeList = new List<CellRange>();
				CellRange currentSelection = this.CurrentReportDefinition.CurrentSheet.Renderer.CellRenderer.Selection;

				foreach (ISheetObject sheetObject in this.CurrentReportDefinition.CurrentSheet.SelectedSheetObjects)
				{
					ICellObject cellObject = sheetObject as ICellObject;
					if (cellObject != null)
					{
						IReportTableObject reportTableObject = cellObject as IReportTableObject;
						if (reportTableObject != null)
						{
							string tableId = reportTableObject.Id;
							if (!String.IsNullOrEmpty(objType) && objType != tableId) //The content of the selected area must be homogen.
							{
								return false;
							}
							objType = tableId;
							// A table contributes ranges only if its intersection with the
							// selection equals the whole selection. With column selections the
							// intersection's sub ranges are added one by one.
							CellRange tableRange = currentSelection.Intersect(reportTableObject.GetExtendedRange());
							if (tableRange != null && tableRange.Equals(currentSelection)) //add subranges of table in case of columns selection here
							{
								if (tableRange.NumberOfSubRanges > 0)
								{
									foreach (CellRange subRange in tableRange.SubRanges)
									{
										rangeList.Add(subRange);
									}
								}
								else
								{
									rangeList.Add(tableRange);
								}
							}
						}
						IReportFormulaObject reportFormulaObject = sheetObject as IReportFormulaObject;
						if (reportFormulaObject != null)
						{
							if (!String.IsNullOrEmpty(objType) && !String.Equals(objType, reportFormulaObject.Formula)) //The content of the selected area must be homogen.
							{
								return false;
							}
							objType = reportFormulaObject.Formula;
							rangeList.Add(cellObject.Range);
						}
					}
				}
				// The ranges collected from tables and formulas must rebuild exactly the current
				// selection. A selection reaching past those cells does not match and gives false.
				if (rangeList.Count > 0)
				{
					CellRange selectedRange = new CellRange(rangeList);
					if (!selectedRange.Equals(currentSelection))
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Finds or creates the tool entry for every kind the object belongs to, and adds the
		/// object as a target of that entry's link. One object can feed several entries: a plot
		/// feeds the graphical tools and its plot-type tools, and a report table feeds the generic
		/// table tools and its table-type tools. Reused entries are marked activated here; new
		/// entries get their state from the constructor's last argument.
		/// </summary>
		private void InitializeReportObjectControls(ISheetObject sheetObject, bool homogenGraphicalObjects, bool homogenCellObjects)
		{
			MultiChangeCommandTargetLink link;

			IGraphicalObject graphicalObject = sheetObject as IGraphicalObject;
			if (graphicalObject != null)
			{
				string graphicalObjectTabKey = typeof(IGraphicalObject).Name;
				if (!m_RegisteredObjectInfo.ContainsKey(graphicalObjectTabKey))
				{
					GraphicalObjectControls graphicalObjectControls = new GraphicalObjectControls(m_Environment);

					graphicalObjectControls.RibbonControl.Initialize(this.CurrentReportDefinition, m_FormulaOneSpreadsheet.SheetDialogs, m_FormulaOneSpreadsheet.Workbook.ColorTable.Palette); //Initialize must be called before ribbon tab item is added to ribbon control

					link = new ReportMultiChangeCommandTargetLink(m_Environment);
					link.AddTarget(graphicalObject);
					graphicalObjectControls.ChangeCommandTarget = link;
					// Group colours: light yellow for graphics and generic table tools, coral for
					// charts, light blue for other plots, orange for formulas, light green for
					// table types.
					m_RegisteredObjectInfo.Add(graphicalObjectTabKey, new PrinterLayoutObjectControlsInformation(graphicalObjectControls, Color.LightYellow, PrinterLayoutObjectControlsInformation.ObjectCategory.Graphic, true));
				}
				else
				{
					link = m_RegisteredObjectInfo[graphicalObjectTabKey].PrinterLayoutObjectControls.ChangeCommandTarget as MultiChangeCommandTargetLink;
					link.AddTarget(graphicalObject);
					m_RegisteredObjectInfo[graphicalObjectTabKey].IsActivated = true;
				}
			}

			IPlotObject plotObject = sheetObject as IPlotObject;
			if (plotObject != null && homogenGraphicalObjects)
			{
				string plotTabKey = typeof(IPlotObject) + plotObject.Plot.PlotType; //For every plot object type a new tab is created
				// The key is the IPlotObject type's full name followed by the plot type string, so
				// each plot type gets its own entry.
				if (!m_RegisteredObjectInfo.ContainsKey(plotTabKey))
				{
					// Plots that supply no printer layout controls get no entry. For chart objects
					// without the Pro licence the controls are built but never registered, so the
					// next selection builds them again.
					IPrinterLayoutObjectControls plotControl = plotObject.Plot.CreatePrinterLayoutObjectControls();
					if (plotControl != null)
					{
						link = new ReportMultiChangeCommandTargetLink(m_Environment);
						link.AddTarget(plotObject);
						plotControl.ChangeCommandTarget = link;
						if (plotObject is IChartObject)
						{
							if (m_AllowGeneralCharting)
							{
								m_RegisteredObjectInfo.Add(plotTabKey, new PrinterLayoutObjectControlsInformation(plotControl, Color.LightCoral, PrinterLayoutObjectControlsInformation.ObjectCategory.Plot, Resources.ChartTools, true));
							}
						}
						else if (plotObject is IResultChartObject)
						{
							m_RegisteredObjectInfo.Add(plotTabKey, new PrinterLayoutObjectControlsInformation(plotControl, Color.LightBlue, PrinterLayoutObjectControlsInformation.ObjectCategory.Plot, Resources.ResultChartTools, true));
						}
						else
						{
							m_RegisteredObjectInfo.Add(plotTabKey, new PrinterLayoutObjectControlsInformation(plotControl, Color.LightBlue, PrinterLayoutObjectControlsInformation.ObjectCategory.Plot, String.Format(CultureInfo.CurrentCulture, Resources.PlotTools, PrinterLayoutPlotFactory.GetLocalizedName(plotObject.Plot.PlotType)), true));
						}
					}
				}
				else
				{
					link = m_RegisteredObjectInfo[plotTabKey].PrinterLayoutObjectControls.ChangeCommandTarget as MultiChangeCommandTargetLink;
					link.AddTarget(plotObject);
					m_RegisteredObjectInfo[plotTabKey].IsActivated = true;
				}
			}

			IReportFormulaObject formulaCellObject = sheetObject as IReportFormulaObject;
			if (formulaCellObject != null && homogenCellObjects)
			{
				string cellObjectTabKey = typeof(IReportFormulaObject).Name;
				if (!m_RegisteredObjectInfo.ContainsKey(cellObjectTabKey))
				{
					ReportFormulaObjectControls reportFormulaObjectControls = new ReportFormulaObjectControls(m_Environment);
					reportFormulaObjectControls.RibbonControl.Initialize(this.CurrentReportDefinition, m_FormulaOneSpreadsheet.SheetDialogs); //Initialize must be called before ribbon tab item is added to ribbon control

					link = new ReportMultiChangeCommandTargetLink(m_Environment);
					link.AddTarget(formulaCellObject);
					reportFormulaObjectControls.ChangeCommandTarget = link;
					m_RegisteredObjectInfo.Add(cellObjectTabKey, new PrinterLayoutObjectControlsInformation(reportFormulaObjectControls, Color.Orange, PrinterLayoutObjectControlsInformation.ObjectCategory.ReportFormula, true));
				}
				else
				{
					link = m_RegisteredObjectInfo[cellObjectTabKey].PrinterLayoutObjectControls.ChangeCommandTarget as MultiChangeCommandTargetLink;
					link.AddTarget(formulaCellObject);
					m_RegisteredObjectInfo[cellObjectTabKey].IsActivated = true;
				}
			}

			// Generic table tools target the whole report rather than the table, so their commands
			// are executed by the report definition.
			IReportTableObject reportTableObject = sheetObject as IReportTableObject;
			if (reportTableObject != null)
			{
				string tableObjectTabKey = typeof(TableObjectControls).Name;
				if (!m_RegisteredObjectInfo.ContainsKey(tableObjectTabKey))
				{
					TableObjectControls tableObjectControl = new TableObjectControls(m_Environment);
					tableObjectControl.RibbonControl.Initialize(this.CurrentReportDefinition, m_FormulaOneSpreadsheet.SheetDialogs, m_FormulaOneSpreadsheet.Workbook.ColorTable.Palette); //Initialize must be called before ribbon tab item is added to ribbon control

					link = new ReportMultiChangeCommandTargetLink(m_Environment);
					link.AddTarget(this.CurrentReportDefinition);
					tableObjectControl.ChangeCommandTarget = link;
					m_RegisteredObjectInfo.Add(tableObjectTabKey, new PrinterLayoutObjectControlsInformation(tableObjectControl, Color.LightYellow, PrinterLayoutObjectControlsInformation.ObjectCategory.ReportTable, true));
				}
				else
				{
					link = m_RegisteredObjectInfo[tableObjectTabKey].PrinterLayoutObjectControls.ChangeCommandTarget as MultiChangeCommandTargetLink;
					link.AddTarget(this.CurrentReportDefinition);
					m_RegisteredObjectInfo[tableObjectTabKey].IsActivated = true;
				}

				// Type-specific table tools, keyed by the table's report table type string, are
				// added only for a homogeneous selection.
				if (homogenCellObjects)
				{
					string reportTableTabKey = reportTableObject.Table.ReportTableType;
					if (!m_RegisteredObjectInfo.ContainsKey(reportTableTabKey))
					{
						IPrinterLayoutObjectControls reportTableControl = reportTableObject.Table.CreatePrinterLayoutObjectControls();
						if (reportTableControl != null)
						{
							link = new ReportMultiChangeCommandTargetLink(m_Environment);
							link.AddTarget(reportTableObject);
							reportTableControl.ChangeCommandTarget = link;
							m_RegisteredObjectInfo.Add(reportTableTabKey, new PrinterLayoutObjectControlsInformation(reportTableControl, Color.LightGreen, PrinterLayoutObjectControlsInformation.ObjectCategory.ReportTable, true));
						}
					}
					else
					{
						link = m_RegisteredObjectInfo[reportTableTabKey].PrinterLayoutObjectControls.ChangeCommandTarget as MultiChangeCommandTargetLink;
						link.AddTarget(reportTableObject);
						m_RegisteredObjectInfo[reportTableTabKey].IsActivated = true;
					}
				}
			}
		}

		/// <summary>
		/// Shows the property content of the last entry with targets that the dictionary
		/// enumeration reaches; with no such entry the window is cleared. Without a current sheet
		/// the window is left as it is.
		/// </summary>
		private void ActivatePropertyWindowContent()
		{
			if (this.CurrentReportDefinition == null)
			{
				m_Environment.PropertyWindow.Content = null;
				return;
			}

			if (this.CurrentReportDefinition.CurrentSheet == null)
			{
				return;
			}

			IPropertyWindowContent propWindowCnt = null;

			foreach (KeyValuePair<string, PrinterLayoutObjectControlsInformation> entry in m_RegisteredObjectInfo)
			{
				PrinterLayoutObjectControlsInformation objInfo = entry.Value;
				MultiChangeCommandTargetLink link = objInfo.PrinterLayoutObjectControls.ChangeCommandTarget as MultiChangeCommandTargetLink;
				if (link.CommandTargetCount > 0)
				{
					propWindowCnt = objInfo.PrinterLayoutObjectControls.PropertyWindowContent;
				}
			}

			m_Environment.PropertyWindow.Content = propWindowCnt;
		}

		/// <summary>
		/// Turns link target counts into frame ribbon presences. Entries without targets are
		/// deactivated. Entries with targets get a presence built on first use and are activated;
		/// plot and table-type groups also carry the generic graphical or table tool tabs. While a
		/// specific plot or table presence is active, the generic one is moved to the deactivate
		/// list. Deactivations run before activations.
		/// </summary>
		private void ActivateRibbonTabs()
		{
			IList<string> activeRibbonPresences = new List<string>();
			IList<string> nonActiveRibbonPresences = new List<string>();
			foreach (KeyValuePair<string, PrinterLayoutObjectControlsInformation> entry in m_RegisteredObjectInfo)
			{
				string ribbonPresenceKey = PrinterLayoutEditor.RibbonPresenceId + entry.Key;
				IRibbonPresence ribbonPresence = m_Environment.FrameControls.GetRibbonPresence(ribbonPresenceKey);
				MultiChangeCommandTargetLink link = entry.Value.PrinterLayoutObjectControls.ChangeCommandTarget as MultiChangeCommandTargetLink;
				if (link.CommandTargetCount == 0) //not active
				{
					if (ribbonPresence != null)
					{
						nonActiveRibbonPresences.Add(ribbonPresenceKey);
						// Forgetting the recorded presence makes the next pass with active tools
						// select the main first tab before activating them.
						if (m_ActivatedRibbonPresence == ribbonPresenceKey)
						{
							m_ActivatedRibbonPresence = null;
						}
					}
				}
				else //active
				{
					if (ribbonPresence == null) //Add Ribbon
					{
						ToolStripTabGroup toolStripTabGroup = new ToolStripTabGroup();
						toolStripTabGroup.Name = entry.Value.GroupName;
						toolStripTabGroup.Color = entry.Value.GroupColor;

						IList<ToolStripTabItem> tabItems;
						if (entry.Value.PrinterLayoutObjectControls.RibbonTabItems != null)
						{
							tabItems = new List<ToolStripTabItem>(entry.Value.PrinterLayoutObjectControls.RibbonTabItems);
						}
						else
						{
							tabItems = new List<ToolStripTabItem>();
						}

						//Show graphical object tool items for plot objects
						if (entry.Value.Category == PrinterLayoutObjectControlsInformation.ObjectCategory.Plot)
						{
							foreach (ToolStripTabItem item in m_RegisteredObjectInfo[typeof(IGraphicalObject).Name].PrinterLayoutObjectControls.RibbonTabItems)
							{
								tabItems.Add(item);
							}
							foreach (ToolStripTabItem item in tabItems)
							{
								item.Padding = new Padding(15, item.Padding.Top, 10, item.Padding.Bottom);
							}
						}

						//Show table object tool items for table objects
						if (entry.Value.Category == PrinterLayoutObjectControlsInformation.ObjectCategory.ReportTable)
						{
							foreach (ToolStripTabItem item in m_RegisteredObjectInfo[typeof(TableObjectControls).Name].PrinterLayoutObjectControls.RibbonTabItems)
							{
								tabItems.Add(item);
							}
							foreach (ToolStripTabItem item in tabItems)
							{
								item.Padding = new Padding(15, item.Padding.Top, 10, item.Padding.Bottom);
							}
						}

						// An entry without tab items gets no presence. Its key still enters the
						// active list, but the activation loop skips it because GetRibbonPresence
						// returns null.
						if (tabItems.Count > 0)
						{
							RibbonItem ribbonItem = new RibbonItem(toolStripTabGroup, tabItems);
							ribbonPresence = new RibbonPresence(ribbonPresenceKey, RibbonLevel.DataPresentationObjectContext, ribbonItem);
							m_Environment.FrameControls.SetRibbonPresence(ribbonPresence);
						}
					}

					// The graphical tool tab items are shared objects, so their padding is set on
					// every pass: 50 on the left when shown as the graphic group, 15 inside a plot
					// group.
					if (m_RegisteredObjectInfo.ContainsKey(typeof(IGraphicalObject).Name))
					{
						if (entry.Value.Category == PrinterLayoutObjectControlsInformation.ObjectCategory.Graphic)
						{
							foreach (ToolStripTabItem item in m_RegisteredObjectInfo[typeof(IGraphicalObject).Name].PrinterLayoutObjectControls.RibbonTabItems)
							{
								item.Padding = new Padding(50, item.Padding.Top, 10, item.Padding.Bottom);
							}
						}
						else if (entry.Value.Category == PrinterLayoutObjectControlsInformation.ObjectCategory.Plot)
						{
							foreach (ToolStripTabItem item in m_RegisteredObjectInfo[typeof(IGraphicalObject).Name].PrinterLayoutObjectControls.RibbonTabItems)
							{
								item.Padding = new Padding(15, item.Padding.Top, 10, item.Padding.Bottom);
							}
						}
					}

					activeRibbonPresences.Add(ribbonPresenceKey);

					//If Plot Type Ribbon is active: hide Shape Tools
					if (entry.Value.Category == PrinterLayoutObjectControlsInformation.ObjectCategory.Plot && activeRibbonPresences.Contains(RibbonPresenceId + typeof(IGraphicalObject).Name))
					{
						activeRibbonPresences.Remove(RibbonPresenceId + typeof(IGraphicalObject).Name);
						nonActiveRibbonPresences.Add(RibbonPresenceId + typeof(IGraphicalObject).Name);
					}

					//If Table Type Ribbon is active: hide Table Tools
					if (entry.Value.Category == PrinterLayoutObjectControlsInformation.ObjectCategory.ReportTable && activeRibbonPresences.Contains(RibbonPresenceId + typeof(TableObjectControls).Name))
					{
						activeRibbonPresences.Remove(RibbonPresenceId + typeof(TableObjectControls).Name);
						nonActiveRibbonPresences.Add(RibbonPresenceId + typeof(TableObjectControls).Name);
					}
				}
			}

			//Deactivate ribbon presences before activating
			foreach (string ribbonPresenceKey in nonActiveRibbonPresences)
			{
				m_Environment.FrameControls.DeactivateRibbonPresence(ribbonPresenceKey);
			}

			// With no object tools active, the main presence's first tab is selected unless it is
			// already the recorded one, and only while activated and not previewing. Otherwise, if
			// no presence is recorded, the main first tab is selected first; then each object
			// presence is activated, and the last one becomes the recorded presence.
			if (activeRibbonPresences.Count == 0 && m_ActivatedRibbonPresence != RibbonPresenceId)
			{
				if (m_Environment.FrameControls.GetRibbonPresence(PrinterLayoutEditor.RibbonPresenceId) != null && m_IsActivated && !this.InPrintPreviewMode)
				{
					m_Environment.FrameControls.ActivateRibbonTabItem(RibbonPresenceId, 0, 0); //activate formatting tools if no object tools are activated
					m_ActivatedRibbonPresence = PrinterLayoutEditor.RibbonPresenceId;
					return;
				}
			}
			else
			{
				if(m_ActivatedRibbonPresence == null)
				{
					m_Environment.FrameControls.ActivateRibbonTabItem(RibbonPresenceId, 0, 0);
				}

				foreach (string ribbonPresenceKey in activeRibbonPresences)
				{
					if (m_Environment.FrameControls.GetRibbonPresence(ribbonPresenceKey) != null)
					{
						m_Environment.FrameControls.ActivateRibbonPresence(ribbonPresenceKey);
						m_ActivatedRibbonPresence = ribbonPresenceKey;
					}
				}
			}

		}

		/// <summary>
		/// Warns and returns false when no printer is installed. Print, print settings and page
		/// preview depend on this check.
		/// </summary>
		private bool CheckPrinter()
		{
			string errorMessage;
			if (!PrintEngineUtilities.IsAnyPrinterInstalled(out errorMessage))
			{
				MessageBox.Show(this, errorMessage, Resources.CategoryName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Called before printing, exporting and previewing; with more than one sheet selected,
		/// assigning null clears the multi-sheet selection.
		/// </summary>
		private void RemoveMultiSheetSelection()
		{
			if (this.CurrentReportDefinition.Renderer.NumberOfSelectedSheets > 1)
			{
				this.CurrentReportDefinition.Renderer.SelectedSheets = null;
			}
		}

		/// <summary>
		/// Opens the help topic of the first selected object, or the workbook topic when nothing is
		/// selected.
		/// </summary>
		private void ShowHelp()
		{
			if (this.CurrentReportDefinition != null)
			{
				IList<ISheetObject> list = this.CurrentReportDefinition.CurrentSheet.SelectedSheetObjects;
				if (list.Count > 0)
				{
					ISheetObject obj = list[0];
					this.HelpManager.DisplayTopicId(this, obj.HelpTopicId);
				}
				else
				{
					this.HelpManager.DisplayTopicId(this, HelpTopicId.PrinterLayoutWorkbook_Tag);
				}
			}
		}

		/// <summary>
		/// Creates a new template data item from the source item under the current parent and
		/// registers it as a custom formula source. It optionally makes it the parent's preferred
		/// template, then loads it. The result is LoadReportDefinitionData's, which is true only
		/// for a completed load and false while the editor is inactive.
		/// </summary>
		private bool CreateAndLoadReport(string name, string comment, bool useAsDefault, IReportDefinition originalItem)
		{
			IReportDefinition newReportData = new Mivotor.Chromeleon.Data.ReportDefinition(originalItem, name, this.CurrentParentItem);

			ICustomFormulaSource source = newReportData as ICustomFormulaSource; //add custom formulas of report to custom formula source list
			OtherContextData customFormulaData = m_Environment.Context.GetOtherData("customFormulaData");
			// Without a broker in the context, the new template's formulas are not registered as a
			// source.
			CustomFormulaBroker broker = customFormulaData.DataObject as CustomFormulaBroker;
			if (broker != null)
			{
				broker.RegisterSource(source);
			}

			if (useAsDefault)
			{
				ISequence sequence = this.CurrentParentItem as ISequence;
				if (sequence != null)
				{
					sequence.PreferredReportDefinition = newReportData;
				}
				else
				{
					IInjectionQueryDataItem injQuery = this.CurrentParentItem as IInjectionQueryDataItem;
					if (injQuery != null)
					{
						injQuery.PreferredReportDefinition = newReportData;
					}
				}
			}

			bool wasCreated = this.LoadReportDefinitionData(newReportData);
			if (wasCreated)
			{
				m_FormulaOneSpreadsheet.Visible = true;
			}
			return wasCreated;
		}

		/// <summary>
		/// Returns early once disposed or before the spreadsheet exists. A granted count above 0
		/// for ReportDesignerPro enables Excel formulas, charts in the insertion tab and chart
		/// tools. The workbook designer also needs the per-user registry switch.
		/// </summary>
		private void CheckLicensing()
		{
			if (this.IsDisposed)
			{
				return;
			}
			if (m_FormulaOneSpreadsheet == null)
			{
				return;
			}
			lock (s_SyncLicensing)
			{
				ILicenseClient client = ServiceLocator.GetService<ILicenseClient>();
				ILicenseInfo result = client.GetLicense(LogonData.LicenseUserIdentification, new FeatureSet(LogonData.RequestedLicenses));
				bool isProVersion = result.GrantedLicense["ReportDesignerPro"] > 0;

				m_FormulaOneSpreadsheet.Workbook.AllowWorkbookDesigner = isProVersion && CheckWorkbookDesignerRegistryKey();
				m_FormulaOneSpreadsheet.Workbook.AllowExcelFormulas = isProVersion;
				if (m_InsertionTab != null)
				{
					m_InsertionTab.AllowCharts = isProVersion;
				}
				m_AllowGeneralCharting = isProVersion;
			}
		}

		/// <remarks>
		/// The workbook designer is only turned on if it is enabled in the registry of the current user.
		/// </remarks>
		private static bool CheckWorkbookDesignerRegistryKey()
		{
			try
			{
				RegistryKey key = Registry.CurrentUser.OpenSubKey(CM7WorkbookDesignerRegistryKey, false);
				if (key == null)
				{
					return false;
				}
				// Only a value of exactly 1 enables the designer. A missing value defaults to 0,
				// and a value that is not an int makes the cast throw, which the catch turns into
				// false.
				return (int)key.GetValue(RegistryValueEnabled, 0) == 1;
            }
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// (Public because of reflector and DataReadonlyHelper)
		/// </summary>
		public bool LoadReportDefinitionData(IReportDefinition reportDefinitionData)
		{
			// A deleted template is not loaded. If the context still points at it, the context is
			// moved to the parent's first remaining template, or to null when none remain, and the
			// call returns false.
			if (reportDefinitionData != null && reportDefinitionData.Deleted)
			{
				if (m_ContextHelper.CurrentReportDefinition == reportDefinitionData && this.CurrentParentItem != null)
				{
					if (this.ReportDefinitionList.Count > 0)
					{
						m_ContextHelper.CurrentReportDefinition = this.ReportDefinitionList[0];
					}
					else
					{
						m_ContextHelper.CurrentReportDefinition = null;
					}
				}
			}
			else
			{
				// While inactive, only the reload flag is set; the Activated setter performs the
				// load later.
				if (this.Activated)
				{
					// The SuppressCurrentCellChange scope wraps the whole load and is disposed
					// even when loading throws.
					using (SuppressCurrentCellChange suppressCurrentCellChange = new SuppressCurrentCellChange(m_FormulaOneSpreadsheet.Workbook))
					{
						try
						{
							Cursor.Current = Cursors.WaitCursor;
							m_IsLoadingReportTemplate = true;
							if (m_ReportDesignerErrorLabel != null)
							{
								m_ReportDesignerErrorLabel.Visible = false;
							}

							// Null data or a failed access check leads to the error and creation
							// branch below instead of a load.
							if (reportDefinitionData != null && AccessCheck.HasAccess(reportDefinitionData))
							{
								if (this.Visible) //only show if loaded in designer frame
								{
									this.ProgressAnimator.StartProgress(Resources.LoadingReport);
								}
								if (this.InPrintPreviewMode)
								{
									this.ClosePagePreviewIntern();
								}
								if(m_FormulaCheckDialog != null)
								{
									m_FormulaCheckDialog.FormulaCheckObject = null;
								}
								// A new report object is built only for a different data item or a
								// forced reload. The old one is disposed through the setter first,
								// and the template's own undo stack, keyed by its id, is activated
								// before the new report is created. Loading the same item again
								// only makes it visible.
								if (this.CurrentReportDefinitionData != reportDefinitionData || m_ReloadReportDefinition)
								{
									this.CurrentReportDefinition = null;
									m_Environment.UndoRedo.ActivateStack(reportDefinitionData.Id.ToString());
									this.CurrentReportDefinition = ReportDefinitionFactory.CreateReportDefinition(reportDefinitionData, m_Environment, m_UndoRedoChangeCommandTarget, m_FormulaOneSpreadsheet.Workbook);
								}
								else if (this.CurrentReportDefinition != null)
								{
									this.CurrentReportDefinition.Visible = true;
								}
								// The workbook takes the environment's read-only verdict for this
								// template.
								m_FormulaOneSpreadsheet.Workbook.ReadOnly = m_Environment.IsReadOnly(reportDefinitionData);
								this.CurrentReportDefinition.CurrentSheet.Visible = true;
								// Without a sample list in the context, the sequence stored in the
								// template is loaded as sample data. If that fails, or if samples
								// are already present, the sheet is rendered with what the context
								// holds.
								if (m_ContextHelper.CurrentSampleList == null && this.CurrentReportDefinition.SequenceForEditing != null)
								{
									if (!this.LoadSequenceForEditing(this.CurrentReportDefinition.SequenceForEditing))
									{
										this.CurrentReportDefinition.CurrentSheet.Render(RenderOptions.RenderAllSheetObjects);
									}
								}
								else
								{
									this.CurrentReportDefinition.CurrentSheet.Render(RenderOptions.RenderAllSheetObjects);
								}
								// The template stores the current sequence's URL, so a later load
								// without samples can load that sequence again.
								ISequence sequence = m_ContextHelper.CurrentSequence;
								if (sequence != null)
								{
									this.CurrentReportDefinition.SequenceForEditing = sequence.Url;
								}
								if(null != m_FormulaCheckDialog)
								{
									m_FormulaCheckDialog.FormulaCheckObject = this.CurrentReportDefinition as IFormulaCheckObject;
								}

								this.ResetFullSelectionIfSheetIsProtected();
								this.InitializeRibbonTabs(this.CurrentReportDefinition);
								m_UndoRedoChangeCommandTarget.ActiveChangeCommandTarget = this.CurrentReportDefinition;

								// Skipped during construction; every later load refreshes the
								// object controls here.
								if (!m_InInitMode)
								{
									this.UpdateReportObjectControls();
								}

								m_FormulaOneSpreadsheet.Visible = true;

								// Writing the data item back into the context makes
								// OnContextReportDefinitionChanged return early for this same
								// item.
								if (m_ContextHelper.CurrentReportDefinition != this.CurrentReportDefinition.DataItem)
								{
									m_ContextHelper.CurrentReportDefinition = this.CurrentReportDefinition.DataItem;
								}
								// Cleared only after a successful load; a refused or failed load
								// keeps the reload pending.
								m_ReloadReportDefinition = false;
								this.CheckNeedUpdateExternalReferences(false);
								this.CheckShowExternalLinkSourceMessage();
								this.CheckShowExternalLinkTargetsMessage();
								this.CheckShowVerticalScaleToFitIsIgnoredMessage();
								this.CheckDataLoadedForEditing();
								this.CheckShowExternalReportTemplateModifiedMessage();
								// Excel formulas are recalculated after all message checks, and a
								// creation view that was showing is disposed.
								this.CurrentReportDefinition.Renderer.RecalculateExcelFormulas();
								this.CleanUpCreationControl();
								return true;
							}
							else
							{
								//If the preferred report template is not available -> show error message
								Uri oldUrl = null;
								// The error text uses the URL of the parent's preferred template.
								// When no URL can be formed, the creation view opens instead.
								if (m_ContextHelper.CurrentSequence != null)
								{
									oldUrl = UriHelper.ConvertToUri(m_ContextHelper.CurrentSequence.PreferredReportDefinitionName, UriKind.Absolute);
								}
								else if (m_ContextHelper.CurrentInjectionQuery != null)
								{
									oldUrl = UriHelper.ConvertToUri(m_ContextHelper.CurrentInjectionQuery.PreferredReportDefinitionName, UriKind.Absolute);
								}
								if (oldUrl != null)
								{
									this.ReportDesignerErrorLabel.Text = String.Format(Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ExternalReportTemplateNotAvailable, Uri.UnescapeDataString(oldUrl.AbsoluteUri));
									this.ReportDesignerErrorLabel.Visible = true;
									m_FormulaOneSpreadsheet.Visible = false;
								}
								else
								{
									this.New();
								}
							}
						}
						catch (Exception ex)
						{
							// Any load failure replaces the sheet with the error label; the
							// finally block still resets the cursor, the loading flag and the
							// progress display.
							this.ReportDesignerErrorLabel.Text = ex.Message;
							this.ReportDesignerErrorLabel.Visible = true;
							m_FormulaOneSpreadsheet.Visible = false;
						}
						finally
						{
							Cursor.Current = Cursors.Default;
							m_IsLoadingReportTemplate = false;
							this.ProgressAnimator.StopProgress();
						}
					}
				}
				else
				{
					m_ReloadReportDefinition = true;
				}
			}
			// Reached on every path other than a completed load: deleted data, inactive editor, no
			// access, or an exception.
			return false;
		}

		/// <summary>
		/// Lets the user pick a sequence whose data is used for editing the report template
		/// </summary>
		internal void SelectAndLoadSequenceForEditing()
		{
			if (this.CurrentReportDefinition == null)
			{
				return;
			}
			using (ObjectPickerDialog objectPickerDialog = new ObjectPickerDialog())
			{
				objectPickerDialog.PickMode = PickMode.Pick;

				objectPickerDialog.AddFilter(ItemTypeId.Sequence);
				if (this.CurrentReportDefinition.SequenceForEditing != null)
				{
					objectPickerDialog.InitialUrl = this.CurrentReportDefinition.SequenceForEditing;
				}

				// Only the first picked URL is used, and only if the item cache resolves it as a
				// sequence; the no-data message is then re-evaluated.
				if (objectPickerDialog.ShowDialog(this) == DialogResult.OK && objectPickerDialog.SelectedUrls.Any())
				{
					Uri url = objectPickerDialog.SelectedUrls[0];

					ISequence sequence;
					if (ItemCache.TryGetItem(url, out sequence))
					{
						this.LoadSequenceForEditing(url);
						this.CheckDataLoadedForEditing();
					}
				}
			}
		}

		/// <summary>
		/// returns true if data is available
		/// </summary>
		private bool LoadSequenceForEditing(Uri sequenceUrl)
		{
			ISequence sequence;
			if (ItemCache.TryGetItem(sequenceUrl, out sequence))
			{
				IInjectionList items = sequence.Injections;
				m_ContextHelper.CurrentSampleList = new List<IInjection>(items);
				IInjection injection = null;
				if (items.Count > 0)
				{
					injection = items[0];
					m_ContextHelper.CurrentSample = injection;
				}

				IChannel channel = null;
				string channelName = sequence.GetResolvedPreferredChannel();
				// When a preferred name exists and an injection is present, the context's current
				// channel is not consulted even if TryGetChannel finds nothing; the sorted
				// fallbacks below then apply.
				if (!String.IsNullOrEmpty(channelName) && injection != null)
				{
					channel = ChannelHelpers.TryGetChannel(injection, channelName);
				}
				else if (m_ContextHelper.CurrentChannel != null && !String.IsNullOrEmpty(m_ContextHelper.CurrentChannel.ChannelName))
				{
					channel = m_ContextHelper.CurrentChannel;
				}

				if (channel == null && injection != null)
				{
					List<IChannel> channels = ChannelHelpers.GetAvailableEvaluationChannels(injection).ToList();
					channels.Sort(delegate(IChannel a, IChannel b) { return a.ChannelName.CompareTo(b.ChannelName); }); //ASCENDING ORDER
					channel = channels.FirstOrDefault();
				}

				if (channel == null && injection != null)
				{
					List<IChannel> channels = ChannelHelpers.GetAvailableChannels(injection).ToList();
					channels.Sort(delegate(IChannel a, IChannel b) { return a.ChannelName.CompareTo(b.ChannelName); }); //ASCENDING ORDER
					channel = channels.FirstOrDefault();
				}

				if (channel != null)
				{
					m_ContextHelper.CurrentChannel = channel;
				}
				else if (!String.IsNullOrEmpty(channelName))
				{
					m_ContextHelper.CurrentChannelName = channelName;
				}
				m_ContextHelper.CurrentComponent = m_ContextHelper.FindNextComponent();

				// The sheet is rendered with the newly loaded samples before the template stores
				// the sequence URL.
				this.CurrentReportDefinition.CurrentSheet.Render(RenderOptions.RenderAllSheetObjects);
				this.CurrentReportDefinition.SequenceForEditing = sequence.Url;
				this.HasSequenceLoadedForEditing = true;
				if (this.SequenceLoadedInStandaloneDesigner != null)
				{
					this.SequenceLoadedInStandaloneDesigner(this, new EventArgs());
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// (Public because of reflector and wizard)
		/// </summary>
		public void New()
		{
			if (this.InPrintPreviewMode)
			{
				this.ClosePagePreview();
			}
			CloseFormulaCheckDialog();

			m_InsertionTab.CloseInsertDialog();

			try
			{
				PrivilegeCheckHelper.CheckCreateReportPrivilege(this.CurrentParentItem);
				m_FormulaOneSpreadsheet.Visible = false;

				if (m_ReportDesignerErrorLabel != null)
				{
					m_ReportDesignerErrorLabel.Visible = false;
				}

				if (this.CurrentReportDefinition != null)
				{
					if (this.CurrentReportDefinition.IsModified)
					{
						this.CurrentReportDefinition.SaveToCache();
					}

					this.CurrentReportDefinition.Visible = false;
				}

				// A hidden creation control left from earlier is disposed, so the getter below
				// builds a fresh one; a visible one is reused.
				if (m_ReportTemplateCreationControl != null && !m_ReportTemplateCreationControl.Visible)
				{
					this.CleanUpCreationControl();
				}

				this.RemoveMessages();

				this.ReportTemplateCreationControl.CancelButtonEnabled = (m_ContextHelper.CurrentReportDefinition != null);
				this.ReportTemplateCreationControl.CurrentReportTemplate = this.CurrentReportDefinition;
				this.ReportTemplateCreationControl.Visible = true;
				if (m_FormattingTab != null)
				{
					m_FormattingTab.Initialize(null, null, null);
				}
				if (m_InsertionTab != null)
				{
					m_InsertionTab.Initialize(null);
				}
				if (m_PageLayoutTab != null)
				{
					m_PageLayoutTab.Initialize(null);
				}

				// The read-only check can replace the creation view with the read-only label right
				// away.
				this.CheckSequenceReadOnly();
			}
			catch (ReportDefinitionAccessDeniedException ex)
			{
				if (this.CurrentReportDefinition == null)
				{
					this.ReportDesignerErrorLabel.Text = ex.Message;
					this.ReportDesignerErrorLabel.Visible = true;
					m_FormulaOneSpreadsheet.Visible = false;
				}
				else
				{
					MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
				}
			}
		}

		/// <summary>
		/// (Public because of reflector)
		/// </summary>
		public void Save()
		{
			if (this.CurrentReportDefinition == null)
			{
				return;
			}
			if (this.CurrentReportDefinition.IsModified)
			{
				using (SuppressCurrentCellChange suppressCurrentCellChange = new SuppressCurrentCellChange(m_FormulaOneSpreadsheet.Workbook))
				{
					IList<IInjection> currentSampleList = m_ContextHelper.CurrentSampleList;

					IInjection currentSample = m_ContextHelper.CurrentSample;

					//Clear the context data that was loaded for editing before saving
					if(this.HasSequenceLoadedForEditing)
					{
						// An empty list, not null, is set here; CheckDataLoadedForEditing treats
						// only null as no data.
						m_ContextHelper.CurrentSampleList = new List<IInjection>();
						m_ContextHelper.CurrentSample = null;
						this.CurrentReportDefinition.Render(RenderOptions.RenderAllSheetObjects);
					}

					this.CurrentReportDefinition.SaveToCache();
					this.CurrentReportDefinition.IsModified = false;

					//Restore the context data
					m_ContextHelper.CurrentSampleList = currentSampleList;
					m_ContextHelper.CurrentSample = currentSample;
					this.CurrentReportDefinition.CurrentSheet.Render(RenderOptions.RenderAllSheetObjects);
				}
			}
		}

		/// <summary>
		/// (Public because of reflector)
		/// </summary>
		public void SaveToCache()
		{
			if (this.CurrentReportDefinition != null && !this.CurrentReportDefinition.DataItem.Deleted && this.CurrentReportDefinition.IsModified)
			{
				using (SuppressCurrentCellChange suppressCurrentCellChange = new SuppressCurrentCellChange(m_FormulaOneSpreadsheet.Workbook))
				{
					this.CurrentReportDefinition.SaveToCache();
				}
			}
		}

		/// <summary>
		/// (Public because of reflector)
		/// </summary>
		public void Print(bool quickPrint)
		{
			if (this.CurrentReportDefinition == null)
			{
				return;
			}
			if (!this.CheckPrinter())
			{
				return;
			}

			IChangeCommandTarget commandTarget = null;
			IPrintSettings resultingSettings = null;

			// Returns without printing when the helper reports a future algorithm version for the
			// current samples.
			if (AlgorithmVersionHelper.CheckForFutureAlgorithmVersion(m_ContextHelper.CurrentSampleList, true))
			{
				return;
			}

			if (quickPrint)
			{
				this.RemoveMultiSheetSelection();
				// Quick print forces CurrentInjection mode on the stored settings; after printing
				// the mode is set to CurrentSequence, not to its earlier value.
				this.CurrentReportDefinition.PrintSettings.PrintMode = ExecutionMode.CurrentInjection;
				resultingSettings = this.CurrentReportDefinition.PrintSettings;
			}
			else
			{
				if (this.InPrintPreviewMode)
				{
					commandTarget = m_SheetPreviewer;
				}
				else
				{
					commandTarget = this.CurrentReportDefinition;
				}
				using (PrintSettingsForm dlg = new PrintSettingsForm(PrintSettingsControl.EditMode.EditAndPrint, commandTarget, this.CreateBatchReportInjectionCollection(), m_ContextHelper.CurrentSample))
				{
					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						resultingSettings = dlg.EditingObject;
						this.RemoveMultiSheetSelection();
					}

				}
			}

			if (resultingSettings != null)
			{
				ISequence sequence = m_ContextHelper.CurrentSequence;
				try
				{
					// For electronic reports the user is first asked about external spectral
					// library references; declining returns before any lock. The sequence is then
					// locked recursively and released after printing or in the general exception
					// handler.
					if (sequence != null && resultingSettings.CreateElectronicReport)
					{
						LibraryReferenceStatus status = ExternalReferenceHelper.CheckForExternalSpectralLibraries(sequence);
						if (status.AffectedItemsFound)
						{
							var result = ElectronicReportDefinition.Utilities.ShowContinueWithExternalLibraryReferencesDlg(status.AffectedItems, this.FindForm());
							if (result == DialogResult.No)
							{
								return;
							}
						}
						sequence.LockRecursive();
					}

					BatchPrintEngine printEngine = null;
					using (WindowsProgressDialog progressDlg = new WindowsProgressDialog())
					{
						progressDlg.Show(this);
						string channelName = m_ContextHelper.CurrentChannelName;
						IComponent component = m_ContextHelper.CurrentComponent;
						using (ReportDefinition.IReportDefinition clonedReportDefinition = this.CurrentReportDefinition.Clone() as ReportDefinition.IReportDefinition)
						{
							printEngine = new BatchPrintEngine(progressDlg);
							IElectronicReport electronicReport;
							// CurrentInjection mode prints a one-injection collection and passes
							// the environment. Other modes pass the full sample list and the
							// channel name from the environment's channel context.
							if (resultingSettings.PrintMode == ExecutionMode.CurrentInjection)
							{
								electronicReport = printEngine.Print(clonedReportDefinition, this.CreateBatchReportInjectionCollection(resultingSettings.PrintMode), resultingSettings, BatchMode.BatchReport, m_Environment);
							}
							else
							{
								electronicReport = printEngine.Print(clonedReportDefinition, this.CreateBatchReportInjectionCollection(resultingSettings.PrintMode), m_Environment.Context.ChannelContextData.ChannelName, resultingSettings, BatchMode.BatchReport);
							}

							if(electronicReport != null)
							{
								if(electronicReport.Parent == null)
								{
									electronicReport.Parent = this.CurrentReportDefinition.DataItem.Parent;
								}
								this.CurrentReportDefinition.CurrentSheet.Render(RenderOptions.RenderAllSheetObjects);
								m_ContextHelper.CurrentElectronicReport = electronicReport;
								electronicReport.Lock();
							}
						}
						// Printing can leave a different channel or component in the context; the
						// values saved before printing are put back when they differ.
						if (channelName != m_ContextHelper.CurrentChannelName)
						{
							m_ContextHelper.CurrentChannelName = channelName;
						}
						if (component != m_ContextHelper.CurrentComponent)
						{
							m_ContextHelper.CurrentComponent = component;
						}
						if (quickPrint)
						{
							this.CurrentReportDefinition.PrintSettings.PrintMode = ExecutionMode.CurrentSequence;
						}
                        if (sequence != null && resultingSettings.CreateElectronicReport)
						{
							sequence.TryReleaseRecursiveLock();
						}
						// Linked objects on the other sheets are re-rendered, then the current
						// sheet only where it changed.
						this.RerenderAllLinkSourceObjects();
						this.CurrentReportDefinition.CurrentSheet.Render(RenderOptions.RenderAllSheetObjects | RenderOptions.RenderOnlyIfChanged);
					}

					if (printEngine != null && printEngine.Log.LogItems.Count() > 0) //Open dialog also if printing has been aborted
					{
						using (PrintLogDialog errorDlg = new PrintLogDialog(printEngine.Log))
						{
							errorDlg.ShowDialog(this);
						}
					}
					// Saving edited settings is offered only after printing through the dialog
					// (commandTarget set), when the settings changed and no electronic report was
					// created. Both privileges and a Yes answer are needed. The old value is
					// queried from the target and cloned, so the command keeps the prior settings
					// for undo.
					if (commandTarget != null && resultingSettings.IsModified && !resultingSettings.CreateElectronicReport)
					{
						bool hasModifyTemplatePrivilege = CurrentReportDefinition.QueryStatusBoolean("ReportDefinitionModifyReportTemplatePrivilege");
						bool hasModifySettingsPrivilege = CurrentReportDefinition.QueryStatusBoolean("PrintSettingsHasModifyPrintSettingsPrivilege");
						if (hasModifyTemplatePrivilege)
						{
							if (hasModifySettingsPrivilege && MessageBox.Show(this, Resources.Question_SavePrintSettings, Resources.CategoryName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
							{
								IPrintSettings newValue = resultingSettings;
								IPrintSettings oldValue = commandTarget.QueryStatus("PrintSettingsGetPrintSettings", null) as IPrintSettings;
								IChangeCommand command = CreatePrintSettingsCommand(newValue, oldValue.Clone() as IPrintSettings);
								if (commandTarget.MayExecute(command) == MayExecuteResult.OK)
								{
									commandTarget.Execute(command);
								}
							}
						}
					}
				}
				catch (RecursiveLockException ex)
				{
					// A failed recursive lock is reported as a warning; nothing was printed in
					// that case.
					ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.WarningReport);
				}
				catch (Exception ex)
				{
					ChromeleonExceptionHandler.ReportError(ex);
					if (sequence != null && resultingSettings.CreateElectronicReport)
					{
						sequence.TryReleaseRecursiveLock();
					}
				}
			}
		}

		/// <summary>
		/// (Public because of reflector)
		/// </summary>
		public void ShowPrintSettings()
		{
			if (this.CurrentReportDefinition == null)
			{
				return;
			}
			if (!this.CheckPrinter())
			{
				return;
			}

			IChangeCommandTarget commandTarget;
			if (this.InPrintPreviewMode)
			{
				commandTarget = m_SheetPreviewer;
			}
			else
			{
				commandTarget = this.CurrentReportDefinition;
			}

			using (PrintSettingsForm dlg = new PrintSettingsForm(PrintSettingsControl.EditMode.OnlyEdit, commandTarget, this.CreateBatchReportInjectionCollection(), m_ContextHelper.CurrentSample))
			{
				if (dlg.ShowDialog(this) == DialogResult.OK && dlg.EditingObject.IsModified)
				{
					IPrintSettings newValue = dlg.EditingObject;
					IPrintSettings oldValue = commandTarget.QueryStatus("PrintSettingsGetPrintSettings", null) as IPrintSettings; //necessary to get current values
					IChangeCommand command = CreatePrintSettingsCommand(newValue, oldValue.Clone() as IPrintSettings);
					if (commandTarget.MayExecute(command) == MayExecuteResult.OK)
					{
						commandTarget.Execute(command);
					}
				}
			}
		}

		/// <summary>
		/// (Public because of reflector)
		/// </summary>
		public void Export()
		{
			if (this.CurrentReportDefinition == null)
			{
				return;
			}

			IExportSettings resultingSettings = null;
			using (ExportSettingsForm dlg = new ExportSettingsForm(ExportSettingsControl.EditMode.EditAndExport, this.CurrentReportDefinition, this.CreateBatchReportInjectionCollection(), m_ContextHelper.CurrentSample, BatchMode.BatchReport))
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					resultingSettings = dlg.EditingObject;
					this.RemoveMultiSheetSelection();
				}
			}

			if (resultingSettings != null)
			{
				if(resultingSettings.ExportResultsToText
					|| resultingSettings.ExportResultsToPDF
					|| resultingSettings.ExportResultsToGAML
					|| resultingSettings.ExportResultsToExcel
					|| resultingSettings.ExportResultsToAnDI
					|| resultingSettings.ExportDataToRaw
					|| resultingSettings.ExportResultsToCmbx
					|| resultingSettings.CallExternalProgram)
				{
					if (AlgorithmVersionHelper.CheckForFutureAlgorithmVersion(m_ContextHelper.CurrentSampleList, true))
					{
						return;
					}
				}

				BatchExportEngine exportEngine = null;
				using (WindowsExportFileProgressDialog progressDlg = new WindowsExportFileProgressDialog())
				{
					progressDlg.Show(this);
					string channelName = m_ContextHelper.CurrentChannelName;
					IComponent component = m_ContextHelper.CurrentComponent;
					using (ReportDefinition.IReportDefinition clonedReportDefinition = this.CurrentReportDefinition.Clone() as ReportDefinition.IReportDefinition)
					{
						exportEngine = new BatchExportEngine(progressDlg);
						// CurrentInjection mode exports a one-injection collection and passes the
						// environment; other modes pass the full list and the environment's
						// channel name.
						if (resultingSettings.ExportMode == ExecutionMode.CurrentInjection)
						{
							exportEngine.Export(clonedReportDefinition, this.CreateBatchReportInjectionCollection(resultingSettings.ExportMode), resultingSettings, BatchMode.BatchReport, m_Environment);
						}
						else
						{
							exportEngine.Export(clonedReportDefinition, this.CreateBatchReportInjectionCollection(resultingSettings.ExportMode), m_Environment.Context.ChannelContextData.ChannelName, resultingSettings, BatchMode.BatchReport);
						}
					}
					if (channelName != m_ContextHelper.CurrentChannelName)
					{
						m_ContextHelper.CurrentChannelName = channelName;
					}
					if (component != m_ContextHelper.CurrentComponent)
					{
						m_ContextHelper.CurrentComponent = component;
					}

					this.RerenderAllLinkSourceObjects();
					this.CurrentReportDefinition.CurrentSheet.Render(RenderOptions.RenderAllSheetObjects | RenderOptions.RenderOnlyIfChanged);
				}

				if (exportEngine != null && exportEngine.Log.LogItems.Count() > 0) //Open dialog also if export has been aborted
				{
					using (ExportLogDialog errorDlg = new ExportLogDialog(exportEngine.Log))
					{
						errorDlg.ShowDialog(this);
					}
				}

				if (resultingSettings.IsModified)
				{
					bool hasModifyTemplatePrivilege = CurrentReportDefinition.QueryStatusBoolean("ReportDefinitionModifyReportTemplatePrivilege");
					bool hasModifySettingsPrivilege = CurrentReportDefinition.QueryStatusBoolean("ExportSettingsHasModifyExportSettingsPrivilege");
					//See "Print"
					if(hasModifyTemplatePrivilege)
					{
						if (hasModifySettingsPrivilege && MessageBox.Show(this, Resources.Question_SaveExportSettings, Resources.CategoryName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
						{
							IExportSettings newValue = resultingSettings;
							IExportSettings oldValue = this.CurrentReportDefinition.ExportSettings.Clone() as IExportSettings;
							IChangeCommand command = this.CreateExportSettingsCommand(newValue, oldValue);
							if (this.CurrentReportDefinition.MayExecute(command) == MayExecuteResult.OK)
							{
								this.CurrentReportDefinition.Execute(command);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// (Public because of reflector)
		/// </summary>
		public void ShowExportSettings()
		{
			if (this.CurrentReportDefinition == null)
			{
				return;
			}

			// Edit-only export dialog; a modified result is applied to the report as a command
			// holding a clone of the previous settings.
			using (ExportSettingsForm dlg = new ExportSettingsForm(ExportSettingsControl.EditMode.OnlyEdit, this.CurrentReportDefinition, this.CreateBatchReportInjectionCollection(), m_ContextHelper.CurrentSample, BatchMode.BatchReport))
			{
				if (dlg.ShowDialog(this) == DialogResult.OK && dlg.EditingObject.IsModified)
				{
					IExportSettings newValue = dlg.EditingObject;
					IExportSettings oldValue = this.CurrentReportDefinition.ExportSettings.Clone() as IExportSettings;
					IChangeCommand command = this.CreateExportSettingsCommand(newValue, oldValue);
					if (this.CurrentReportDefinition.MayExecute(command) == MayExecuteResult.OK)
					{
						this.CurrentReportDefinition.Execute(command);
					}
				}
			}
		}

		/// <summary>
		/// (Public because of reflector and DataReadonlyHelper)
		/// </summary>
		public void PagePreview()
		{
			if (this.CurrentReportDefinition == null)
			{
				return;
			}
			if (this.InPrintPreviewMode)
			{
				return;
			}
			if (!this.CheckPrinter())
			{
				return;
			}

			try
			{
				Cursor.Current = Cursors.WaitCursor;

				if (this.Activated)
				{
					this.ProgressAnimator.StartProgress(Resources.PreparingPagePreview);
				}

				m_FormulaOneSpreadsheet.Visible = false;
				this.RemoveMultiSheetSelection();
				this.CloseFormulaCheckDialog();
				m_InsertionTab.CloseInsertDialog();

				// Set before Preview runs, so the undo proxy already points at the previewer while
				// pages are rendered.
				this.InPrintPreviewMode = true;

				m_SheetPreviewer.Preview(this.CurrentReportDefinition);

				IRibbonPresence printPreviewRibbonPresence = m_Environment.FrameControls.GetRibbonPresence(PrinterLayoutEditor.PrintPreviewRibbonPresenceId);
				if (printPreviewRibbonPresence == null) //Add Ribbon
				{
					if (m_PrintPreviewRibbonTab == null)
					{
						m_PrintPreviewRibbonTab = new PrintPreviewRibbonTab(m_Environment, m_SheetPreviewer);
						m_PrintPreviewRibbonTab.ClosePagePreviewButtonClicked += this.OnClosePagePreviewButtonClicked;
						m_PrintPreviewRibbonTab.PrintButtonClicked += this.OnPrintPreviewRibbonTab_PrintButtonClicked;
					}
					RibbonItem printPreviewRibbonItems = new RibbonItem(m_PrintPreviewRibbonTab.RibbonTab);
					printPreviewRibbonPresence = new RibbonPresence(PrinterLayoutEditor.PrintPreviewRibbonPresenceId, RibbonLevel.DataPresentationObject, printPreviewRibbonItems);
					m_Environment.FrameControls.SetRibbonPresence(printPreviewRibbonPresence);
				}
				// The report is hidden while the preview control fills the editor.
				this.CurrentReportDefinition.Visible = false;
				m_PrintPreviewControl.Visible = true;
				m_PrintPreviewControl.Dock = DockStyle.Fill;
				m_PrintPreviewControl.Focus();

				m_Environment.FrameControls.ActivateRibbonPresence(PrinterLayoutEditor.PrintPreviewRibbonPresenceId);
				m_Environment.FrameControls.DeactivateRibbonPresence(PrinterLayoutEditor.RibbonPresenceId);

				this.UpdateReportObjectControls();
				this.RemoveMessage_ExternalLinks();

				m_Environment.FrameControls.ActivateRibbonTabItem(PrinterLayoutEditor.PrintPreviewRibbonPresenceId, 0, 0);

				IChangeCommand command = CreateOpenPagePreviewCommand();
				m_Environment.UndoRedo.AddCommand(command, this);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
				this.ProgressAnimator.StopProgress();
			}
		}

		/// <summary>
		/// Is also called while closing frame
		/// </summary>
		private void ClosePagePreviewIntern()
		{
			this.InPrintPreviewMode = false;

			m_Environment.FrameControls.ActivateRibbonPresence(PrinterLayoutEditor.RibbonPresenceId);
			m_Environment.FrameControls.DeactivateRibbonPresence(PrinterLayoutEditor.PrintPreviewRibbonPresenceId);
			m_Environment.FrameControls.ActivateRibbonTabItem(PrinterLayoutEditor.RibbonPresenceId, 0, 0);
			m_PrintPreviewControl.Visible = false;

			m_SheetPreviewer.CleanUp();

			IChangeCommand command = CreateClosePagePreviewCommand();
			m_Environment.UndoRedo.AddCommand(command, this);
		}

		/// <summary>
		/// Leaves preview, re-renders linked objects, shows the report and the spreadsheet again,
		/// and re-evaluates the messages that preview suppressed. The page layout tab is
		/// re-initialized and the object controls refreshed.
		/// </summary>
		public void ClosePagePreview()
		{
			if (this.CurrentReportDefinition == null)
			{
				return;
			}

			try
			{
				Cursor.Current = Cursors.WaitCursor;
				ClosePagePreviewIntern();
				this.RerenderAllLinkSourceObjects();
				this.CurrentReportDefinition.Visible = true;
				m_FormulaOneSpreadsheet.Visible = true;
				this.CurrentReportDefinition.CurrentSheet.Render(RenderOptions.RenderAllSheetObjects | RenderOptions.RenderOnlyIfChanged);
				this.CheckNeedUpdateExternalReferences();
				this.CheckShowExternalLinkSourceMessage();
				this.CheckShowExternalLinkTargetsMessage();
				this.CheckShowVerticalScaleToFitIsIgnoredMessage();
				if(m_PageLayoutTab != null)
				{
					m_PageLayoutTab.Initialize(this.CurrentReportDefinition);
				}

				this.UpdateReportObjectControls();
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Forces the report to be rebuilt from its data item. A reload that does not come from
		/// disposal is skipped for the loaded item while the data transaction context holds
		/// modifications for it, so unsaved edits are not replaced.
		/// </summary>
		private void ReloadReport(IReportDefinition report, bool wasDisposed)
		{
			if (!wasDisposed && this.CurrentReportDefinition != null && this.CurrentReportDefinition.DataItem == report && DataTransactionContext.ContainsModifications(this.CurrentReportDefinition.DataItem))
			{
				return;
			}
			m_ReloadReportDefinition = true;
			this.LoadReportDefinitionData(report);
		}

		/// <summary>
		/// Reuses one modeless dialog and recreates it after disposal. An open dialog is brought to
		/// front instead of reinitialized, and the formulas are checked on every call.
		/// </summary>
		public void ShowFormulaCheckDialog()
		{
			if(null == m_FormulaCheckDialog || m_FormulaCheckDialog.IsDisposed)
			{
				m_FormulaCheckDialog = new FormulaCheckDialog(m_Environment.UndoRedo, HelpTopicId.ViewReportFormulaDialog_Tag,  m_ContextHelper.CurrentReportDefinition as ICustomFormulaSource, m_ContextHelper.CurrentSequence);
			}
			if(false == m_FormulaCheckDialog.Visible)
			{
				m_FormulaCheckDialog.FormulaCheckObject = this.CurrentReportDefinition as IFormulaCheckObject;
				m_FormulaCheckDialog.Show(this);
			}
			else
			{
				m_FormulaCheckDialog.BringToFront();
			}
			m_FormulaCheckDialog.CheckFormulas();
		}

		private void CloseFormulaCheckDialog()
		{
			if (m_FormulaCheckDialog != null)
			{
				m_FormulaCheckDialog.Close();
			}
		}

		/// <summary>
		/// Applies the read-only verdict to the workbook, for the loaded template or, when none is
		/// loaded, the current sequence. While the creation view is showing, read-only replaces it
		/// with a label that says whether the sequence is signed or only read-only. When read-only
		/// ends, the label is removed and the creation view shown again. With nothing to check it
		/// returns early and keeps the pending flag.
		/// </summary>
		private void CheckSequenceReadOnly()
		{
			IDataItem dataItem = null;
			if (this.CurrentReportDefinitionData != null)
			{
				dataItem = this.CurrentReportDefinitionData;
			}
			else if (m_ContextHelper.CurrentSequence != null)
			{
				dataItem = m_ContextHelper.CurrentSequence;
			}
			if (dataItem == null)
			{
				return;
			}

			bool readOnly = m_Environment.IsReadOnly(dataItem);
			m_FormulaOneSpreadsheet.Workbook.ReadOnly = readOnly;
			if (m_ReportTemplateCreationControl != null)
			{
				if (m_ReportTemplateCreationControl.Visible)
				{
					m_ReportTemplateCreationControl.Visible = !readOnly;
					if (readOnly)
					{
						if (!this.Controls.Contains(this.ReadOnlyLabel))
						{
							this.Controls.Add(this.ReadOnlyLabel);
						}
						if (m_ContextHelper.CurrentSequence != null && m_ContextHelper.CurrentSequence.ElectronicSignature.Status != SignatureStatus.None)
						{
							this.ReadOnlyLabel.Text = Resources.Wizard_SequenceIsSigned;
						}
						else
						{
							this.ReadOnlyLabel.Text = Resources.Wizard_SequenceIsReadOnly;
						}
						this.ReadOnlyLabel.Visible = true;
						this.ReadOnlyLabel.Dock = DockStyle.Fill;
					}
					else if (m_ReadOnlyLabel != null && m_ReadOnlyLabel.Visible)
					{
						Controls.Remove(this.ReadOnlyLabel);
					}
				}
				else if (!readOnly && m_ReadOnlyLabel != null && m_ReadOnlyLabel.Visible)
				{
					Controls.Remove(this.ReadOnlyLabel);
					m_ReportTemplateCreationControl.Visible = true;
				}
			}
			this.UpdateReportObjectControls();
			if (m_InPrintPreviewMode)
			{
				m_PrintPreviewRibbonTab.UpdateCurrentState();
			}
			m_CheckSequenceReadOnly = false;
		}

		/// <summary>
		/// Clears every message bar entry this editor owns; used on deactivation and when switching
		/// to the creation view.
		/// </summary>
		private void RemoveMessages()
		{
			this.RemoveMessage_OutdatedExternalReferences();
			this.RemoveMessage_ExternalLinks();
			this.RemoveMessage_VerticalScaleToFitIsIgnored();
			this.RemoveMessage_NoDataLoaded();
			RemoveMessage_ExternalReportTemplateModified();
		}

		private void RemoveMessage_OutdatedExternalReferences()
		{
			if (m_Environment.FrameControls.MessageBarController.ContainsMessage(m_MsgId_OutdatedExternalReferences))
			{
				m_Environment.FrameControls.MessageBarController.ClearMessage(m_MsgId_OutdatedExternalReferences);
			}
		}

		private void RemoveMessage_ExternalLinks()
		{
			if (m_Environment.FrameControls.MessageBarController.ContainsMessage(m_MsgId_ExternalLinkSource))
			{
				m_Environment.FrameControls.MessageBarController.ClearMessage(m_MsgId_ExternalLinkSource);
			}
			if (m_Environment.FrameControls.MessageBarController.ContainsMessage(m_MsgId_ExternalLinkTargets))
			{
				m_Environment.FrameControls.MessageBarController.ClearMessage(m_MsgId_ExternalLinkTargets);
			}
		}

		private void RemoveMessage_VerticalScaleToFitIsIgnored()
		{
			if (m_Environment.FrameControls.MessageBarController.ContainsMessage(m_MsgId_VerticalScaleToFitIsIgnored))
			{
				m_Environment.FrameControls.MessageBarController.ClearMessage(m_MsgId_VerticalScaleToFitIsIgnored);
			}
		}

		private void RemoveMessage_NoDataLoaded()
		{
			if (m_Environment.FrameControls.MessageBarController.ContainsMessage(m_MsgId_NoDataLoaded))
			{
				m_Environment.FrameControls.MessageBarController.ClearMessage(m_MsgId_NoDataLoaded);
			}
		}

		private void RemoveMessage_ExternalReportTemplateModified()
		{
			if (m_Environment.FrameControls.MessageBarController.ContainsMessage(m_MsgId_ExternalReportTemplateModified))
			{
				m_Environment.FrameControls.MessageBarController.ClearMessage(m_MsgId_ExternalReportTemplateModified);
			}
		}

		/// <summary>
		/// With checkOnlyIfVisible, the default, nothing happens while the control is hidden.
		/// Outdated references without auto-update add a warning once, unless the user dismissed
		/// it. With auto-update they are updated at once when the report is visible, otherwise the
		/// warning is removed. Up-to-date references also remove the warning.
		/// </summary>
		private void CheckNeedUpdateExternalReferences(bool checkOnlyIfVisible = true)
		{
			if (this.CurrentReportDefinition == null)
			{
				return;
			}
			if (checkOnlyIfVisible && !this.Visible)
			{
				return;
			}
			bool needUpdateExternalReferences = CurrentReportDefinition.QueryStatusBoolean("ReportDefinitionNeedUpdateExternalReferences");
			if (needUpdateExternalReferences)
			{
				if (m_ShowOutdatedExternalReferencesMessage)
				{
					if (!CurrentReportDefinition.AutoUpdateExternalReferences)
					{
						if (!m_Environment.FrameControls.MessageBarController.ContainsMessage(m_MsgId_OutdatedExternalReferences))
						{
							m_MsgId_OutdatedExternalReferences = m_Environment.FrameControls.MessageBarController.AddMessage(Resources.MSGBAR_OutdatedExternalReferences, MessageImportance.Warning);
						}
					}
				}
				if (CurrentReportDefinition.AutoUpdateExternalReferences)
				{
					if (CurrentReportDefinition.Visible)
					{
						this.UpdateExternalReferences();
					}
					else
					{
						this.RemoveMessage_OutdatedExternalReferences();
					}
				}
			}
			else
			{
				this.RemoveMessage_OutdatedExternalReferences();
			}
		}

		private void RecalculateExcelFormulas()
		{
			if(this.CurrentReportDefinition == null)
			{
				return;
			}
			this.CurrentReportDefinition.Renderer.RecalculateExcelFormulas();
		}

		/// <summary>
		/// Keeps the message bar in step with the report's link source text: cleared when empty,
		/// replaced when the text differs, left alone when unchanged. Nothing happens in print
		/// preview.
		/// </summary>
		private void CheckShowExternalLinkSourceMessage()
		{
			if (m_Environment != null && !this.InPrintPreviewMode)
			{
				IMultiMessageBarController controller = m_Environment.FrameControls.MessageBarController;
				string notificationMessage = CurrentReportDefinition != null ? CurrentReportDefinition.QueryStatus("SheetExternalLinkSourceNotificationMessage") as string : null;
				if (String.IsNullOrEmpty(notificationMessage) && controller.ContainsMessage(m_MsgId_ExternalLinkSource))
				{
					controller.ClearMessage(m_MsgId_ExternalLinkSource);
				}
				if (!String.IsNullOrEmpty(notificationMessage))
				{
					if (!controller.ContainsMessage(m_MsgId_ExternalLinkSource) || controller.GetMessage(m_MsgId_ExternalLinkSource).Message != notificationMessage)
					{
						controller.ClearMessage(m_MsgId_ExternalLinkSource);
						m_MsgId_ExternalLinkSource = controller.AddMessage(notificationMessage);
					}
				}
			}
		}

		/// <summary>
		/// Warns when the page setup fits to pages while auto-repeat is enabled on the current
		/// sheet, unless the user dismissed it; clears the warning otherwise.
		/// </summary>
		private void CheckShowVerticalScaleToFitIsIgnoredMessage()
		{
			if (m_Environment != null && CurrentReportDefinition != null)
			{
				IPageSetup pageSetup = CurrentReportDefinition.CurrentSheet.Renderer.PageSetup;
				if (m_ShowVerticalScaleToFitIsIgnoredMessage && pageSetup.FitToPages && CurrentReportDefinition.CurrentSheet.AutoRepeatAreaDescription.IsAutoRepeatingEnabled)
				{
					if (!m_Environment.FrameControls.MessageBarController.ContainsMessage(m_MsgId_VerticalScaleToFitIsIgnored))
					{
						m_MsgId_VerticalScaleToFitIsIgnored = m_Environment.FrameControls.MessageBarController.AddMessage(Resources.MSGBAR_VerticalScaleToFitIsIgnored, MessageImportance.Warning);
					}
				}
				else
				{
					if (m_Environment.FrameControls.MessageBarController.ContainsMessage(m_MsgId_VerticalScaleToFitIsIgnored))
					{
						m_Environment.FrameControls.MessageBarController.ClearMessage(m_MsgId_VerticalScaleToFitIsIgnored);
					}
				}
			}
		}

		/// <summary>
		/// Shows the no-data warning while the context has no sample list, and removes it once
		/// there is one.
		/// </summary>
		private void CheckDataLoadedForEditing()
		{
			if (m_ContextHelper != null && CurrentReportDefinition != null)
			{
				if (m_ContextHelper.CurrentSampleList == null)
				{
					if (!m_Environment.FrameControls.MessageBarController.ContainsMessage(m_MsgId_NoDataLoaded))
					{
						m_MsgId_NoDataLoaded = m_Environment.FrameControls.MessageBarController.AddMessage(Resources.MSGBAR_NoDataIsLoadedForEditing, MessageImportance.Warning);
					}
				}
				else
				{
					RemoveMessage_NoDataLoaded();
				}
			}
		}

		/// <summary>
		/// Same rule as the link source message, applied to the link targets text.
		/// </summary>
		private void CheckShowExternalLinkTargetsMessage()
		{
			if (m_Environment != null && !this.InPrintPreviewMode)
			{
				IMultiMessageBarController controller = m_Environment.FrameControls.MessageBarController;
				string notificationMessage = CurrentReportDefinition != null ? CurrentReportDefinition.QueryStatus("SheetExternalLinkTargetsNotificationMessage") as string : null;
				if (String.IsNullOrEmpty(notificationMessage) && controller.ContainsMessage(m_MsgId_ExternalLinkTargets))
				{
					controller.ClearMessage(m_MsgId_ExternalLinkTargets);
				}
				if (!String.IsNullOrEmpty(notificationMessage))
				{
					if (!controller.ContainsMessage(m_MsgId_ExternalLinkTargets) || controller.GetMessage(m_MsgId_ExternalLinkTargets).Message != notificationMessage)
					{
						controller.ClearMessage(m_MsgId_ExternalLinkTargets);
						m_MsgId_ExternalLinkTargets = controller.AddMessage(notificationMessage);
					}
				}
			}
		}

		/// <summary>
		/// After the early returns, the message is cleared first, so a reverted change no longer
		/// shows it. A warning is added when the loaded template's parent differs from the
		/// context's sequence or injection query, or no parent is in context, and the data item has
		/// a transaction but is not among the environment's modified items.
		/// </summary>
		private void CheckShowExternalReportTemplateModifiedMessage()
		{
			if (this.m_Environment == null || m_Environment.FrameControls.MessageBarController == null || m_Environment.ActiveCategory == null || m_ContextHelper == null)
			{
				return;
			}
			if (!((IObjectWithTypeId)m_Environment.ActiveCategory).ObjectTypeID.Equals("PrinterLayout"))
			{
				return; //message should only be displayed in the printer layout category
			}
			if (this.CurrentReportDefinition == null)
			{
				return;
			}

			IMultiMessageBarController controller = m_Environment.FrameControls.MessageBarController;
			controller.ClearMessage(m_MsgId_ExternalReportTemplateModified); //modification can also be reverted -> no message should be shown
			m_MsgId_ExternalReportTemplateModified = Guid.Empty;

			IReportDefinition externallyModifiedItem = null;
			if (m_ContextHelper.CurrentSequence != null)
			{
				if (this.CurrentReportDefinition.DataItem.Parent != m_ContextHelper.CurrentSequence)
				{
					externallyModifiedItem = this.CurrentReportDefinition.DataItem;
				}
			}
			else if (m_ContextHelper.CurrentInjectionQuery != null)
			{
				if (this.CurrentReportDefinition.DataItem.Parent != m_ContextHelper.CurrentInjectionQuery)
				{
					externallyModifiedItem = this.CurrentReportDefinition.DataItem;
				}
			}
			else
			{
				externallyModifiedItem = this.CurrentReportDefinition.DataItem;
			}

			if (externallyModifiedItem != null && externallyModifiedItem.Transaction != null && !m_Environment.DataItems.AllModifiedDataItems.Contains(externallyModifiedItem) && this.CurrentReportDefinition.DataItem == externallyModifiedItem)
			{
				m_CurrentReportTemplateWasModifiedExternally = true;
				if (m_MsgId_ExternalReportTemplateModified.Equals(Guid.Empty))
				{
					m_MsgId_ExternalReportTemplateModified = controller.AddMessage(Resources.MSGBAR_ExternalReportTemplateModified, MessageImportance.Warning);
				}
			}
		}

		private void UpdateExternalReferences()
		{
			UpdateExternalReferences(this.CurrentReportDefinition, this.ProgressAnimator);
		}

		/// <summary>
		/// CurrentInjection mode uses a list with only the current sample, empty if there is none;
		/// other modes use the whole sample list. Sequence contexts pass that list alone; injection
		/// query contexts also pass the full sample list and a single-injection flag.
		/// </summary>
		private BatchReportInjectionCollection CreateBatchReportInjectionCollection(Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.ExecutionMode executionMode)
		{
			IList<IInjection> injections;
			if (executionMode == ExecutionMode.CurrentInjection) //create dummy injection list
			{
				injections = new List<IInjection>();
				if (m_ContextHelper.CurrentSample != null)
				{
					injections.Add(m_ContextHelper.CurrentSample);
				}
			}
			else
			{
				injections = m_ContextHelper.CurrentSampleList;
			}

			if (m_ContextHelper.CurrentSequence != null)
			{
				return new BatchReportInjectionCollection(m_ContextHelper.CurrentSequence, injections);
			}
			else
			{
				return new BatchReportInjectionCollection(m_ContextHelper.CurrentInjectionQuery, m_ContextHelper.CurrentSampleList, injections, executionMode==ExecutionMode.CurrentInjection);
			}
		}

		/// <summary>
		/// Used by the settings dialogs; the injection query form passes the full sample list twice
		/// with the single-injection flag off.
		/// </summary>
		private BatchReportInjectionCollection CreateBatchReportInjectionCollection()
		{
			if (m_ContextHelper.CurrentSequence != null)
			{
				return new BatchReportInjectionCollection(m_ContextHelper.CurrentSequence, m_ContextHelper.CurrentSampleList);
			}
			else
			{
				return new BatchReportInjectionCollection(m_ContextHelper.CurrentInjectionQuery, m_ContextHelper.CurrentSampleList, m_ContextHelper.CurrentSampleList, false);
			}
		}

		/// <summary>
		/// Runs the update command on the target while progress is shown. Progress already running
		/// is stopped first, and the finally block stops it even if the command throws. A null
		/// target does nothing.
		/// </summary>
		internal static void UpdateExternalReferences(IChangeCommandTarget commandTarget, ProgressAnimator progressAnimator)
		{
			if (commandTarget != null)
			{
				IChangeCommand command = new SimpleChangeCommand("ReportDefinitionUpdateExternalReferences", "ReportDefinitionUpdateExternalReferences", "ReportDefinitionUpdateExternalReferences", "ReportDefinitionUpdateExternalReferences");
				try
				{
					progressAnimator.StopProgress();
					progressAnimator.StartProgress(Resources.UpdatingExternalReferences);
					commandTarget.Execute(command);
				}
				finally
				{
					progressAnimator.StopProgress();
				}
			}
		}

		/// <summary>
		/// Removes both button handlers, detaches and disposes the creation control and clears the
		/// field, so the ReportTemplateCreationControl getter builds a new one next time.
		/// </summary>
		private void CleanUpCreationControl()
		{
			if (m_ReportTemplateCreationControl != null)
			{
				m_ReportTemplateCreationControl.OkButtonClicked -= this.OnReportTemplateCreationControlOkButtonClicked;
				m_ReportTemplateCreationControl.CancelButtonClicked -= this.OnReportTemplateCreationControlCancelButtonClicked;
				this.Controls.Remove(m_ReportTemplateCreationControl);
				m_ReportTemplateCreationControl.Dispose();
				m_ReportTemplateCreationControl = null;
			}
		}

		/// <summary>
		/// Walks all sheets with the report and spreadsheet hidden. Each sheet that is not current
		/// at that point becomes current and visible while its objects with a link source are
		/// rendered, then is hidden again. The finally block restores the original current sheet
		/// and both visibility flags.
		/// </summary>
		private void RerenderAllLinkSourceObjects()
		{
			using (SuppressCurrentCellChange suppressCurrentCellChange = new SuppressCurrentCellChange(m_FormulaOneSpreadsheet.Workbook))
			{
				ISheetDescription currentSheet = this.CurrentReportDefinition.CurrentSheet;
				bool spreadsheetVisible = m_FormulaOneSpreadsheet.Visible;
				bool reportVisible = this.CurrentReportDefinition.Visible;
				try
				{
					this.CurrentReportDefinition.Visible = false;
					m_FormulaOneSpreadsheet.Visible = false;
					foreach (ISheetDescription sheet in this.CurrentReportDefinition.SheetCollection)
					{
						if (sheet != this.CurrentReportDefinition.CurrentSheet)
						{
							this.CurrentReportDefinition.CurrentSheet = sheet;
							sheet.Visible = true;
							foreach (ISheetObject sheetObject in sheet.SheetObjectCollection)
							{
								if (sheetObject.LinkSourceObject != null)
								{
									sheetObject.Render();
								}
							}
							sheet.Visible = false;
						}
					}
				}
				finally
				{
					this.CurrentReportDefinition.CurrentSheet = currentSheet;
					this.CurrentReportDefinition.Visible = reportVisible;
					m_FormulaOneSpreadsheet.Visible = spreadsheetVisible;
				}
			}
		}

		/// <summary>
		/// Only templates whose parent differs from the context's sequence and injection query
		/// trigger this. Every open frame except this one, compared by window reference, receives
		/// an ExternalReportTemplateModified notification.
		/// </summary>
		private void SendStudioNotificationExternalReportTemplateModified()
		{
			if (this.CurrentReportDefinition == null)
			{
				return;
			}
			if (this.CurrentReportDefinition.DataItem.Parent == m_ContextHelper.CurrentSequence || this.CurrentReportDefinition.DataItem.Parent == m_ContextHelper.CurrentInjectionQuery)
			{
				return;
			}
			foreach (FrameInfo frameInfo in FrameManager.OpenFrames)
			{
				if (!object.ReferenceEquals(frameInfo.Window, m_Environment.FrameControls))
				{
					frameInfo.Environment.SendNotification(new FrameNotification(FrameNotification.NotificationType.ExternalReportTemplateModified));
				}
			}
		}

		/// <summary>
		/// A whole-sheet selection on a protected sheet is replaced by a range built from the
		/// selection's Left and Top values.
		/// </summary>
		private void ResetFullSelectionIfSheetIsProtected()
		{
			if (this.CurrentReportDefinition.CurrentSheet.QueryStatusBoolean("SheetIsSheetSelected") && this.CurrentReportDefinition.CurrentSheet.Protected)
			{
				CellRange selection = this.CurrentReportDefinition.CurrentSheet.Renderer.CellRenderer.Selection;
				this.CurrentReportDefinition.CurrentSheet.Renderer.CellRenderer.Selection = new CellRange(selection.Left, selection.Top);
			}
		}
		#endregion

		#region Copy
		/// <summary>
		/// Copies the selection through the formatting tab's copy command when the report allows
		/// it.
		/// </summary>
		internal void Copy()
		{
			if (this.CurrentReportDefinition != null)
			{
				IChangeCommand command = FormattingTab.CreateCopyCommand();
				if (this.CurrentReportDefinition.MayExecute(command) == MayExecuteResult.OK)
				{
					this.CurrentReportDefinition.Execute(command);
				}
			}
		}
		#endregion

		#region Paste
		/// <summary>
		/// Pastes all content, including objects placed into the sheet's object list, at the
		/// current cell selection.
		/// </summary>
		internal void Paste()
		{
			if (this.CurrentReportDefinition != null)
			{
				IChangeCommand command = FormattingTab.CreatePasteCommand(PasteOption.PasteAll | PasteOption.PasteObjectsInSheetObjectList, this.CurrentReportDefinition.CurrentSheet, this.CurrentReportDefinition.CurrentSheet.Renderer.CellRenderer.Selection);
				if (this.CurrentReportDefinition.MayExecute(command) == MayExecuteResult.OK)
				{
					this.CurrentReportDefinition.Execute(command);
				}
			}
		}
		#endregion

		#region Cut
		/// <summary>
		/// Cuts from the current sheet through the formatting tab's cut command when the report
		/// allows it.
		/// </summary>
		internal void Cut()
		{
			if (this.CurrentReportDefinition != null)
			{
				IChangeCommand command = FormattingTab.CreateCutCommand(this.CurrentReportDefinition.CurrentSheet);
				if (this.CurrentReportDefinition.MayExecute(command) == MayExecuteResult.OK)
				{
					this.CurrentReportDefinition.Execute(command);
				}
			}
		}
		#endregion

		#region ***  IChangeCommandTarget member  ***
		/// <summary>
		/// Handles the commands this control owns; other ids are ignored. The preview commands
		/// arrive here from the undo stack entries that PagePreview and ClosePagePreviewIntern
		/// record.
		/// </summary>
		public void Execute(IChangeCommand command)
		{
			switch (command.CommandId)
			{
				case "OpenPagePreview":
					this.PagePreview();
					break;

				case "ClosePagePreview":
					this.ClosePagePreview();
					break;

				case "ReportDefinitionUpdateExternalReferences":
					this.UpdateExternalReferences();
					break;

				case "ReportDefinitionChangeAutoUpdateExternalReferences":
					{
						// Applies the setting directly and records the command with this control
						// as its target. It marks the report modified so the setting is saved,
						// notifies StatusChanged listeners, and updates the references at once if
						// they are outdated.
						ChangeCommand<bool> cmd = command as ChangeCommand<bool>;
						CurrentReportDefinition.AutoUpdateExternalReferences = cmd.Value;
						m_Environment.UndoRedo.AddCommand(cmd, this);
						CurrentReportDefinition.IsModified = true; //save setting
						if (m_StatusChanged != null)
						{
							m_StatusChanged(this, new StatusChangedEventArgs("ReportDefinitionAutoUpdateExternalReferencesChanged"));
						}
						bool needUpdateExternalReferences = this.CurrentReportDefinition.QueryStatusBoolean("ReportDefinitionNeedUpdateExternalReferences");
						if (needUpdateExternalReferences)
						{
							this.UpdateExternalReferences();
						}
					}
					break;
			}
		}

		/// <summary>
		/// Preview commands are allowed only in the opposite mode and hidden otherwise. Reference
		/// commands defer to the report, or are hidden without one; other ids return Unknown.
		/// </summary>
		public MayExecuteResult MayExecute(IChangeCommand command)
		{
			switch (command.CommandId)
			{
				case "OpenPagePreview":
					if (!this.InPrintPreviewMode)
					{
						return MayExecuteResult.OK;
					}
					return MayExecuteResult.Hide;
				case "ClosePagePreview":
					if (this.InPrintPreviewMode)
					{
						return MayExecuteResult.OK;
					}
					return MayExecuteResult.Hide;
				case "ReportDefinitionUpdateExternalReferences":
				case "ReportDefinitionChangeAutoUpdateExternalReferences":
					if (this.CurrentReportDefinition == null)
					{
						return MayExecuteResult.Hide;
					}
					return CurrentReportDefinition.MayExecute(command);
				default:
					return MayExecuteResult.Unknown;
			}
		}

		/// <summary>
		/// Answers only the auto-update status, by forwarding it to the report; any other id, or no
		/// report, gives null.
		/// </summary>
		public object QueryStatus(string statusId, object parameter)
		{
			if (statusId == "ReportDefinitionCurrentAutoUpdateExternalReferences")
			{
				if (CurrentReportDefinition != null)
				{
					return CurrentReportDefinition.QueryStatus(statusId);
				}
			}
			return null;
		}
		#endregion

		#region Command creation
		/// <summary>
		/// The open and close commands use the same two ids and names in swapped positions.
		/// </summary>
		private static IChangeCommand CreateOpenPagePreviewCommand()
		{
			return new SimpleChangeCommand("OpenPagePreview", "ClosePagePreview", Resources.OpenPagePreviewCommandName, Resources.ClosePagePreviewCommandName);
		}

		private static IChangeCommand CreateClosePagePreviewCommand()
		{
			return new SimpleChangeCommand("ClosePagePreview", "OpenPagePreview", Resources.ClosePagePreviewCommandName, Resources.OpenPagePreviewCommandName);
		}

		/// <summary>
		/// Uses the same id in both positions; OnContext_OnOtherDataObjectChanged executes it on
		/// the current sheet.
		/// </summary>
		private static IChangeCommand CreateApplyReportTableColumnSelectionCommand()
		{
			return new SimpleChangeCommand("SheetApplySelectedReportTableColumnsToChart", "SheetApplySelectedReportTableColumnsToChart", "ApplySelectedReportTableColumnsToChart", "ApplySelectedReportTableColumnsToChart");
		}

		/// <summary>
		/// Both id positions use PrintSettingsUpdatePrintSettings; the command carries the new and
		/// the old settings.
		/// </summary>
		private static IChangeCommand CreatePrintSettingsCommand(IPrintSettings newValue, IPrintSettings oldValue)
		{
			return new ChangeCommand<IPrintSettings>("PrintSettingsUpdatePrintSettings", "PrintSettingsUpdatePrintSettings", Resources.ChangePrintSettingsCommandName, Resources.ChangePrintSettingsCommandName, newValue, oldValue);
		}

		private IChangeCommand CreateExportSettingsCommand(IExportSettings newValue, IExportSettings oldValue)
		{
			return new ChangeCommand<IExportSettings>("ExportSettingsUpdateExportSettings", "ExportSettingsUpdateExportSettings", Resources.ChangeExportSettingsCommandName, Resources.ChangeExportSettingsCommandName, newValue, oldValue);
		}
		#endregion

		#region ***  static Methods  ***
		/// <summary>
		/// Shows the exception text as a warning with the category name as caption.
		/// </summary>
		public static void ShowAccessDeniedMessageBox(Control owner, ReportDefinitionAccessDeniedException ex)
		{
			MessageBox.Show(owner, ex.Message, Resources.CategoryName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
		#endregion

		/// <summary>
		/// Unhooks the spreadsheet, licence, context and environment handlers. It releases the
		/// loaded report, then disposes the preview, creation control, renderer, tabs, dialog,
		/// error label and every object tool that implements IDisposable, before the base disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			m_FormulaOneSpreadsheet.ScrollMouseWheel -= this.OnFormulaOneSpreadsheet_ScrollMouseWheel;
			m_FormulaOneSpreadsheet.KeyDown -= this.OnKeyDown;

			#region Un-Subscribe change notification
			ILicenseClient client = ServiceLocator.GetService<ILicenseClient>();
			if (client != null)
			{
				client.LicenseChanged -= new EventHandler<LicenseChangedEventArgs>(OnLicenseChanged);
			}
			#endregion

			// The report is released before the tabs are disposed, because its setter still calls
			// Initialize on them.
			this.CurrentReportDefinition = null;

			if (disposing && (components != null))
			{
				components.Dispose();
			}

			if (m_SheetPreviewer != null)
			{
				((IDisposable)m_SheetPreviewer).Dispose();
			}

			if (m_ReportTemplateCreationControl != null)
			{
				this.CleanUpCreationControl();
			}
			if (m_PagePreviewWorkbookRenderer != null)
			{
				m_PagePreviewWorkbookRenderer.Dispose();
			}
			if (m_FormattingTab != null)
			{
				m_FormattingTab.Dispose();
			}
			if (m_InsertionTab != null)
			{
				m_InsertionTab.Dispose();
			}
			if (m_PageLayoutTab != null)
			{
				m_PageLayoutTab.Dispose();
			}
			if (m_FormulaCheckDialog != null)
			{
				m_FormulaCheckDialog.Dispose();
			}
			if (m_ReportDesignerErrorLabel != null)
			{
				m_ReportDesignerErrorLabel.Dispose();
			}

			if (m_ContextHelper != null)
			{
				m_ContextHelper.ReportDefinitionChanged -= this.OnContextReportDefinitionChanged;
			}
			if (m_Environment != null)
			{
				m_Environment.Context.OnOtherDataObjectChanged -= this.OnContext_OnOtherDataObjectChanged;
				m_Environment.Notify -= this.OnEnvironment_Notify;
				if (m_Environment.FrameControls.MessageBarController != null)
				{
					m_Environment.FrameControls.MessageBarController.UserResponded -= this.OnMessageBarController_UserResponded;
				}
			}

			foreach (KeyValuePair<string, PrinterLayoutObjectControlsInformation> entry in m_RegisteredObjectInfo)
			{
				IDisposable disposable = entry.Value.PrinterLayoutObjectControls as IDisposable;
				if (disposable != null) disposable.Dispose();
			}
			m_RegisteredObjectInfo.Clear();

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private IContainer components;
		/// <summary>
		/// Editing spreadsheet. Its workbook is passed to every loaded report, and it receives the
		/// licence and read-only settings.
		/// </summary>
		private Mivotor.Common.Controls.FormulaOneSpreadsheet m_FormulaOneSpreadsheet;
		private PopupMenusManager popupMenusManager;
		/// <summary>
		/// Context menu of the spreadsheet, refilled in OnBeforePopupContextMenu before each
		/// display.
		/// </summary>
		private PopupMenu popupMenuSpreadSheet;
		private ParentBarItem parentBarItemSpreadSheet;
		/// <summary>
		/// Panel on which ProgressAnimator shows load, preview and reference update progress.
		/// </summary>
		private Panel progressPanel;

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterLayoutEditor));
			this.popupMenusManager = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenusManager(this.components);
			this.m_FormulaOneSpreadsheet = new Mivotor.Common.Controls.FormulaOneSpreadsheet();
			this.popupMenuSpreadSheet = new Syncfusion.Windows.Forms.Tools.XPMenus.PopupMenu(this.components);
			this.parentBarItemSpreadSheet = new Syncfusion.Windows.Forms.Tools.XPMenus.ParentBarItem();
			this.progressPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			//
			// m_FormulaOneSpreadsheet
			//
			this.m_FormulaOneSpreadsheet.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.m_FormulaOneSpreadsheet, "m_FormulaOneSpreadsheet");
			this.m_FormulaOneSpreadsheet.Name = "m_FormulaOneSpreadsheet";
			this.popupMenusManager.SetXPContextMenu(this.m_FormulaOneSpreadsheet, this.popupMenuSpreadSheet);
			this.m_FormulaOneSpreadsheet.KeyDown += this.OnKeyDown;
			//
			// popupMenuSpreadSheet
			// 
			this.popupMenuSpreadSheet.ParentBarItem = this.parentBarItemSpreadSheet;
			this.popupMenuSpreadSheet.BeforePopup += this.OnBeforePopupContextMenu;
			//
			// parentBarItemSpreadSheet
			// 
			this.parentBarItemSpreadSheet.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Gray;
			this.parentBarItemSpreadSheet.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
			//
			// progressPanel
			//
			this.progressPanel.BackColor = System.Drawing.Color.White;
			this.progressPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			resources.ApplyResources(this.progressPanel, "progressPanel");
			this.progressPanel.Name = "progressPanel";
			//
			// PrinterLayoutEditor
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.progressPanel);
			this.Controls.Add(this.m_FormulaOneSpreadsheet);
			this.DoubleBuffered = true;
			this.Name = "PrinterLayoutEditor";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
