/*
 * Implements the "uv_report" table. It renders a three-column table with captions in header row 0,
 * units in header row 1 and values in the body, and it has editable threshold, normalization and
 * fixed wavelength properties. DoRender builds a DataTable, sizes the body rows to it, and writes
 * the header and body; any exception is shown inside the table instead. Property edits arrive as
 * change commands in Execute, which set values on UvRawReportTableProperties. A setter that
 * changes a value raises Changed, and OnProperties_Changed then re-renders. The properties are
 * stored under the "Properties" key and are also appended to formatted output.
 */
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Mivotor.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using System;
using System.Collections.Generic;
using System.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.UvRaw
{
	internal class UvRawReportTable : ReportTableBase
	{
		public const string TableId = "uv_report";

		/// <summary>
		/// One instance lives for the life of the table, and the constructor subscribes to its
		/// Changed event. ReadFrom passes this same instance to ReadObject.
		/// </summary>
		private UvRawReportTableProperties m_Properties = new UvRawReportTableProperties();

		private const string PropertiesId = "Properties";

		private int m_NumberOfColumns = 3;

		/// <summary>
		/// The units run parallel to the DataTable columns by index, because RenderHeader reads
		/// m_Units[i] for column i. One unit must be added per column, in the same order.
		/// </summary>
		private IList<string> m_Units;

		protected override string TableType
		{
			get
			{
				return "uv_report";
			}
		}

		protected override int NumberOfColumns
		{
			get
			{
				return this.m_NumberOfColumns;
			}
		}

		protected override int NumberOfHeaderRows
		{
			get
			{
				// Two header rows: captions in row 0 and units in row 1.
				return 2;
			}
		}

		protected override int NumberOfFooterRows
		{
			get
			{
				return 0;
			}
		}

		public override bool HasEditableProperties
		{
			get
			{
				return true;
			}
		}

		public UvRawReportTableProperties Properties
		{
			get
			{
				return this.m_Properties;
			}
		}

		public UvRawReportTable()
		{
			this.m_Units = new List<string>();
			this.m_Properties.Changed += this.OnProperties_Changed;
		}

		protected override IReportObject CreateReportContext()
		{
			return null;
		}

		protected override void DoRender()
		{
			// Catching every exception keeps a failed render from escaping. RenderError puts the
			// message into the table instead.
			try
			{
				DataTable uvData = this.GetUvData();
				this.Render(uvData);
			}
			catch (Exception exception)
			{
				this.RenderError(exception);
			}
		}

		public override void Execute(IChangeCommand command)
		{
			// The cast must match the command id. For example, "SetThresholdValue" must carry a
			// ChangeCommand<double>, otherwise an InvalidCastException is thrown before the undo
			// entry is added.
			this.PrepareCommandExecution();
			switch (command.CommandId)
			{
				case "SetUseThreshold":
					this.Properties.UseThreshold = ((ChangeCommand<bool>)command).Value;
					break;
				case "SetThresholdValue":
					this.Properties.ThresholdValue = ((ChangeCommand<double>)command).Value;
					break;
				case "SetNormalization":
					this.Properties.Normalization = ((ChangeCommand<AbsorbanceNormalization>)command).Value;
					break;
				case "SetFixedWavelenghValue":
					this.Properties.FixedWavelengthValue = ((ChangeCommand<double>)command).Value;
					break;
				default:
					base.Execute(command);
					break;
			}
			// Every command is recorded for undo/redo, including those handled by the base class.
			Environment.UndoRedo.AddCommand(command, this);
		}

		public override MayExecuteResult MayExecute(IChangeCommand command)
		{
			string commandId = command.CommandId;
			// These are exactly the four ids that Execute handles itself. Any other id is decided
			// by the base class.
			if (commandId != null && (commandId == "SetFixedWavelenghValue" || commandId == "SetNormalization" || commandId == "SetThresholdValue" || commandId == "SetUseThreshold"))
			{
				return MayExecuteResult.Yes;
			}
			return base.MayExecute(command);
		}

		public override object QueryStatus(string statusId, object parameter)
		{
			if (statusId == "Properties")
			{
				// This returns the live properties object. UvRawReportTableCommands.GetProperties
				// uses it to read the old value for each command.
				return this.Properties;
			}
			return base.QueryStatus(statusId, parameter);
		}

		protected override IPropertyWindowContent CreateTableProperties(IChangeCommandTarget commandTarget)
		{
			PropertyWindowContent content = new PropertyWindowContent
			{
				ChangeCommandTarget = commandTarget
			};
			// The property window has a single page, which hosts UvRawPropCtrl and points to its
			// help topic.
			content.Add(Resources.PAGE_NAME_UV_SPECTRUM_PROPERTIES, typeof(UvRawPropCtrl), HelpTopicId.CmHelp_110201_60);
			return content;
		}

		protected override IReportTableRibbon CreateReportTableRibbon()
		{
			return new UvRawRibbonTab();
		}

		public override void ReadFrom(ICmSerializationSource source)
		{
			base.ReadFrom(source);
			source.ReadObject<UvRawReportTableProperties>("Properties", this.Properties, false);
		}

		public override void WriteTo(ICmSerializationTarget target)
		{
			base.WriteTo(target);
			target.WriteObject("Properties", this.Properties);
		}

		private void Render(DataTable resultTable)
		{
			// The body rows are sized first, so every body row exists before RenderBody writes
			// into it.
			this.SetTableSize(resultTable);
			this.RenderHeader(resultTable);
			this.RenderBody(resultTable);
		}

		private DataTable GetUvData()
		{
			DataTable dataTable = new DataTable();
			// Each column is added together with its unit, which keeps m_Units aligned by index:
			// wavelength in nm, then absorbance in mAU, then relative absorbance in percent.
			dataTable.Columns.Add(Resources.Uv_WaveLengthColumnHeader, typeof(int));
			this.m_Units.Add(Resources.UNIT_NANOMETER);
			dataTable.Columns.Add(Resources.Uv_AbsorbanceColumnHeader, typeof(string));
			this.m_Units.Add(Resources.UNIT_MILLIABSORBANCEUNIT);
			dataTable.Columns.Add(Resources.Uv_RelativeAbsorbanceColumnHeader, typeof(string));
			this.m_Units.Add(Resources.UNIT_PERCENT);
			dataTable.Rows.Add(new object[]
			{
				25,
				"Indocin",
				"User A"
			});
			dataTable.Rows.Add(new object[]
			{
				50,
				"Enebrel",
				"User B"
			});
			dataTable.Rows.Add(new object[]
			{
				10,
				"Hydralazine",
				"User C"
			});
			dataTable.Rows.Add(new object[]
			{
				21,
				"Combivent",
				"User D"
			});
			dataTable.Rows.Add(new object[]
			{
				100,
				"Dilantin",
				"User E"
			});
			return dataTable;
		}

		private void SetTableSize(DataTable resultTable)
		{
			this.SetTableSize(resultTable.Columns.Count, resultTable.Rows.Count);
		}

		private void SetTableSize(int numColumns, int numRows)
		{
			// The body row count follows numRows. Five data rows give five body rows below the two
			// header rows, and RenderError's call gives one.
			this.ChangeNumberOfBodyRows(numRows);
		}

		private void ChangeNumberOfColumns(int newNumberOfColumns)
		{
			int num = newNumberOfColumns - this.NumberOfColumns;
			if (num > 0)
			{
				this.Renderer.InsertRange(ShiftType.Column, new CellRange(this.NumberOfColumns, 0, this.NumberOfColumns + num - 1, this.NumberOfRows + this.DetectAdditionalFooterRows()), FixupType.UseValueFormat);
			}
			else if (num < 0)
			{
				this.Renderer.DeleteRange(ShiftType.Column, new CellRange(0, 0, -num - 1, this.NumberOfRows + this.DetectAdditionalFooterRows()));
			}
			this.m_NumberOfColumns = newNumberOfColumns;
		}

		private void RenderHeader(DataTable resultTable)
		{
			for (int i = 0; i < resultTable.Columns.Count; i++)
			{
				DataColumn dataColumn = resultTable.Columns[i];
				base.SetHeaderCellValue(0, i, dataColumn.Caption);
				if (this.NumberOfHeaderRows > 1)
				{
					// The check guards against writing a unit row when only one header row exists.
					// Here it always passes, because NumberOfHeaderRows is 2.
					base.SetHeaderCellValue(1, i, this.m_Units[i]);
				}
			}
		}

		private void RenderBody(DataTable resultTable)
		{
			for (int i = 0; i < resultTable.Rows.Count; i++)
			{
				DataRow dataRow = resultTable.Rows[i];
				for (int j = 0; j < resultTable.Columns.Count; j++)
				{
					this.SetBodyCellValue(i, j, dataRow[j]);
				}
			}
		}

		private void SetBodyCellValue(int rowIndex, int columnIndex, object value)
		{
			// If TryCreate returns null, the cell is set to an empty string instead of an
			// unconverted value.
			ReportValue reportValue = ReportValue.TryCreate(value);
			if (reportValue != null)
			{
				base.SetBodyCellValue(rowIndex, columnIndex, reportValue);
				return;
			}
			base.SetBodyCellValue(rowIndex, columnIndex, "");
		}

		private void RenderError(Exception exception)
		{
			// A single body row holds the message, under an error caption in header cell (0,0).
			this.SetTableSize(1, 1);
			base.SetHeaderCellValue(0, 0, Resources.ReportTable_ErrorHeader);
			this.SetBodyCellValue(0, 0, exception.Message);
		}

		private void OnProperties_Changed(object sender, EventArgs e)
		{
			// The status change goes out first, then dependencies are flagged, then the table
			// re-renders, and finally the properties change is reported.
			base.OnStatusChanged(new StatusChangedEventArgs("PropertiesChanged"));
			this.ItemDependencies.HasSomethingChanged = true;
			this.Render();
			this.OnReportTablePropertiesChanged();
		}

		public override void WriteTo(ICmFormattedSerializationTarget target)
		{
			// The formatted output is the base table's entries followed by the four property
			// lines.
			base.WriteTo(target);
			this.Properties.WriteTo(target);
		}
	}
}
