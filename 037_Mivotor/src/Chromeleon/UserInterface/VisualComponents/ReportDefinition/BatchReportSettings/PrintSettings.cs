/*
 * Holds a report definition's batch print settings: one sheet setup per sheet of the definition, a
 * print mode and a flag for creating an electronic report. The original object reads and writes
 * printer settings directly through the definition's renderer print engine. A copy made by Clone
 * keeps its own PrinterSettings and driver printer name, so edits can be discarded or copied back
 * with Update. IsModified combines this object's flag with every sheet setup's flag. Property
 * changes from the sheet setups are raised again as this object's PropertyChanged events.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Diagnostics = System.Diagnostics;
using Mivotor.Chromeleon.Data;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
	/// <summary>
	/// GetKnownTypes is named in the contract attribute and supplies the setup collection type
	/// needed to read the PrintSheetSetups member.
	/// </summary>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	internal class PrintSettings : IPrintSettings, ICM6Deserializable, ICloneable, INotifyPropertyChanged, ICmSerializable, ICmFormattedSerializable
	{
		#region Fields

		private readonly IReportDefinition m_ReportDefinition;
		private readonly SetupCollection<ISheetSetup> m_SheetSetupCollection;
		/// <summary>
		/// This is only this object's own flag; the IsModified getter also checks each sheet
		/// setup's flag.
		/// </summary>
		private bool m_IsModified;
		/// <summary>
		/// Set by WritePrinterSettings and reset only when IsModified is set to false; Update reads
		/// it on the clone to decide whether to copy printer settings back.
		/// </summary>
		private bool m_ArePrinterSettingsModified;
		/// <summary>
		/// True only for objects built by Clone. It decides whether printer properties use the
		/// local copy or the print engine.
		/// </summary>
		private readonly bool m_IsClone;
		/// <summary>
		/// First read from the print engine in the constructor, later replaced by
		/// WritePrinterSettings.
		/// </summary>
		private PrinterSettings m_PrinterSettingsOfClone;
		// A clone's printer that a driver installed in the process (Mono's PrinterSettings refuses a name its printing
		// system does not know); null for other printers.
		private string m_DriverPrinterOfClone;
		private bool m_CreateElectronicReport;
		/// <summary>
		/// Wrapped in an adapter so it can be written as an object, which WriteTo does only under
		/// CloneCondition.
		/// </summary>
		private readonly EnumSerializationAdapter<ExecutionMode> m_PrintMode = new EnumSerializationAdapter<ExecutionMode>(ExecutionMode.CurrentSequence);
		/// <summary>
		/// The last overwrite option given to WritePrinterSettings. The one-argument overload
		/// reuses it, and Clone copies it.
		/// </summary>
		private OverwritePageSettings m_OverWritePageSettings;

		private static List<Type> s_KnownTypeList;

		#endregion

		#region Constructors

		public PrintSettings(IReportDefinition reportDefinition) : this(reportDefinition, false)
		{ }

		/// <summary>
		/// Sheet setups are created while PrintMode still holds its CurrentSequence default; Clone
		/// later overwrites the mode through deserialization.
		/// </summary>
		private PrintSettings(IReportDefinition reportDefinition, bool isClone) {
			m_ReportDefinition = reportDefinition;
			m_SheetSetupCollection = new SetupCollection<ISheetSetup>();
			foreach(ISheetDescription sheetDescription in m_ReportDefinition.SheetCollection)
				AddPrintSheetSetup(sheetDescription);
			m_IsClone = isClone;
			if(isClone)
				m_PrinterSettingsOfClone = reportDefinition.Renderer.PrintEngine.ReadPrinterSettings();
		}

		#endregion

		#region Methods

		internal void AddPrintSheetSetup(ISheetDescription sheetDescription)
		{
			// Inserting at Count appends, so setups follow the order of the definition's sheets.
			InsertPrintSheetSetup(m_SheetSetupCollection.Count, sheetDescription);
		}

		internal void InsertPrintSheetSetup(Int32 index, ISheetDescription sheetDescription)
		{
			var sheetSetup = new SheetSetup(sheetDescription, PrintMode);
			// This subscription lets sheet changes reach this object's listeners;
			// RemovePrintSheetSetup unsubscribes before removing.
			sheetSetup.PropertyChanged += PrintSheetSetupPropertyChanged;
			m_SheetSetupCollection.Insert(index, sheetSetup);
		}

		internal void RemovePrintSheetSetup(ISheetDescription sheetDescription)
		{
			// Matches by name and removes only the first match; the break ends the loop right
			// after the collection is changed. If no sheet matches, nothing happens.
			foreach(SheetSetup sheetSetup in m_SheetSetupCollection)
			{
				if (sheetSetup.Name.Equals(sheetDescription.Name))
				{
                    sheetSetup.PropertyChanged -= PrintSheetSetupPropertyChanged;
					m_SheetSetupCollection.Remove(sheetSetup);
					break;
				}
			}
		}

		#endregion

		#region IPrintSettings Members

		public String PrinterName
		{
			get
			{
				if (m_IsClone)
				{
					// The driver printer name takes precedence over the cloned PrinterSettings. A
					// clone without settings reports null.
					if (m_DriverPrinterOfClone != null)
						return m_DriverPrinterOfClone;
					if (m_PrinterSettingsOfClone == null)
						return null;
					return m_PrinterSettingsOfClone.PrinterName;
				}
				return m_ReportDefinition.Renderer.PrintEngine.PrinterName;
			}
			set
			{
				if (m_IsClone)
				{
					// If a driver print controller exists for the name, it is kept only as a
					// string and the cloned PrinterSettings stays unchanged. Any other name clears
					// the driver name and is written to the cloned settings.
					m_DriverPrinterOfClone = PrintEngineUtilities.GetDriverPrintController(value) != null ? value : null;
					if (m_DriverPrinterOfClone == null)
						m_PrinterSettingsOfClone.PrinterName = value;
				}
				else
				{
					m_ReportDefinition.Renderer.PrintEngine.PrinterName = value;
				}
			}
		}

		public PrinterResolution PrinterResolution
		{
			get 
			{
				if (m_IsClone)
				{
					if (m_PrinterSettingsOfClone == null)
						return null;
					return m_PrinterSettingsOfClone.DefaultPageSettings.PrinterResolution;
				}
				return m_ReportDefinition.Renderer.PrintEngine.PrinterResolution;
			}
		}

		public PrinterSettings ReadPrinterSettings()
		{
			// Returns the clone's own instance, so a caller's changes act on the clone directly.
			if (m_IsClone) 
				return m_PrinterSettingsOfClone;

			return m_ReportDefinition.Renderer.PrintEngine.ReadPrinterSettings();
		}

		public Boolean WritePrinterSettings(PrinterSettings printerSettings)
		{
			return WritePrinterSettings(printerSettings, m_OverWritePageSettings);
		}

		/// <summary>
		/// The overwrite option and the printer-modified flag are recorded before either branch. A
		/// clone stores the settings and returns true. The original returns the engine's result and
		/// marks itself modified only when the engine accepts the settings.
		/// </summary>
		public Boolean WritePrinterSettings(PrinterSettings printerSettings, OverwritePageSettings overwritePageSettings)
		{
			m_OverWritePageSettings = overwritePageSettings;
			m_ArePrinterSettingsModified = true;
			if (m_IsClone)
			{
				m_PrinterSettingsOfClone = printerSettings;
				IsModified = true;
				return true;
			}
			if (m_ReportDefinition.Renderer.PrintEngine.WritePrinterSettings(printerSettings, overwritePageSettings))
			{
				IsModified = true;
				return true;
			}
			return false;
		}

		public ISetupCollection<ISheetSetup> SheetSetupCollection
		{
			get { return m_SheetSetupCollection; }
		}

		/// <summary>
		/// Keeps the collection's order. A repeat-injections sheet already reported for this
		/// injection is skipped; any other sheet is kept when its setup's Evaluate passes.
		/// </summary>
		public IEnumerable<ISheetDescription> GetSheetsToPrint(Data.IInjection injection)
		{
            IList<ISheetDescription> sheetDescriptions = new List<ISheetDescription>();
			foreach (ISheetSetup sheetSetup in SheetSetupCollection) {
				IAutoRepeatAreaDescription autoRepeatAreaDescription = sheetSetup.SheetDescription.AutoRepeatAreaDescription;
				if (autoRepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatInjections && autoRepeatAreaDescription.IsAlreadyReported(injection))
					continue;
				if (sheetSetup.Evaluate(injection))
				    sheetDescriptions.Add(sheetSetup.SheetDescription);
			}
            return sheetDescriptions;
		}

		/// <summary>
		/// Copies a clone's edits back onto this object. The argument is cast to PrintSettings so
		/// its private flags can be read, and printer settings are written only if the clone
		/// changed them. A sheet here that is missing by name in printSettings raises
		/// ArgumentException; assignments made earlier in this method stay in place.
		/// </summary>
		public void Update(IPrintSettings printSettings)
		{
			var printSettingsClone = printSettings as PrintSettings;
			if(printSettingsClone.m_ArePrinterSettingsModified)
			{
				WritePrinterSettings(printSettings.ReadPrinterSettings(), printSettingsClone.m_OverWritePageSettings);
			}
			// Setting the mode first pushes it to every sheet setup, so the IsActive copy below
			// goes to the per-injection or the saved flag, as the new mode requires.
			PrintMode = printSettings.PrintMode;
			CreateElectronicReport = printSettings.CreateElectronicReport;
			foreach(ISheetSetup sheetSetupClone in SheetSetupCollection) 
			{
				if (!printSettings.SheetSetupCollection.Contains(sheetSetupClone.Name))
					throw new ArgumentException("SheetCollection of printSettings does not match this sheet collection");
				ISheetSetup storedSheetSetup = printSettings.SheetSetupCollection[sheetSetupClone.Name];
				// Each condition is wrapped in a new SetupCondition, so this object and the clone
				// do not share a condition instance.
				sheetSetupClone.Condition = new SetupCondition(storedSheetSetup.Condition);
				sheetSetupClone.IsActive = storedSheetSetup.IsActive;
			}
		}

		public Boolean IsModified
		{
			get
			{
				// True if this object's own flag or any sheet setup's flag is set.
				if (m_IsModified)
				{
					return true;
				}
				foreach(ISheetSetup sheetSetup in SheetSetupCollection) 
				{
					if (sheetSetup.IsModified)
					{
						return true;
					}
				}
				return false;
			}
			set 
			{
				// The value is pushed to every sheet setup. Only clearing also resets the
				// printer-modified flag.
				m_IsModified = value;
				foreach(ISheetSetup sheetSetup in SheetSetupCollection) 
				{
					sheetSetup.IsModified = value;
				}
				if (value == false)
				{
					m_ArePrinterSettingsModified = false;
				}
			}
		}

		public ExecutionMode PrintMode
		{
			get
			{
				return m_PrintMode.Value;
			}
			set 
			{
				// Neither marks anything modified nor raises PropertyChanged; it only stores the
				// mode and pushes it to each setup.
				m_PrintMode.Value = value;
				foreach(Setup setup in SheetSetupCollection)
				{
					setup.Mode = value;
				}
			}
		}
        public bool CreateElectronicReport
        {
            get { return m_CreateElectronicReport; }
            set
            {
                // Only a real change marks the object modified and notifies listeners.
                if (value != m_CreateElectronicReport )
                {
                    m_CreateElectronicReport = value;
					IsModified = true;
                    NotifyPropertyChanged("CreateElectronicReport");
                }
            }
        }

		#endregion

		#region Nested Types

		private static IEnumerable<Type> GetKnownTypes() {
			// The list is built on first use and reused afterwards.
			if(s_KnownTypeList == null) {
				s_KnownTypeList = new List<Type>();
				s_KnownTypeList.Add(typeof(SetupCollection<ISheetSetup>));
			}
			return s_KnownTypeList;
		}

		#endregion

		#region ICm6Deserializable Members

		public void ReadXml(System.Xml.XmlNode node)
		{
			lock (this)
			{
				// Sheet setups are not created here. Each Setup node updates the existing setup
				// named by its SheetName attribute.
				System.Xml.XmlNodeList sheetSetupNodes = node.SelectNodes("PrintSheetSetups/Setup");
				foreach (System.Xml.XmlNode sheetSetupNode in sheetSetupNodes)
				{
					String sheetName = sheetSetupNode.Attributes["SheetName"].Value;
					ISheetSetup printSheetSetup = SheetSetupCollection[sheetName];
					printSheetSetup.ReadXml(sheetSetupNode);
				}
			}
		}

		#endregion

		#region ICmSerializable Members

		public void ReadFrom(ICmSerializationSource source)
		{
			source.ReadObject("PrintSheetSetups", m_SheetSetupCollection, true);
			// The mode is read only when CloneCondition is defined, as it is during Clone. Normal
			// loads keep the default mode. The value goes through the PrintMode setter, so the
			// setups receive it as well.
			if(source.Conditions.GetDefinedValue("CloneCondition") != null)
				PrintMode = source.ReadKnownObject<EnumSerializationAdapter<ExecutionMode>>(
					"PrintMode", true).Value;
			source.ReadBoolean("CreateElectronicReport", out m_CreateElectronicReport, false);
		}

		public void WriteTo(ICmSerializationTarget target) {
			target.WriteObject("PrintSheetSetups", SheetSetupCollection);
			// Mirrors ReadFrom: the mode is written only for clone round-trips.
			if (target.Conditions.GetDefinedValue("CloneCondition") != null)
				target.WriteObject("PrintMode", m_PrintMode);
			target.WriteBoolean("CreateElectronicReport", m_CreateElectronicReport);
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Calling Clone on a clone returns the same object. Otherwise the object is written and
		/// read back with CloneCondition defined on both sides, so the mode and the setups'
		/// clone-only fields are carried across. Printer name and overwrite option are not
		/// serialized and are copied by hand. The clone's PrinterSettings come from the engine in
		/// its constructor.
		/// </summary>
		public Object Clone() {
			if(m_IsClone)
				return this;
			var writer = new CmDataWriter();
		    writer.Conditions.AddDefine("CloneCondition", "CloneCondition");
			writer.Target.WriteObject("PrintSettings", this);
			var reader = new CmDataReader(writer.XmlDocument, new[] { typeof(PrintSettings) });
		    reader.Conditions.AddDefine("CloneCondition", "CloneCondition");
			var printSettings = new PrintSettings(m_ReportDefinition, true);
			reader.Source.ReadObject("PrintSettings", printSettings, true);
			// This goes through the clone's setter, so a driver printer is kept as a name only.
			printSettings.PrinterName = PrinterName;
			printSettings.m_OverWritePageSettings = m_OverWritePageSettings;
			return printSettings;
		} // Clone

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged(String info) {
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		private void PrintSheetSetupPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Passes on the setup's property name, with this object as the sender.
			NotifyPropertyChanged(e.PropertyName);
		}

		#endregion

		#region ICmFormattedSerializable Members

		/// <summary>
		/// Writes a readable summary. Printer settings come from the engine, not from a clone's
		/// copy, and are skipped when the SystemTest condition equals "SystemTest". Only active
		/// sheet setups are written, keyed by sheet Id, followed by the electronic-report choice as
		/// yes or no.
		/// </summary>
		public void WriteTo(ICmFormattedSerializationTarget target) {
			if (!"SystemTest".Equals(target.Conditions.GetDefinedValue("SystemTest")))
				target.WriteObject(Resources.PrintSettings_PrinterSettings_DisplayName, m_ReportDefinition.Renderer.PrintEngine as ICmFormattedSerializable);
			ICmFormattedSerializationTarget subTarget = target.AddSubObject(
				Resources.PrintSettings_PrintSheetSetups_DisplayName,
				typeof(ISetupCollection<ISheetSetup>).Name);
			foreach (ISheetSetup sheetSetup in SheetSetupCollection)
			{
				if (sheetSetup.IsActive)
					subTarget.WriteObject(
						sheetSetup.Name,
						sheetSetup as ICmFormattedSerializable,
						sheetSetup.SheetDescription.Id);
			}
			target.WriteYesNo(Resources.PrintSettings_CreateElectronicReport, CreateElectronicReport);
		}

		#endregion
	}
}
