/*
 * Hosts a WinForms policy editor for privileged actions. It shows a grouped, nested grid of action
 * groups with their actions, and a second grid of standard comments that only stays visible when
 * the common org unit is edited. LoadSettingsToControls copies data from the global policies
 * context into two binding lists that drive the grids. UpdateControls turns editing on or off from
 * the read-only state and the ManagePrivilegedActions privilege, and StoreInputTo commits a
 * pending nested cell edit and writes both lists back. Grid edits raise the policy-changed event
 * only while m_EnableRaisePolicySettingsChangedEvent is true; loading and bulk updates clear it
 * and restore it later through BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Common.Controls;
using Mivotor.Common.GridExtensions.Syncfusion;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Grouping;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.PrivilegedActions
{
	/// <summary>
	/// 特权操作策略配置控件
	/// </summary>
	internal class PrivilegedActionsPolicyControl : SinglePolicyEditControl
	{
		//
		// 用户界面事件处理过程
		//
		#region User interface

		public PrivilegedActionsPolicyControl()
		{
			// InitializeComponent must run first, because every following line dereferences
			// m_GridActions or m_GridComments, which it creates.
			InitializeComponent();

			// 设置特权操作表自动调整最后一列的宽度
			InitializeGrid(m_GridActions, true);

			// 不显示行头和子表格的列头
			m_GridActions.TableOptions.ShowRowHeader = false;
			// Child tables show no column headers of their own. SetSameGridColumnsWidth, called on
			// load and after manual resizes, gives the parent and the first nested table equal
			// widths column by column.
			m_GridActions.NestedTableGroupOptions.ShowColumnHeaders = false;

			// 设置评语表自动调整最后一列的宽度
			InitializeGrid(m_GridComments, true);

			// 允许对不同的列的列头按单击进行排序（分组显示层除外）
			m_GridComments.TableOptions.AllowSortColumns = true;

			// 必须放在`InitializeGrid`后调用，否则过滤栏显示不出来
			ShowGridFilter(m_GridComments);
		}

		#endregion

		//
		// 数据绑定对象
		//
		#region Bindings

		/// <summary>
		/// 特权操作列表的数据绑定对象,用于驱动特权操作表格
		/// </summary>
		private readonly PrivilegedActionBindingList m_PrivilegedActions = new PrivilegedActionBindingList();

		/// <summary>
		/// 评语表的数据绑定对象,用于驱动评语表格
		/// </summary>
		private readonly StandardCommentBindingList m_StandardComments = new StandardCommentBindingList();

		#endregion

		//
		// 静态变量
		//
		#region Static fields

		/// <summary>
		/// 保存起来的表格状态
		/// </summary>
		private static readonly Dictionary<Guid, GridViewState> s_GridActionsViewStates = new Dictionary<Guid, GridViewState>();

		/// <summary>
		/// 动作属性的缺省属性值.找不到的动作属性将会使用这些属性值.这些属性值是没有在策略中保存下来的,但是可以使用.
		/// </summary>
		private static readonly PrivilegedAction s_PrivilegedActionDefaultProperties = new PrivilegedAction(Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.InstrumentConfiguration.Modify, false, false, null);

		/// <summary>
		/// 动作组行的背景颜色
		/// </summary>
		private static readonly Color s_ActionGroupBackColor = Color.FromArgb(240, 240, 240);

		/// <summary>
		/// 同公共策略值不一致时的行背景颜色
		/// </summary>
		private static readonly Color s_CommonValueOverwrittenBackColor = Color.LightYellow;

		#endregion

		//
		// 静态方法
		//
		#region Static methods

		/// <summary>
		/// 初始化表格
		/// </summary>
		/// <param name="grid">表格</param>
		/// <param name="autosizeLastColumn">是否自动调整最后一列的宽度</param>
		private static void InitializeGrid(GridGroupingControl grid, bool autosizeLastColumn)
		{
			// 自动调整最后一列的宽度
			if (autosizeLastColumn)
				grid.Tag = new GridLastColumnAutosizer(grid);

			// 按下`TAB`键时也可能需要切换到下一控件,不仅是在表格内部
			grid.TableControl.WantTabKey = false;

			// 使用`VS2005`(`GridVisualStyles`)样式
			grid.ColorStyles = ColorStyles.VS2005;

			// 表格单元格的内容垂直居中
			grid.Appearance.AnyRecordFieldCell.VerticalAlignment = GridVerticalAlignment.Middle;

			// 禁止显示最顶层的组表头
			grid.TopLevelGroupOptions.ShowCaption = false;

			// 禁止显示子组表头
			grid.NestedTableGroupOptions.ShowCaption = false;

			// 禁止拖放列
			grid.TableOptions.AllowDragColumns = false;

			// 显示长标题全部的表格单元格悬浮框
			grid.TableControl.CellToolTip.AutomaticDelay = (int)TimeSpan.FromMilliseconds(10000.0).TotalMilliseconds;

			// 最顶层组,禁止显示分组行上的一行用于添加新的记录
			grid.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;

			// 每一级子组,禁止显示分组行上的一行用于添加新的记录
			grid.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;

			// 所有嵌套的子表格,禁止显示分组行上的一行用于添加新的记录
			grid.NestedTableGroupOptions.ShowAddNewRecordBeforeDetails = false;
		}

		/// <summary>
		/// 允许过滤表格
		/// </summary>
		/// <param name="grid">表格</param>
		private static void ShowGridFilter(GridGroupingControl grid)
		{
			// 允许过滤
			grid.TopLevelGroupOptions.ShowFilterBar = true;

			// 注册过滤行单元定义
			grid.TableModel.CellModels.Add("GridMultiSelectFilterCell", new GridMultiSelectFilterCellModel(grid.TableModel));

			// 使用注册的过滤行单元定义
			grid.TableDescriptor.Appearance.FilterBarCell.CellType = "GridMultiSelectFilterCell";
		}

		/// <summary>
		/// 必要时允许过滤表格
		/// </summary>
		/// <param name="grid">表格</param>
		private static void ShowGridFilterBar(GridGroupingControl grid)
		{
			// 没有记录时不允许过滤
			grid.TopLevelGroupOptions.ShowFilterBar = grid.Table.Records.Count > 0;
		}

		/// <summary>
		/// 定制表格
		/// </summary>
		/// <param name="table">表格</param>
		/// <param name="allowEdit">允许编辑</param>
		/// <param name="allowNew">允许添加新纪录</param>
		/// <param name="allowRemove">允许删除</param>
		private static void CustomizeGridTable(GridTable table, bool allowEdit, bool allowNew, bool allowRemove)
		{
			// 允许编辑单元格
			table.TableDescriptor.AllowEdit = allowEdit;

			// Together with AllowRemove, this decides whether rows can be added or deleted;
			// UpdateControls passes false for both, so the action grid never gains or loses rows
			// from the UI.
			table.TableDescriptor.AllowNew = allowNew;

			table.TableDescriptor.AllowRemove = allowRemove;

			// The columns are customised after AllowEdit is set just above, because
			// CustomizeGridColumns reads tableDescriptor.AllowEdit to decide each column's
			// ReadOnly flag.
			CustomizeGridColumns(table.TableDescriptor);

			// Recurses into every related table, so the nested action rows get the same edit flags
			// and cell types as the group rows.
			foreach (GridTable child in table.RelatedTables)
				CustomizeGridTable(child, allowEdit, allowNew, allowRemove);
		}

		/// <summary>
		/// 定制列
		/// </summary>
		private static void CustomizeGridColumns(GridTableDescriptor tableDescriptor)
		{
			// Each column gets vertical centering, a localized header, and filter and sort flags
			// copied from the table options; its cell type is then picked by property type or
			// name.
			foreach (GridColumnDescriptor column in tableDescriptor.Columns)
			{
				column.Appearance.AnyRecordFieldCell.VerticalAlignment = GridVerticalAlignment.Middle;

				// 本地化
				column.HeaderText = PrivilegedActionGroupDetail.PropertyName.GetLocalized(column.Name);

				// 禁止过滤栏
				column.AllowFilter = tableDescriptor.TopLevelGroupOptions.ShowFilterBar;

				// 允许对不同的列的列头按单击进行排序
				column.AllowSort = tableDescriptor.TableOptions.AllowSortColumns;

				// Boolean properties become checkboxes whatever their name, and are editable only
				// when the table allows editing; the checks below are never reached for them.
				Type propertyType = column.FieldDescriptor.GetPropertyType();
				if (propertyType == typeof (bool))
				{
					column.ReadOnly = !tableDescriptor.AllowEdit;
					column.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.CheckBox;
					continue;
				}

				if (column.Name == PrivilegedActionGroupDetail.PropertyName.DefaultComment)
				{
					column.ReadOnly = !tableDescriptor.AllowEdit;
					// In edit mode the default comment is a combo box whose items are filled from
					// the standard comments each time the drop-down opens; otherwise it is plain
					// static text.
					column.Appearance.AnyRecordFieldCell.CellType = column.ReadOnly ? GridCellTypeName.Static : GridCellTypeName.ComboBox;
					continue;
				}

				// Any other column, such as names, is always read-only static text, even when
				// allowEdit is true.
				column.ReadOnly = true;
				column.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;
			}
		}

		/// <summary>
		/// 设置列宽
		/// </summary>
		private static void SetGridColumnWidth(GridTable table, string columnName, int columnWidth)
		{
			// GetGridColumn returns null when no column maps to the name; in that case the width
			// is left untouched.
			GridColumnDescriptor groupColumn = GetGridColumn(table, columnName);
			if (groupColumn != null)
				groupColumn.Width = columnWidth;
		}

		/// <summary>
		/// 调整列宽
		/// </summary>
		private static void SetGridColumnMinWidth(GridTable table, string columnName, int minWidth)
		{
			GridColumnDescriptor groupColumn = GetGridColumn(table, columnName);
			// This only ever widens. For example, a width of 300 with minWidth 400 becomes 400,
			// while a width of 500 stays 500.
			if (groupColumn != null && groupColumn.Width < minWidth)
				groupColumn.Width = minWidth;
		}

		/// <summary>
		/// 获取列
		/// </summary>
		private static GridColumnDescriptor GetGridColumn(GridTable table, string columnName)
		{
			// Lookup is by mapping name, which is the bound property name, not the localized
			// header text.
			GridColumnDescriptor groupColumn = table.TableDescriptor.Columns.FindByMappingName(columnName);
			return groupColumn;
		}

		/// <summary>
		/// 设置列宽
		/// </summary>
		private static void SetSameGridColumnsWidth(GridTable tableSrc, GridTable tableDst, int minWidth = 80)
		{
			// 将源表格的列宽同步到目标表格
			if (tableSrc == null || tableDst == null) return;
			// Columns are paired by position, not by name, so both tables must list matching
			// properties in the same order for the widths to correspond.
			var groupDefColumns = tableSrc.TableDescriptor.Columns;
			var groupColumns = tableDst.TableDescriptor.Columns;

			// Only the shorter column count is processed; extra columns in the longer table keep
			// their own widths.
			int columnsCount = Math.Min(groupDefColumns.Count, groupColumns.Count);
			for (int i = 0; i < columnsCount; i++)
			{
				GridColumnDescriptor groupDefColumn = groupDefColumns[i];
				GridColumnDescriptor groupColumn = groupColumns[i];
				// Example with minWidth 80: a source width of 120 sets the target to 120. A source
				// width of 50 sets both the source and the target to 80, so the source table is
				// changed as well.
				if (groupDefColumn.Width >= minWidth)
				{
					groupColumn.Width = groupDefColumn.Width;
				}
				else
				{
					groupDefColumn.Width = minWidth;
					groupColumn.Width = minWidth;
				}
			}
		}

		/// <summary>
		/// 终止编辑
		/// </summary>
		private static void GridCellEndEdit(GridGroupingControl grid)
		{
			// A grid may have no current cell, for example when no row has been selected yet.
			GridCurrentCell currentCell = grid.TableControl.CurrentCell;
			if (currentCell == null) return;
			// EndEdit is called only while a cell editor is open. AddComment and DelComment call
			// this first, so the editor is closed before the record list changes.
			if (currentCell.IsEditing)
				currentCell.EndEdit();
		}

		/// <summary>
		/// 展开所有记录的子表格。
		/// </summary>
		private static void ExpandAllGridTableGroups(GridGroupingControl grid)
		{
			// Painting is suspended during expansion; the finally block resumes it even if
			// expanding throws.
			grid.BeginUpdate();
			try
			{
				// ExpandAllGroups opens the group levels only; records that own nested tables must
				// be expanded one by one through ExpandGridRecord.
				grid.Table.ExpandAllGroups();
				// Only records that pass the current filter are walked, so records hidden by a
				// filter stay collapsed.
				foreach (Record record in grid.Table.FilteredRecords)
					ExpandGridRecord(record, true);
			}
			finally
			{
				// 不立即显示表格以减少闪动
				grid.EndUpdate(false);

				// 只刷新表格,此方法比立即刷新要快
				grid.Update();
			}
		}

		/// <summary>
		/// 展开/合起记录的子表格。
		/// </summary>
		public static void ExpandGridRecord(Record record, bool expand)
		{
			// Each recursive call has its own catch, so a failure stops expansion only below the
			// record where it occurred, and sibling records are still processed.
			try
			{
				record.SetExpanded(expand, true, true);

				// Walks depth-first through every nested child table, giving the same expanded
				// state to the whole subtree.
				foreach (GridNestedTable nestedTable in record.NestedTables)
				{
					foreach (Record childRecord in nestedTable.ChildTable.Records)
						ExpandGridRecord(childRecord, expand);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("ExpandGridRecord error: " + ex.Message);
			}
		}

		/// <summary>
		/// 折叠所有记录的子表格。
		/// </summary>
		private static void CollapseAllGridTableGroups(GridGroupingControl grid)
		{
			// Collapses nested record tables and then groups; unlike expansion, this is not
			// wrapped in BeginUpdate.
			grid.Table.CollapseAllRecords();
			grid.Table.CollapseAllGroups();
		}

		/// <summary>
		/// 将选项卡变为隐藏,隐藏选项卡并禁用点击选项卡内容
		/// </summary>
		/// <param name="tabControl"></param>
		/// <param name="tabPage"></param>
		private static void RemoveTabPage(TabControl tabControl, TabPage tabPage)
		{
			// After removal the page cannot be selected. The remaining header strip is then shrunk
			// to flat buttons one pixel high, so only the settings page content is visible.
			tabControl.TabPages.Remove(tabPage);

			// 不显示选项卡
			tabControl.Appearance = TabAppearance.FlatButtons;

			// 使选项卡头的高度为1px
			tabControl.ItemSize = new Size(0, 1);
			// Fixed mode makes the tab control use ItemSize instead of sizing each tab to its
			// text.
			tabControl.SizeMode = TabSizeMode.Fixed;

		}

		#endregion

		//
		// 标记是否允许触发策略修改事件
		//
		#region Enabling PolicySettingsChanged events

		/// <summary>
		/// 触发策略的修改事件。相对`ReadOnly`来说更精细一些,可以用于防止在加载策略设置时(也为只读)触发修改事件
		/// </summary>
		private bool m_EnableRaisePolicySettingsChangedEvent;

		#endregion

		//
		// 加载，存储策略配置
		//
		#region Loading and storing controls

		/// <summary>
		/// 加载策略
		/// </summary>
		protected override void LoadSettingsToControls()
		{
			// After base loading, the method returns early, leaving both grids unbound, unless the
			// context is an EditGlobalPoliciesContext that supports privileged actions.
			base.LoadSettingsToControls();

			var context = EditPoliciesContext as EditGlobalPoliciesContext;
			if (context == null) return;

			// 支持特权操作
			if (!context.ArePrivilegedActionsSupported) return;

			// 表格已经绑定了数据
			if (m_GridActions.DataSource != null)
			{
				// On second and later loads the grids are already bound. Only the event flag and
				// edit state are refreshed here; the binding lists are not re-read from the
				// context on this path.
				m_EnableRaisePolicySettingsChangedEvent = true;
				UpdateControls();
				return;
			}

			// 编辑公共通用属性时,才有评语选项卡
			if (!IsCommonOrgUnit)
				RemoveTabPage(m_TabControl, m_TabPageComments);

			// 绑定之前先清除现有的绑定,以提高绑定的效率
			m_GridActions.DataSource = null;
			// Setting DataSource and DataMember to null before assigning the new source avoids
			// rebinding against stale members.
			m_GridActions.DataMember = null;

			// 清除现有的绑定
			m_GridComments.DataSource = null;
			m_GridComments.DataMember = null;

			// 设置特权操作列表的数据
			m_PrivilegedActions.SetData(context.CurrentEditorPrivilegedActions);
			// Standard comments are always read from the common settings, even for a non-common
			// org unit; StoreInputTo writes them back only when IsCommonOrgUnit is true.
			m_StandardComments.SetData(context.CommonPrivilegedActionsSettings.StandardComments);

			// 开始更新,但是不绘制表格直到`EndUpdate`后
			m_GridActions.BeginUpdate();
			m_GridComments.BeginUpdate();

			// 禁止触发策略的修改事件,以清除可能的修改标记
			m_EnableRaisePolicySettingsChangedEvent = false;
			// The event flag stays false through binding and layout restore, so the list-change
			// notifications caused by binding do not mark the policy as modified.
			try
			{
				// 绑定特权操作列表的数据到表格
				m_GridActions.DataSource = m_PrivilegedActions;

				// Both grids are bound while painting is suspended, so the first visible paint
				// already shows the loaded data.
				m_GridComments.DataSource = m_StandardComments;

				// UpdateControls runs after binding, because CustomizeGridTable walks the bound
				// table's columns and related tables, which exist only once a data source is set.
				UpdateControls();

				// 恢复之前的表格显示状态
				if (s_GridActionsViewStates.ContainsKey(OrgUnitId))
				{
					// The view state is shared through the static dictionary keyed by OrgUnitId,
					// so a layout saved by one control instance is restored in another for the
					// same org unit; a null entry is skipped.
					GridViewState gridActionsViewState = s_GridActionsViewStates[OrgUnitId];
					if (gridActionsViewState != null)
					{
						try
						{
							// If the restore fails, the exception is swallowed and the grid keeps
							// its default layout.
							gridActionsViewState.Restore(m_GridActions);
						}
						catch (Exception)
						{
							// 保存的表格状态可能不兼容当前表格,忽略错误
						}
					}
				}
				// This runs after the restore, so the fixed widths for the two checkbox columns
				// and the minimum width for the default comment column override widths taken from
				// the saved state.
				ResizeGridActionsColumnWidth();

				// 评语栏
				GridColumnDescriptor groupColumn = GetGridColumn(m_GridComments.Table, StandardComment.PropertyName.Comment);
				// The comment column is set up once here. Its CellType depends on the ReadOnly
				// value that UpdateControls set above, so it is a TextBox only if the grid was
				// editable at load; later read-only changes update ReadOnly but not CellType.
				if (groupColumn != null)
				{
					// 垂直居中多行评语
					groupColumn.Appearance.AnyRecordFieldCell.VerticalAlignment = GridVerticalAlignment.Middle;

					// 本地化
					groupColumn.HeaderText = StandardComment.PropertyName.GetLocalized(groupColumn.Name);

					// 禁止才过滤栏
					groupColumn.AllowFilter = m_GridComments.TopLevelGroupOptions.ShowFilterBar;

					// 允许对不同的列的列头按单击进行排序
					groupColumn.AllowSort = m_GridComments.TableOptions.AllowSortColumns;

					groupColumn.Appearance.AnyRecordFieldCell.CellType = groupColumn.ReadOnly ? GridCellTypeName.Static : GridCellTypeName.TextBox;
				}
			}
			finally
			{
				// 不需要立即显示表格的改变以防止表格闪烁
				m_GridActions.EndUpdate(false);
				// EndUpdate(false) skips the immediate full repaint, and Update repaints only the
				// invalidated area.
				m_GridActions.Update();

				// 不需要立即显示表格的改变以防止表格闪烁
				m_GridComments.EndUpdate(false);
				// The flag is re-enabled through BeginInvoke, so it turns true only after the
				// messages already queued by the grid refresh are handled; change notifications
				// from those messages are still suppressed.
				m_GridComments.Update();

				// 允许触发策略的修改事件
				// 延迟触发修改事件,是为了防止表格刷新时的修改事件
				BeginInvoke((Action)(() => m_EnableRaisePolicySettingsChangedEvent = true));
			}
		}

		/// <summary>
		/// 重新布置动作列表表格显示的各列的宽度。
		/// </summary>
		private void ResizeGridActionsColumnWidth()
		{
			// 设置列数据表头的高度
			if (m_GridActions.TableOptions.ColumnHeaderRowHeight < 34)
				m_GridActions.TableOptions.ColumnHeaderRowHeight = 34;

			// 父表的所有行调整宽度到最合适
			var rangeInfo = GridRangeInfo.Rows(0, m_GridActions.TableControl.Model.RowCount - 1);

			// Column widths are fitted to the content of every parent row, from 0 to RowCount - 1,
			// while ignoring column header text.
			m_GridActions.TableModel.ColWidths.ResizeToFitOptimized(rangeInfo, GridResizeToFitOptions.NoColumnHeaders);

			// The parent table holds group rows; the first related table holds the action rows
			// nested under each group.
			GridTable tableSrc = m_GridActions.Table;
#pragma warning disable IDE0038 // 使用模式匹配
			GridTable tableDst = tableSrc.RelatedTables[0] as GridTable;
#pragma warning restore IDE0038 // 使用模式匹配

			// 固定3列宽度
			SetGridColumnWidth(tableDst, PrivilegedActionGroupDetail.PropertyName.AuthorizationRequired, 80);
			// Both checkbox columns get exactly 80 pixels, whatever the fit above produced.
			SetGridColumnWidth(tableDst, PrivilegedActionGroupDetail.PropertyName.CommentRequired, 80);
			// The default comment column is only raised to at least 400. Afterwards the parent
			// copies the child's widths by index, because the child is passed as the source, and
			// any column under 80 is raised to 80 in both tables.
			SetGridColumnMinWidth(tableDst, PrivilegedActionGroupDetail.PropertyName.DefaultComment, 400);

			// 设置动作列表表格显示的最顶级分组列和最内部的分组列的宽度一样
			SetSameGridColumnsWidth(tableDst, tableSrc);
		}

		/// <summary>
		/// 控件始终保持启用
		/// </summary>
		protected override void UpdateControlReadonlyState()
		{
			// The control is never disabled by read-only mode, so the grids can still be scrolled
			// and expanded; editing is restricted through the flags set in UpdateControls instead.
			Enabled = true;
		}

		/// <summary>
		/// 维护时状态改变则修改控制器状态
		/// </summary>
		protected override void OnReadOnlyChanged(EventArgs e)
		{
			base.OnReadOnlyChanged(e);
			// Every ReadOnly change re-applies edit permissions, button states and selection
			// styling to both grids.
			UpdateControls();
		}

		/// <summary>
		/// 更新控制器的显示状态
		/// </summary>
		private void UpdateControls()
		{
			bool allowEdit = !ReadOnly;

			// 只有拥有管理特权操作的权限时才允许编辑
			bool enableEdit = allowEdit && LogonData.HasPrivilege("ManagePrivilegedActions");
			// Editing needs both a writable control and the ManagePrivilegedActions privilege of
			// the logged-on user; without either, all four buttons are disabled.
			m_ButtonActionsRequireAll.Enabled = enableEdit;
			m_ButtonActionsRequireNone.Enabled = enableEdit;
			m_ButtonAddComment.Enabled = enableEdit;
			m_ButtonDelComment.Enabled = enableEdit;
			// Rows can never be added to or removed from the action grid; only cell values can be
			// edited, and only when enableEdit is true.
			CustomizeGridTable(m_GridActions.Table, enableEdit, false, false);
			// In edit mode, clicking does not select rows and the current row is highlighted. In
			// read-only mode, a single row with its text can be selected instead.
			if (enableEdit)
			{
				// 根据`ListBoxSelectionMode`来划分色块
				// 按组划分色块
				m_GridActions.TableDescriptor.TableOptions.ListBoxSelectionColorOptions = GridListBoxSelectionColorOptions.FullRowSelect;
				// 彩色分隔当前单元格所在行，和`FullRowSelect`可同时使用
				m_GridActions.TableDescriptor.TableOptions.ListBoxSelectionCurrentCellOptions = GridListBoxSelectionCurrentCellOptions.HighlightColorForEntireRow;
				// 只能单色点击
				m_GridActions.TableOptions.ListBoxSelectionMode = SelectionMode.None;
			}
			else
			{
				// 根据`ListBoxSelectionMode`来划分色块

				// 按组划分色块
				m_GridActions.TableDescriptor.TableOptions.ListBoxSelectionColorOptions = GridListBoxSelectionColorOptions.FullRowSelectWithText;
				// 彩色分隔当前单元格所在行，和`FullRowSelect`可同时使用
				m_GridActions.TableDescriptor.TableOptions.ListBoxSelectionCurrentCellOptions = GridListBoxSelectionCurrentCellOptions.None;
				// 只能单色点击
				m_GridActions.TableOptions.ListBoxSelectionMode = SelectionMode.One;
			}

			// 必要时则允许过滤
			ShowGridFilterBar(m_GridComments);

			// The comments grid allows editing, adding and deleting together, following the same
			// enableEdit flag as the action grid.
			m_GridComments.TableDescriptor.AllowEdit = enableEdit;
			m_GridComments.TableDescriptor.AllowNew = enableEdit;
			m_GridComments.TableDescriptor.AllowRemove = enableEdit;

			// 将评语设置为多行评语
			GridColumnDescriptor groupColumn = GetGridColumn(m_GridComments.Table, StandardComment.PropertyName.Comment);
			// Only the comment column's ReadOnly flag follows the edit state here; its cell type
			// was fixed during loading.
			if (groupColumn != null)
				groupColumn.ReadOnly = !m_GridComments.TableDescriptor.AllowEdit;
		}

		/// <summary>
		/// Returns true without storing anything when the context is not a global policies context
		/// or does not support privileged actions. It returns false when a pending nested cell
		/// fails validation, but even then the lists and grid state are still written before
		/// returning.
		/// </summary>
		public override bool StoreInputTo(IEditPoliciesContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			var editCtx = context as EditGlobalPoliciesContext;
			if (editCtx == null) return true;

			// 支持特权操作
			if (!editCtx.ArePrivilegedActionsSupported) return true;

			// succeeded turns false only through a failed cell validation below; base storing is
			// then skipped.
			bool succeeded = true;

			// 正在编辑二级组表格单元格
			if (m_GridActions.Table.CurrentElement is GridNestedTable nestedTable)
			{
				// Only an edit inside a nested action table is committed here; an edit that is
				// still open in a group row or the comments grid is not handled by this block.
				GridCurrentCell currentCell = nestedTable.ChildTable.CurrentCell;
				// RowIndex is range-checked against DisplayElements before indexing, because the
				// current cell can point outside the visible elements.
				if (currentCell != null && currentCell.RowIndex >= 0 && currentCell.RowIndex < nestedTable.ChildTable.DisplayElements.Count)
				{
					var element = nestedTable.ChildTable.DisplayElements[currentCell.RowIndex];
					if (element != null)
					{
						Record record = element.GetRecord();
						if (record != null && record.IsEditing)
						{
							// 立即应用输入的数据
							currentCell.Validate();
							// An invalid value shows a warning and leaves the record in edit mode,
							// so the user can correct it.
							if (!currentCell.IsValid)
							{
								currentCell.DisplayWarningText(currentCell.ErrorMessage);
								succeeded = false;
								// 必须显示有错的单元格编辑框,这样用户才可以更改错的输入
							}
							else
							{
								// EndEdit writes the editor value into the bound action object
								// before m_PrivilegedActions.GetData reads it below.
								record.EndEdit();
							}
						}
					}
				}
			}

			// 设置特权操作列表的数据
			editCtx.CurrentEditorPrivilegedActions = m_PrivilegedActions.GetData();

			// 编辑公共设置时才有评语选项卡
			if (IsCommonOrgUnit)
				editCtx.CurrentEditorPrivilegedActionsSettings.StandardComments = m_StandardComments.GetData();

			// 保存表格状态
			try
			{
				// The grid layout is saved on every store, including failed ones; any error from
				// capturing it is ignored.
				s_GridActionsViewStates[OrgUnitId] = new GridViewState(m_GridActions);
			}
			catch (Exception)
			{
				// 保存设置时,表格还在显示,不应该抛出异常
			}

			// 校验之前的选项卡输入后继续保存设置
			if (succeeded)
			{
				// Base storing runs only after nested validation passed, and the logged-on user's
				// privileged actions are refreshed only when the base store also succeeded.
				succeeded = base.StoreInputTo(context);
				if (succeeded)
				{
					LogonData.RefreshPrivilegedActions();
				}
			}

			// false here means either a nested cell failed validation or the base store failed.
			return succeeded;
		}

		#endregion

		//
		// 特权操作表格事件处理过程
		//
		#region Action grid event handling

		/// <summary>
		/// 点击复选框后立即提交修改
		/// </summary>
		private void OnGridActionsTableControlCheckBoxClick(object sender, GridTableControlCellClickEventArgs e)
		{
			// 点击复选框以后，立即应用是否选择
			GridTableCellStyleInfo styleInfo = e.TableControl.GetTableViewStyleInfo(e.Inner.RowIndex, e.Inner.ColIndex);
			// Clicks outside a table cell have no style identity and are ignored.
			GridTableCellStyleInfoIdentity styleIdentity = styleInfo != null ? styleInfo.TableCellIdentity : null;
			if (styleIdentity == null) return;

			// The record is taken from the clicked display element's parent record, so the same
			// code handles both group rows and nested action rows.
			Record record = styleIdentity.DisplayElement != null ? styleIdentity.DisplayElement.ParentRecord : null;
			if (record == null) return;

			// Group rows are PrivilegedActionGroup rather than PrivilegedActionGroupDetail, so
			// action is null for them and only EndEdit runs later.
			var action = record.GetData() as PrivilegedActionGroupDetail;

			// 数据已经被修改,但是原始单元格可能尚未被修改
			this.BeginInvoke((Action)(() =>
			{
				// 点击复选框以后，立即应用是否选择
				record.EndEdit();

				// 更新动作组的汇总属性
				if (action != null)
				{
					// This runs later on the UI thread, after the record has been committed, and
					// refreshes the owning group's aggregated properties from its actions.
					action.Group.UpdateAggregatedProperties();
				}
			}));
		}

		private void OnGridActionsSourceListListChanged(object sender, TableListChangedEventArgs e)
		{
			// Only property-level item changes count here; resets and add or delete notifications
			// are ignored, and RaiseEventPolicySettingsChanged still checks the enable flag.
			if (e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor != null)
				RaiseEventPolicySettingsChanged();
		}

		/// <summary>
		/// 显示下拉列表前更新下拉列表
		/// </summary>
		private void OnGridActionsTableControlCurrentCellShowingDropDown(object sender, GridTableControlCurrentCellShowingDropDownEventArgs e)
		{
			// 添加下拉评论列表项
			GridCurrentCell currentCell = e.TableControl.CurrentCell;
			// The drop-down can open without a current cell, in which case nothing is filled.
			if (currentCell == null) return;

			GridTableCellStyleInfo currentStyleInfo = e.TableControl.GetTableViewStyleInfo(currentCell.RowIndex, currentCell.ColIndex);
			// Only the default comment column is filled; other drop-downs keep their own items.
			if (currentStyleInfo.TableCellIdentity.Column.Name == PrivilegedActionGroupDetail.PropertyName.DefaultComment)
			{
				var renderer = currentCell.Renderer as GridComboBoxCellRenderer;
				if (renderer == null) return;
				var listBoxPart = renderer.ListBoxPart as GridComboBoxListBoxPart;
				// The item list is rebuilt on every opening from the current standard comments,
				// skipping null, empty and whitespace-only entries, so comments added on the other
				// tab show up at once; at most 20 rows are visible before scrolling.
				if (listBoxPart == null) return;
				// 添加下拉列表项
				listBoxPart.DataSource = m_StandardComments.Select(item => item.Comment).Where(coment => !string.IsNullOrWhiteSpace(coment)).ToList();
				// 最大显示下拉项个数
				listBoxPart.DropDownRows = 20;
			}
		}

		/// <summary>
		/// 视图中单个单元格的外观已初始化
		/// 此事件可能经常发生,目的是根据单元格的不同而改变样式,如选中状态的不同样式
		/// </summary>
		private void OnGridActionsTableControlPrepareViewStyleInfo(object sender, GridTableControlPrepareViewStyleInfoEventArgs e)
		{
			// This runs for each painted cell, so it returns early for headers, captions and
			// filter cells; only record and alternate record field cells are styled.
			GridTableCellStyleInfo styleInfo = e.Inner.Style as GridTableCellStyleInfo;
			GridTableCellStyleInfoIdentity styleIdentity = styleInfo != null ? styleInfo.TableCellIdentity : null;
			if (styleIdentity == null
				|| (styleIdentity.TableCellType != GridTableCellType.RecordFieldCell
				&& styleIdentity.TableCellType != GridTableCellType.AlternateRecordFieldCell)) return;

			var column = styleIdentity.Column;
			if (column == null) return;

			var record = styleIdentity.DisplayElement.ParentRecord;
			if (record == null) return;

			// Group rows are shaded gray before the IsCommonOrgUnit check, so they are gray in
			// both modes.
			var group = record.GetData() as PrivilegedActionGroup;
			if (group != null)
			{
				// action group line
				styleInfo.BackColor = s_ActionGroupBackColor;
				return;
			}

			// 编辑公共通用属性时,不做任何显示效果的修改
			if (IsCommonOrgUnit) return;

			// 只处理这3列(特权操作有3列)
			if (column.Name != PrivilegedActionGroupDetail.PropertyName.AuthorizationRequired
				&& column.Name != PrivilegedActionGroupDetail.PropertyName.CommentRequired
				&& column.Name != PrivilegedActionGroupDetail.PropertyName.DefaultComment)
				return;

			// Past this point the row is an action, and one of the three comparable columns is
			// being painted.
			var action = record.GetData() as PrivilegedActionGroupDetail;
			if (action == null) return;

			// 获取通用设置的属性值,如果不存在则使用默认值
			PrivilegedAction commonProperties = Editor.FindPrivilegedAction(OrgUnit.CommonOrgUnit.Id, action.Id) ?? s_PrivilegedActionDefaultProperties;

			// 判断通用属性是否被改变
			bool changed = column.Name == PrivilegedActionGroupDetail.PropertyName.AuthorizationRequired
				? action.AuthorizationRequired != commonProperties.AuthorizationRequired
				: (column.Name == PrivilegedActionGroupDetail.PropertyName.CommentRequired
					? action.CommentRequired != commonProperties.CommentRequired
					: (column.Name != PrivilegedActionGroupDetail.PropertyName.DefaultComment
						? false
						: action.DefaultComment != commonProperties.DefaultComment));

			// The cell's value is compared with the common org unit's value, or with the defaults
			// false, false and null when the common unit has no entry for the action. For example,
			// with common AuthorizationRequired true and local false, the cell is shaded light
			// yellow and gets a tooltip. A local empty default comment against a null default also
			// counts as different.
			if (changed)
			{
				styleInfo.BackColor = s_CommonValueOverwrittenBackColor;
				styleInfo.CellTipText = PrivilegedActionsResources.ValueDifferentFromGlobalPolicies;
			}
		}

		/// <summary>
		/// 检测输入是否有效
		/// </summary>
		private void OnGridActionsTableControlCurrentCellValidating(object sender, GridTableControlCancelEventArgs e)
		{
			// Shares its validator with the comments grid; here only the default comment column is
			// checked.
			ValidateGridCurrentCell(e, PrivilegedActionGroupDetail.PropertyName.DefaultComment);
		}

		/// <summary>
		/// 检查当前单元格
		/// </summary>
		private static void ValidateGridCurrentCell(GridTableControlCancelEventArgs e, string columnName)
		{
			// 传递进来的`sender`有可能为空,或可能是另外一个视图对象
			GridCurrentCell currentCell = e.TableControl != null ? e.TableControl.CurrentCell : null;
			// A table control without a current cell has nothing to validate.
			if (currentCell == null) return;

			var style = currentCell.Renderer.CurrentStyle as GridTableCellStyleInfo;
			GridColumnDescriptor column = style != null ? style.TableCellIdentity.Column : null;
			if (column == null) return;

			// Cells in any other column pass without a check.
			if (column.Name == columnName)
			{
				// 是否有用户已输入的文本
				string comment = StandardComment.TrimComment(currentCell.Renderer.ControlText);
				// The text from StandardComment.TrimComment is written back into the editor, with
				// null replaced by an empty string, so the stored value is the normalized one.
				currentCell.Renderer.ControlText = comment ?? string.Empty;

				// 评论有效性检测
				if (string.IsNullOrEmpty(comment))
				{
					// An empty comment is always accepted and clears any earlier error.
					currentCell.ResetError();
				}
				else
				{
					int n = comment.Length;
					// Lengths of exactly MinCommentLength or MaxCommentLength pass. One character
					// fewer or more sets a localized error and cancels validation, so the cell
					// stays in edit.
					if (n < Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.MinCommentLength)
					{
						currentCell.SetError(string.Format(CultureInfo.CurrentCulture, PrivilegedActionsResources.CommentMinLengthError, Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.MinCommentLength));
						e.Inner.Cancel = true;
					}
					else if (n > Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.MaxCommentLength)
					{
						currentCell.SetError(string.Format(CultureInfo.CurrentCulture, PrivilegedActionsResources.CommentMaxLengthError, Mivotor.Chromeleon.Common.UserManagement.Core.PrivilegedActions.MaxCommentLength));
						e.Inner.Cancel = true;
					}
					else
					{
						currentCell.ResetError();
					}
				}
			}
		}

		/// <summary>
		/// 双击单元格,展开,收缩节点
		/// </summary>
		private void OnGridActionsTableControlCellDoubleClick(object sender, GridTableControlCellClickEventArgs e)
		{
			// 返回包含指定的坐标的布局元素对象
			Element element = e.TableControl.PointToNestedDisplayElement(e.Inner.MouseEventArgs.Location);
			// Double-clicks that do not land on a display element are ignored.
			if (element == null) return;

			Record record = element.GetRecord();
			// Records without nested tables, such as leaf action rows, are ignored.
			if (record == null || record.NestedTables.Count == 0) return;

			// Toggles the clicked record and gives its whole subtree the same new state.
			ExpandGridRecord(record, !record.IsExpanded);
		}

		/// <summary>
		/// 表格调整列事件监听程序
		/// </summary>
		private void OnGridActionsTableControlResizingColumns(object sender, GridTableControlResizingColumnsEventArgs e)
		{
			// 不是手动调整列宽度事件
			if (e.Inner.Reason != GridResizeCellsReason.MouseUp
				&& e.Inner.Reason != GridResizeCellsReason.DoubleClick) return;

			// 不是调整列
			if (!e.Inner.Columns.IsCols) return;

			// 获得父表
			GridTable parentTable = m_GridActions.Table;
			// Both the parent table and its first related table must exist before widths can be
			// synchronized.
			if (parentTable == null) return;

			// 是否有子表
			GridTable childTable = parentTable.RelatedTables.Count >= 1 ? parentTable.RelatedTables[0] as GridTable : null;
			if (childTable == null) return;

			// 这里同步子表和父表的列宽

			GridTable tableSrc = null;
			GridTable tableDst = null;
			// Whichever table was resized becomes the source. The copy is deferred with
			// BeginInvoke until the resize has finished, and any source column under 80 is raised
			// to 80 in both tables.
			if (e.TableControl.Table == parentTable)
			{
				tableSrc = parentTable;
				tableDst = childTable;
			}
			else if (e.TableControl.Table == childTable)
			{
				tableSrc = childTable;
				tableDst = parentTable;
			}
			else
			{
				// A table control that is neither the parent nor the first related table is left
				// alone.
				return;
			}

			// 调整完成后再同步列宽
			this.BeginInvoke((Action)(() => SetSameGridColumnsWidth(tableSrc, tableDst)));
		}

		/// <summary>
		/// 快捷键展开/合起所有分组
		/// </summary>
		private void OnGridActionsTableControlKeyDown(object sender, GridTableControlKeyEventArgs e)
		{
			// Ctrl+E展开所有分组
			// 展开分组
			if (e.Inner.Control)
			{
				// With Control held, E expands all levels and R collapses them; other Control
				// combinations pass through unhandled.
				if (e.Inner.KeyCode == Keys.E)
				{
					// 展开所有的表格层次分组
					ExpandAllGridTableGroups(m_GridActions);
				}
					// Ctrl + R合起分组
					// 合起分组
				else
					if (e.Inner.KeyCode == Keys.R)
				{
					// 收缩所有的表格层次分组
					CollapseAllGridTableGroups(m_GridActions);
				}
			}
		}

		#endregion

		//
		// 评语表格事件处理过程
		//
		#region Comment grid event handling

		/// <summary>
		/// 验证多行文本是否有效
		/// </summary>
		private void OnGridCommentsTableControlCurrentCellValidating(object sender, GridTableControlCancelEventArgs e)
		{
			// Uses the same length rules as the default comment column, applied to the comment
			// column.
			ValidateGridCurrentCell(e, StandardComment.PropertyName.Comment);
		}

		/// <summary>
		/// 评语列表项发送变化,通知应用程序修改
		/// </summary>
		private void OnGridCommentsSourceListListChanged(object sender, TableListChangedEventArgs e)
		{
			// 评语列表发生变化,立刻触发策略修改事件
			if (e.ListChangedType == ListChangedType.ItemChanged || e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
			{
				// Unlike the action grid, additions and deletions also count as policy changes
				// here.
				RaiseEventPolicySettingsChanged();
			}
		}

		/// <summary>
		/// 添加/删除评语
		/// </summary>
		private void OnGridCommentsTableControlKeyDown(object sender, GridTableControlKeyEventArgs e)
		{
			var grid = sender as GridGroupingControl;
			// Keys are ignored when the sender is not a GridGroupingControl, when the grid forbids
			// editing, or when the control is read-only.
			if (grid == null || !grid.TableDescriptor.AllowEdit || ReadOnly) return;

			// KeyData must match exactly, so adding Shift or Alt to the combination does nothing.
			switch (e.Inner.KeyData)
			{
				// Ctrl+Insert添加
				case Keys.Control | Keys.Insert:
					// 处理完毕,不再需要Windows 公共控件来处理该事件
					e.Inner.Handled = true;
					// Marking the key handled stops the grid from acting on Insert itself.
					AddComment();
					break;

				// Ctrl+Delete删除
				case Keys.Control | Keys.Delete:
					// 处理完毕,不再需要Windows 公共控件来处理该事件
					e.Inner.Handled = true;
					// Marking the key handled stops the grid from acting on Delete itself.
					DelComment();
					break;
				default:
					break;
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// 必须所有的特权操作都需要经过理由说明
		/// </summary>
		private void OnActionsRequireAll(object sender, EventArgs e)
		{
			// Sets both the authorization flag and the comment flag of every group to true.
			RequireAllPrivilegedAction(true);
		}

		/// <summary>
		/// 所有的特权操作都不必经过理由说明
		/// </summary>
		private void OnActionsRequireNone(object sender, EventArgs e)
		{
			// Sets both the authorization flag and the comment flag of every group to false.
			RequireAllPrivilegedAction(false);
		}

		/// <summary>
		/// 添加评语
		/// </summary>
		private void OnAddComment(object sender, EventArgs e)
		{
			AddComment();
		}

		/// <summary>
		/// 删除评语
		/// </summary>
		private void OnDeleteComment(object sender, EventArgs e)
		{
			DelComment();
		}

		/// <summary>
		/// 如果允许触发策略修改事件就触发之。如果在加载策略设置时(也为只读)可能触发修改事件,就不要调用此方法。
		/// </summary>
		private void RaiseEventPolicySettingsChanged()
		{
			// Calls made while loading or during a bulk change are dropped, not queued.
			if (m_EnableRaisePolicySettingsChangedEvent)
				RaisePolicySettingsChangedEvent();
		}

		/// <summary>
		/// 每个动作都需要/都不需要理由说明
		/// </summary>
		private void RequireAllPrivilegedAction(bool isRequired)
		{
			// 禁止触发策略的修改事件
			m_EnableRaisePolicySettingsChangedEvent = false;
			// Events stay off for the whole loop, so the per-item notifications are replaced by
			// the single change event raised in the finally block; an error is reported and the
			// remaining groups are skipped.
			try
			{
				try
				{
					// BeginUpdate sits inside the inner try, while the matching EndUpdate is in
					// the outer finally and runs either way.
					m_GridActions.BeginUpdate();
					foreach (var group in m_PrivilegedActions)
					{
						group.GroupAuthorizationRequired = isRequired;
						group.GroupCommentRequired = isRequired;
					}
				}
				catch (Exception ex)
				{
					ChromeleonExceptionHandler.ReportError(ex);
				}
			}
			finally
			{
				// The grid repaints once after all groups have been changed.
				m_GridActions.EndUpdate(false);
				m_GridActions.Update();
				// 不需要立即显示表格的改变以防止表格闪烁

				// 允许触发策略的修改事件
				// 延迟触发修改事件,是为了防止表格刷新时的修改事件
				BeginInvoke((Action)(() =>
				{
					// 大量改变后确认之
					m_EnableRaisePolicySettingsChangedEvent = true;
					// Raised once after re-enabling, even if no group value actually changed.
					RaiseEventPolicySettingsChanged();
				}));
			}
		}

		/// <summary>
		/// Closes any open editor and appends an empty comment. Later it updates the filter bar,
		/// which may now appear, makes the last record current, focuses the grid and opens the
		/// editor on the current cell.
		/// </summary>
		private void AddComment()
		{
			GridCellEndEdit(m_GridComments);

			// An empty comment passes validation, so the new row can be left blank without an
			// error.
			m_StandardComments.Add(new StandardComment(string.Empty));

			BeginInvoke((Action)(() =>
			{
				ShowGridFilterBar(m_GridComments);

				// 设置当前记录
				int n = (m_GridComments.Table.Records.Count - 1);
				if (n >= 0)
				{
					m_GridComments.Table.Records[n].SetCurrent();
					m_GridComments.Focus();

					// 开始编辑记录的第一个可编辑单元格
#pragma warning disable IDE0031 // 使用 null 传播
					var currentCell = m_GridComments.TableControl.CurrentCell;
#pragma warning restore IDE0031 // 使用 null 传播
					// CurrentCell may be null, in which case no editor opens.
					currentCell?.BeginEdit();
				}
			}));
		}

		/// <summary>
		/// Deletes the current comment record and later moves the selection to the same position,
		/// or to the new last record if the deleted one was last.
		/// </summary>
		private void DelComment()
		{
			// 评语正在被编辑,则终止编辑
			GridCellEndEdit(m_GridComments);

			// 获取当前行
			Record oldRecord = m_GridComments.Table.CurrentRecord;
			// Nothing happens when no record is current.
			if (oldRecord == null) return;

			// 记录被删除行的位置
			int index = m_GridComments.Table.Records.IndexOf(oldRecord);

			oldRecord.Delete();

			BeginInvoke((Action)(() =>
			{
				// 必要时则允许过滤
				ShowGridFilterBar(m_GridComments);

				// 设置新的当前行
				if (index >= m_GridComments.Table.Records.Count)
				{
					// Example: with three records, deleting the one at index 2 leaves two, so
					// index is clamped to 1. Deleting the only record gives -1, and no record is
					// made current.
					index = m_GridComments.Table.Records.Count - 1;
				}

				if (index >= 0)
				{
					m_GridComments.Table.Records[index].SetCurrent();
				}

				// Focus returns to the grid even when the table is now empty.
				m_GridComments.Focus();
			}));
		}

		#endregion

		#region Releasing resource

		/// <summary>
		/// Disposes the components container when it exists; child controls are disposed by the
		/// base Dispose call.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		private IContainer components;
		private TabControl m_TabControl;
		private TabPage m_TabPageSettings;
		private GridGroupingControl m_GridActions;
		private Panel m_PanelPrivilegedActionsCommands;
		private Button m_ButtonActionsRequireAll;
		private Button m_ButtonActionsRequireNone;
		private TabPage m_TabPageComments;
		private GridGroupingControl m_GridComments;
		private Panel m_PanelComments;
		private Button m_ButtonAddComment;
		private Button m_ButtonDelComment;

		/// <summary>
		/// Builds the tab control with a settings page (action grid plus the require-all and
		/// require-none buttons) and a comments page (comments grid plus the add and delete
		/// buttons). It applies localized layout from resources and subscribes the handlers of this
		/// class, keeping layout suspended until all children are added.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PrivilegedActionsPolicyControl));
			this.m_TabControl = new TabControl();
			this.m_TabPageSettings = new TabPage();
			this.m_GridActions = new GridGroupingControl();
			this.m_PanelPrivilegedActionsCommands = new Panel();
			this.m_ButtonActionsRequireAll = new Button();
			this.m_ButtonActionsRequireNone = new Button();
			this.m_TabPageComments = new TabPage();
			this.m_GridComments = new GridGroupingControl();
			this.m_PanelComments = new Panel();
			this.m_ButtonAddComment = new Button();
			this.m_ButtonDelComment = new Button();
			this.m_TabControl.SuspendLayout();
			this.m_TabPageSettings.SuspendLayout();
			((ISupportInitialize)(this.m_GridActions)).BeginInit();
			this.m_PanelPrivilegedActionsCommands.SuspendLayout();
			this.m_TabPageComments.SuspendLayout();
			((ISupportInitialize)(this.m_GridComments)).BeginInit();
			this.m_PanelComments.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_TabControl
			// 
			this.m_TabControl.Controls.Add(this.m_TabPageSettings);
			this.m_TabControl.Controls.Add(this.m_TabPageComments);
			resources.ApplyResources(this.m_TabControl, "m_TabControl");
			this.m_TabControl.Name = "m_TabControl";
			this.m_TabControl.SelectedIndex = 0;
			// 
			// m_TabPageSettings
			// 
			this.m_TabPageSettings.Controls.Add(this.m_GridActions);
			this.m_TabPageSettings.Controls.Add(this.m_PanelPrivilegedActionsCommands);
			resources.ApplyResources(this.m_TabPageSettings, "m_TabPageSettings");
			this.m_TabPageSettings.Name = "m_TabPageSettings";
			this.m_TabPageSettings.UseVisualStyleBackColor = true;
			// 
			// m_GridActions
			// 
			this.m_GridActions.BackColor = SystemColors.Window;
			resources.ApplyResources(this.m_GridActions, "m_GridActions");
			this.m_GridActions.Name = "m_GridActions";
			this.m_GridActions.VersionInfo = "10.404.0.71";
			this.m_GridActions.TableControlKeyDown += new GridTableControlKeyEventHandler(this.OnGridActionsTableControlKeyDown);
			this.m_GridActions.TableControlCurrentCellValidating += new GridTableControlCancelEventHandler(this.OnGridActionsTableControlCurrentCellValidating);
			this.m_GridActions.TableControlPrepareViewStyleInfo += new GridTableControlPrepareViewStyleInfoEventHandler(this.OnGridActionsTableControlPrepareViewStyleInfo);
			this.m_GridActions.TableControlResizingColumns += new GridTableControlResizingColumnsEventHandler(this.OnGridActionsTableControlResizingColumns);
			this.m_GridActions.TableControlCurrentCellShowingDropDown += new GridTableControlCurrentCellShowingDropDownEventHandler(this.OnGridActionsTableControlCurrentCellShowingDropDown);
			this.m_GridActions.TableControlCheckBoxClick += new GridTableControlCellClickEventHandler(this.OnGridActionsTableControlCheckBoxClick);
			this.m_GridActions.TableControlCellDoubleClick += new GridTableControlCellClickEventHandler(this.OnGridActionsTableControlCellDoubleClick);
			this.m_GridActions.SourceListListChanged += new TableListChangedEventHandler(this.OnGridActionsSourceListListChanged);
			// 
			// m_PanelPrivilegedActionsCommands
			// 
			this.m_PanelPrivilegedActionsCommands.Controls.Add(this.m_ButtonActionsRequireAll);
			this.m_PanelPrivilegedActionsCommands.Controls.Add(this.m_ButtonActionsRequireNone);
			resources.ApplyResources(this.m_PanelPrivilegedActionsCommands, "m_PanelPrivilegedActionsCommands");
			this.m_PanelPrivilegedActionsCommands.Name = "m_PanelPrivilegedActionsCommands";
			// 
			// m_ButtonActionsRequireAll
			// 
			resources.ApplyResources(this.m_ButtonActionsRequireAll, "m_ButtonActionsRequireAll");
			this.m_ButtonActionsRequireAll.Name = "m_ButtonActionsRequireAll";
			this.m_ButtonActionsRequireAll.UseVisualStyleBackColor = true;
			this.m_ButtonActionsRequireAll.Click += new EventHandler(this.OnActionsRequireAll);
			// 
			// m_ButtonActionsRequireNone
			// 
			resources.ApplyResources(this.m_ButtonActionsRequireNone, "m_ButtonActionsRequireNone");
			this.m_ButtonActionsRequireNone.Name = "m_ButtonActionsRequireNone";
			this.m_ButtonActionsRequireNone.UseVisualStyleBackColor = true;
			this.m_ButtonActionsRequireNone.Click += new EventHandler(this.OnActionsRequireNone);
			// 
			// m_TabPageComments
			// 
			this.m_TabPageComments.Controls.Add(this.m_GridComments);
			this.m_TabPageComments.Controls.Add(this.m_PanelComments);
			resources.ApplyResources(this.m_TabPageComments, "m_TabPageComments");
			this.m_TabPageComments.Name = "m_TabPageComments";
			this.m_TabPageComments.UseVisualStyleBackColor = true;
			// 
			// m_GridComments
			// 
			this.m_GridComments.BackColor = SystemColors.Window;
			resources.ApplyResources(this.m_GridComments, "m_GridComments");
			this.m_GridComments.Name = "m_GridComments";
			this.m_GridComments.VersionInfo = "10.404.0.71";
			this.m_GridComments.TableControlKeyDown += new GridTableControlKeyEventHandler(this.OnGridCommentsTableControlKeyDown);
			this.m_GridComments.TableControlCurrentCellValidating += new GridTableControlCancelEventHandler(this.OnGridCommentsTableControlCurrentCellValidating);
			this.m_GridComments.SourceListListChanged += new TableListChangedEventHandler(this.OnGridCommentsSourceListListChanged);
			// 
			// m_PanelComments
			// 
			this.m_PanelComments.Controls.Add(this.m_ButtonAddComment);
			this.m_PanelComments.Controls.Add(this.m_ButtonDelComment);
			resources.ApplyResources(this.m_PanelComments, "m_PanelComments");
			this.m_PanelComments.Name = "m_PanelComments";
			// 
			// m_ButtonAddComment
			// 
			resources.ApplyResources(this.m_ButtonAddComment, "m_ButtonAddComment");
			this.m_ButtonAddComment.Name = "m_ButtonAddComment";
			this.m_ButtonAddComment.UseVisualStyleBackColor = true;
			this.m_ButtonAddComment.Click += new EventHandler(this.OnAddComment);
			// 
			// m_ButtonDelComment
			// 
			resources.ApplyResources(this.m_ButtonDelComment, "m_ButtonDelComment");
			this.m_ButtonDelComment.Name = "m_ButtonDelComment";
			this.m_ButtonDelComment.UseVisualStyleBackColor = true;
			this.m_ButtonDelComment.Click += new EventHandler(this.OnDeleteComment);
			// 
			// PrivilegedActionsPolicyControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.m_TabControl);
			this.Name = "PrivilegedActionsPolicyControl";
			this.m_TabControl.ResumeLayout(false);
			this.m_TabPageSettings.ResumeLayout(false);
			((ISupportInitialize)(this.m_GridActions)).EndInit();
			this.m_PanelPrivilegedActionsCommands.ResumeLayout(false);
			this.m_TabPageComments.ResumeLayout(false);
			((ISupportInitialize)(this.m_GridComments)).EndInit();
			this.m_PanelComments.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

	}
}
