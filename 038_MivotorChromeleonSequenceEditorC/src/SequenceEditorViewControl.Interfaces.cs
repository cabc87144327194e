/*
 * Implements the sequence editor view's interface members and smaller handlers. Persistence goes
 * through ControlSerializationHelper, and the designer host is passed down to child controls.
 * Grid, sequence, instrument and injection state is exposed through IDataContext, along with
 * DataContextChanged and InjectionListChanged events. Custom column commands run only when the
 * sequence grants "ManageSequenceVariables". An injection's MS data can be written to a temporary
 * .raw file and opened in an external program. Dispose detaches event subscriptions and clears
 * references.
 */
using System;
using Mivotor.EventsHelper;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Syncfusion.Collections;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.Events;
using Syncfusion.Grouping;
using System.ComponentModel.Design.Serialization;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.CustomVariableManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.Forms;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
	public partial class SequenceEditorViewControl : UserControl, IControlCmSerializable, IHostableControl, ICmSerializable, ICmExtensibleDataObject, ICommandContext, ISymbolValueWatcher, IDataContext
	{
		/// <summary>
		/// Has no members beyond the base Exception, so only its type tells it apart from other
		/// exceptions.
		/// </summary>
		internal class SequenceEditorAbortException : Exception
		{
			public SequenceEditorAbortException()
			{
			}
		}

		/// <summary>
		/// The values are separate bits so they can be OR-ed: Locked | NotLocked gives 3, which
		/// holds both flags, and None (0) holds neither.
		/// </summary>
		[Flags]
		internal enum InjectionLockStates
		{
			None = 0,
			Locked = 1,
			NotLocked = 2
		}

		/// <summary>
		/// Serialized under the member name "Controls", and entries of unknown type are read as
		/// UnknownControl. The getter asks the helper for a fresh list on every access. The setter
		/// passes the designer host held at that moment, so m_DesignerHost must already exist.
		/// </summary>
		[CmDataMember(MemberName="Controls", SerializeUnknownTypeAs=typeof(UnknownControl))]
		List<IControlCmSerializable> SerializableControls
		{
			get
			{
				return ControlSerializationHelper.GetSerializableControls(this);
			}
			set
			{
				ControlSerializationHelper.SetSerializableControls(this, value, m_DesignerHost.Host);
			}
		}

		/// <summary>
		/// A fixed identifier, the same for every instance of this control.
		/// </summary>
		string IControlCmSerializable.SerializationId
		{
			get
			{
				return "SequenceEditorControl";
			}
		}

		IDesignerHost IHostableControl.DesignerHost
		{
			get
			{
				return m_DesignerHost.Host;
			}
			set
			{
				// The host is stored first and then pushed to every serializable child, so the
				// whole control tree shares one host. Each child must implement IHostableControl,
				// or the cast below throws.
				m_DesignerHost.Host = value;
				foreach (IControlCmSerializable childControl in SerializableControls)
				{
					((IHostableControl)childControl).DesignerHost = value;
				}
			}
		}

		/// <summary>
		/// Does nothing unless the layout, sequence and grid table control all exist and the
		/// sequence grants "ManageSequenceVariables". The rowIndex and colIndex give the cell whose
		/// column decides where new columns are inserted.
		/// </summary>
		private void ShowCustomVariablesWizard(CustomFieldContext customFieldContext, CustomFieldContext containerType, int rowIndex, int colIndex)
		{
			if (ViewLayout != null && Sequence != null && GroupingGrid.TableControl != null)
			{
				// Check privilege
				IDataItem dataItem = Sequence as IDataItem;
				Debug.Assert(dataItem != null, "Sequence should always be an IDataItem object!");
				if (!ContainedObjectsHelper.HasItemPrivilege(dataItem, "ManageSequenceVariables"))
				{
					return;
				}

				// The using block disposes the wizard once its dialog has closed, whatever the
				// result.
				using (CustomVariablesWizard wizard = CreateCustomVariablesWizard(customFieldContext, containerType))
				{
					// Show the custom variables wizard
					if (wizard.ShowDialog() == DialogResult.OK)
					{
						// By default the new columns are appended after the last visible column.
						int reportColumnIndex = GroupingGrid.TableDescriptor.VisibleColumns.Count;

						GridTableCellStyleInfo styleInfo = this.GroupingGrid.TableControl.GetTableViewStyleInfo(rowIndex, colIndex);
						if ((styleInfo != null) && (styleInfo.TableCellIdentity != null) && (styleInfo.TableCellIdentity.Column != null))
						{
							// Adjust the reportColumnIndex to the column in which the 'Add Column' header control was clicked
							reportColumnIndex = this.GroupingGrid.TableDescriptor.VisibleColumns.IndexOf(styleInfo.TableCellIdentity.Column.Name) + 1;
						}

						UpdateGridWithCustomVariables(reportColumnIndex, wizard.SelectedCustomFields);
					}
				}
			}
		}

		/// <summary>
		/// Resolves the column under the given cell and opens the column manager for it by name. A
		/// cell with no column, or a user without the privilege, gets no reaction.
		/// </summary>
		private void EditCustomColumn(int rowIndex, int colIndex)
		{
			GridTableCellStyleInfo styleInfo = this.GroupingGrid.TableControl.GetTableViewStyleInfo(rowIndex, colIndex);
			if ((styleInfo != null) && (styleInfo.TableCellIdentity != null) && (styleInfo.TableCellIdentity.Column != null))
			{
				// Check privilege
				IDataItem dataItem = Sequence as IDataItem;
				Debug.Assert(dataItem != null, "Sequence should always be an IDataItem object!");
				if (!ContainedObjectsHelper.HasItemPrivilege(dataItem, "ManageSequenceVariables"))
				{
					return;
				}

				ShowColumnManager(styleInfo.TableCellIdentity.Column.Name, rowIndex, colIndex);
			}
		}

		/// <summary>
		/// The report-column check runs first. A column that is neither a report column nor a
		/// custom field column is left untouched.
		/// </summary>
		private void DeleteCustomColumn(int rowIndex, int colIndex)
		{
			GridTableCellStyleInfo styleInfo = GroupingGrid.TableControl.GetTableViewStyleInfo(rowIndex, colIndex);
			if ((styleInfo != null) && (styleInfo.TableCellIdentity != null) && (styleInfo.TableCellIdentity.Column != null))
			{
				// Check privilege
				IDataItem dataItem = Sequence as IDataItem;
				Debug.Assert(dataItem != null, "Sequence should always be an IDataItem object!");
				if (!ContainedObjectsHelper.HasItemPrivilege(dataItem, "ManageSequenceVariables"))
				{
					return;
				}

				if (Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager.CustomColumnManager.IsReportColumn(styleInfo.TableCellIdentity.Column))
				{
					// Delete the Report Column from the grid
					DeleteReportColumn(rowIndex, colIndex);
				}
				else if (Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager.CustomColumnManager.IsCustomFieldColumn(styleInfo.TableCellIdentity.Column))
				{
					// Delete the User-Defined Field Column from the grid
					DeleteUserDefinedVariable(rowIndex, colIndex);
				}
			}
		}

		/// <summary>
		/// The public overloads act on the grid's current cell, so they follow whichever cell was
		/// last focused.
		/// </summary>
		public void ShowCustomVariablesWizard(CustomFieldContext customFieldContext, CustomFieldContext containerType)
		{
			ShowCustomVariablesWizard(customFieldContext, containerType, GroupingGrid.TableControl.CurrentCell.RowIndex, GroupingGrid.TableControl.CurrentCell.ColIndex);
		}

		public void EditCustomColumn()
		{
			EditCustomColumn(GroupingGrid.TableControl.CurrentCell.RowIndex, GroupingGrid.TableControl.CurrentCell.ColIndex);
		}

		public void DeleteCustomColumn()
		{
			DeleteCustomColumn(GroupingGrid.TableControl.CurrentCell.RowIndex, GroupingGrid.TableControl.CurrentCell.ColIndex);
		}

		#region IControlCmSerializable Members

		/// <summary>
		/// Virtual so derived controls can add members. The explicit interface implementation below
		/// forwards here, so serialization always reaches the override.
		/// </summary>
		protected virtual void ReadFrom(ICmSerializationSource source)
		{
			ControlSerializationHelper.ReadStandardControlProperties(this, source);
		}

		void ICmSerializable.ReadFrom(ICmSerializationSource source)
		{
			ReadFrom(source);
		}

		protected virtual void WriteTo(ICmSerializationTarget target)
		{
			ControlSerializationHelper.WriteStandardControlProperties(this, target);
		}

		void ICmSerializable.WriteTo(ICmSerializationTarget target)
		{
			WriteTo(target);
		}

		/// <summary>
		/// Stores and returns m_ExtensionData unchanged.
		/// </summary>
		CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
		{
			get
			{
				return m_ExtensionData;
			}
			set
			{
				m_ExtensionData = value;
			}
		}

		#endregion

		#region ICommandContext Members

		void ICommandContext.Refresh()
		{
			GroupingGrid.Refresh();
		}

		#endregion

		/// <summary>
		/// Called with a lookup that maps a symbol name to its value. Comparing before marshaling
		/// means no UI work is queued when the tray description is unchanged. The check is repeated
		/// inside the delegate because the delegate runs later on the UI thread. By then the value
		/// may already have been applied, the control may be disposed, or no sequence may be
		/// loaded.
		/// </summary>
		public void UpdateValues(Func<string, string> valueRetriever)
		{
			string trayDescription = valueRetriever("_TrayDescription");
			if (m_TrayDescription != trayDescription)
			{
				ControlHelper.SafeBeginInvoke(this, new Action(delegate
				{
					if (!IsDisposed)
					{
						if ((Sequence != null) && (m_TrayDescription != trayDescription))
						{
							// Needs to be set before the data context change is raised, so that
							// listeners see the new tray description.
							m_TrayDescription = trayDescription;

							// Instrument parameters are transferred before the event is raised, so
							// listeners see them updated as well.
							TransferInstrumentParameters();
							RaiseDataContextChanged(DataContextChangeEventType.InstrumentTrayDescriptionChanged);
						}
					}
				}));
			}
		}
		
		/// <summary>
		/// The splitter handler is detached while listeners react to the expand or collapse. A
		/// SplitterMoved raised during that time therefore doesn't also raise RackViewResized. The
		/// finally block reattaches the handler even if a listener throws.
		/// </summary>
		private void OnRackViewCollapseExpandClick(object sender, EventArgs e)
		{
			try
			{
				m_SplitContainerConsole.SplitterMoved -= OnRackViewSplitterMoved;

				RaiseDataContextChanged(DataContextChangeEventType.RackViewExpandedOrCollapsed);
			}
			finally
			{
				m_SplitContainerConsole.SplitterMoved += OnRackViewSplitterMoved;
			}
		}

		/// <summary>
		/// Every splitter move is reported as a resize of the rack view.
		/// </summary>
		private void OnRackViewSplitterMoved(object sender, SplitterMoveEventArgs e)
		{
			RaiseDataContextChanged(DataContextChangeEventType.RackViewResized);			
		}

		/// <summary>
		/// Returns false when there is no injection list. A non-null list must contain the given
		/// row.
		/// </summary>
		private static bool DoesInjectionHaveMSRawFile(IInjectionList injections, int row)
		{
			if (injections != null)
			{
				IInjection injection = injections[row];
				if (injection.MSRawItems.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The program to run comes from the menu item's Tag. A non-string Tag gives null, and a
		/// sender that isn't a menu item gives an empty command. Each selected injection gets its
		/// own temporary raw file and its own process.
		/// </summary>
		private void OnOpenWithProgramSelect(object sender, EventArgs e)
		{
			string openCommand = string.Empty;
			ToolStripMenuItem ts = sender as ToolStripMenuItem;
			if (ts != null)
			{
				openCommand = ts.Tag as string;
			}
			IList<IInjection> injections = GetSelectedInjections(true);
			foreach(IInjection injection in injections)
			{
				OpenRawFile(injection, openCommand);
			}
		}

		/// <summary>
		/// Acts on the current cell's row, which is mapped to its index in the injection list. The
		/// cached file path is quoted and followed by " /M". For example, C:\t\a.raw becomes
		/// "C:\t\a.raw" /M. Nothing starts when the cache returns no path.
		/// </summary>
		private void OnOpenAMDISExport(object sender, EventArgs e)
		{
			GridTableControl gridTableControl = GroupingGrid.TableControl;
			int rowIndex = gridTableControl.CurrentCell.RowIndex;
			int dataListRow = RowIndexToSourceIndex(rowIndex);
			IInjection injection = InjectionList[dataListRow];
			
			string openCommand = string.Empty;
			ToolStripMenuItem ts = sender as ToolStripMenuItem;
			if (ts != null)
			{
				openCommand = ts.Tag as string;
			}

			string amdis = MSRawFileCache.GetCachedRawFile(injection, true);
			if (!string.IsNullOrEmpty(amdis))
			{
				OpenRawFile(openCommand, "\"" + amdis + "\" /M");				
			}
		}

		/// <summary>
		/// Writes the injection's MS data to a new path in the temp folder. An export error is
		/// reported in a dialog, but the path is still returned, so the caller goes on to launch
		/// the program.
		/// </summary>
		private static string CreateTemporaryRawFile(IInjection injection)
		{
			string rawFileName = GetTempFilePath();
			if (!string.IsNullOrEmpty(rawFileName))
			{
				try
				{
					RAWFormatExport exporter = new RAWFormatExport(false);
					exporter.ExportInjectionMSDataToRawFile(injection, rawFileName);
				}
				catch (Exception ex)
				{
					Mivotor.Common.Controls.ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.ExceptionDlg);
				}
			}
			return rawFileName;
		}

		/// <summary>
		/// Draws random names until one doesn't exist in the temp folder. ChangeExtension replaces
		/// the random extension, so "abcd1234.xyz" becomes "abcd1234.raw". The file itself isn't
		/// created here.
		/// </summary>
		private static string GetTempFilePath()
		{
			string rawFileName = string.Empty;
			bool bFileExists = true;
			while(bFileExists)
			{
				string tempFileName = Path.GetRandomFileName();
				tempFileName = Path.ChangeExtension(tempFileName, ".raw");
				rawFileName = Path.Combine(Path.GetTempPath(), tempFileName);
				bFileExists = File.Exists(rawFileName);
			}
			return rawFileName;
		}

		/// <summary>
		/// With UseShellExecute off, openCommand must name an executable rather than a document.
		/// The path is quoted so spaces survive as one argument. Returns true as soon as Start
		/// doesn't throw, without waiting for the program. Disposing the Process only releases its
		/// handle.
		/// </summary>
		private static bool OpenRawFile(IInjection injection, string openCommand)
		{
			bool bOpened = false;
			string fileName = CreateTemporaryRawFile(injection);

			using (Process process = new Process())
			{
				process.StartInfo = new ProcessStartInfo();
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.FileName = openCommand;
				process.StartInfo.Arguments = "\"" + fileName + "\"";

				try
				{
					process.Start();
					bOpened = true;
				}
				catch (Exception ex)
				{
					// The failure message puts the command on a second line so the user sees which
					// program failed.
					string message = string.Format("{0}{1}{2}", ex.Message, Environment.NewLine, openCommand);
					Mivotor.Common.Controls.ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.ExceptionDlg, message);
					bOpened = false;
				}
			}
			return bOpened;
		}

		/// <summary>
		/// Same launch as above, but the argument is passed verbatim and no file is created.
		/// </summary>
		private static bool OpenRawFile(string openCommand, string argument)
		{
			bool bOpened = false;
			using (Process process = new Process())
			{
				process.StartInfo = new ProcessStartInfo();
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.FileName = openCommand;
				process.StartInfo.Arguments = argument;

				try
				{
					process.Start();
					bOpened = true;
				}
				catch (Exception ex)
				{
					string message = string.Format("{0}{1}{2}", ex.Message, Environment.NewLine, openCommand);
					Mivotor.Common.Controls.ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.ExceptionDlg, message);
					bOpened = false;
				}
			}
			return bOpened;
		}

		/// <summary>
		/// The extension is given without its dot. For "raw", the method reads
		/// ...FileExts\.raw\OpenWithProgids under the current user, then .raw\OpenWithProgids under
		/// ClassesRoot. Value names are collected with per-user entries first and duplicates
		/// dropped. A missing key is skipped.
		/// </summary>
		private IEnumerable<string> GetRecommendedApplications(string ext)
		{
			List<string> apps = new List<string>();
			string regSubKey = string.Format(@"{0}{1}", @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\.", ext);
			using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(string.Format(@"{0}{1}", regSubKey, @"\OpenWithProgids")))
			{
				if (rk != null)
				{
					string[] strValues = rk.GetValueNames();
					foreach (string str in strValues)
					{
						if (!apps.Contains(str))
						{
							apps.Add(str);
						}
					}
				}
			}
			using (RegistryKey rkCR = Registry.ClassesRoot.OpenSubKey(string.Format(@".{0}{1}", ext, @"\OpenWithProgids")))
			{
				if (rkCR != null)
				{
					string[] strValues = rkCR.GetValueNames();
					foreach (string str in strValues)
					{
						if (!apps.Contains(str))
						{
							apps.Add(str);
						}
					}
				}
			}
			return apps;
		}

		/// <summary>
		/// Asks the shell file association for the executable that opens docName.
		/// </summary>
		private static string GetAssociatedOpenCommand(string docName)
		{
			string command = Mivotor.Common.NativeMethods.FileExtensionInfo(Mivotor.Common.NativeMethods.AssocStr.Executable, docName);
			return command;
		}

		/// <summary>
		/// Asks the same association for the program's display name.
		/// </summary>
		private static string GetAssociatedShortApplicationName(string docName)
		{
			string appName = Mivotor.Common.NativeMethods.FileExtensionInfo(Mivotor.Common.NativeMethods.AssocStr.FriendlyAppName, docName);
			return appName;
		}

		/// <summary>
		/// ToBitmap copies the icon into a new image, so the icon can be disposed here. The caller
		/// owns the returned Image.
		/// </summary>
		private Image GetAssociatedIcon(string name)
		{
			Image associatedImage;
			using (System.Drawing.Icon icon = Mivotor.Common.NativeMethods.GetIconFromExtension(name, false, false))
			{
				associatedImage = icon.ToBitmap();
			}
			return associatedImage;
		}

		#region IDataContext Members

		/// <summary>
		/// Each IDataContext property forwards to the class's own member.
		/// </summary>
		ISequence IDataContext.Sequence
		{
			get { return Sequence; }
		}

		IInstrument IDataContext.Instrument
		{
			get { return Instrument; }
		}

		SequenceEditorGridGroupingControl IDataContext.GroupingGrid
		{
			get { return GroupingGrid; }
		}

		IInjectionList IDataContext.InjectionList
		{
			get { return InjectionList; }
		}

		IInjection IDataContext.RunningInjection
		{
			get { return RunningInjection; }
		}

		string IDataContext.SelectedChannel
		{
			get { return SelectedChannel; }
			set { SelectedChannel = value; }
		}

		ChromatogramPlotCellModel IDataContext.ChromatogramPlotModel
		{
			get { return this.ChromatogramPlotCellModel; }
		}

		IEnumerable<IInjection> IDataContext.GetSelectedInjections()
		{
			// Passes false, whereas the open-with handler passes true to the same method.
			return GetSelectedInjections(false);
		}

		event EventHandler<DataEventArgs<DataContextChangeEventType>> IDataContext.DataContextChanged
		{
			add { m_DataContextChanged += value; }
			remove { m_DataContextChanged -= value; }
		}

		/// <summary>
		/// Fires only when at least one listener has subscribed through IDataContext.
		/// </summary>
		private void RaiseDataContextChanged(DataContextChangeEventType changeEventType)
		{
			if (m_DataContextChanged != null)
			{
				m_DataContextChanged.Fire(this, new DataEventArgs<DataContextChangeEventType>(changeEventType));
			}
		}

		event EventHandler<ListChangedEventArgs> IDataContext.InjectionListChanged
		{
			add { m_InjectionListChanged += value; }
			remove { m_InjectionListChanged -= value; }
		}

		/// <summary>
		/// Forwards the list change event unchanged to IDataContext subscribers.
		/// </summary>
		private void RaiseInjectionListChangedChanged(ListChangedEventArgs listChangedEventArgs)
		{
			if (m_InjectionListChanged != null)
			{
				m_InjectionListChanged.Fire(this, listChangedEventArgs);
			}
		}

		#endregion

		#region Private or protected members

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Set first, so code that checks m_Disposed sees the control as disposed for the
				// rest of this teardown.
				m_Disposed = true;

				UnsubscribeLayoutEvents();
				// These are events of shared singleton instances. Left attached, they would keep
				// this control reachable and keep calling its handlers after disposal.
				InjectionTaskMaster.Instance.PrimaryTasksCompleted -= OnInjectionTasksCompleted;

				OnlineInjectionListStatusCache.Instance.InjectionListStatusUpdated -= OnOnlineInjectionListStatusUpdated;
				m_RunningInjection = null;
				RunningSequenceReloader = null;

				// The instrument is cleared before the pending connection is cancelled and its Uri
				// reset.
				Instrument = null;
				m_InstrumentConnectionManager.CancelConnect();
				m_InstrumentConnectionManager.Uri = null;

				GroupingGrid.TableModel.RowHeightsChanged -= OnRowHeightsChanged;
				GroupingGrid.TableModel.ColWidthsChanged -= OnColWidthsChanged;
				GroupingGrid.TableDescriptor.VisibleColumns.Changed -= OnVisibleColumnsChanged;
				GroupingGrid.TableDescriptor.GroupedColumns.Changed -= OnGroupedColumnsChanged;
				SequenceViewHost = null;

				// Sequence handlers are removed before the fields and lists below are cleared.
				if (m_Sequence != null)
				{
					RemoveSequenceEventHandlers(m_Sequence);
				}
				CustomFields = null;
				InjectionList = null;
				TransactionContext = null;
			}

			// Designer components are disposed only on an explicit Dispose, and the base class is
			// called in both cases.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
