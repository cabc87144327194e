/*
 * Lets an administrator choose, for each sequence-creation action, which detection algorithm
 * version result applies, and set an offer-upgrade flag. LoadSettingsToControls reads the four
 * per-action values from CurrentPoliciesSet into the VersionHandling dictionary, sorts the actions
 * by localized name into OrderedActions, and then wires the grid. The grid stores no cell data of
 * its own: its query and save events read and write VersionHandling, using OrderedActions to map
 * rows to actions. Each grid edit or check box change raises the settings-changed event, and
 * StoreInputTo writes the dictionary and check box back into CurrentPoliciesSet before calling the
 * base class.
 */
using Mivotor.AdminConsole.UserManager.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.GridExtensions.Syncfusion;
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.Processing
{
	internal partial class DetectionAlgorithmVersionPolicyControl : AdminConsole.UserManager.Policies.Common.SinglePolicyEditControl
	{
		#region ResultWrapper

		/// <summary>
		/// Pairs an AlgorithmVersionResult with its localized text. The text is computed once, in
		/// the constructor, so the combo box can bind DisplayText for display and Result as the
		/// stored value.
		/// </summary>
		private class ResultWrapper
		{
			public ResultWrapper(AlgorithmVersionResult result)
			{
				Result = result;
				DisplayText = result.ToLocalizedString();
			}

			public AlgorithmVersionResult Result { get; private set; }

			public string DisplayText { get; private set; }
		}

		#endregion ResultWrapper

		#region ActionWrapper

		/// <summary>
		/// Pairs a ProcessingAction with its localized text. Equality and the hash code both use
		/// the two fields, so two wrappers are equal only when both the action and the text match.
		/// </summary>
		private class ActionWrapper
		{
			public ActionWrapper(ProcessingAction action)
			{
				Action = action;
				DisplayText = action.ToLocalizedString();
			}

			public ProcessingAction Action { get; private set; }

			public string DisplayText { get; private set; }

			public override int GetHashCode()
			{
				return Action.GetHashCode() ^ DisplayText.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				ActionWrapper other = obj as ActionWrapper;
				if (other == null)
				{
					return false;
				}

				if ((other.Action != this.Action) || !string.Equals(other.DisplayText, this.DisplayText))
				{
					return false;
				}
				return true;
			}
		}
		#endregion ActionWrapper

		/// <summary>
		/// Grid column indexes start at 1 because Initialize hides column 0. Row 0 holds the column
		/// headers that QueryCellInfo supplies.
		/// </summary>
		private const int ColCount = 2;
		private const int ActionColumn = 1;
		private const int ResultColumn = 2;
		/// <summary>
		/// Handed to the autosizer as the minimum width of the result column, which is the grid's
		/// last column.
		/// </summary>
		private const int MinimumLastColumnWidth = 115;

		/// <summary>
		/// Built on first access through Results and then kept for the lifetime of the control.
		/// </summary>
		private List<ResultWrapper> m_AvailableResults;
		private VirtualGridLastColumnAutosizer m_Autosizer;

		public DetectionAlgorithmVersionPolicyControl()
		{
			InitializeComponent();
			// The autosizer is attached to the grid only once, here. The event handlers, by
			// contrast, are reattached by Initialize on every load.
			m_Autosizer = new VirtualGridLastColumnAutosizer(m_Actions) { MinimumLastColumnWidth = MinimumLastColumnWidth };
			OrderedActions = new List<ProcessingAction>();
			VersionHandling = new Dictionary<ProcessingAction, AlgorithmVersionResult>();
		}

		private List<ProcessingAction> OrderedActions { get; set; }

		/// <summary>
		/// On first use, creates one wrapper for every value of AlgorithmVersionResult and sorts
		/// them by display text. Later calls return the same cached list, so every combo cell
		/// shares one data source.
		/// </summary>
		private IList<ResultWrapper> Results
		{
			get
			{
				if (m_AvailableResults == null)
				{
					var results = new List<ResultWrapper>();
					foreach (AlgorithmVersionResult res in Enum.GetValues(typeof(AlgorithmVersionResult)))
					{
						ResultWrapper wrapper = new ResultWrapper(res);
						results.Add(wrapper);
					}
					m_AvailableResults = new List<ResultWrapper>(results.OrderBy(w => w.DisplayText));
				}
				return m_AvailableResults;
			}
		}

		/// <summary>
		/// Maps each action to its chosen result. QueryRowCount uses its Count as the number of
		/// rows, and the cell handlers read and write it.
		/// </summary>
		private IDictionary<ProcessingAction, AlgorithmVersionResult> VersionHandling { get; set; }

		/// <summary>
		/// Wires the virtual grid: row, column and cell data come from the query events rather than
		/// stored cells. It runs on every settings load, so each load detaches the handlers before attaching them.
		/// </summary>
		private void Initialize()
		{
			m_Actions.Cols.Hidden[0] = true;
			m_Actions.ControllerOptions ^= GridControllerOptions.ResizeCells;
			m_Actions.QueryRowCount -= OnActionsQueryRowCount;
			m_Actions.QueryColCount -= OnActionsQueryColCount;
			m_Actions.QueryCellInfo -= OnActionsQueryCellInfo;
			m_Actions.SaveCellInfo -= OnActionsSaveCellInfo;
			m_Actions.QueryRowCount += OnActionsQueryRowCount;
			m_Actions.QueryColCount += OnActionsQueryColCount;
			m_Actions.QueryCellInfo += OnActionsQueryCellInfo;
			m_Actions.SaveCellInfo += OnActionsSaveCellInfo;
			m_Actions.ActivateCurrentCellBehavior = GridCellActivateAction.SelectAll;
			// Drops cached cell data so the grid queries the newly loaded collections again.
			m_Actions.ResetVolatileData();
			// Sizing runs after the handlers are attached, because the column widths are measured
			// from the cell text those handlers return.
			AutoSizeFirstColumn();
			this.m_Actions.CurrentCellCloseDropDown -= OnActionsCurrentCellCloseDropDown;
			this.m_Actions.CurrentCellCloseDropDown += OnActionsCurrentCellCloseDropDown;
		}

		protected override void LoadSettingsToControls()
		{
			// Both collections are emptied before being refilled. VersionHandling is then replaced
			// by a new dictionary, and every handler reads that new instance.
			OrderedActions.Clear();
			VersionHandling.Clear();
			var policies = new GlobalPolicies(CurrentPoliciesSet);

			VersionHandling = new Dictionary<ProcessingAction, AlgorithmVersionResult>();
			VersionHandling[ProcessingAction.CreateSequenceFromWorklist] = policies.AlgorithmVersion_CreateSequenceFromWorklist;
			VersionHandling[ProcessingAction.CreateSequenceViaEworkflow] = policies.AlgorithmVersion_CreateSequenceViaEworkflow;
			VersionHandling[ProcessingAction.CreateSequenceViaSaveAs] = policies.AlgorithmVersion_CreateSequenceViaSaveAs;
			VersionHandling[ProcessingAction.CreateSequenceViaWizard] = policies.AlgorithmVersion_CreateSequenceViaWizard;
			// Rows are ordered alphabetically by localized action name, not by dictionary key
			// order. Grid row N+1 shows OrderedActions[N]; for example, row 1 shows the first name
			// alphabetically.
			OrderedActions.AddRange(VersionHandling.Keys.OrderBy(k => k.ToLocalizedString()));
			m_OfferUpgrade.Checked = policies.OfferUpgradeForExistingProcessingMethods;

			// Must follow the data load, because resetting and autosizing the grid query the
			// collections that were just filled.
			Initialize();
			base.LoadSettingsToControls();
		}

		/// <summary>
		/// Returns the dictionary entry for the action, or defaultValue when the dictionary has no
		/// key for that action.
		/// </summary>
		private AlgorithmVersionResult GetCurrentAlgorithmVersionResult(ProcessingAction action, AlgorithmVersionResult defaultValue)
		{
			AlgorithmVersionResult result;
			if (!VersionHandling.TryGetValue(action, out result))
			{
				return defaultValue;
			}
			return result;
		}

		private AlgorithmVersionResult GetCurrentAlgorithmVersionResult(ProcessingAction action)
		{
			return GetCurrentAlgorithmVersionResult(action, AlgorithmVersionResult.UseLatest);
		}

		/// <summary>
		/// Writes the edited values into CurrentPoliciesSet before the base class stores them;
		/// actions without an entry are stored as UseLatest.
		/// </summary>
		public override bool StoreInputTo(AdminConsole.UserManager.Policies.Common.IEditPoliciesContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			var policies = new GlobalPolicies(CurrentPoliciesSet);
			policies.OfferUpgradeForExistingProcessingMethods = m_OfferUpgrade.Checked;
			policies.AlgorithmVersion_CreateSequenceFromWorklist = GetCurrentAlgorithmVersionResult(ProcessingAction.CreateSequenceFromWorklist);
			policies.AlgorithmVersion_CreateSequenceViaEworkflow = GetCurrentAlgorithmVersionResult(ProcessingAction.CreateSequenceViaEworkflow);
			policies.AlgorithmVersion_CreateSequenceViaSaveAs = GetCurrentAlgorithmVersionResult(ProcessingAction.CreateSequenceViaSaveAs);
			policies.AlgorithmVersion_CreateSequenceViaWizard = GetCurrentAlgorithmVersionResult(ProcessingAction.CreateSequenceViaWizard);

			return base.StoreInputTo(context);
		}

		private void AutoSizeFirstColumn()
		{
			// The range covers the header row and every data row and column, so ResizeToFit sizes
			// the columns to their widest text, including the headers.
			GridRangeInfo allCells = GridRangeInfo.Cells(0, 0, m_Actions.RowCount, m_Actions.ColCount);
			m_Actions.Model.ColWidths.ResizeToFit(allCells, GridResizeToFitOptions.NoShrinkSize | GridResizeToFitOptions.IncludeHeaders | GridResizeToFitOptions.IncludeCellsWithinCoveredRange);
			m_Actions.Refresh();
		}

		/// <summary>
		/// Commits the chosen combo value as soon as the drop-down closes, so SaveCellInfo runs
		/// without the user first having to leave the cell.
		/// </summary>
		private void OnActionsCurrentCellCloseDropDown(object sender, PopupClosedEventArgs e)
		{
			m_Actions.CurrentCell.EndEdit();
			m_Actions.EndEdit();
		}

		private void OnActionsQueryRowCount(object sender, GridRowColCountEventArgs e)
		{
			// Returns one row per dictionary entry, so row indexes 1 to Count map to entries 0 to
			// Count-1. An empty or null dictionary gives zero rows.
			e.Count = (VersionHandling == null) ? 0 : VersionHandling.Count;
			e.Handled = true;
		}

		private void OnActionsQueryCellInfo(object sender, GridQueryCellInfoEventArgs e)
		{
			// Grid row 1 maps to OrderedActions[0]. The header row gives -1, which the range check
			// below rejects.
			int row = e.RowIndex - 1;
			// When the grid is disabled, text is drawn in gray; otherwise the style's own text
			// color is kept.
			System.Drawing.Color foreColor = m_Actions.Enabled ? e.Style.TextColor : System.Drawing.Color.Gray;
			if (e.RowIndex == 0)
			{
				if (e.ColIndex == ActionColumn)
				{
					e.Style.Text = Resources.ActionColumn;
					e.Style.TextColor = foreColor;
					e.Handled = true;
				}
				else if (e.ColIndex == ResultColumn)
				{
					e.Style.Text = Resources.ResultColumn;
					e.Style.TextColor = foreColor;
					e.Handled = true;
				}
			}
			if (VersionHandling != null && OrderedActions != null)
			{
				if (row >= 0 && row < OrderedActions.Count)
				{
					ProcessingAction action = OrderedActions[row];
					if (e.ColIndex == ActionColumn)
					{
						e.Style.CellValue = action.ToLocalizedString();
						// Stores the action in the cell's Tag so that SaveCellInfo can recover it
						// for the row without parsing the localized text.
						e.Style.Tag = action;
						e.Style.ReadOnly = true;
						e.Style.CellType = GridCellTypeName.Static;
						e.Style.TextColor = foreColor;
						e.Handled = true;
					}
					else if (e.ColIndex == ResultColumn)
					{
						// The cell value is the enum itself. With ValueMember set to Result, the
						// combo matches that value to a wrapper in Results and displays the
						// wrapper's DisplayText.
						e.Style.CellValue = VersionHandling[action];
						e.Style.CellType = GridCellTypeName.ComboBox;
						e.Style.DropDownStyle = GridDropDownStyle.Exclusive;
						e.Style.DataSource = Results;
						e.Style.DisplayMember = "DisplayText";
						e.Style.ValueMember = "Result";
						e.Style.ShowButtons = GridShowButtons.Show;
						e.Style.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
						e.Style.TextColor = foreColor;
						e.Handled = true;
					}
				}
			}
		}

		private void OnActionsSaveCellInfo(object sender, GridSaveCellInfoEventArgs e)
		{
			if (VersionHandling != null && OrderedActions != null)
			{
				if (e.ColIndex == ResultColumn)
				{
					// Fetches the action cell of the edited row through the model to read the Tag
					// that QueryCellInfo put there.
					GridStyleInfo action = m_Actions.Model[e.RowIndex, ActionColumn];
					if ((action != null) && (action.Tag is ProcessingAction))
					{
						ProcessingAction actionType = (ProcessingAction)action.Tag;

						int index = e.RowIndex - 1;
						// Edits in the header row, or in a row index past the list, are left
						// unhandled.
						if ((index >= 0) && (index < OrderedActions.Count))
						{
							// Only an AlgorithmVersionResult value is stored. Any other value
							// leaves both the dictionary and e.Handled unchanged.
							if (e.Style.CellValue is AlgorithmVersionResult)
							{
								AlgorithmVersionResult result = (AlgorithmVersionResult)e.Style.CellValue;
								VersionHandling[actionType] = result;
								RaisePolicySettingsChangedEvent();
								e.Handled = true;
							}
						}
					}
				}
			}
		}

		private void OnActionsQueryColCount(object sender, GridRowColCountEventArgs e)
		{
			// Always two columns: the action and its result.
			e.Count = ColCount;
			e.Handled = true;
		}

		private void OnOfferUpgradeCheckedChanged(object sender, EventArgs e)
		{
			RaisePolicySettingsChangedEvent();
		}
	}
}
