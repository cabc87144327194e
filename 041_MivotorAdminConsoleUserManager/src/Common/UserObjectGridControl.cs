/*
 * Wraps a grouping grid bound to a DataTable so a user-manager view can define read-only columns,
 * read the chosen records and store the column layout in the user profile. The constructor runs
 * the designer setup and then InitGridControl, which binds m_GridData as the data source. Each
 * Add*Column call then adds a grid column descriptor and a DataTable column with the same name, so
 * rows put into GridData match the configured columns. The selection helpers read from Grid.Table,
 * and the layout helpers pass a GridLayoutSettings between the grid and LogonData profile
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Common.GridExtensions.Syncfusion;
using Mivotor.AdminConsole.UserManager.Properties;
using Syncfusion.Grouping;
using System.Xml;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms;
using Mivotor.Common.GridExtensions.Syncfusion;

namespace Mivotor.AdminConsole.UserManager.Common
{
	internal partial class UserObjectGridControl : UserControl
	{
		/// <summary>
		/// Backing rows for the grid. The table starts with no columns and gains one for each
		/// Add*Column call.
		/// </summary>
		private DataTable m_GridData = new DataTable();


		public UserObjectGridControl()
		{
			InitializeComponent();
			// Runs after InitializeComponent, because it configures the gridGroupingControl1
			// instance that the designer code creates.
			InitGridControl();
		}


		private void InitGridControl()
		{
			Grid.GridGroupDropArea.DragColumnHeaderText = Resources.DragColumnHeaderText;
			// Scales the header row height by 2.6 using integer math, for example 20 * 260 / 100 =
			// 52.
			Grid.TableOptions.ColumnHeaderRowHeight = Grid.TableOptions.ColumnHeaderRowHeight * 260 / 100;
			Grid.TableControl.CellToolTip.AutomaticDelay = 20000;

			string cellModelNameMultiSelectFilter = "GridMultiSelectFilter";
			Grid.TableModel.CellModels.Add(cellModelNameMultiSelectFilter, new GridMultiSelectFilterCellModel(Grid.TableModel));
			Grid.TableDescriptor.Appearance.FilterBarCell.CellType = cellModelNameMultiSelectFilter;

			Grid.DataSource = m_GridData;
		}


		public GridGroupingControl Grid
		{
			get { return gridGroupingControl1; }
		}


		public DataTable GridData
		{
			get { return m_GridData; }
		}


		/// <summary>
		/// Adds only the grid descriptor, with value caching turned off and filtering turned on.
		/// The callers below also add the matching DataTable column.
		/// </summary>
		public GridColumnDescriptor AddAndPrepareGridColumn(string name)
		{
			// Columns.Add returns the index of the new descriptor, which is used to fetch it back.
			int a = Grid.TableDescriptor.Columns.Add(name);
			GridColumnDescriptor colDesc = Grid.TableDescriptor.Columns[a];

			colDesc.Appearance.AnyRecordFieldCell.CacheValues = false;
			colDesc.Appearance.AnyRecordFieldCell.CheckBoxOptions.CacheValues = false;
			colDesc.Appearance.AnyRecordFieldCell.BackColor = System.Drawing.SystemColors.Window;
			colDesc.Appearance.AnyRecordFieldCell.TextColor = System.Drawing.SystemColors.WindowText;
			colDesc.AllowFilter = true;

			return colDesc;
		}
		public GridColumnDescriptor AddSimpleTextColumn(string name, string headerText, int width)
		{
			GridColumnDescriptor colDesc = AddAndPrepareGridColumn(name);
			colDesc.HeaderText = headerText;
			colDesc.Width = width;
			colDesc.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;

			// The DataTable column takes the same name as the descriptor so the two are linked.
			// DataTable.Columns.Add throws on a duplicate name.
			GridData.Columns.Add(name, typeof(System.String));

			return colDesc;
		}

		public GridColumnDescriptor AddSimpleIntegerColumn(string name, string headerText, int width)
		{
			GridColumnDescriptor colDesc = AddAndPrepareGridColumn(name);
			colDesc.HeaderText = headerText;
			colDesc.Width = width;
			colDesc.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;

			GridData.Columns.Add(name, typeof(System.Int32));

			return colDesc;
		}

		public GridColumnDescriptor AddGuidColumn(string name, string headerText, int width)
		{
			GridColumnDescriptor colDesc = AddAndPrepareGridColumn(name);
			colDesc.HeaderText = headerText;
			colDesc.Width = width;
			colDesc.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;

			GridData.Columns.Add(name, typeof(System.Guid));

			return colDesc;
		}


		private List<Record> GetSelectedRecords()
		{
			return Grid.Table.SelectedRecords.Cast<SelectedRecord>().Select(record => record.Record).ToList();
		}

		private Record GetCurrentCellRecord()
		{
			return Grid.Table.CurrentRecord;
		}

		/// <summary>
		/// rowIndex indexes Grid.Table.DisplayElements, and the result is the ParentRecord of the
		/// element at that position.
		/// </summary>
		public Record GetRecordFromRow(int rowIndex)
		{
			Record rt = Grid.Table.DisplayElements[rowIndex].ParentRecord;
			return rt;
		}
		/// <summary>
		/// Returns the explicitly selected records. If none are selected, returns the current
		/// record instead, and an empty list if there is no current record either.
		/// </summary>
		public List<Record> GetSelectedOrCurrentCellRecords()
		{
			List<Record> records = GetSelectedRecords();

			if (records.Count < 1)
			{
				Record cRecord = GetCurrentCellRecord();
				if (cRecord != null)
				{
					records.Add(cRecord);
				}
			}

			return records;
		}


		public void UnselectAll()
		{
			this.Grid.TableModel.Selections.Clear();
		}


		/// <summary>
		/// Turns null or empty strings into null and returns any other string unchanged.
		/// </summary>
		internal string FixSyncfusionFilterBug(string s)
		{
			if (string.IsNullOrEmpty(s))
				return null;
			return s;
		}


		/// <summary>
		/// Walks the children of parentNode and builds slash-joined paths such as "a/b". A child
		/// whose path is not a key of keepTheseNodes is removed. A value of true keeps the whole
		/// subtree, and false keeps the node but cleans its children recursively. The children are
		/// copied into a list first because removing nodes while iterating ChildNodes would change
		/// the collection being enumerated.
		/// </summary>
		private static void XmlNodeCleanup(XmlNode parentNode, string path, Dictionary<string, bool> keepTheseNodes)
		{
			List<XmlNode> childNodes = new List<XmlNode>();

			foreach (XmlNode node in parentNode.ChildNodes)
			{
				childNodes.Add(node);
			}

			foreach (XmlNode node in childNodes)
			{
				string childPath = string.IsNullOrEmpty(path) ? node.Name : path + "/" + node.Name;

				if (keepTheseNodes.ContainsKey(childPath))
				{
					bool keepWholeSubtree = keepTheseNodes[childPath];
					if (!keepWholeSubtree)
					{
						XmlNodeCleanup(node, childPath, keepTheseNodes);
					}
				}
				else
				{
					parentNode.RemoveChild(node);
				}
			}
		}


		/// <summary>
		/// Saves the grid layout. Includes column configuration, positions and widths, grouping and sorting parameters, current records.
		/// </summary>
		public GridLayoutSettings SaveGridLayout()
		{
			GridLayoutSettings layout = new GridLayoutSettings(Grid);

			return layout;
		}

		/// <summary>
		/// Restores grid layout previously saved.
		/// </summary>
		/// <param name="layout">Grid layout configuration.</param>
		public void RestoreGridLayout(GridLayoutSettings layout)
		{
			// A null layout leaves the grid as it is.
			if (layout == null)
				return;

			layout.ApplyToGrid(Grid);
		}
		

		/// <summary>
		/// Saves the grid layout in user profile.
		/// </summary>
		/// <param name="settingNameInProfile">Name of the setting to save.</param>
		public void SaveGridLayoutInUserProfile(string settingNameInProfile)
		{
			// Any failure is shown in an error message box and is not rethrown.
			try
			{
				var layout = SaveGridLayout();
				LogonData.WriteUserProfileSetting(settingNameInProfile, layout);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Resources.ERR_CAPTION_SAVING_GRID_LAYOUT, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Restores the grid layout from user profile
		/// </summary>
		/// <param name="settingNameInProfile">Name of the setting to restore.</param>
		public void RestoreGridLayoutFromUserProfile(string settingNameInProfile)
		{
			// The empty settings object is filled in by ReadUserProfileSetting. A false return
			// leaves the grid untouched.
			GridLayoutSettings layout = new GridLayoutSettings();

			try
			{
				if (!LogonData.ReadUserProfileSetting(settingNameInProfile, layout))
					return;

				RestoreGridLayout(layout);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Resources.ERR_CAPTION_RESTORING_GRID_LAYOUT, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}


		/// <summary>
		/// Makes sure dropdown lists have the width at least equal to the grid column width.
		/// </summary>
		private void Grid_TableControlCurrentCellShowingDropDown(object sender, GridTableControlCurrentCellShowingDropDownEventArgs e)
		{
			try
			{
				GridCurrentCell ccell = e.TableControl.CurrentCell;
				if (ccell.Renderer is GridListFilterBarCellRenderer)
				{
					GridListFilterBarCellRenderer renderer = ccell.Renderer as GridListFilterBarCellRenderer;
					GridListControl lc = renderer.ListControlPart;

					// Widths below 60 are raised to 60. For an out-of-range column the fallback
					// width from GetColumnWidth is 240.
					int width = GetColumnWidth(ccell.ColIndex);
					if (width < 60)
						width = 60;
					int height = lc.Height;

					// requesting width at least equal to grid column width
					lc.Size = new System.Drawing.Size(width, height);
				}
			} catch (Exception) {}
		}

		/// <summary>
		/// colIndex counts grid columns starting at 1, so descriptor index colIndex - 1 is used.
		/// For example, colIndex 1 maps to Columns[0]. An index of 0 or one past the column count
		/// returns 240.
		/// </summary>
		private int GetColumnWidth(int colIndex)
		{
			if (colIndex <= 0 || colIndex > Grid.TableDescriptor.Columns.Count)
				return 60*4;

			GridColumnDescriptor colDescriptor = Grid.TableDescriptor.Columns[colIndex -1];
			return colDescriptor.Width;
		}

	}
}
