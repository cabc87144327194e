#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml;
using System.Linq;
using log4net.Core;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Tools;
using log4net;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data;
using Syncfusion.GridHelperClasses;
#endregion Using directives

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
	/// <summary>
	/// User control for displaying lists of procedure samples in various grid layouts.
	/// Supports drag/drop, templating.
	/// </summary>
	internal partial class SequenceLayoutCtrl : UserControl, IProcedureControl
	{
		#region Clipboard handling
		/// <summary>
		/// Returns true only when the active selection is whole rows and at least one of them is a
		/// visible sample. Group rows and hidden samples don't count, so a selection made only of
		/// those disables delete.
		/// </summary>
		private bool CanRowDelete()
        {
            bool canDelete = false;
            Syncfusion.Windows.Forms.Grid.GridRangeInfoList info;
            m_GridCtrl.TableControl.Selections.GetSelectedRanges(out info, true);
            if (info != null && info.Count > 0 && info.ActiveRange != null)
			{
				GridRangeInfo range = info.ActiveRange;
				// allow line deletion if there's at least one row selected. Hidden samples are ignored
				if (range.IsRows)
				{
					int deletableRowCount = 0;
					for (int i = range.Top; i <= range.Bottom; i++)
					{
						var parentRecord = (m_GridCtrl.Table.DisplayElements)[i].ParentRecord;
						if (parentRecord != null)
						{
							// don't allow deletion of hidden rows (pumps, columns, detectors)
							var sample = parentRecord.GetData() as IProcedureSample;
							if (sample != null && !m_HiddenSamples.Contains(sample))
							{
								deletableRowCount++;
							}
						}
					}

					if (deletableRowCount > 0)
					{
						canDelete = true;
					}
				}
			}
			return canDelete;

        }
		/// <summary>
		/// Same rule as CanRowDelete: true only for a whole-row selection that holds at least one
		/// visible sample record.
		/// </summary>
		private bool CanRowCopy()
        {
            bool canCopy = false;
            Syncfusion.Windows.Forms.Grid.GridRangeInfoList info;
            m_GridCtrl.TableControl.Selections.GetSelectedRanges(out info, true);
            if (info != null && info.Count > 0 && info.ActiveRange != null)
			{
				GridRangeInfo range = info.ActiveRange;
				// allow line copy if there's at least one row selected. Hidden samples are ignored
				if (range.IsRows)
				{
					int copyableRowCount = 0;
					for (int i = range.Top; i <= range.Bottom; i++)
					{
						var parentRecord = (m_GridCtrl.Table.DisplayElements)[i].ParentRecord;
						if (parentRecord != null)
						{
							// don't allow copy of hidden rows (pumps, columns, detectors)
							var sample = parentRecord.GetData() as IProcedureSample;
							if (sample != null && !m_HiddenSamples.Contains(sample))
							{
								copyableRowCount++;
							}
						}
					}

					if (copyableRowCount > 0)
					{
						canCopy = true;
					}
				}
			}
			return canCopy;
        }

        /// <summary>
        /// Determines if there is content in cells that can be copied
        /// and thus make the context menu enabled; this is based on the
        /// cell style settings of the selected cells
        /// </summary>
        /// <returns></returns>
        private bool CanCellCopy()
        {
            // Copy stays enabled for any selection except one single row-header or status cell.
            // With no selection at all it also returns true.
            bool canCopy = true;  // default to copy enabled

            Syncfusion.Windows.Forms.Grid.GridRangeInfoList info;
            m_GridCtrl.TableControl.Selections.GetSelectedRanges(out info, true);
            if (info != null && info.Count > 0 && info.ActiveRange != null)
            {
                GridRangeInfo range = info.ActiveRange;
                // disallow copy for sample ID or function name
                if (range.Left == range.Right && range.Top == range.Bottom)
                {
                    GridTableCellStyleInfo styleInfo = m_GridCtrl.TableControl.GetTableViewStyleInfo(range.Top, range.Left);
                    if (styleInfo != null)
                    {
                        if (styleInfo.TableCellIdentity.TableCellType == GridTableCellType.RecordRowHeaderCell || styleInfo.TableCellIdentity.TableCellType == GridTableCellType.AlternateRecordRowHeaderCell)
                        {
                            canCopy = false;
                        }
                    }
                }
            }

            return canCopy;
        }

        /// <summary>
        /// Determines if there is content in clipboard that can be pasted
        /// and thus make the context menu enabled; there can be either content
        /// in the custom sample clipboard format or a simple text that
        /// can be stored in the current cell
        /// </summary>
        /// <returns></returns>
        private bool CanCellPaste()
        {
            bool canPaste = false;  // default to no paste
            IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();
            GridCurrentCell ci = m_GridCtrl.TableControl.CurrentCell;

            // Get the record where current cell is located
            Syncfusion.Grouping.Record record = (m_GridCtrl.Table.DisplayElements)[ci.RowIndex].ParentRecord;

            // Get the GridColumnDescriptor for the column in which we are about to paste.
            int fieldIndex = m_GridCtrl.TableDescriptor.ColIndexToField(ci.ColIndex);
            GridVisibleColumnDescriptor visibleCol = m_GridCtrl.TableDescriptor.VisibleColumns[fieldIndex];
            GridColumnDescriptor colDescriptor = m_GridCtrl.TableDescriptor.Columns[visibleCol.Name];

            // The sample format is accepted whatever the current cell is. Plain text is accepted
            // only if the current cell can be written.
            if (dataObject.GetDataPresent(ProcedureSampleClipboardFormat))
            {
                canPaste = true;
            }
            else if (dataObject.GetDataPresent(typeof(string)))
            {
                // Attempt to paste into a cell; make sure that
                // cell editing is possible by checking if
                // the target record supports it
                if (IsCellWritable(record, colDescriptor))
                {
                    canPaste = true;
                }
            }

            return canPaste;

        }

        /// <summary>
        /// Writes the sample as XML under ProcedureSampleSampleId. DeserializeProcedureSample must
        /// read it back with the same id and known type.
        /// </summary>
        private static string SerializeProcedureSample(IProcedureSample sample)
        {
            var writer = new CmDataWriter();
            writer.Target.WriteObject(ProcedureSampleSampleId, sample);
			return writer.XmlDocument.OuterXml;
		}

		private static IProcedureSample DeserializeProcedureSample(string blob)
		{
            // Any parse or read failure returns null instead of throwing. Callers then use the
            // result's Category right away, so a bad clipboard entry fails there.
            try
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(blob);
                var reader = new CmDataReader(xmlDocument, new[] { typeof(ProcedureSample) });
				return reader.Source.ReadKnownObject<IProcedureSample>(ProcedureSampleSampleId, true);
            }
            catch
            {
                return null;
            }
		}

        /// <summary>
        /// Copy the content of the currently selected grid cells, as returned by
        /// grid's Selections property, to the clipboard as a raw textual table.
        /// </summary>
        /// <param name="dataObject"></param>
        private void CopySelectedCellContent(DataObject dataObject)
        {

            StringBuilder sb = new StringBuilder();

            Syncfusion.Windows.Forms.Grid.GridRangeInfoList info;
            m_GridCtrl.TableControl.Selections.GetSelectedRanges(out info, true);

            // GetSelectedRanges is not null-checked here the way it is in the other methods. An
            // empty selection sets no text.
            if (info.Count > 0)
            {
                GridRangeInfo range = info.ActiveRange;
                if (null != range)
                {
                    for (int r = range.Top; r <= range.Bottom; r++)
                    {
						// Ignore hidden record
						if (!(r >= 0 && r < m_GridCtrl.Table.DisplayElements.Count))
							continue;

						bool bFirst = true;

                        // Get the record of the current row
						var parentRecord = (m_GridCtrl.Table.DisplayElements)[r].ParentRecord;
						if (parentRecord != null)
						{
							// don't allow copy of hidden rows (pumps, columns, detectors)
							var sample = parentRecord.GetData() as IProcedureSample;
							if (sample != null && !m_HiddenSamples.Contains(sample))
							{
								// For a whole-row selection every visible column is written, and
								// null values are dropped without a placeholder. Column positions
								// can therefore shift between rows; for example, values A, null, C
								// give "A\tC".
								if (range.IsRows)
								{
									// row select only -> copy all columns
									foreach (GridVisibleColumnDescriptor visibleColumn in m_GridCtrl.TableDescriptor.VisibleColumns)
									{
										GridColumnDescriptor col = m_GridCtrl.TableDescriptor.Columns[visibleColumn.Name];

										if (col.FieldDescriptor != null)
										{
											object value = parentRecord.GetValue(col.FieldDescriptor);
											// Enums are written through their TypeConverter so
											// that ClipboardPasteText can turn the same text back
											// with ConvertFromString.
											if (value is Enum)
											{
												TypeConverter converter = TypeDescriptor.GetConverter(value);
												value = converter.ConvertToString(value);
											}


											if (value != null)
											{
												if (bFirst)
												{
													bFirst = false;
													// no leading tab for first column value
													sb.AppendFormat(@"{0}", value);
												}
												else
												{
													sb.AppendFormat("\t{0}", value);
												}
											}
										}
									}
								}
								else
								{
									// copy some columns only, handle them (possibly non contiguous columns) one by one
									for (int c = range.Left; c <= range.Right; c++)
									{
										int fieldIndex = m_GridCtrl.TableDescriptor.ColIndexToField(c);
										GridVisibleColumnDescriptor visibleCol = m_GridCtrl.TableDescriptor.VisibleColumns[fieldIndex];
										GridColumnDescriptor col = m_GridCtrl.TableDescriptor.Columns[visibleCol.Name];

										object value = parentRecord.GetValue(col.FieldDescriptor);

										if (value != null)
										{
											if (value is Enum)
											{
												TypeConverter converter = TypeDescriptor.GetConverter(value);
												value = converter.ConvertToString(value);
											}


											if (bFirst)
											{
												bFirst = false;
												// no leading tab for first column value
												sb.AppendFormat(@"{0}", value);
											}
											else
											{
												sb.AppendFormat("\t{0}", value);
											}
										}
									}
								}
								// Each copied sample ends with a newline. ClipboardPasteText
								// splits on Environment.NewLine and drops empty entries, so the
								// trailing break is ignored when pasting.
								sb.AppendLine();// cr
							}
						}
					}
                }
                dataObject.SetData(typeof(string), sb.ToString());
            }
        }

        /// <summary>
        /// 1. copies the content of selected rows to the custom sample clipboard
        /// 2. Copies  the content of the currently selected grid cells, as returned by
        /// grid's Selections property, to the clipboard as a raw textual table.
        /// </summary>
        /// <param name="cut"></param>
        /// <returns></returns>
        private DataObject ClipboardCopy(bool cut)
        {
            Syncfusion.Windows.Forms.Grid.GridRangeInfoList info;
            DataObject dataObject = new DataObject();

            m_GridCtrl.TableControl.Selections.GetSelectedRanges(out info, true);
            if (info != null && info.Count > 0 && info.ActiveRange != null)
                      {
                // The text form is always set, even for row selections. This lets the same copy
                // paste into other programs and into single cells.
                CopySelectedCellContent(dataObject);
                var range = info.ActiveRange;

                // if rows are selected, we also copy the row content into the custom sample clipboard
                // the content of the custom clipboard is used for pasting rows in the native format using
                // undo friendly template methods in the data source list of injections and samples
                if (range.IsRows)
				{
                    Collection<string> propertyCollection = new Collection<string>();

                    // Walks every selected row block, not just the active range, so non-contiguous
                    // row selections are all copied. Serialized samples keep the on-screen order
                    // across blocks.
                    info = m_GridCtrl.TableControl.Selections.GetSelectedRows(true, true);
                    foreach (GridRangeInfo rangeInfo in info)
                    {
                       List<IProcedureSample> samples = new List<IProcedureSample>();

                        for (int r = rangeInfo.Top; r <= rangeInfo.Bottom; r++)
                        {
                            // Get the record of the current row - continue for group records that cannot be cut or copied
                            var parentRecord = (m_GridCtrl.Table.DisplayElements)[r].ParentRecord;
                            if (parentRecord != null)
                            {
                                // don't allow copy or cut of hidden rows (pumps, columns, detectors)
                                var sample = parentRecord.GetData() as IProcedureSample;
                                if (sample != null && !m_HiddenSamples.Contains(sample))
                                {
                                    var props = SerializeProcedureSample(sample);
                                    propertyCollection.Add(props);
                                    samples.Add(sample);
                                }
                            }
                        }

                        // A cut removes each block's samples right after serializing them, inside
                        // Begin/EndUpdate. Later blocks then read display indices after earlier
                        // removals; the rows they hit may already have shifted.
                        if (cut && m_DataSource != null)
                        {
                            m_GridCtrl.BeginUpdate();
                            foreach (IProcedureSample sample in samples)
                            {
                                m_DataSource.Remove(sample);
                            }
                            m_GridCtrl.TableModel.Selections.Clear();
                            m_GridCtrl.EndUpdate(true);
                        }
                    }
                    // The list is stored even when empty, for example when only hidden or group
                    // rows were selected. Pasting an empty list replaces nothing.
                    dataObject.SetData(ProcedureSampleClipboardFormat, propertyCollection);
                }
            }
            return dataObject;
        }

        private bool HasMultiSelectAreas()
        {
            // Returns true when the selected rows are not one unbroken run. For example, rows 3-4
            // and 6 give tops 3, 4, then 6 versus an expected 5, which returns true. info[0]
            // assumes at least one row range exists.
            Syncfusion.Windows.Forms.Grid.GridRangeInfoList info = m_GridCtrl.TableControl.Selections.GetSelectedRows(true, true);
            int topLast = info[0].Top; // first top
            // Check if the tops of each range are consecutive
            foreach (GridRangeInfo rangeInfo in info)
            {
                for (int r = rangeInfo.Top; r <= rangeInfo.Bottom; ++r)
                {
                    if (r != topLast)
                        return true;
                    else
                        ++topLast;
                }
            }
            return false;
        }

        private void ClipboardPaste()
        {
			Collection<Guid> selectedIdCollection = new Collection<Guid>();

            // the native method of pasting samples / injections in bulk
            IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();
            if (dataObject == null)
			{
                return;
			}

            Syncfusion.Windows.Forms.Grid.GridRangeInfoList info;
            m_GridCtrl.TableControl.Selections.GetSelectedRanges(out info, true);
            if (info != null && info.Count > 0 && info.ActiveRange != null)
			{
				if (dataObject.GetDataPresent(ProcedureSampleClipboardFormat))
				{
					// Sample-format data is used only if it comes back as a Collection<string>.
					// Otherwise nothing is pasted and there is no fallback to text.
					Collection<string> propertyCollection = dataObject.GetData(ProcedureSampleClipboardFormat) as Collection<string>;
					if (propertyCollection != null)
					{
						var tempCollection = propertyCollection.GetEnumerator();

						GridRangeInfo range = info.ActiveRange;

						if (range.IsRows)
						{
							IWin32Window win32Window = (IWin32Window)FindForm() ?? this;

							// Replacing rows is refused for split selections, because the
							// replacement is applied as one block with the overflow inserted after
							// the last replaced sample.
							if (HasMultiSelectAreas())
							{
                                MessageBox.Show(win32Window, Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.MulitSelectPasteError, Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.PasteErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
								return;
							}

                            List<IProcedureSample> samples = new List<IProcedureSample>();
                            for (int i = range.Top; i <= range.Bottom; i++)
                            {
                                // Get the record of the current row, continue for group records that cannot be replace
                                var parentRecord = (m_GridCtrl.Table.DisplayElements)[i].ParentRecord;
                                if (parentRecord != null)
                                {
                                    // don't allow paste on hidden samples (pumps, columns, detectors)
                                    var sample = parentRecord.GetData() as IProcedureSample;
                                    if (sample != null && !m_HiddenSamples.Contains(sample))
                                    {
                                        samples.Add(sample);
                                    }
                                }
                            }

                            // Confirmation is asked only when at least one visible sample would be
                            // replaced. A selection of only group or hidden rows goes straight to
                            // the fallback below without asking.
                            if (samples.Count > 0)
                            {
                                // Ask the user for confirmation if replace is agreed
                                string questionFormatString = Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.ReplaceItemsQuestion;
                                string question = String.Format(questionFormatString, samples.Count);

                                DialogResult result = MessageBox.Show(win32Window, question, Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.ReplaceItemsCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                                if (result != DialogResult.Yes)
                                {
                                    return;
                                }
                            }

							m_GridCtrl.BeginUpdate();

							try
							{
								// paste over existing samples, indexOf search returns -1 when group record is replaced
								int indexOf = -1;
								string lastCategory = string.Empty;
								// Pairs clipboard entries with selected samples in order. Each new
								// sample takes the replaced sample's category and is inserted at
								// its index before the old one is removed, so the position is
								// kept. Extra selected samples beyond the clipboard count are left
								// untouched.
								foreach (IProcedureSample sample in samples)
								{
									if (tempCollection.MoveNext())
									{
										var newSample = DeserializeProcedureSample(tempCollection.Current);
										newSample.Category.Value = sample.Category.Value;
										// keep track of all modified item, up to and doing including the last one
										lastCategory = sample.Category.Value;
										indexOf = m_DataSource.IndexOf(sample);
										if (indexOf >= 0)
                                        {
                                            selectedIdCollection.Add(newSample.Id);
                                            m_DataSource.Insert(indexOf, newSample);
											// replace if index found
											m_DataSource.Remove(sample);
										}
									}
								}

                                // indexOf here is the index of the last replaced sample. Remaining
                                // clipboard entries are inserted right after it in its category;
                                // for example, 3 copied onto 1 selected at index 5 gives new items
                                // at 5, 6 and 7.
                                if (indexOf >= 0)
                                {
                                    while (tempCollection.MoveNext())
                                    {
                                        // continue pasting in the list after the last replaced sample
                                        indexOf++;
                                        IProcedureSample sample = DeserializeProcedureSample(tempCollection.Current);
                                        sample.Category.Value = lastCategory;
                                        selectedIdCollection.Add(sample.Id);
                                        m_DataSource.Insert(indexOf, sample);
                                    }
                                }
                                else
                                {
                                    // Nothing was replaced, because no visible sample was
                                    // selected. All entries are appended under the first selected
                                    // row's group, with a null category mapped through the empty
                                    // key.
                                    var fallbackElement = (m_GridCtrl.Table.DisplayElements)[range.Top].ParentRecord;
                                    if ((fallbackElement != null) && (fallbackElement.Kind == DisplayElementKind.Record))
                                    {
                                        // append the samples to the group of the first selected row
                                        var grp = fallbackElement.ParentGroup.Category as string;
                                        if (grp == null)
                                        {
                                            grp = string.Empty;
                                        }
                                        // LocalizedToValueCategoryMapper turns the displayed group
                                        // caption back into the stored category value.
                                        lastCategory = LocalizedToValueCategoryMapper[grp];
                                        while (tempCollection.MoveNext())
                                        {
                                            IProcedureSample sample = DeserializeProcedureSample(tempCollection.Current);
                                            sample.Category.Value = lastCategory;
                                            selectedIdCollection.Add(sample.Id);
                                            m_DataSource.Add(sample);
                                        }
                                    }
                                }
							}
							finally
							{
								m_GridCtrl.EndUpdate(true);
							}
						}
						else if (range.IsCells)
						{
							if ((range.Left == range.Right) && (range.Top == range.Bottom))
							{
								// single cell selected, perform insert
								var record = (m_GridCtrl.Table.DisplayElements)[range.Top].ParentRecord;
								if (record != null)
								{
									int inserted = 0;
									// A single cell in a group row appends all entries to the end
									// of the data source under that group's category. Otherwise
									// they are inserted before the target sample.
									if (record.Kind == DisplayElementKind.Record)
									{
										// store the group category in which to paste
										var grp = record.ParentGroup.Category as string;
										if (grp == null)
										{
											grp = string.Empty;
										}
										m_GridCtrl.BeginUpdate();
										
										// insert into group pastes all rows to the end
										while (tempCollection.MoveNext())
										{
											IProcedureSample sample = DeserializeProcedureSample(tempCollection.Current);
											sample.Category.Value = LocalizedToValueCategoryMapper[grp];
											m_DataSource.Add(sample);
                                            selectedIdCollection.Add(sample.Id);
                                            inserted++;
										}

										// Moves the current cell down by the number of inserted
										// rows so it stays on the row that was under it, assuming
										// the inserts land above.
										m_GridCtrl.TableControl.CurrentCell.MoveTo(range.Top + inserted, range.Left);
										m_GridCtrl.TableModel.Selections.Clear();
										m_GridCtrl.EndUpdate(true);
									}
									else
									{
										// check pasting on hidden samples - it is implicitly checked if the paste target isn't in the sample list
										var sample = record.GetData() as IProcedureSample;
										// Hidden samples and records that aren't samples get no
										// insert. In that case the current cell, selection and
										// update state stay unchanged.
										if (sample != null && !m_HiddenSamples.Contains(sample)) 
										{
											m_GridCtrl.BeginUpdate();
											int nIndex = m_DataSource.IndexOf(sample);
											if (nIndex >= 0)
											{
												while (tempCollection.MoveNext())
												{
													IProcedureSample newSample = DeserializeProcedureSample(tempCollection.Current);
													newSample.Category.Value = sample.Category.Value;
													// The index is incremented after each insert, so the
													// pasted samples keep their clipboard order before
													// the target sample.
													m_DataSource.Insert(nIndex++, newSample);
                                                    selectedIdCollection.Add(newSample.Id);
                                                    inserted++;
												}
											}

											m_GridCtrl.TableControl.CurrentCell.MoveTo(range.Top + inserted, range.Left);
											m_GridCtrl.TableModel.Selections.Clear();
											m_GridCtrl.EndUpdate(true);
										}
									}
								}
							}
							else
							{
								// paste over, text based
								ClipboardPasteText();
							}
						}

                        // Afterwards, every pasted item is selected by matching the Ids collected
                        // during the paste. This is needed because display indices moved during
                        // the inserts.
                        if (selectedIdCollection.Count > 0)
                        {
                            try
                            {
                                m_GridCtrl.BeginUpdate();
                                m_GridCtrl.TableModel.Selections.Clear();

                                // and inserted items to the selection
                                foreach (Record record in m_GridCtrl.Table.Records)
                                {
                                    IProcedureSample sample = record.GetData() as IProcedureSample;
                                    if (sample != null)
                                    {
                                        if (selectedIdCollection.Contains(sample.Id))
                                        {
                                            int index = m_GridCtrl.Table.DisplayElements.IndexOf(record);
                                            // Index 0 is skipped, so a pasted record shown at
                                            // display index 0 is not selected.
                                            if (index > 0)
                                            {
                                                m_GridCtrl.TableControl.Selections.Ranges.Add(GridRangeInfo.Cells(index, 0, index, 0));
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                m_GridCtrl.EndUpdate(true);
                                m_GridCtrl.Refresh();
                            }
                        }
                    }
				}
				else
				{
					// Without sample-format data the clipboard is treated as text, even when no
					// string is present; ClipboardPasteText then does nothing.
					ClipboardPasteText();
				}
			}
        }

        /// <summary>
        /// Paste text in selected cells. Some rules apply
        /// (0) If the pasted string is empty -> do nothing
        /// (1) If no cell is selected -> do nothing
        /// (2) If single cell is selected:
        /// - if tabulation is present in text, parse it out and iterate in the grid to the right. Ignore last tabulation if present.
        /// - Otherwise paste in the current selection only
        /// (3) If mulitple rows are selected, perform this procedure for every text row
        /// </summary>
        private void ClipboardPasteText()
        {
            IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();
            // This assumes a clipboard data object exists. Here GetDataObject's result is not
            // null-checked.
            if (dataObject.GetDataPresent(typeof(string)))
            {
                string cellText = (string)dataObject.GetData(typeof(string));

				// Separate rows and columns
				string[] pasteRows = cellText.Split(new String[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

				// Nothing pasted. Bailing out
				int nPasteRows = pasteRows.Length;
				if (nPasteRows == 0)
				{
					return;
				}

                Syncfusion.Windows.Forms.Grid.GridRangeInfoList info;
                if (m_GridCtrl.TableControl.Selections.GetSelectedRanges(out info, true))
                {
                    var rowEnumerator = pasteRows.Cast<String>().GetEnumerator();
                    GridRangeInfo range = info.ActiveRange;
                    if (range != null)
                    {
                        m_GridCtrl.BeginUpdate();

                        //
                        // Fill each row in range
                        //
                        for (int r = range.Top; r <= range.Bottom; r++)
                        {
							// One pasted row / grid row 
                            if (true != rowEnumerator.MoveNext())
                            {
                                break;
                            }

							// Current target row  - it can be group / hidden
							var currentRecord = (m_GridCtrl.Table.DisplayElements)[r].ParentRecord;

							//
							// Separate current pasted row into cells
							//
							String currentPasteRow = rowEnumerator.Current;

							// Cells are split on every tab, so a trailing tab yields a final empty
							// element. It is used only if the range is wide enough.
							String[] currentPasteRowElements = currentPasteRow.Split(new Char[] { '\t' } );

							var cellEnumerator = currentPasteRowElements.Cast<String>().GetEnumerator();

							cellEnumerator.Reset();

							// foreach column in range
							for (int c = range.Left; c <= range.Right; c++)
							{
								int nFieldIndex = m_GridCtrl.TableDescriptor.ColIndexToField(c);
								GridVisibleColumnDescriptor visibleCol = m_GridCtrl.TableDescriptor.VisibleColumns[nFieldIndex];
								GridColumnDescriptor col = m_GridCtrl.TableDescriptor.Columns[visibleCol.Name];

								if (true != cellEnumerator.MoveNext())
								{
									break;
								}

								String currentField = cellEnumerator.Current;

								// The value is written only after validation. Conversion or set
								// failures are swallowed, so a bad cell is skipped and the rest of
								// the row still pastes.
								if (ValidatePasteText(currentField, col, currentRecord) == true)
								{
									if (col.FieldDescriptor.FieldPropertyType.IsEnum)
									{
										try
										{
											// The enum converter is taken from the column's
											// property type, which matches the ConvertToString
											// used when copying.
											TypeConverter converter = TypeDescriptor.GetConverter(col.FieldDescriptor.FieldPropertyType);
											currentRecord.BeginEdit();
											currentRecord.SetValue(col.FieldDescriptor, converter.ConvertFromString(currentField));
											currentRecord.EndEdit();
										}
										catch
										{
										}
									}
									else
									{
										try
										{
											currentRecord.BeginEdit();
											currentRecord.SetValue(col.FieldDescriptor, currentField);
											currentRecord.EndEdit();
										}
										catch
										{
										}
									}
								}
							}
						}
                        // Not in a finally block, so an exception outside the inner try/catch
                        // blocks would leave the grid in update mode.
                        m_GridCtrl.EndUpdate(true);
                    }
                }
            }
        }

        #endregion Clipboard paste and copy
    }
}
