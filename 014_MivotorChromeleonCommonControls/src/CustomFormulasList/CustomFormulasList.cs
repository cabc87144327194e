/*
 * Shows custom report formulas from several sources in a read-only grouping grid sorted by name,
 * with an optional summary row that acts as an "add formula" row. InitializeList stores the
 * sources and an optional storage source, then LoadCustomFormulas expands sequence and
 * injection-query sources through CustomFormulaSourceManager, merges formulas that share a name
 * into one list item and rebinds the grid. Adding and removing go through the storage source and
 * then reload the whole list. When the storage is a sequence, its edit state sets the add row's
 * title and decides whether clicking that row opens the creation wizard. OnLoad may start
 * connecting an offline instrument so that the title can be refreshed when its connection changes.
 */
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Grouping;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Drawing;
using Syncfusion.Windows.Forms.Grid;
using Mivotor.Common.ReportFormula;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using System.Linq;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.CustomFormulaWizard;

namespace Mivotor.Chromeleon.CommonControls.CustomFormulasList
{
	public class CustomFormulasList : UserControl
	{
		/// <summary>
		/// Passed to the cell tooltip's AutomaticDelay in InitializeGrid, so the ambiguity warning
		/// tip stays visible long enough to read.
		/// </summary>
		private static readonly int s_TooltipDelay = 20000;

		/// <summary>
		/// Size used both to draw the warning icon and to center it in the row header cell.
		/// </summary>
		private static readonly int s_WarningImageHeight = 16;

		private static readonly int s_WarningImageWidth = 16;

		/// <summary>
		/// Resolved lazily through the ConsoleProxy property, and only when CanEditFormulas has a
		/// sequence to check.
		/// </summary>
		private IConsoleProxy m_ConsoleProxy;

		/// <summary>
		/// Set only when OnLoad started connecting an offline instrument; Dispose uses it to
		/// unsubscribe and disconnect.
		/// </summary>
		private IInstrument m_Instrument;

		private IContainer components;

		private GridGroupingControl m_FormulasGrid;

		public delegate void SelectedRecordsChangedEventHandler(object sender, SelectedRecordsChangedEventArgs e);

		public CustomFormulasList()
		{
			this.InitializeComponent();
			this.InitializeGrid();
			// Holds names added through the wizard during this control's lifetime; the wizard
			// receives it as ForbiddenNames.
			this.AddedFormulaNames = new List<string>();
			this.m_FormulasGrid.TableModel.QueryColWidth += this.OnTableModelQueryColWidth;
			// Keeps the summary row collection built by InitializeComponent so ShowAddNewRow can
			// restore it after it has been set to null; this must run after InitializeComponent.
			this.AddRow = this.m_FormulasGrid.TableDescriptor.SummaryRows;
		}

		/// <summary>
		/// True while summary rows are present; setting it to true reattaches the collection saved
		/// in the constructor.
		/// </summary>
		public bool ShowAddNewRow
		{
			get
			{
				return this.m_FormulasGrid.TableDescriptor.SummaryRows.Count > 0;
			}
			set
			{
				if (value == true)
				{
					this.m_FormulasGrid.TableDescriptor.SummaryRows = this.AddRow;
				}
				else
				{
					this.m_FormulasGrid.TableDescriptor.SummaryRows = null;
				}
			}
		}

		private IConsoleProxy ConsoleProxy
		{
			get
			{
				if (this.m_ConsoleProxy == null)
				{
					this.m_ConsoleProxy = Mivotor.Chromeleon.Common.ServiceLocator.GetService<IConsoleProxy>();
				}
				return this.m_ConsoleProxy;
			}
		}

		private GridSummaryRowDescriptorCollection AddRow { get; set; }

		private ICustomFormulaSource Storage { get; set; }

		private IReportObject ReportContext { get; set; }

		/// <summary>
		/// Flattened sources that supplied formulas; LoadCustomFormulas appends to it and the
		/// creation wizard receives it.
		/// </summary>
		private List<ICustomFormulaSource> CustomFormulaSources { get; set; }

		/// <summary>
		/// The caller's sources followed by the storage source, if there is one.
		/// </summary>
		private List<ICustomFormulaSource> Sources { get; set; }

		private List<string> AddedFormulaNames { get; set; }

		/// <summary>
		/// The storage cast to ISequence, or null; it drives the edit checks and the instrument
		/// connection in OnLoad.
		/// </summary>
		private ISequence Sequence { get; set; }

		public event CustomFormulasList.SelectedRecordsChangedEventHandler SelectedRecordsChanged;

		/// <summary>
		/// Must be called before LoadCustomFormulas, since Sources is null until then. A null
		/// storage is allowed, but then adding and removing do nothing.
		/// </summary>
		public void InitializeList(IEnumerable<ICustomFormulaSource> sources, ICustomFormulaSource storage, IReportObject reportContext)
		{
			if (sources == null)
			{
				throw new ArgumentNullException("sources");
			}
			this.Sources = new List<ICustomFormulaSource>();
			this.Sources.AddRange(sources.ToList<ICustomFormulaSource>());
			if (storage != null)
			{
				this.Sources.Add(storage);
			}
			this.Storage = storage;
			this.ReportContext = reportContext;
			this.CustomFormulaSources = new List<ICustomFormulaSource>();
			this.Sequence = (storage as ISequence);
			// The add row's title shows either the add text or the read-only text, depending on
			// the current edit state.
			if (this.m_FormulasGrid.TableDescriptor.SummaryRows.Count > 0)
			{
				this.m_FormulasGrid.TableDescriptor.SummaryRows[0].Title = (this.CanEditFormulas ? Properties.Resources.AddCustomFormula : Properties.Resources.ReadonlySequence);
			}
			this.LoadCustomFormulas();
		}

		/// <summary>
		/// A null formula throws even when there is no storage. Without storage the call returns
		/// silently; otherwise the formula is stored and the whole grid is reloaded.
		/// </summary>
		public void AddCustomFormula(ICustomFormula formula)
		{
			if (formula == null)
			{
				throw new ArgumentNullException("formula");
			}
			if (this.Storage == null)
			{
				return;
			}
			this.Storage.AddCustomFormula(formula);
			this.LoadCustomFormulas();
		}

		/// <summary>
		/// Removal is by name, so every stored formula that shares a selected row's name is removed
		/// from storage.
		/// </summary>
		public void RemoveSelectedCustomFormula()
		{
			if (this.Storage == null)
			{
				return;
			}
			SelectedRecordsCollection selectedRecords = this.m_FormulasGrid.Table.SelectedRecords;
			foreach (SelectedRecord selectedRecord in selectedRecords)
			{
				if (selectedRecord != null)
				{
					CustomFormulasListItem customFormulasListItem = selectedRecord.Record.GetData() as CustomFormulasListItem;
					if (customFormulasListItem != null)
					{
						this.Storage.RemoveCustomFormula(customFormulasListItem.Name);
					}
				}
			}
			// Reloading rebinds the data source. The removal event is raised only if no selection
			// survives the rebind.
			this.LoadCustomFormulas();
			if (this.m_FormulasGrid.Table.SelectedRecords.Count == 0)
			{
				this.SelectedRecordsChanged?.Invoke(this, new SelectedRecordsChangedEventArgs(this.m_FormulasGrid.Table, SelectedRecordsChangedType.Removed, null));
			}
		}

		public void LoadCustomFormulas()
		{
			List<ICustomFormula> list = new List<ICustomFormula>();
			foreach (ICustomFormulaSource customFormulaSource in this.Sources)
			{
				// Sequences and injection-query items are expanded into their own sources through
				// a manager. Any other source is used directly and is recorded only when it
				// returns a non-null formula list.
				ISequence sequence = customFormulaSource as ISequence;
				IInjectionQueryDataItem injectionQueryDataItem = customFormulaSource as IInjectionQueryDataItem;
				if (sequence != null)
				{
					CustomFormulaSourceManager customFormulaSourceManager = new CustomFormulaSourceManager(sequence);
					list.AddRange(this.LoadCustomFormulasFromManager(customFormulaSourceManager));
					this.CustomFormulaSources.AddRange(customFormulaSourceManager.GetSources());
				}
				else if (injectionQueryDataItem != null)
				{
					CustomFormulaSourceManager customFormulaSourceManager2 = new CustomFormulaSourceManager(injectionQueryDataItem);
					list.AddRange(this.LoadCustomFormulasFromManager(customFormulaSourceManager2));
					this.CustomFormulaSources.AddRange(customFormulaSourceManager2.GetSources());
				}
				else
				{
					IEnumerable<ICustomFormula> customFormulas = customFormulaSource.GetCustomFormulas();
					if (customFormulas != null)
					{
						list.AddRange(customFormulas);
						this.CustomFormulaSources.Add(customFormulaSource);
					}
				}
			}
			this.PrepareRowsAndAddToList(list);
			// Row heights are fitted to the new content after each rebind.
			this.m_FormulasGrid.TableModel.RowHeights.ResizeToFit(GridRangeInfo.Table());
			this.m_FormulasGrid.TableControl.Model.Rows.Size.ResizeToFit(GridRangeInfo.Rows(0, this.m_FormulasGrid.TableControl.Model.RowCount - 1));
		}

		/// <summary>
		/// Groups formulas by Name and keeps the order in which each name first appears. For
		/// example, formulas A, B, A from two sources give two items: A with two formulas and B
		/// with one. The grid then sorts the items by name.
		/// </summary>
		private void PrepareRowsAndAddToList(IEnumerable<ICustomFormula> formulas)
		{
			List<Tuple<string, IList<ICustomFormula>>> list = new List<Tuple<string, IList<ICustomFormula>>>();
			foreach (ICustomFormula formula in formulas)
			{
				Tuple<string, IList<ICustomFormula>> tuple = list.FirstOrDefault((Tuple<string, IList<ICustomFormula>> i) => i.Item1 == formula.Name);
				if (tuple == null)
				{
					list.Add(new Tuple<string, IList<ICustomFormula>>(formula.Name, new List<ICustomFormula>
					{
						formula
					}));
				}
				else
				{
					tuple.Item2.Add(formula);
				}
			}
			List<CustomFormulasListItem> list2 = new List<CustomFormulasListItem>();
			foreach (Tuple<string, IList<ICustomFormula>> tuple2 in list)
			{
				list2.Add(new CustomFormulasListItem(tuple2));
			}
			this.m_FormulasGrid.DataSource = list2;
		}

		/// <summary>
		/// Gathers formulas from every source the manager returns. Unlike the direct branch in
		/// LoadCustomFormulas, it does not skip a null list.
		/// </summary>
		private IEnumerable<ICustomFormula> LoadCustomFormulasFromManager(CustomFormulaSourceManager manager)
		{
			List<ICustomFormula> list = new List<ICustomFormula>();
			IEnumerable<ICustomFormulaSource> sources = manager.GetSources();
			foreach (ICustomFormulaSource customFormulaSource in sources)
			{
				list.AddRange(customFormulaSource.GetCustomFormulas());
			}
			return list;
		}

		/// <summary>
		/// Depends on InitializeComponent having created the three columns it indexes. It makes
		/// their cells static, registers the custom row header cell model under "GridRowHeader" and
		/// hooks the drawing, tooltip and selection handlers.
		/// </summary>
		private void InitializeGrid()
		{
			this.m_FormulasGrid.TableControl.CellToolTip.AutomaticDelay = CustomFormulasList.s_TooltipDelay;
			this.m_FormulasGrid.TableModel.Options.ShowCurrentCellBorderBehavior = GridShowCurrentCellBorder.HideAlways;
			this.m_FormulasGrid.TableDescriptor.Columns[0].Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;
			this.m_FormulasGrid.TableDescriptor.Columns[1].Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;
			this.m_FormulasGrid.TableDescriptor.Columns[2].Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;
			this.m_FormulasGrid.TableControl.ShowRowHeaderErroricon = true;
			this.m_FormulasGrid.TableControl.CurrentCell.ShowErrorIcon = true;
			this.m_FormulasGrid.TableOptions.ShowRowHeader = true;
			this.m_FormulasGrid.TableModel.CellModels.Add("GridRowHeader", new Mivotor.Common.GridExtensions.Syncfusion.GridRowHeaderCellModel(this.m_FormulasGrid.TableModel));
			this.m_FormulasGrid.TableDescriptor.Appearance.RowHeaderCell.CellType = "GridRowHeader";
			this.m_FormulasGrid.BorderStyle = BorderStyle.None;
			this.m_FormulasGrid.TableControlDrawCell += this.OnGridDrawCell;
			this.m_FormulasGrid.TableControlCellDrawn += this.OnTableControlCellDrawn;
			this.m_FormulasGrid.QueryCellStyleInfo += this.OnFormulasGridQueryCellStyleInfo;
			this.m_FormulasGrid.SelectedRecordsChanged += this.OnFormulasGridSelectedRecordsChanged;
		}

		/// <summary>
		/// Computed on each access, so the title refresh after a connection change sees the current
		/// state. Without a sequence, editing is always allowed; with one, it needs an unsigned,
		/// unlocked sequence with no modified electronic report that the console proxy does not
		/// report as read-only.
		/// </summary>
		private bool CanEditFormulas
		{
			get
			{
				bool result = true;
				if (this.Sequence != null)
				{
					result = (!this.Sequence.IsSigned() && !this.Sequence.Locked && !this.Sequence.ContainsModifiedElectronicReport() && !this.ConsoleProxy.IsSequenceReadOnly(this.Sequence));
				}
				return result;
			}
		}

		/// <summary>
		/// Skipped in the designer. The connect starts only when the sequence has an instrument URI
		/// and redirect info with a URL, and the instrument is found and is offline.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if (!base.DesignMode && this.Sequence != null && this.Sequence.InstrumentUri != null)
			{
				IRedirectInfo redirectInfo;
				if (this.Sequence.TryGetRedirectInfo(out redirectInfo) && redirectInfo.RedirectUrl != null)
				{
					InstrumentAccess instrumentAccess = new InstrumentAccess();
					IInstrument instrument;
					if (instrumentAccess.TryFindInstrument(this.Sequence.InstrumentUri, out instrument) && instrument.Connection == Progress.Offline)
					{
						this.m_Instrument = instrument;
						this.m_Instrument.PropertyChanged += this.OnInstrumentPropertyChanged;
						this.m_Instrument.ConnectAsync(this);
					}
				}
			}
			base.OnLoad(e);
		}

		/// <summary>
		/// Ignores events after disposal and events for other properties, then reapplies the add
		/// row title.
		/// </summary>
		private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!base.IsDisposed && e.PropertyName == InstrumentPropertyNames.Connection && this.Sequence != null && this.m_FormulasGrid.TableDescriptor.SummaryRows.Count > 0)
			{
				this.m_FormulasGrid.TableDescriptor.SummaryRows[0].Title = (this.CanEditFormulas ? Properties.Resources.AddCustomFormula : Properties.Resources.ReadonlySequence);
			}
		}

		/// <summary>
		/// Column 0 is the row header, so index N, where N is the visible column count, is the last
		/// data column. It gets the client width minus the total of columns 0 to N-1. For example,
		/// a width of 600 with 400 already used gives it 200.
		/// </summary>
		private void OnTableModelQueryColWidth(object sender, GridRowColSizeEventArgs e)
		{
			if (e.Index == this.m_FormulasGrid.TableDescriptor.VisibleColumns.Count)
			{
				e.Size = this.m_FormulasGrid.ClientSize.Width - this.m_FormulasGrid.TableModel.ColWidths.GetTotal(0, this.m_FormulasGrid.TableDescriptor.VisibleColumns.Count - 1);
				e.Handled = true;
			}
		}

		/// <summary>
		/// The add row is the row whose index equals RowCount. The wizard is modal, and on OK the
		/// name is recorded even when there is no storage to add the formula to.
		/// </summary>
		private void OnFormulasGridCellClick(object sender, GridTableControlCellClickEventArgs e)
		{
			if (this.ShowAddNewRow)
			{
				int rowIndex = e.Inner.RowIndex;
				int rowCount = this.m_FormulasGrid.TableModel.RowCount;
				if (rowIndex == rowCount && this.CanEditFormulas)
				{
					using (CustomFormulaCreationWizard customFormulaCreationWizard = new CustomFormulaCreationWizard(this.ReportContext, this.CustomFormulaSources))
					{
						customFormulaCreationWizard.StartPosition = FormStartPosition.CenterParent;
						customFormulaCreationWizard.ForbiddenNames = this.AddedFormulaNames;
						if (customFormulaCreationWizard.ShowDialog(this) == DialogResult.OK)
						{
							this.AddCustomFormula(customFormulaCreationWizard.CustomFormula);
							this.AddedFormulaNames.Add(customFormulaCreationWizard.CustomFormula.Name);
						}
					}
				}
			}
		}

		private void OnFormulasGridCurrentCellActivated(object sender, GridTableControlEventArgs e)
		{
		}

		/// <summary>
		/// The summary row descriptor sets a solid top border; it is cleared here at draw time for
		/// summary title and field cells.
		/// </summary>
		private void OnGridDrawCell(object sender, GridTableControlDrawCellEventArgs e)
		{
			GridTableCellStyleInfo gridTableCellStyleInfo = e.Inner.Style as GridTableCellStyleInfo;
			if (gridTableCellStyleInfo != null && gridTableCellStyleInfo.TableCellIdentity != null && (gridTableCellStyleInfo.TableCellIdentity.TableCellType == GridTableCellType.SummaryTitleCell || gridTableCellStyleInfo.TableCellIdentity.TableCellType == GridTableCellType.SummaryFieldCell))
			{
				gridTableCellStyleInfo.Borders.Top = GridBorder.Empty;
			}
		}

		/// <summary>
		/// For the row header of an ambiguous item, the cell is drawn again through its renderer,
		/// the icon is painted centered on top and Cancel is set. For example, a 30 by 20 cell at
		/// (0, 0) puts the icon at (7, 2).
		/// </summary>
		private void OnTableControlCellDrawn(object sender, GridTableControlDrawCellEventArgs e)
		{
			if (e.Inner.ColIndex != 0)
			{
				return;
			}
			Table table = e.TableControl.Table;
			Element element = table.DisplayElements[e.Inner.RowIndex];
			CustomFormulasListItem customFormulasListItem = element.GetData() as CustomFormulasListItem;
			if (customFormulasListItem != null && customFormulasListItem.IsAmbiguous)
			{
				e.Inner.Renderer.Draw(e.Inner.Graphics, e.Inner.Bounds, e.Inner.RowIndex, e.Inner.ColIndex, e.Inner.Style);
				Rectangle bounds = e.Inner.Bounds;
				float x = (float)bounds.X + ((float)bounds.Width - CustomFormulasList.s_WarningImageWidth) / 2f;
				float y = (float)bounds.Y + ((float)bounds.Height - CustomFormulasList.s_WarningImageHeight) / 2f;
				e.Inner.Graphics.DrawImage(Properties.Resources.WarningProvider_16x16, x, y, (float)CustomFormulasList.s_WarningImageWidth, (float)CustomFormulasList.s_WarningImageHeight);
				e.Inner.Cancel = true;
			}
		}

		/// <summary>
		/// Adds the ambiguity warning as tooltip text on the row header cells of ambiguous items.
		/// </summary>
		private void OnFormulasGridQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
		{
			if (e.TableCellIdentity.ColIndex != 0)
			{
				return;
			}
			GridTable table = e.TableCellIdentity.Table;
			Element element = table.DisplayElements[e.TableCellIdentity.RowIndex];
			CustomFormulasListItem customFormulasListItem = element.GetData() as CustomFormulasListItem;
			if (customFormulasListItem != null && customFormulasListItem.IsAmbiguous)
			{
				e.Style.CellTipText = Properties.Resources.CustomFormulasList_AmbiguousWarning;
			}
		}

		/// <summary>
		/// Forwards the grid's event with this control as the sender.
		/// </summary>
		private void OnFormulasGridSelectedRecordsChanged(object sender, SelectedRecordsChangedEventArgs selectedRecordsChangedEventArgs)
		{
			CustomFormulasList.SelectedRecordsChangedEventHandler selectedRecordsChangedEventHandler = this.SelectedRecordsChanged;
			if (selectedRecordsChangedEventHandler != null)
			{
				selectedRecordsChangedEventHandler(this, selectedRecordsChangedEventArgs);
			}
		}

		/// <summary>
		/// Undoes the subscription and connection started in OnLoad before disposing the designer
		/// components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.m_Instrument != null)
				{
					this.m_Instrument.PropertyChanged -= this.OnInstrumentPropertyChanged;
					this.m_Instrument.DisconnectAsync(this);
				}
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the grid: Name, Formula and Description columns, sorted by Name ascending, with
		/// editing and new records turned off. It adds one summary row styled as the clickable add
		/// row, sets single list-box selection and wires the cell click handler.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomFormulasList));
			GridColumnDescriptor gridColumnDescriptor1 = new GridColumnDescriptor();
			GridColumnDescriptor gridColumnDescriptor2 = new GridColumnDescriptor();
			GridColumnDescriptor gridColumnDescriptor3 = new GridColumnDescriptor();
			GridSummaryRowDescriptor gridSummaryRowDescriptor1 = new GridSummaryRowDescriptor();
			this.m_FormulasGrid = new GridGroupingControl();
			((ISupportInitialize)this.m_FormulasGrid).BeginInit();
			this.SuspendLayout();
			this.m_FormulasGrid.AutoPopulateRelations = false;
			this.m_FormulasGrid.BackColor = SystemColors.Window;
			this.m_FormulasGrid.ColorStyles = Syncfusion.Windows.Forms.ColorStyles.SystemTheme;
			resources.ApplyResources(this.m_FormulasGrid, "m_FormulasGrid");
			this.m_FormulasGrid.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Office2007;
			this.m_FormulasGrid.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.SystemTheme;
			this.m_FormulasGrid.HorizontalThumbTrack = false;
			this.m_FormulasGrid.Name = "m_FormulasGrid";
			this.m_FormulasGrid.Office2007ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Managed;
			this.m_FormulasGrid.Office2010ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2010ColorScheme.Managed;
			this.m_FormulasGrid.ShowNestedPropertiesFields = false;
			this.m_FormulasGrid.TableDescriptor.AllowEdit = false;
			this.m_FormulasGrid.TableDescriptor.AllowNew = false;
			resources.ApplyResources(gridColumnDescriptor1, "gridColumnDescriptor1");
			gridColumnDescriptor1.MappingName = "Name";
			gridColumnDescriptor1.Name = "ColumnName";
			resources.ApplyResources(gridColumnDescriptor2, "gridColumnDescriptor2");
			gridColumnDescriptor2.MappingName = "Formula";
			gridColumnDescriptor2.Name = "ColumnFormula";
			resources.ApplyResources(gridColumnDescriptor3, "gridColumnDescriptor3");
			gridColumnDescriptor3.MappingName = "Description";
			gridColumnDescriptor3.Name = "ColumnDescription";
			this.m_FormulasGrid.TableDescriptor.Columns.AddRange(new GridColumnDescriptor[]
			{
				gridColumnDescriptor1,
				gridColumnDescriptor2,
				gridColumnDescriptor3
			});
			this.m_FormulasGrid.TableDescriptor.SortedColumns.AddRange(new SortColumnDescriptor[]
			{
				new SortColumnDescriptor("Name", ListSortDirection.Ascending)
			});
			gridSummaryRowDescriptor1.Appearance.AnySummaryCell.AutoSize = false;
			gridSummaryRowDescriptor1.Appearance.AnySummaryCell.Borders.Right = new GridBorder(GridBorderStyle.Solid, SystemColors.WindowFrame);
			gridSummaryRowDescriptor1.Appearance.AnySummaryCell.Borders.Top = new GridBorder(GridBorderStyle.Solid, SystemColors.WindowFrame);
			gridSummaryRowDescriptor1.Appearance.AnySummaryCell.CellAppearance = GridCellAppearance.Flat;
			gridSummaryRowDescriptor1.Appearance.AnySummaryCell.HorizontalAlignment = GridHorizontalAlignment.Center;
			gridSummaryRowDescriptor1.Appearance.AnySummaryCell.Interior = new BrushInfo(Color.FromArgb(240, 248, 255));
			gridSummaryRowDescriptor1.Appearance.AnySummaryCell.ReadOnly = true;
			gridSummaryRowDescriptor1.Appearance.AnySummaryCell.TextColor = Color.FromArgb(0, 69, 255);
			gridSummaryRowDescriptor1.Appearance.AnySummaryCell.VerticalAlignment = GridVerticalAlignment.Middle;
			gridSummaryRowDescriptor1.Name = "Row 1";
			gridSummaryRowDescriptor1.TitleColumnCount = 6;
			this.m_FormulasGrid.TableDescriptor.SummaryRows.Add(gridSummaryRowDescriptor1);
			this.m_FormulasGrid.TableOptions.AllowSelection = GridSelectionFlags.None;
			this.m_FormulasGrid.TableOptions.ListBoxSelectionCurrentCellOptions = GridListBoxSelectionCurrentCellOptions.None;
			this.m_FormulasGrid.TableOptions.ListBoxSelectionMode = SelectionMode.One;
			this.m_FormulasGrid.TableOptions.SelectionBackColor = Color.FromArgb(64, 51, 151, 255);
			this.m_FormulasGrid.TableOptions.SelectionTextColor = SystemColors.ControlText;
			this.m_FormulasGrid.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_FormulasGrid.TopLevelGroupOptions.ShowCaption = false;
			this.m_FormulasGrid.VersionInfo = "11.3040.0.30";
			this.m_FormulasGrid.WantTabKey = false;
			this.m_FormulasGrid.TableControlCurrentCellActivated += this.OnFormulasGridCurrentCellActivated;
			this.m_FormulasGrid.TableControlCellClick += this.OnFormulasGridCellClick;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.m_FormulasGrid);
			this.Name = "CustomFormulasList";
			((ISupportInitialize)this.m_FormulasGrid).EndInit();
			this.ResumeLayout(false);
		}
	}
}
