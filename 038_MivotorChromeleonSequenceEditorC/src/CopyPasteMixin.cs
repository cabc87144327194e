using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.SequenceEditorControl;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Common.Utilities;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Copy, cut and paste methods of the sequence editor.
    /// </summary>
    internal static class CopyPasteMixin
    {
        #region Private Methods and Properties

        private static readonly char m_PasteTextTabDelimiter = '\t';

        private static bool IsOverlappedPasteFromBottom(IInjectionList injectionList,
                                                        IEnumerable<Uri> uris,
                                                        int topDestinationIndex)
        {
            IDataItem firstDataItem = ItemCache.GetItem(uris.First());
            IInjection firstInjection = firstDataItem as IInjection;

            return injectionList.IndexOf(firstInjection) <= topDestinationIndex;
        }

        private static void PasteWithAppend(SequenceEditorViewControl sequenceEditorViewControl, 
                                            IEnumerable<Uri> uris, 
                                            bool copyData, 
                                            bool sequencesDifferent)
        {
            foreach (Uri uri in uris)
            {
                IDataItem item = ItemCache.GetItem(uri);
                IInjection source = item as IInjection;

                SequenceEditorHelper.AppendInjection(sequenceEditorViewControl.Sequence, source, copyData, sequencesDifferent);
            }
        }

        private static void PasteOverInjections(SequenceEditorViewControl sequenceEditorViewControl,
                                                IEnumerable<Uri> pasteOvers,
                                                IEnumerable<Record> selectedRecords,
                                                IEnumerable<Int32> preparingAndRunningIndexes,
                                                Boolean copyData,
                                                Boolean sequencesDifferent,
                                                Action cannotSetToIdle)
        {
            IEnumerator<Record> selectedRecordsEnumerator = selectedRecords.GetEnumerator();
            IEnumerable<Uri> pasteOversInRightOrder = pasteOvers;
            
            //If we will overlap a start index asc, reverse the iteration of selected records and paste over injections
            if (IsOverlappedPasteFromBottom(sequenceEditorViewControl.InjectionList, pasteOvers, selectedRecords.First().GetSourceIndex()))
            {
                selectedRecordsEnumerator =
                    selectedRecords.Take(pasteOvers.Count())
                                   .Reverse()
                                   .GetEnumerator();
                pasteOversInRightOrder = pasteOvers.Reverse();
            }

            ISequence sequence = sequenceEditorViewControl.Sequence;
            Boolean hasWarned = false;
            foreach (Uri uri in pasteOversInRightOrder)
            {
                // Each URI is paired with the next selected record, in order. The callers pass at
                // least as many records as URIs, because insert pastes over only the first
                // selected-row count of URIs and delete keeps as many records as there are URIs.
                selectedRecordsEnumerator.MoveNext();
                Record selectedRecord = selectedRecordsEnumerator.Current;

                // Rows that fail the deletability check are skipped silently, but the pairing
                // still advances, so their URI is dropped rather than moved to a later row.
                if (SequenceEditorHelper.IsDeletable(sequence, selectedRecord, sequenceEditorViewControl.Instrument))
                {
                    Int32 selectedRecordIndex = selectedRecord.GetSourceIndex();

                    IDataItem item = ItemCache.GetItem(uri);
                    IInjection source = item as IInjection;

                    InjectionStatus injectionStatus = (InjectionStatus)source.Status.Value.Value;
                    IInjection destination = sequence.Injections[selectedRecordIndex];

                    // A row inside the preparing-to-running gap is still overwritten when raw data
                    // is copied from a source that is not Idle. Otherwise the row is skipped, and
                    // the caller's warning is raised at most once per paste.
                    if (IsNotBetweenPreparingAndRunning(preparingAndRunningIndexes, selectedRecordIndex) || (copyData && injectionStatus != InjectionStatus.Idle))
                    {
                        SequenceEditorHelper.CopyInjection(destination, source, copyData, sequencesDifferent);
                    }
                    else if (!hasWarned)
                    {
                        if (cannotSetToIdle != null)
                        {
                            cannotSetToIdle();
                        }

                        hasWarned = true;
                    }
                }
            }
        }

        private static void CheckDeletionWithWarning(SequenceEditorViewControl sequenceEditorViewControl, 
                                                     IEnumerable<Record> selectedRecords, 
                                                     Action<ISequence> cannotDelete)
        {
            if (selectedRecords.Any(record =>
                                    !SequenceEditorHelper.IsDeletable(sequenceEditorViewControl.Sequence,
                                                                      record,
                                                                      sequenceEditorViewControl.Instrument)))
            {
                cannotDelete(sequenceEditorViewControl.Sequence);
            }
        }

        private static IList<Record> GetSelectedRecords(SequenceEditorViewControl sequenceEditorViewControl,
                                                        Action<SequenceEditorViewControl, IEnumerable<Record>, Action<ISequence>> recordsCondition,
                                                        Action<ISequence> cannotDelete)
        {
            List<Record> selectedRecords = new List<Record>();
            GridRangeInfoList gridRangeInfoList = sequenceEditorViewControl.GroupingGrid.TableControl.Selections.GetSelectedRows(true, false);
            foreach (GridRangeInfo infoList in gridRangeInfoList)
            {
                for (int index = infoList.Top; index <= infoList.Bottom; ++index)
                {
                    // Rows in a selected range can also be group captions or other non-record
                    // elements, so only real records are collected.
                    if (sequenceEditorViewControl.GroupingGrid.Table.DisplayElements[index].Kind == DisplayElementKind.Record)
                    {
                        selectedRecords.Add(sequenceEditorViewControl.GroupingGrid.Table.DisplayElements[index].ParentRecord);
                    }
                }
            }

            //If the records cannot be deleted warn user
            if (recordsCondition != null && cannotDelete != null)
            {
                recordsCondition(sequenceEditorViewControl, selectedRecords, cannotDelete);
            }

            return selectedRecords;
        }

        /// <summary>
        /// Checks if destinationIndex is not between preparing and running indexes. If there is no preparing or running do nothing.
        /// </summary>
        /// <param name="preparingAndRunningIndexes">Indexes of preparing and running injections.</param>
        /// <param name="destinationIndex">Destination index to check.</param>
        /// <returns>True, if the destinationIndex is not between a preparing and running injection.</returns>
        private static Boolean IsNotBetweenPreparingAndRunning(IEnumerable<Int32> preparingAndRunningIndexes,
                                                               Int32 destinationIndex)
        {
            Int32[] preparingAndRunningSorted = preparingAndRunningIndexes.ToArray();
            // Only the first two entries of the index sequence are read, and they are used as the
            // lower and upper bound of a gap. With fewer than two entries no destination is
            // blocked. For example, with indexes {3, 7}, destination 5 returns false, while 3 and
            // 7 return true because the bounds themselves are allowed.
            return (preparingAndRunningSorted.Length <= 1 ||
                   (preparingAndRunningSorted.Length > 1 &&
                   ((destinationIndex <= preparingAndRunningSorted[0]) ||
                   (destinationIndex >= preparingAndRunningSorted[1]))));
        }

        private static void PasteWithInsert(SequenceEditorViewControl sequenceEditorViewControl, 
                                            IEnumerable<Uri> uris, 
                                            bool copyData, 
                                            bool sequencesDifferent,
                                            Action cannotInsertBeforePreparingInjection,
                                            Action cannotSetToIdle, 
                                            Action<ISequence> cannotDelete)
        {
            IList<Record> selectedRecords = GetSelectedRecords(sequenceEditorViewControl, CheckDeletionWithWarning, cannotDelete);

            // URIs beyond the number of selected rows are inserted. The first selected-row-count
            // URIs are pasted over the selected rows afterwards. For example, with 5 URIs and 2
            // selected rows, 3 are inserted and 2 overwrite rows.
            IEnumerable<Uri> insertedUris = uris.Skip(selectedRecords.Count);
            Boolean hasWarned = false;
            IEnumerable<Int32> preparingAndRunningIndexes = InjectionStatusHelper.GetRunningAndPreparingIndices(sequenceEditorViewControl.Sequence);

            // Inserts go directly after the last selected row, each one below the previous, so the
            // inserted block keeps clipboard order. This assumes at least one row is selected,
            // because Last throws on an empty selection.
            Int32 lastSelectedRecordIndex = selectedRecords.Last().GetSourceIndex();
            foreach (Uri uri in insertedUris)
            {
                IDataItem item = ItemCache.GetItem(uri);
                IInjection source = item as IInjection;

                // The index advances even when an insert is refused. Later inserts therefore stay
                // at their planned positions instead of closing the gap.
                ++lastSelectedRecordIndex;

                // the destination index is beyond a running injection
                if (IsNotBetweenPreparingAndRunning(preparingAndRunningIndexes, lastSelectedRecordIndex))
                {
                    //Insert at the next selected position
                    SequenceEditorHelper.CopyInjection(sequenceEditorViewControl.Sequence, source, copyData, sequencesDifferent, lastSelectedRecordIndex);
                }
                else if (!hasWarned)
                {
                    //Invalid Insert before preparing injection
                    if (cannotInsertBeforePreparingInjection != null)
                    {
                        cannotInsertBeforePreparingInjection();
                    }

                    hasWarned = true;
                }
            }

            // Except compares by value, so a URI that occurs both among the inserted and the
            // pasted-over parts is removed from the paste-over set as well.
            IEnumerable<Uri> overUris = uris.Except(insertedUris);
            PasteOverInjections(sequenceEditorViewControl, 
                                overUris, 
                                selectedRecords, 
                                preparingAndRunningIndexes, 
                                copyData, 
                                sequencesDifferent, 
                                cannotSetToIdle);
        }

        private static void PasteWithDelete(SequenceEditorViewControl sequenceEditorViewControl, 
                                            IEnumerable<Uri> uris,
                                            bool copyData,
                                            bool sequencesDifferent, 
                                            Action cannotSetToIdle, 
                                            Action<ISequence> cannotDelete)
        {
            //If there are some records that shouldn't be deleted warn the user
            IList<Record> selectedRecords = GetSelectedRecords(sequenceEditorViewControl, CheckDeletionWithWarning, cannotDelete);
            // When there are fewer URIs than selected rows, the trailing selected rows receive no
            // data. For example, with 2 URIs and 5 rows, rows 3 to 5 become delete candidates. The
            // array is materialized so that later removals from the selected list do not change
            // this set.
            IEnumerable<Record> deleteRecords = selectedRecords.Skip(uris.Count()).ToArray();

            //Remove from selection the deletable records
            deleteRecords.Where(record => SequenceEditorHelper.IsDeletable(sequenceEditorViewControl.Sequence, record, sequenceEditorViewControl.Instrument))
                         .ToList()
                         .ForEach(record => selectedRecords.Remove(record));

            IEnumerable<Int32> preparingAndRunningIndexes = InjectionStatusHelper.GetRunningAndPreparingIndices(sequenceEditorViewControl.Sequence);
            PasteOverInjections(sequenceEditorViewControl, 
                                uris, 
                                selectedRecords, 
                                preparingAndRunningIndexes, 
                                copyData, 
                                sequencesDifferent, 
                                cannotSetToIdle);

            //delete deletable records
            deleteRecords.Where(record => SequenceEditorHelper.IsDeletable(sequenceEditorViewControl.Sequence, record, sequenceEditorViewControl.Instrument))
                         .ToList()
                         .ForEach(record => sequenceEditorViewControl.GroupingGrid.Table.DeleteRecord(record));
        }
        #endregion

        #region Internal and public mixins

        /// <summary>
        /// Pastes injections from the clipboard at the current selection.
        /// </summary>
        /// <param name="sequenceEditorViewControl">The sequence editor view control.</param>
        /// <param name="copyDataDelegate">A delegate to Function to determine if the injection raw data should be copied. Called only if pasting
        /// from another sequence.</param>
        /// <param name="injectionPasteWarning">Delegate to determine if warning about too many injections to paste should be shown</param>
        /// <returns><c>True</c> if successful.</returns>
        /// <exception cref="System.ArgumentNullException">If the <paramref name="sequenceEditorViewControl"/> is <c>null</c>.</exception>
        public static Boolean ClipboardPasteInjections(this SequenceEditorViewControl sequenceEditorViewControl, 
                                                       Func<Boolean> copyDataDelegate, 
                                                       Func<Boolean> injectionPasteWarning,
                                                       Action cannotInsertBeforePreparingInjection,
                                                       Action cannotSetToIdle,
                                                       Action<ISequence> cannotDelete)
        {
            if (sequenceEditorViewControl == null)
            {
                throw new ArgumentNullException("sequenceEditorViewControl");
            }

            IDataObject dataObject = Clipboard.GetDataObject();
            if (!dataObject.GetDataPresent(SequenceEditorViewControl.ClipboardFormat))
            {
                return false;
            }

            UriItems data = dataObject.GetData(SequenceEditorViewControl.ClipboardFormat) as UriItems;
            if (data == null || data.Count == 0)
            {
                return false;
            }
            // This returns true without pasting when append paste is not possible and the warning
            // callback answers true. That callback decides whether the paste is cancelled.
            if (!sequenceEditorViewControl.CanAppendPaste() && injectionPasteWarning != null && injectionPasteWarning())
            {
                return true;
            }

            bool copyData = false;
            bool sequencesDifferent = false;
            // Only the first clipboard item's parent is compared. The copy-data question is asked
            // only when the items come from another sequence.
            if (!AreSourceAndDestinationSequenceSame(data[0], sequenceEditorViewControl.Sequence))
            {
                sequencesDifferent = true;
                if (copyDataDelegate != null)
                {
                    copyData = copyDataDelegate(); 
                }
            }

            // Without copied raw data the paste would add injections, which is refused for a
            // sequence queued in a maintenance window. With copyData the paste is allowed.
            if (!copyData && sequenceEditorViewControl.IsSequenceQueuedInMaintenanceWindow())
            {
                MessageBox.Show(sequenceEditorViewControl,
                                Resources.MWAddingInjectionsRestricted,
                                Application.ProductName,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return false;
            }
            
            if (IsAddNewRecordCellSelected(sequenceEditorViewControl))
            {
                // append
                PasteWithAppend(sequenceEditorViewControl, data, copyData, sequencesDifferent);
            }
            else if (data.Count >= ColumnsSetupMixin.GetSelectedRowCount(sequenceEditorViewControl))
            {
                // insert
                PasteWithInsert(sequenceEditorViewControl, data, copyData, sequencesDifferent, cannotInsertBeforePreparingInjection, cannotSetToIdle, cannotDelete);
            }
            else
            {
                // delete
                PasteWithDelete(sequenceEditorViewControl, data, copyData, sequencesDifferent, cannotSetToIdle, cannotDelete);
            }
            return true;
        }

        private static Boolean AreSourceAndDestinationSequenceSame(Uri uriSource, ISequence sequence)
        {
            IDataItem item = ItemCache.GetItem(uriSource);
            IInjection injection = item as IInjection;
            // This is a reference comparison of the parent sequence against the destination
            // sequence.
            return injection.Parent == sequence;
        }

        /// <summary>
        /// Indicates whether the current selection is the add new record cell.
        /// </summary>
        /// <param name="sequenceEditorViewControl">The sequence editor view control.</param>
        /// <returns><c>True</c> if add new record cell selected.</returns>
        /// <exception cref="System.ArgumentNullException">If the <paramref name="sequenceEditorViewControl"/> is <c>null</c>.</exception>
        public static Boolean IsAddNewRecordCellSelected(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            if (sequenceEditorViewControl == null)
            {
                throw new ArgumentNullException("sequenceEditorViewControl");
            }

            GridRangeInfoList selected;
            bool success = sequenceEditorViewControl.GroupingGrid.TableControl.Selections.GetSelectedRanges(out selected, true);
            // Only a single selected range counts. Its top-left cell must belong to the
            // add-new-record row.
            if (success && selected.Count == 1)
            {
                GridTableCellStyleInfo grid = sequenceEditorViewControl.GroupingGrid.TableControl.GetTableViewStyleInfo(selected[0].Top, selected[0].Left);
                if (grid.TableCellIdentity.DisplayElement.Kind == DisplayElementKind.AddNewRecord)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Indicates whether you can execute a clipboard paste to the current selection only.
        /// </summary>
        /// <param name="sequenceEditorViewControl">The sequence editor view control.</param>
        /// <returns><c>True</c> if add new record cell selected and clipboard has injection data valid.</returns>
        /// <exception cref="System.ArgumentNullException">If the <paramref name="sequenceEditorViewControl"/> is <c>null</c>.</exception>
        public static Boolean CanAppendPaste(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            if (sequenceEditorViewControl == null)
            {
                throw new ArgumentNullException("sequenceEditorViewControl");
            }

            return (IsAddNewRecordCellSelected(sequenceEditorViewControl) && HasInjectionClipboardData());
        }

        /// <summary>
        /// Copies the selected injections to the clipboard.
        /// </summary>
        /// <returns><c>False</c> if grid cells rather than rows are selected.</returns>
        public static Boolean ClipboardCopy(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            if (sequenceEditorViewControl == null)
            {
                throw new ArgumentNullException("sequenceEditorViewControl");
            }

            //You shouldn't be copying if you are selecting a grid cell
            GridRangeInfoList list;
            sequenceEditorViewControl.GroupingGrid.TableControl.Selections.GetSelectedRanges(out list, true);
            // A range with a non-zero left and right column is a cell selection, not a whole row,
            // so nothing is copied.
            if (list.Count > 0 && list[0].Left > 0 && list[0].Right > 0)
            {
                return false;
            }

            if (sequenceEditorViewControl.InjectionList != null && 
                sequenceEditorViewControl.Sequence != null)
            {
                UriItems uriItems = sequenceEditorViewControl.GetSelectedUriItems();
                // The clipboard is left unchanged when copying is not allowed. The method still
                // returns true in that case.
                if (CanCopyPaste(sequenceEditorViewControl))
                {
                    // Construct the clipboard data
                    DataFormats.Format dataFormat = System.Windows.Forms.DataFormats.GetFormat(SequenceEditorViewControl.ClipboardFormat);
                    var dataObject = new DataObject(dataFormat.Name, uriItems);

                    // Set the clipboard data
                    Clipboard.SetDataObject(dataObject);
                }
            }

            return true;
        }

        /// <summary>
        /// Return if any Item in the selected Uris has Raw Data
        /// </summary>
        /// <param name="uriItems">the selected Uris</param>
        /// <returns></returns>
        private static Boolean HaveRawData(UriItems uriItems)
        {
            foreach (Uri uri in uriItems)
            {
                var item = ItemCache.GetItem(uri) as IInjection;
                if (item.Signals.Count > 0 || 
                    item.SpectralFields.Count > 0 || 
                    item.MSRawItems.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public static Boolean HasRawData(Uri itemUri)
        {
            var item = ItemCache.GetItem(itemUri) as IInjection;
            return item != null && item.HasRawData();
        }

        /// <summary>
        /// Shows privilege warning and Indicates whether you can execute clipboard copy & paste.
        /// </summary>
        /// <returns><c>True</c> if copy & paste is possible.</returns>
        public static Boolean CanCopyPaste(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            return sequenceEditorViewControl.CanCopyPaste(true);
        }

        /// <summary>
        /// Indicates whether you can execute clipboard copy & paste.
        /// </summary>
        /// <returns><c>True</c> if copy & paste is possible.</returns>
        public static bool CanCopyPaste(this SequenceEditorViewControl sequenceEditorViewControl, Boolean showPrivilegeErrorMessage)
        {
            if (sequenceEditorViewControl == null)
            {
                throw new ArgumentNullException("sequenceEditorViewControl");
            }

            UriItems uriItems = sequenceEditorViewControl.GetSelectedUriItems();
            // Injections without signals, spectral fields or MS raw items can always be copied.
            // The CopyInjection privilege is checked only when raw data is involved.
            if (!HaveRawData(uriItems))
            {
                return true;
            }

            // The item privilege check is used when a message may be shown. Otherwise the silent
            // access check is used.
            if ((showPrivilegeErrorMessage && sequenceEditorViewControl.Sequence.HasItemPrivilege("CopyInjection")) || (!showPrivilegeErrorMessage &&  Mivotor.Chromeleon.Data.AccessCheck.HasPrivilege(sequenceEditorViewControl.Sequence, "CopyInjection")))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Validates pasting an entry against its Chromeleon Type.
        /// </summary>
        /// <param name="field">IField to validate against.</param>
        /// <param name="value">String value to validate against.</param>
        /// <param name="formatInfo">FormatInfo value to validate against.</param>
        /// <returns>
        /// <c>True</value> if the passed in value is valid for the passed in type.
        /// </returns>
        private static bool ValidateTypeSystemValue(IField field,
                                                    string value,
                                                    FormatInfo formatInfo)
        {
            // check if it is a well defined Chromeleon Type
            IType type = field.TypeDefinitionCollection[field.MappingName];
            // When the field has no registered type, the value is accepted without checking.
            if (type != null)
            {
                // type is found, test if the pasted string can be validated
                ParseResult result = type.Validate(value, formatInfo);

                return result.Success;
            }
            
            //Conservative approach -- don't try to validate things that we're not sure about.
            return true;
        }

        /// <summary>
        /// Validates pasting a concentration Level entry againt the exiting processing method concentration level.
        /// </summary>
        /// <param name="sequence">Sequence where to validate pasted value</param>
        /// <param name="candidatedLevel">Copied value to validate</param>
        /// <param name="record">Record object of paste destination</param>
        /// <returns>True, if the candidated value is a correct value to paste in the destination</returns>
        public static Boolean ValidateConcentrationLevel(ISequence sequence, 
                                                         String candidateLevel, 
                                                         Record record)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException("sequence");
            }

            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            String processingMethodName = record.GetValue(ColumnsSetupMixin.ColumnNameProcessingMethod + ColumnsSetupMixin.SubPropertyAccess).ToString();

            return ValidateConcentrationLevel(sequence, candidateLevel, processingMethodName);
        }

        /// <summary>
        /// Validates pasting a concentration Level entry againt the exiting processing method concentration level.
        /// </summary>
        /// <param name="sequence">Sequence where to validate pasted value</param>
        /// <param name="candidatedLevel">Copied value to validate</param>
        /// <param name="processingMethodName">Name of the processing method</param>
        /// <returns>True, if the candidated value is a correct value to paste in the destination</returns>
        private static Boolean ValidateConcentrationLevel(ISequence sequence,
                                                          String candidateLevel, 
                                                          String processingMethodName)
        {
            // If the record's processing method is not in the sequence, every level is rejected.
            if (sequence.ProcessingMethods.ContainsKey(processingMethodName))
            {
                IConcentrationLevelCollection concentrationLevelCollection = sequence.ProcessingMethods[processingMethodName].Components.ConcentrationLevelCollection;
                return (concentrationLevelCollection.GetByShortName(candidateLevel) != null);
            }

            return false;
        }

        /// <summary>
        /// Validates pasting Injection Status.
        /// </summary>
        /// <param name="status">injection status value to validate</param>
        /// <returns>True, if the candidated value is a correct value to paste in the destination</returns>
        private static Boolean ValidateInjectionStatus(String status)
        {
            // Only Finished, Idle and Interrupted can be pasted as a status. The comparison is
            // exact and case-sensitive against the enum descriptions.
            return String.Equals(status, EnumHelper.GetEnumDescription(InjectionStatus.Finished))
                   || String.Equals(status, EnumHelper.GetEnumDescription(InjectionStatus.Idle))
                   || String.Equals(status, EnumHelper.GetEnumDescription(InjectionStatus.Interrupted));
        }

        /// <summary>
        /// Validates pasting Injection Type.
        /// </summary>
        /// <param name="injectionType">injectionType value to validate</param>
        /// <returns>True, if the candidated value is a correct value to paste in the destination</returns>
        private static Boolean ValidateInjectionType(String injectionType)
        {
            return String.Equals(injectionType, EnumHelper.GetEnumDescription(SampleType.Sample))
                || String.Equals(injectionType, EnumHelper.GetEnumDescription(SampleType.MSCalibration))
                || String.Equals(injectionType, EnumHelper.GetEnumDescription(SampleType.MSTune))
                || String.Equals(injectionType, EnumHelper.GetEnumDescription(SampleType.BurstCalibration))
                || String.Equals(injectionType, EnumHelper.GetEnumDescription(SampleType.Control))
                || String.Equals(injectionType, EnumHelper.GetEnumDescription(SampleType.SystemSuitability))
                || String.Equals(injectionType, EnumHelper.GetEnumDescription(SampleType.Blank));
        }

        /// <summary>
        /// Wraps all the field paste text validation.
        /// </summary>
        /// <param name="sequenceEditorViewControl">Sequence editor the paste operation occurs at.</param>
        /// <param name="pasteValue">The value to paste.</param>
        /// <param name="columnName">The name of the column pasted to.</param>
        /// <param name="record">record into which the paste happens.</param>
        /// <returns>true if paste value is valid for given column name.</returns>
        public static Boolean ValidatePasteText(SequenceEditorViewControl sequenceEditorViewControl,
                                                String pasteValue,
                                                String columnName,
                                                Record record)
        {
            if (sequenceEditorViewControl == null)
            {
                throw new ArgumentNullException("sequenceEditorViewControl");
            }

            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            if (String.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            // Read-only columns and rows that cannot be modified reject every value before any
            // type check runs.
            if (sequenceEditorViewControl.GroupingGrid.TableDescriptor.Columns[columnName].ReadOnly ||
                !SequenceEditorHelper.IsModifiable(sequenceEditorViewControl.Sequence, record, sequenceEditorViewControl.Instrument))
            {
                return false;
            }

            // check if it is a well defined Chromeleon Type
            IInjectionList injections = sequenceEditorViewControl.Sequence.Injections;
            // The type check runs first. A value that passes it must still pass the
            // column-specific rules below.
            if (injections.Fields.Contains(columnName))
            {
                if (!ValidateTypeSystemValue(injections.Fields[columnName], pasteValue, GetDefaultFormatInfo(record, columnName)))
                {
                    return false;
                }
            }
            else if (injections.CustomFields.Contains(columnName))
            {
                if (!ValidateTypeSystemValue(injections.CustomFields[columnName], pasteValue, GetDefaultFormatInfo(record, columnName)))
                {
                    return false;
                }
            }

            if (columnName == ColumnsSetupMixin.ColumnNameConcentrationLevel)
            {
                return ValidateConcentrationLevel(sequenceEditorViewControl.Sequence, pasteValue, record);
            }

            if (columnName == ColumnsSetupMixin.ColumnNamePosition)
            {
                return sequenceEditorViewControl.ValidatePositionEntry(pasteValue).IsValid;
            }

            if (columnName == ColumnsSetupMixin.ColumnNameProcessingMethod)
            {
                // an empty value is valid, since we use silent validation type when paste
                if (String.IsNullOrEmpty(pasteValue)) return true;

                return sequenceEditorViewControl.ValidateMethodName(columnName, pasteValue);
            }

            if (columnName == ColumnsSetupMixin.ColumnNameInstrumentMethod)
            {
                IInjection destinationInjection = record.GetData() as IInjection;
                // The instrument method can change only on injections that are not finished or
                // interrupted.
                if (destinationInjection != null && !InjectionStatusHelper.IsFinishedOrInterrupted(destinationInjection))
                {
                    // an empty value is valid, since we use silent validation type when paste
                    if (String.IsNullOrEmpty(pasteValue)) return true;

                    return sequenceEditorViewControl.ValidateMethodName(columnName, pasteValue);
                }
                else
                {
                    return false;
                }
            }

            if (columnName == ColumnsSetupMixin.ColumnNameStatus)
            {
                IInjection destinationInjection = record.GetData() as IInjection;
                // The status of a finished or interrupted injection can be changed only with the
                // ModifyFinishedInjectionStatus privilege, or when the injection has no raw data.
                return destinationInjection != null && ValidateInjectionStatus(pasteValue) 
                       && (!InjectionStatusHelper.IsFinishedOrInterrupted(destinationInjection) 
                           || Mivotor.Chromeleon.Data.AccessCheck.HasPrivilege(sequenceEditorViewControl.Sequence, "ModifyFinishedInjectionStatus") 
                           || !HasRawData(destinationInjection.Url));
            }

            if (columnName == ColumnsSetupMixin.ColumnNameInjectionType)
            {
                return ValidateInjectionType(pasteValue);
            }

            return true;
        }

        /// <summary>
        /// Pastes clipboard text at current cell selection.
        /// </summary>
        /// <param name="sequenceEditorViewControl">The injection list editor view control.</param>
        /// <returns>True if paste was successful.</returns>
        /// <exception cref="System.ArgumentNullException">If the <paramref name="sequenceEditorViewControl"/> is <c>null</c>.</exception>
        public static Boolean ClipboardPasteText(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            if (sequenceEditorViewControl == null)
            {
                throw new ArgumentNullException("sequenceEditorViewControl");
            }

            IDataObject dataObject = Clipboard.GetDataObject();
            if (!dataObject.GetDataPresent(typeof(string)))
            {
                return false;
            }

            string cellpaste = dataObject.GetData(typeof(string)).ToString();

            // Remove the last extra Environment.NewLine from paste buffer.
            // (The actual grid table doesn't terminate the last row 
            // with Environment.NewLine, but beginning with the second.) 
            if (cellpaste.EndsWith(Environment.NewLine))
            {
                // Only one trailing newline is removed. Any earlier blank lines stay as empty
                // paste rows.
                cellpaste = cellpaste.Substring(0, cellpaste.Length - Environment.NewLine.Length);
            }
            string[] lines = cellpaste.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            // Split always returns at least one element, so this branch never returns.
            if (lines.Length == 0)
            {
                return true;
            }

            GridGroupingControl groupingGrid = sequenceEditorViewControl.GroupingGrid;

            GridRangeInfoList destinationRangeList;
            if (!groupingGrid.TableControl.Selections.GetSelectedRanges(out destinationRangeList, true))
            {
                return false;
            }

            GridCurrentCell destinationCell = groupingGrid.TableControl.CurrentCell;
            if (destinationCell == null)
            {
                return true;
            }

            ClipboardPasteText(sequenceEditorViewControl, lines, destinationRangeList, destinationCell);
            return true;
        }

        private static void ClipboardPasteText(SequenceEditorViewControl sequenceEditorViewControl,
                                          string[] pasteLines,
                                          GridRangeInfoList destinationRangeList,
                                          GridCurrentCell destinationCell)
        {
            GridGroupingControl groupingGrid = sequenceEditorViewControl.GroupingGrid;
            // pasting enumerator. a pasting row source variable shall go around it.
            IEnumerator<string> pasteEnumerator = pasteLines.Cast<string>().GetEnumerator();

            foreach (GridRangeInfo selectedRange in destinationRangeList)
            {
                GridRangeInfo destinationRange = selectedRange;
                Boolean destinationIsSingleCell = (destinationRange.Top == destinationRange.Bottom) &&       
                                                  (destinationRange.Left == destinationRange.Right) &&
                                                  (destinationRange.Top == destinationCell.RowIndex) && 
                                                  (destinationRange.Left == destinationCell.ColIndex);                

                // current pasting model doesn't include destination cell. in order to not extent the current mechanism, 
                // adding a condition to detect the current cell. if it's current cell selected, destinationRange is 
                // overrided to start at current cell.
                if (!destinationIsSingleCell)
                {
                    // A range that does not contain the current cell is also treated as a
                    // single-cell paste anchored at the current cell, and this repeats for each
                    // selected range.
                    destinationIsSingleCell = !destinationRange.IntersectsWith(
                        GridRangeInfo.Auto(destinationCell.RowIndex, destinationCell.ColIndex, destinationCell.RowIndex, destinationCell.ColIndex));
                }

                Int32 gridTableBottom = groupingGrid.TableControl.GridCellsRange.Bottom;
                // The right bound uses the descriptor's total column count, not the visible cell
                // range.
                Int32 gridTableRight = groupingGrid.TableDescriptor.Columns.Count; 
                
                if (destinationIsSingleCell)
                {
                    String[] pasteColumns = pasteLines[0].Split(m_PasteTextTabDelimiter);

                    Int32 destinationTop = destinationCell.RowIndex;
                    Int32 destinationLeft = destinationCell.ColIndex;
                    // The paste block's size comes from the line count and the first line's column
                    // count, clipped to the grid. For example, 3 lines of 4 columns pasted at row
                    // 10, column 2 fill rows 10 to 12 and columns 2 to 5.
                    Int32 destinationBottom = Math.Min(destinationTop + pasteLines.Length - 1, gridTableBottom);
                    Int32 destinationRight = Math.Min(destinationLeft + pasteColumns.Length - 1, gridTableRight);

                    destinationRange = GridRangeInfo.Auto(destinationTop, destinationLeft, destinationBottom, destinationRight);
                }

                // The left edge is clamped so that columns left of the grid cells, such as header
                // columns, are never written.
                Int32 menuLeft = Math.Max(groupingGrid.TableControl.GridCellsRange.Left, destinationRange.Left);

                for (Int32 rowIndex = destinationRange.Top; rowIndex <= destinationRange.Bottom; rowIndex++)
                {
                    // When the selection is larger than the clipboard text, the lines repeat from
                    // the top. For example, 2 lines filling 5 rows give the pattern 1, 2, 1, 2, 1.
                    if (!pasteEnumerator.MoveNext())
                    {
                        pasteEnumerator.Reset();
                        pasteEnumerator.MoveNext();
                    }

                    String pasteLine = pasteEnumerator.Current;
                    String[] pasteColumns = pasteLine.Split(m_PasteTextTabDelimiter);
                    IEnumerator<string> pasteColumnsEnumerator = pasteColumns.Cast<string>().GetEnumerator();
                    for (Int32 columnIndex = menuLeft; columnIndex <= destinationRange.Right; columnIndex++)
                    {
                        // The columns of each line wrap around in the same way across a wider
                        // selection.
                        if (!pasteColumnsEnumerator.MoveNext())
                        {
                            pasteColumnsEnumerator.Reset();
                            pasteColumnsEnumerator.MoveNext();
                        }

                        String pasteColumn = pasteColumnsEnumerator.Current;

                        Int32 pasteFieldKind = groupingGrid.TableControl.TableDescriptor.ColIndexToField(columnIndex);
                        String columnName = groupingGrid.TableDescriptor.VisibleColumns[pasteFieldKind].Name;
                        Element displayElement = groupingGrid.Table.DisplayElements[rowIndex];

                        Record record = displayElement.GetRecord();
                        // Caption, summary and other non-record rows in the range are skipped, but
                        // they still consume a paste line.
                        if (record != null && record.Kind == DisplayElementKind.Record)
                        {
                            Boolean isValid = ValidatePasteText(sequenceEditorViewControl, 
                                                                pasteColumn, 
                                                                columnName, 
                                                                record);
                            //If invalid, validate again after rounding numeric values
                            if (!isValid)
                            {
                                // A value that fails validation is retried once after rounding to
                                // the column's digit count. For example, 1.23456 in a column with
                                // 2 digits becomes 1.23.
                                pasteColumn = RoundPasteValue(pasteColumn, columnName, record);
                                isValid = ValidatePasteText(sequenceEditorViewControl,
                                                            pasteColumn,
                                                            columnName,
                                                            record);
                            }

                            if (isValid)
                            {
                                // Each cell is committed in its own edit, so cells that were valid
                                // earlier stay written even when later cells are rejected.
                                record.BeginEdit();
                                record.SetValue(groupingGrid.TableDescriptor.Columns[columnName].FieldDescriptor, pasteColumn);
                                record.EndEdit();
                            }
                        }
                    } // end column for
                } // end row for
            } // end per destination range for
        }

        private static string RoundPasteValue(String pasteValue, String name, Record record)
        {
            var value = record.GetValue(name) as INumericValue;
            Double pasteDoubleValue;
            if (value != null && Double.TryParse(pasteValue, out pasteDoubleValue))
            {
                var numericValueType = value.ChromeleonType as ITypeNumeric;
                if (numericValueType != null)
                {
                    // The rounded value is formatted with the current UI culture. TryParse above
                    // uses the current culture, so a separator from another locale may fail
                    // parsing and leave the value unchanged.
                    pasteValue = Math.Round(pasteDoubleValue, numericValueType.Digits).ToString(CultureInfo.CurrentUICulture);
                }
            }
            return pasteValue;
        }

        /// <summary>
        /// Returns the Uri for the items currently selected in the sequence editor.
        /// </summary>
        /// <param name="sequenceEditorViewControl">The sequence editor view control.</param>
        /// <returns><see cref="UriItems"/> for the selected items in the sequence editor.</returns>
        /// <exception cref="System.ArgumentNullException">If the <paramref name="sequenceEditorViewControl"/> is <c>null</c>.</exception>
        public static UriItems GetSelectedUriItems(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            return sequenceEditorViewControl.GetSelectedUriItems(true);
        }

        /// <summary>
        /// Returns the Uri for the items currently selected in the sequence editor.
        /// </summary>
        /// <param name="sequenceEditorViewControl">The sequence editor view control.</param>
        /// <param name="considerCurrentCell">Whether to include the row of the current cell in the selection.</param>
        /// <returns><see cref="UriItems"/> for the selected items in the sequence editor.</returns>
        /// <exception cref="System.ArgumentNullException">If the <paramref name="sequenceEditorViewControl"/> is <c>null</c>.</exception>
        public static UriItems GetSelectedUriItems(this SequenceEditorViewControl sequenceEditorViewControl, bool considerCurrentCell)
        {
            if (sequenceEditorViewControl == null)
            {
                throw new ArgumentNullException("sequenceEditorViewControl");
            }

            var uriItems = new UriItems {ItemOrigin = ItemOrigin.SequenceSamples};
            GridRangeInfoList gridRangeInfoList = sequenceEditorViewControl.GroupingGrid.TableControl.Selections.GetSelectedRows(true, considerCurrentCell);
            foreach (GridRangeInfo infoList in gridRangeInfoList)
            {
                for (int index = infoList.Top; index <= infoList.Bottom; ++index)
                {
                    int sourceIndex = ColumnsSetupMixin.RowIndexToSourceIndex(sequenceEditorViewControl.GroupingGrid.Table, index);
                    // Rows that do not map to an injection, such as add-new or caption rows, give
                    // an out-of-range index and are left out.
                    if ((sourceIndex > -1) && (sourceIndex < sequenceEditorViewControl.InjectionList.Count))
                    {
                        IInjection injection = sequenceEditorViewControl.InjectionList[sourceIndex];
                        uriItems.Add(injection.Url);
                    }
                }
            }

            return uriItems;
        }

        /// <summary>
        /// Gets the number of injections that are in the clipboard.
        /// </summary>
        /// <returns></returns>
        public static Int32 GetPasteInjectionCountFromClipboard()
        {
            IDataObject dataObject = Clipboard.GetDataObject();
            UriItems data = (UriItems)dataObject.GetData(SequenceEditorViewControl.ClipboardFormat);

            if (data != null)
            {
                return data.Count;
            }

            return 0;
        }

        private static Boolean IsClipboardInjectionDataValid(IDataObject dataObject)
        {
            UriItems data = (UriItems)dataObject.GetData(SequenceEditorViewControl.ClipboardFormat);

            // The data is valid only when every URI still exists in the item cache. An empty list
            // counts as valid.
            return !data.Any(item => !ItemCache.TryExists(item));
        }

        public static Boolean IsClipboardInjectionDataValid()
        {
            IDataObject dataObject = Clipboard.GetDataObject();
            if (!dataObject.GetDataPresent(SequenceEditorViewControl.ClipboardFormat))
            {
                return false;
            }

            return IsClipboardInjectionDataValid(dataObject);
        }

        public static Boolean IsClipboardDataValid(GridTableCellType gridTableCellType)
        {
            switch (gridTableCellType)
            {
                    // Paste Text
                case (GridTableCellType)25:
                case (GridTableCellType)26:
                    return HasTextClipboardData() || IsClipboardInjectionDataValid();
                    // Paste Injections
                case (GridTableCellType)14:
                case (GridTableCellType)19:
                case (GridTableCellType)20:
                case (GridTableCellType)27:
                    return IsClipboardInjectionDataValid();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets whether the clipboard has a valid data according to the current selection.
        /// </summary>
        /// <param name="sequenceEditorViewControl">The sequence editor view control.</param>
        /// <returns>True if the clipboard data is valid, False other way.</returns>
        public static Boolean IsClipboardDataValid(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            if (sequenceEditorViewControl == null)
            {
                throw new ArgumentNullException("sequenceEditorViewControl");
            }

            GridGroupingControl groupingGrid = sequenceEditorViewControl.GroupingGrid;
            GridCurrentCell currentCell = groupingGrid.TableControl.GetNestedCurrentCell();
            // The clipboard check is based on the cell type of the nested current cell.
            GridTableCellStyleInfo cellInfo = groupingGrid.TableModel[currentCell.RowIndex, currentCell.ColIndex];

            return ((cellInfo.TableCellIdentity != null) && IsClipboardDataValid(cellInfo.TableCellIdentity.TableCellType));
        }

        /// <summary>
        /// Indicates whether the clipboard data is valid Injection  list data.
        /// </summary>
        /// <returns><c>True</c> if the clipboard data is valid Injection  list data.</returns>
        public static Boolean HasInjectionClipboardData()
        {
            DataFormats.Format dataFormat = System.Windows.Forms.DataFormats.GetFormat(SequenceEditorViewControl.ClipboardFormat);
            // An empty clipboard gives no data object under Mono (an empty one under Windows).
            IDataObject dataObject = Clipboard.GetDataObject();
            return dataObject != null && dataObject.GetDataPresent(dataFormat.Name);
        }

        /// <summary>
        /// Indicates whether the clipboard data is text.
        /// </summary>
        /// <returns><c>True</c> if the clipboard data is text.</returns>
        public static Boolean HasTextClipboardData()
        {
            DataFormats.Format dataFormat = System.Windows.Forms.DataFormats.GetFormat(DataFormats.Text);
            // An empty clipboard gives no data object under Mono (an empty one under Windows).
            IDataObject dataObject = Clipboard.GetDataObject();
            return dataObject != null && dataObject.GetDataPresent(dataFormat.Name);
        }

        /// <summary>
        /// Determines whether the clipboard data matches the current selection
        /// </summary>
        /// <param name="sequenceEditorViewControl">The Sequence Editor</param>
        /// <returns>
        /// true if the clipboard data type matches the current selection
        /// </returns>
        public static Boolean ClipboardDataMatchesSelection(this SequenceEditorViewControl sequenceEditorViewControl)
        {
            if (sequenceEditorViewControl == null)
            {
                throw new ArgumentNullException("sequenceEditorViewControl");
            }

            GridRangeInfoList selectedRows = sequenceEditorViewControl.GroupingGrid.TableControl.Selections.GetSelectedRows(true, false);
            bool hasSelection = (selectedRows.Count > 0);

            bool hasInjectionClipboardData = HasInjectionClipboardData();
            bool hasTextClipboardData = HasTextClipboardData();

            // paste new injections or replace injections
            if (hasSelection && hasInjectionClipboardData)
            {
                return true;
            }

            // paste text
            if (!hasSelection)
            {
                return hasTextClipboardData;
            }

            return false;
        }

        private static FormatInfo GetDefaultFormatInfo(Record record, String columnName)
        {
            // When the column has no value object, or the value has no format, the general default
            // format is used for validation.
            IValue value = record.GetValue(columnName) as IValue;
            if (value != null && value.DefaultFormatInfo != null)
            {
                return FormatInfo.From(value.DefaultFormatInfo);
            }
            else
            {
                return FormatInfo.DefaultFormat;
            }
        }

        #endregion
    }
}
