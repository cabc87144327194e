namespace Mivotor.Chromeleon.SequenceEditorControl
{
  using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
  using Mivotor.Chromeleon.UserInterface.InstrumentControls;
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Globalization;
  using System.Linq;
  using System.Transactions;
  using System.Windows.Forms;
  using System.Xml;
  using Mivotor.Chromeleon.Common.DataTypes;
  using Mivotor.Chromeleon.ConsoleFramework;
  using Mivotor.Chromeleon.Data;
  using Mivotor.Chromeleon.Instruments.Client;
  using Mivotor.Chromeleon.UserInterface.CommonControls;
  using Mivotor.Common.Controls;
  using Mivotor.Common.Forms;
  using Mivotor.Common.ReportFormula;
  using Mivotor.Common.Serialization;
  using Mivotor.Common.Utilities;
  using log4net;
  using Syncfusion.Grouping;
  using Syncfusion.Windows.Forms.Grid;
  using Syncfusion.Windows.Forms.Grid.Grouping;
  using Mivotor.Chromeleon.CustomVariableManager;
  using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
  using Mivotor.Chromeleon.UserInterface.InstrumentControls;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
  using Brimerel.Chromeleon.Sdk.Addins;

  /// <summary>
  /// Control for sequence editing
  /// </summary>
  [CmDataContract]
  public partial class SequenceEditorViewControl : UserControl, IControlCmSerializable, IHostableControl, ICmSerializable, ICmExtensibleDataObject, ICommandContext, ISymbolValueWatcher, IDataContext
  {
    /// <summary>
    /// Customize validation cell behaviors for cell position and vial position cells.
    /// </summary>
    /// <param name="e">The TableCellStyleInfo arguments</param>
    private void CustomizePositionCell(GridTableCellStyleInfoEventArgs e)
    {
      // The symbol table lookup needs an instrument, so without one the column falls back to the
      // built-in cell or vial limits below.
      if (this.Instrument != null && this.Instrument.SymbolTable != null)
      {
        // if there isn't a valid mininum or maximum value, look up the symbol table
        if (!e.TableCellIdentity.Column.Appearance.AnyRecordFieldCell.ValidateValue.HasMinimum ||
             !e.TableCellIdentity.Column.Appearance.AnyRecordFieldCell.ValidateValue.HasMaximum)
        {
          int minimumCellOrVialPosition;
          int maximumCellOrVialPosition;

          // Every column other than the cell position column is treated as a vial position column.
          if (e.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameCellPosition)
          {
            AseInstrumentHelper.TryGetCellRange(this.Instrument.SymbolTable, out minimumCellOrVialPosition, out maximumCellOrVialPosition);
          }
          else
          {
            AseInstrumentHelper.TryGetVialRange(this.Instrument.SymbolTable, out minimumCellOrVialPosition, out maximumCellOrVialPosition);
          }

          // Symbol table limits are only accepted when both are positive and the maximum is
          // strictly greater, so a failed lookup leaving zeros or an inverted range keeps the
          // column without limits.
          if (minimumCellOrVialPosition > 0 && maximumCellOrVialPosition > 0 && maximumCellOrVialPosition > minimumCellOrVialPosition)
          {
            // found a mininum/maximum value from the symbol table - set it in the style info
            e.TableCellIdentity.Column.Appearance.AnyRecordFieldCell.ValidateValue.Minimum = minimumCellOrVialPosition;
            e.TableCellIdentity.Column.Appearance.AnyRecordFieldCell.ValidateValue.Maximum = maximumCellOrVialPosition;
          }
        }
      }

      // if there isn't a valid mininum or maximum value, use the defaults
      if (!e.TableCellIdentity.Column.Appearance.AnyRecordFieldCell.ValidateValue.HasMinimum ||
           !e.TableCellIdentity.Column.Appearance.AnyRecordFieldCell.ValidateValue.HasMaximum)
      {
        // The defaults go on this cell's style rather than on the column appearance, so they are
        // reapplied for each cell until the column gets valid limits from the symbol table.
        e.Style.ValidateValue.Minimum = e.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameCellPosition ?
          AseInstrumentHelper.MinimumCellPosition : AseInstrumentHelper.MinimumVialPosition;
        e.Style.ValidateValue.Maximum = e.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameCellPosition ?
          AseInstrumentHelper.MaximumCellPosition : AseInstrumentHelper.MaximumVialPosition;
      }
    }

    /// <summary>
    /// Gets the Single Injection Locked indicator text for the injection data item associated to the specified record.
    /// </summary>
    /// <param name="record">The record to examine.</param>
    /// <returns>The text representation of the lock status of the associated injection data item.</returns>
    private static string GetSingleInjectionLockedText(Record record)
    {
      IInjection injection = record.GetData() as IInjection;
      // Records that carry no injection, and unlocked injections, both show an empty indicator.
      if (injection == null || !injection.SingleInjectionLocked)
      {
        return string.Empty;
      }

      return Properties.Resources.SingleInjectionLockedText;
    }

    /// <summary>
    /// Notifies the reinject status of the currently subscribed instrument.
    /// </summary>
    private void NotifyReinjectStatus()
    {
      // The message is skipped while a cell is being edited so that it does not interrupt the edit
      // in progress.
      if (!m_Disposed && this.SequenceViewHost != null
        && !GroupingGrid.TableControl.CurrentCell.IsEditing)
      {
        string message = string.Format(
          CultureInfo.CurrentCulture,
          Properties.Resources.ReinjectStatusMessageFormat,
          "ReloadStaleData");

        // Passing the previous message id back to AddMessage lets the stored id follow each new
        // message instead of piling up separate entries.
        m_ReinjectStatusMessageId = AddMessage(
          m_ReinjectStatusMessageId,
          message,
          MessageImportance.Transient);
      }
    }

    /// <summary>
    /// Displays a message to notify the user when there is an Inject Volume type
    /// mismatch.
    /// </summary>
    private void NotifyInjectVolumeTypeMismatch()
    {
      if (this.Sequence != null)
      {
        // This is the list's current inject volume type, shown next to the type the control holds
        // in m_InjectVolumeType so the user sees both sides of the mismatch.
        ITypeNumeric injectVolumeType = this.GetInjectionVolumeType();
        string message = string.Format(
          CultureInfo.CurrentCulture,
          Properties.Resources.UpdateInjectVolumeTypeRequest,
          m_InjectVolumeType.ToString(),
          this.Sequence.Name,
          injectVolumeType.ToString(),
          s_InjectTypeMismatchUpdateLinkId);

        m_InjectVolumeMismatchMessageId = AddMessage(
          m_InjectVolumeMismatchMessageId,
          message,
          MessageImportance.Transient);
      }
    }

    /// <summary>
    /// Updates the associated InjectionList's Inject Volume column property type.
    /// </summary>
    private void FixInjectionVolumeType()
    {
      string rejectedText = string.Empty;
      GridTableCellStyleInfo info = null;

      // Only an inject volume cell with pending text is handled, because that text has to be kept
      // across the type change.
      if (GroupingGrid.TableControl.CurrentCell.HasCurrentCell &&
        GroupingGrid.TableControl.CurrentCell.Renderer != null &&
        !string.IsNullOrEmpty(GroupingGrid.TableControl.CurrentCell.Renderer.ControlText))
      {
        info = GroupingGrid.TableControl.GetTableViewStyleInfo(
          GroupingGrid.TableControl.CurrentCell.RowIndex,
          GroupingGrid.TableControl.CurrentCell.ColIndex);

        if (info != null && info.TableCellIdentity != null &&
          info.TableCellIdentity.Column != null &&
          info.TableCellIdentity.Column.Name == ColumnsSetupMixin.ColumnNameInjectVolume)
        {
          // The pending text is captured before CancelEdit discards it, so it can be written back
          // once the type has been updated.
          rejectedText = GroupingGrid.TableControl.CurrentCell.Renderer.ControlText;
          GroupingGrid.TableControl.CurrentCell.CancelEdit();

          // Fixes stale error after changing cell type
          GroupingGrid.TableControl.CurrentCell.ResetError();

          // The column type has to be updated before the saved text is reformatted and written
          // back.
          ContainedObjectsHelper.UpdateInjectVolumeType(this.Instrument, this.Sequence);

          if (!string.IsNullOrEmpty(rejectedText) &&
            info != null && info.TableCellIdentity != null &&
            info.TableCellIdentity.DisplayElement != null &&
            info.TableCellIdentity.DisplayElement.ParentRecord != null)
          {
            try
            {
              // The value is written through the sub-property path of the inject volume column.
              string columnName = ColumnsSetupMixin.ColumnNameInjectVolume
                + ColumnsSetupMixin.SubPropertyAccess;

              // The rejected text is reformatted with m_InjectVolumeType and the grid's default
              // numeric format; if it still cannot be converted the exception is swallowed and the
              // cell keeps its value.
              info.TableCellIdentity.DisplayElement.ParentRecord.SetValue(
                columnName,
                m_InjectVolumeType.Format(
                  rejectedText,
                  SequenceEditorControl.CellTypes.TypedGridTextBoxCellRenderer.DefaultNumericFormatInfo));
            }
            catch
            {
              // Suppress all exceptions.
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns the InjectionVolume Type of the associated Injection list.
    /// </summary>
    /// <returns>The injection volume type of the injection list.</returns>
    private ITypeNumeric GetInjectionVolumeType()
    {
      if (this.InjectionList != null)
      {
        IFieldCollection collection = this.InjectionList.Fields;

        // Returns null when the list has no inject volume field, or when its type is missing or
        // not numeric.
        if (collection.Contains(ColumnsSetupMixin.ColumnNameInjectVolume))
        {
          IField field = collection[ColumnsSetupMixin.ColumnNameInjectVolume];
          IType type;

          if (field.TypeDefinitionCollection.TryGetValue(
            ColumnsSetupMixin.ColumnNameInjectVolume, out type))
          {
            return type as ITypeNumeric;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Refreshes the entire view.
    /// </summary>
    private void RefreshView()
    {
      if (!this.IsDisposed && this.SequenceViewHost != null)
      {
        this.SequenceViewHost.RefreshView();
      }
    }

    /// <summary>
    /// Refreshes the entire view asynchronously.
    /// </summary>
    private void RefreshViewAsync()
    {
      // Posting under a fixed action id queues the refresh on the invoker rather than refreshing
      // the view immediately.
      m_AsyncInvoker.Post(AsyncInvoker.ActionId.RefreshView, this.RefreshView);
    }

    /// <summary>
    /// Resets the cache of the online injection list download status.
    /// </summary>
    private void ResetOnlineInjectionListStatusCache()
    {
      // The cache is keyed by both the download URI and the instrument's application URI, so all
      // three objects are needed to remove the entry.
      if (this.InstrumentQueueItem != null && this.InstrumentQueueItem.DownloadUri != null && this.Instrument != null)
      {
        OnlineInjectionListStatusCache.Instance.Remove(this.InstrumentQueueItem.DownloadUri, this.Instrument.ApplicationUri);
      }
    }

    /// <summary>
    /// Check if the user has the required privilege for this sequence.
    /// </summary>
    /// <param name="privilegeId">The privilege identifier.</param>
    private bool SequenceHasPrivilege(string privilegeId)
    {
      bool hasPrivilege;
      // Results are cached per privilege id, so each privilege is checked against the sequence at
      // most once while the check keeps succeeding.
      if (!m_PrivilegeCache.TryGetValue(privilegeId, out hasPrivilege))
      {
        try
        {
          hasPrivilege = AccessCheck.HasPrivilege(Sequence, privilegeId);
          m_PrivilegeCache[privilegeId] = hasPrivilege;
        }
        catch
        {
          // A failed check denies the privilege and caches nothing, so the next call tries the
          // check again.
          return false;
        }
      }
      return hasPrivilege;
    }

    /// <summary>
    /// Handles changes of the layout used by the plotting cell.
    /// </summary>
    /// <param name="dataPresentationLayout">The data presentation layout.</param>
    /// <returns>True if plotting cell may be affected, false otherwise.</returns>
    private bool HandleDataPresentationLayoutChanged(DataPresentationLayout dataPresentationLayout)
    {
      try
      {
        Uri plottingCellLayout = ChromatogramPlotCellModel.GetLayoutUri(this.Sequence);
        // Only a layout matching the plotting cell's layout URI is passed to the chromatogram plot
        // cell model.
        if (UriHelper.IsUriMatch(dataPresentationLayout.Url, plottingCellLayout))
        {
          XmlDocument xmlData = dataPresentationLayout.XmlData;
          this.ChromatogramPlotCellModel.HandleLayoutChanges(this.Sequence, xmlData);
          return true;
        }
      }
      catch
      {
        // Ignore any exception, as data is not present.
      }
      return false;
    }
  }
}
