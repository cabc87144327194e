/*
 * Shows report-variable values in the sequence grid. AddReportColumnTasks queues work on
 * InjectionTaskMaster: a sequence-level task whose callback queues one injection task per column
 * that ReportColumnCache does not yet hold. Each injection task runs GetReportColumnValue to fill
 * the cache, and the completion handlers then repaint single cells, header texts and summary rows
 * on the UI thread. The Reset methods clear cached values before queuing the columns again, so
 * every value is recomputed. The column manager, task subscriber and task delegate are created
 * lazily and then reused.
 */
namespace Mivotor.Chromeleon.SequenceEditorControl
{
  using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
  using Mivotor.Chromeleon.UserInterface.InstrumentControls;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Mivotor.Chromeleon.ConsoleFramework;
  using Mivotor.Chromeleon.Data;
  using Mivotor.Chromeleon.CustomVariableManager;
  using Mivotor.Common.ReportFormula;
  using Syncfusion.Grouping;
  using Syncfusion.Windows.Forms.Grid;
  using Syncfusion.Windows.Forms.Grid.Grouping;
  using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

  /// <summary>
  /// Report variables management required to show report variable values in the grid.
  /// </summary>
  public partial class SequenceEditorViewControl
  {
    #region Properties
    /// <summary>
    /// Gets the report variable manager for Auto mode.
    /// </summary>
    /// <value>The report variable manager.</value>
    public CustomColumnManager ReportVariableManager
    {
      get
      {
        // Created on first access and kept for the life of the control, so every caller shares one
        // manager bound to this grid.
        if (m_ReportColumnManger == null)
        {
          m_ReportColumnManger = new CustomColumnManager(this.GroupingGrid, CreateSummaryMethod);
        }

        return m_ReportColumnManger;
      }
    }

    private InjectionTaskSubscriber TaskSubscriber
    {
      get
      {
        // One subscriber routes both sequence and injection task completions back to this
        // control's handlers; every queued task is given this same instance.
        if (m_TaskSubscriber == null)
        {
          m_TaskSubscriber = new InjectionTaskSubscriber(this.GroupingGrid.TableControl, this.SequenceWorkCompletion, this.InjectionWorkCompletion);
        }
        return m_TaskSubscriber;
      }
    }

    private Func<IInjection, InjectionTask, InjectionTaskResult> CreateReportColumnAction
    {
      get
      {
        // The delegate is cached so each AddInjectionTask call receives the same instance instead
        // of a new method-group conversion.
        if (m_CreateReportColumnAction == null)
        {
          m_CreateReportColumnAction = this.GetReportColumnValue;
        }

        return m_CreateReportColumnAction;
      }
    }

    /// <summary>
    /// Runs as the work of one injection task. If the value is not cached it is computed and stored
    /// through AddReportValue. If it is already cached and the task has no subscribers, no
    /// completion handler will repaint the cell, so it is refreshed here. The result is Succeeded
    /// even when WorkData is not a ReportColumn.
    /// </summary>
    private InjectionTaskResult GetReportColumnValue(IInjection injection, InjectionTask task)
    {
      ReportColumn reportColumn = task.WorkData as ReportColumn;
      if (reportColumn != null)
      {
        if (!ReportColumnCache.IsReportValueCached(injection, task.Channel, reportColumn))
        {
          ReportColumnCache.AddReportValue(injection, task.Channel, reportColumn);
        }
        else if (task.SubscriberCount==0)
        {
          this.RefreshReportColumnCell(injection.Url, reportColumn.Id);
        }
      }

      return InjectionTaskResult.Succeeded;
    }

    private static bool CanCreateReportColumn(IInjection injection)
    {
      // A value can be stored only when all four hold: a valid data URI, not deleted, a data
      // source present, and that data source reported accessible.
      return SequenceEditorHelper.IsValidDataUri(injection.Url)
        && !injection.Deleted
        && injection.DataSource != null
        && DataVaultStatusManagerHelper.IsAccessible(injection.DataSource);
    }


    /// <summary>
    /// Sequence work completion event handling.
    /// </summary>
    /// <param name="task">task.</param>
    private void SequenceWorkCompletion(SequenceTask task)
    {
      // Completion can arrive after disposal or before the window handle exists, and without a
      // sequence or layout there is nothing to update.
      if (IsDisposed || !IsHandleCreated || Sequence == null || ViewLayout == null)
      {
        return;
      }

      // The active set is rebuilt from scratch: reset, then each column of the current layout is
      // marked active for the task's channel.
      ReportColumnCache.ResetActive();
      string selectedChannel = SelectedChannelDisplayName;
      // The header text uses the first injection, or null when the list is empty.
      IInjection firstInjection = this.InjectionList.Count > 0 ? InjectionList[0] : null;
      foreach (ReportColumn reportColumn in ViewLayout.ReportColumns)
      {
        reportColumn.UpdateHeaderText(selectedChannel, GroupingGrid, firstInjection, null);

        ReportColumnCache.SetActive(task.Channel, reportColumn);
      }

      UpdateSummaries();

      // Ensure that the row height is sufficient to accommodate the text wrapping of the report column.
      GroupingGrid.TableModel.RowHeights.ResizeToFit(
        GridRangeInfo.Row(GroupingGrid.TableControl.GridCellsRange.Top),
        GridResizeToFitOptions.ResizeCoveredCells);

      GroupingGrid.Refresh();
    }

    private void UpdateSummaries()
    {
      // Summary rows are updated only when global statistics are on and the layout has at least
      // one summary column.
      if (this.Sequence != null && this.ViewLayout != null && this.ViewLayout.ReportColumns.Count > 0
        && this.ViewLayout.GlobalStatistics && this.ViewLayout.ReportColumns.SummaryColumns.Count > 0)
      {
        IList<InjectionTask> injectionTasks = InjectionTaskMaster.Instance.GetTasks(Sequence);

        List<ReportColumn> summaryColumnsUpdated = new List<ReportColumn>();
        foreach (ReportColumn column in ViewLayout.ReportColumns.SummaryColumns)
        {
          // A column with a task still queued for this sequence is skipped. With summary columns A
          // and B, where A still has a task, only B is updated now; A is handled by a later call
          // once its tasks finish.
          if (!injectionTasks.Any(item => item.WorkData != null && item.WorkData.Equals(column)))
          {
            // We need to update the summary value only when the injection tasks of the current summary not in progress
            summaryColumnsUpdated.Add(column);
          }
        }

        if (summaryColumnsUpdated.Count > 0)
        {
          ReportVariableManager.SummaryRowsColumns.UpdateSummaryColumns(summaryColumnsUpdated);
          ReportVariableManager.RefreshGridSummaries();
        }
      }
    }

    /// <summary>
    /// Injection work completion event handling.
    /// </summary>
    /// <param name="task">task.</param>
    /// <param name="result">result.</param>
    private void InjectionWorkCompletion(InjectionTask task, InjectionTaskResult result)
    {
      if (IsDisposed || !IsHandleCreated || Sequence == null || ViewLayout == null)
      {
        return;
      }

      IInjection injection;
      // The task is ignored when its injection is no longer cached or belongs to another list, for
      // example after a different sequence is loaded.
      if (ItemCache.TryGetItem<IInjection>(task.InjectionUri, out injection)
        && injection != null && injection.ContainingList == this.InjectionList)
      {
        ReportColumn reportColumn = task.WorkData as ReportColumn;
        // The value is cached only on success and only if the injection can still hold one, but
        // the cell is refreshed in either case.
        if (result.Status == InjectionTaskStatus.Succeeded && SequenceEditorViewControl.CanCreateReportColumn(injection))
        {
          ReportColumnCache.AddReportValue(injection, task.Channel, reportColumn);
        }

        this.RefreshReportColumnCell(injection, reportColumn.Id);
      }
    }

    /// <summary>
    /// Adds injection tasks for report column.
    /// </summary>
    /// <param name="reportColumn">The report column.</param>
    private void AddReportColumnTasks(ReportColumn reportColumn)
    {
      if (this.Sequence != null && reportColumn != null)
      {
        // Wraps the single column in a list so the sequence-level overload can queue it for the
        // selected channel.
        this.AddReportColumnTasks(this.Sequence, this.SelectedChannel, new List<ReportColumn> { reportColumn });
      }
    }

    /// <summary>
    /// Adds injection tasks for report columns.
    /// </summary>
    /// <param name="sequence">The sequence.</param>
    /// <param name="selectedChannel">The selected channel.</param>
    /// <param name="reportColumns">The report columns.</param>
    private void AddReportColumnTasks(ISequence sequence, string selectedChannel, IEnumerable<ReportColumn> reportColumns)
    {
      // ToList copies the columns, so later changes to the caller's collection do not reach the
      // queued work. The callback receives an injection, a channel, that copy as workData and a
      // subscriber, and queues injection tasks only for values not yet cached.
      InjectionTaskMaster.Instance.AddSequenceTask(sequence.Url, selectedChannel, reportColumns.ToList(), (injection, channel, workData, subscriber) =>
        {
          IEnumerable<ReportColumn> reportColumnsRef = workData as IEnumerable<ReportColumn>;
          foreach (ReportColumn reportColumn in reportColumnsRef)
          {
            if (!ReportColumnCache.IsReportValueCached(injection, channel, reportColumn))
            {
              InjectionTaskMaster.Instance.AddInjectionTask(injection.Url, channel, reportColumn, this.CreateReportColumnAction, subscriber);
            }
          }
        }, this.TaskSubscriber);
    }

    /// <summary>
    /// Adds injection tasks for report columns.
    /// </summary>
    /// <param name="injection">The injection.</param>
    /// <param name="selectedChannel">The selected channel.</param>
    /// <param name="reportColumns">The report columns.</param>
    private void AddReportColumnTasks(IInjection injection, string selectedChannel, IEnumerable<ReportColumn> reportColumns)
    {
      // Same cache check as the sequence callback, but applied directly to one injection with this
      // control's subscriber.
      foreach (ReportColumn reportColumn in reportColumns)
      {
        if (!ReportColumnCache.IsReportValueCached(injection, selectedChannel, reportColumn))
        {
          InjectionTaskMaster.Instance.AddInjectionTask(injection.Url, selectedChannel, reportColumn, this.CreateReportColumnAction, this.TaskSubscriber);
        }
      }
    }

    private void ResetReportColumnValues()
    {
      if (this.Sequence == null || this.InjectionList == null || this.ViewLayout == null
        || this.ViewLayout.ReportColumns.Count == 0)
      {
        return;
      }

      // Clearing the whole list's cache first means the cache check inside AddReportColumnTasks
      // passes for every column, so all of them are requeued.
      ReportColumnCache.RemoveReportValues(this.InjectionList);
      this.AddReportColumnTasks(this.Sequence, this.SelectedChannel, this.ViewLayout.ReportColumns);
    }

    private void ResetReportColumnValues(IInjection injection)
    {
      if (this.ViewLayout == null)
      {
        return;
      }

      // This injection's cache was just cleared, so each layout column is queued without a cache
      // check.
      ReportColumnCache.RemoveReportValues(new[] { injection });
      foreach (ReportColumn reportColumn in this.ViewLayout.ReportColumns)
      {
        InjectionTaskMaster.Instance.AddInjectionTask(injection.Url, this.SelectedChannel, reportColumn, this.CreateReportColumnAction, this.TaskSubscriber);
      }
    }

    private void RefreshReportColumnCell(Uri injectionUri, string id)
    {
      if (this.IsDisposed || !this.IsHandleCreated)
      {
        return;
      }

      // Task completions can arrive off the UI thread; BeginInvoke re-enters this method on the UI
      // thread with the same arguments.
      if (this.InvokeRequired)
      {
        this.BeginInvoke(new Action<Uri, string>(this.RefreshReportColumnCell), injectionUri, id);
      }
      else
      {
        IInjection injection;
        // The injection is refreshed only while it is still part of the current list.
        if (this.InjectionList != null && ItemCache.TryGetItem<IInjection>(injectionUri, out injection) && injection != null && InjectionList.Contains(injection))
        {
          this.RefreshReportColumnCell(injection, id);
        }
      }
    }

    private void RefreshReportColumnCell(IInjection injection, string id)
    {
      if (this.InjectionList != null && this.GroupingGrid.TableControl != null && this.GroupingGrid.TableControl.GroupingControl != null)
      {
        // The list index is used as an index into UnsortedRecords, which assumes both share the
        // same order. An index outside the record range yields no record, and nothing is
        // refreshed.
        int index = InjectionList.IndexOf(injection);
        Record record = index >= 0 && index < this.GroupingGrid.TableControl.GroupingControl.Table.UnsortedRecords.Count ? this.GroupingGrid.TableControl.GroupingControl.Table.UnsortedRecords[index] : null;
        if (record != null)
        {
          int rowIndex = record.GetRowIndex();
          // The id is looked up among the visible column names; a hidden column gives -1 and is
          // skipped.
          int visibleColumnIndex = this.GroupingGrid.TableDescriptor.VisibleColumns.Contains(id) ? this.GroupingGrid.TableDescriptor.VisibleColumns.IndexOf(id) : -1;
          // For example, a column at visible index 2 in a grid with one group indent maps to grid
          // column 3.
          if (visibleColumnIndex > -1)
          {
            // Add indent count due to Grouping
            visibleColumnIndex = visibleColumnIndex + this.GroupingGrid.TableControl.TableDescriptor.GetColumnIndentCount();
            // Only a cell currently on screen is repainted; off-screen cells pick up the cached
            // value when they are painted later.
            if (this.GroupingGrid.TableControl.IsVisibleCell(rowIndex, visibleColumnIndex))
            {
              this.GroupingGrid.TableControl.RefreshRange(GridRangeInfo.Cell(rowIndex, visibleColumnIndex));
            }
          }
        }
      }
    }

    private ReportColumnWizard CreateReportColumnWizard()
    {
      // The layout's existing report columns are given as FilteredFields, and ContextSource falls
      // back to an empty string when the sequence has no URL.
      IReportObject context = this.CreateReportContext();
      ReportColumnWizard wizard = new ReportColumnWizard(this.Sequence)
      {
        Context = context,
        ContainerType = CustomFieldContext.Sequence,
        ReportVariableInfo = this.GetSelectedReportVariableInfo,
        DataSource = this.Sequence.DataSource,
        FilteredFields = this.ViewLayout.ReportColumns,
        ContextSource = this.Sequence.Url == null ? string.Empty : this.Sequence.Url.ToString()
      };

      return wizard;
    }

    /// <summary>
    /// Wizard callback for another item: returns that sequence's saved channel and report columns,
    /// or null when the item does not exist, is not a sequence, or has no layout.
    /// </summary>
    private ReportCallbackValues GetSelectedReportVariableInfo(Uri item)
    {
      if (ItemCache.TryExists(item))
      {
        ISequence sequence = ItemCache.GetItem(item) as ISequence;
        if (sequence != null)
        {
          SequenceEditorViewLayout viewLayout = SequenceEditorViewLayout.LoadLayout(sequence);
          if (viewLayout != null)
          {
            ReportCallbackValues values = new ReportCallbackValues()
            {
              SelectedChannel = viewLayout.SelectedChannel,
              SelectedReportColumns = viewLayout.ReportColumns
            };

            return values;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Handles all injections tasks completed event.
    /// </summary>
    /// <param name="sender">The transaction manager.</param>
    /// <param name="e">Event arguments.</param>
    private void OnInjectionTasksCompleted(object sender, EventArgs e)
    {
      // Summary values held back by UpdateSummaries while tasks were pending are filled in here.
      this.UpdateSummaries();
    }

    private void OnReportColumnPropertyChanged(object sender, EventArgs e)
    {
      ReportColumn column = sender as ReportColumn;
      if (column != null)
      {
        // Uses the first injection for the header text, as SequenceWorkCompletion does, so both
        // paths produce the same header.
        IInjection injection = this.InjectionList.Count > 0 ? InjectionList[0] : null;
        column.UpdateHeaderText(SelectedChannelDisplayName, GroupingGrid, injection, null);
      }
    }

    /// <summary>
    /// A report value counts as invalid while the open transaction has modified the injection, any
    /// item whose parent chain leads to it, or its processing method.
    /// </summary>
    private bool IsValidReportValue(IInjection injection)
    {
      if (this.TransactionContext != null)
      {
        foreach (IDataItem dataItem in this.TransactionContext.AllModifiedDataItems)
        {
          if (dataItem == injection || this.IsChildOf(injection, dataItem) || this.IsAssociatedWith(injection, dataItem))
          {
            return false;
          }
        }
      }

      return true;
    }

    private bool IsAssociatedWith(IInjection injection, IDataItem dataItem)
    {
      return object.ReferenceEquals(injection.ProcessingMethod, dataItem);
    }

    private bool IsChildOf(IInjection injection, IDataItem dataItem)
    {
      // Walks up the parent chain; each parent is cast to IDataItem to reach the next level.
      IParentItem parent = dataItem.Parent;
      while (parent != null)
      {
        if (object.ReferenceEquals(parent, injection))
        {
          return true;
        }
        parent = ((IDataItem)parent).Parent;
      }

      return false;
    }

    private void NotifyInconsistentReportValues(bool refreshGrid)
    {
      // Delegates with a null item collection.
      this.NotifyInconsistentReportValues(refreshGrid, (IEnumerable<IDataItem>)null);
    }
    #endregion
  }
}
