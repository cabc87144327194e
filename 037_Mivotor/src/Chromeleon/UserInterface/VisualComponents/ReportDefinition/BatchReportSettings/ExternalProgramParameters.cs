/*
 * Holds the external program a batch report runs: program, arguments, wait mode and wait time,
 * plus one setup per batch mode deciding for which injections it runs. The constructor creates the
 * offline and online setups, which are then found by name. Setters mark the object modified and
 * raise PropertyChanged, and setup changes are passed on with the setup's property name.
 * IsModified joins the object's own flag with every setup's flag. Update copies another instance
 * through the setters, Clone is built on Update, and ReadFrom/WriteTo and ReadXml load and save
 * the values without raising events.
 */
using System;
using System.ComponentModel;
using System.Xml;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// The external program a batch report starts after its exports: the program, its arguments (report
    /// formulas in braces interpreted for the injection), how long to wait for it, and in which batch modes
    /// (offline, online) for which injections it runs.
    /// </summary>
    internal class ExternalProgramParameters : IExternalProgramParameters, ICmSerializable
    {
        /// <summary>
        /// These names are the keys of the setup collection; the two setup properties and Update
        /// look setups up by them.
        /// </summary>
        private const string OfflineBatchSetupName = "OfflineBatch";
        private const string OnlineBatchSetupName = "OnlineBatch";

        private readonly IExportSettings m_ExportSettings;
        private readonly SetupCollection<ISetup> m_SetupCollection = new SetupCollection<ISetup>();
        private string m_Program = string.Empty;
        private string m_Arguments = string.Empty;
        private EnumSerializationAdapter<ExternalProgramWaitMode> m_WaitMode =
            new EnumSerializationAdapter<ExternalProgramWaitMode>(ExternalProgramWaitMode.WaitForProgramTermination);
        // the wait time in seconds, never negative (the parameters form shows the type's unit beside it)
        private readonly NumericValue m_WaitTime = new NumericValue(new TypeNumeric(new Range<double>(0, double.MaxValue), 0, 0, Mivotor.Common.PhysicalUnits.GetLocalizedName(Mivotor.Common.PhysicalUnits.Unit.Seconds)));
        /// <summary>
        /// Tracks only this object's own fields; the setups keep their own flags, which the
        /// IsModified getter adds in.
        /// </summary>
        private bool m_IsModified;

        public ExternalProgramParameters(IExportSettings exportSettings)
        {
            m_ExportSettings = exportSettings;
            // Both setups start in ExecutionMode.CurrentSequence and go through AddSetup so their
            // changes are forwarded.
            AddSetup(new Setup(OfflineBatchSetupName, ExecutionMode.CurrentSequence));
            AddSetup(new Setup(OnlineBatchSetupName, ExecutionMode.CurrentSequence));
            // The value is set before the handler below is attached, so the initial 0 neither
            // marks the object modified nor raises WaitTime.
            m_WaitTime.Value = 0;
            m_WaitTime.PropertyChanged += (sender, e) => { IsModified = true; NotifyPropertyChanged("WaitTime"); };
        }

        private void AddSetup(Setup setup)
        {
            // Only the event is passed on; m_IsModified stays unchanged because the getter reads
            // each setup's own flag.
            setup.PropertyChanged += (sender, e) => NotifyPropertyChanged(e.PropertyName);
            m_SetupCollection.Insert(m_SetupCollection.Count, setup);
        }

        public IExportSettings ExportSettings
        {
            get { return m_ExportSettings; }
        }

        public string Program
        {
            get { return m_Program; }
            // Null becomes empty, so Program is never null and the IsNullOrEmpty test in
            // CanExecuteProgram covers both.
            set { SetField(ref m_Program, value ?? string.Empty, "Program"); }
        }

        public string Arguments
        {
            get { return m_Arguments; }
            set { SetField(ref m_Arguments, value ?? string.Empty, "Arguments"); }
        }

        public ExternalProgramWaitMode WaitMode
        {
            get { return m_WaitMode.Value; }
            set
            {
                // Assigning the current mode raises nothing and leaves IsModified as it was.
                if (m_WaitMode.Value != value)
                {
                    m_WaitMode.Value = value;
                    IsModified = true;
                    NotifyPropertyChanged("WaitMode");
                }
            }
        }

        /// <summary>The time to wait for the program, in seconds (with <see cref="ExternalProgramWaitMode.WaitSpecifiedTime"/>).</summary>
        public INumericValue WaitTime
        {
            get { return m_WaitTime; }
        }

        public ISetupCollection<ISetup> SetupCollection
        {
            get { return m_SetupCollection; }
        }

        public ISetup OfflineBatchSetup
        {
            get { return m_SetupCollection[OfflineBatchSetupName]; }
        }

        public ISetup OnlineBatchSetup
        {
            get { return m_SetupCollection[OnlineBatchSetupName]; }
        }

        /// <summary>True when a program is set and the setup of the batch mode is active and holds for the injection.</summary>
        public bool CanExecuteProgram(BatchMode mode, IInjection injection)
        {
            if (string.IsNullOrEmpty(Program))
            {
                return false;
            }
            // Any mode other than OnlineBatch falls to the offline setup.
            ISetup setup = mode == BatchMode.OnlineBatch ? OnlineBatchSetup : OfflineBatchSetup;
            return setup.Evaluate(injection);
        }

        public bool IsModified
        {
            get
            {
                if (m_IsModified)
                {
                    return true;
                }
                foreach (ISetup setup in m_SetupCollection)
                {
                    if (setup.IsModified)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                // The value is pushed into every setup, so false clears all flags and true sets
                // them all.
                m_IsModified = value;
                foreach (ISetup setup in m_SetupCollection)
                {
                    setup.IsModified = value;
                }
            }
        }

        public void Update(IExternalProgramParameters externalProgramParameters)
        {
            // Going through the setters means every value that differs marks this object modified
            // and raises its event; equal values change nothing.
            Program = externalProgramParameters.Program;
            Arguments = externalProgramParameters.Arguments;
            WaitMode = externalProgramParameters.WaitMode;
            // The constructor's handler on the wait time marks the object modified when the
            // NumericValue raises its change event.
            m_WaitTime.Value = externalProgramParameters.WaitTime.Value;
            foreach (ISetup setup in m_SetupCollection)
            {
                // Setups the source lacks by name keep their current state; a matching setup gets
                // the source's active flag and a new SetupCondition built from the source's
                // condition.
                if (externalProgramParameters.SetupCollection.Contains(setup.Name))
                {
                    ISetup source = externalProgramParameters.SetupCollection[setup.Name];
                    setup.IsActive = source.IsActive;
                    setup.Condition = new SetupCondition(source.Condition);
                }
            }
        }

        public string InterpretArguments(IReportObject reportContext)
        {
            // The argument text is passed to CombinedFormulaInterpreter with the given report
            // context, which resolves the formulas it holds.
            return CombinedFormulaInterpreter.InterpretFormula(Arguments, reportContext);
        }

        public string InterpretArguments(IInjection injection, IPeak peak, string channel)
        {
            // The context is built from the report definition of the export settings together with
            // the given injection, peak and channel.
            return InterpretArguments(new ReportDefinitionReportContext(m_ExportSettings.ReportDefinition, injection, peak, channel));
        }

        public object Clone()
        {
            var clone = new ExternalProgramParameters(m_ExportSettings);
            // Update sets the clone's flags while copying, so the next line puts back this
            // instance's state on the clone and on all its setups.
            clone.Update(this);
            clone.IsModified = IsModified;
            return clone;
        }

        /// <summary>Reads a version 6 export's program (attributes ProgramName and ProgramArguments).</summary>
        public void ReadXml(XmlNode node)
        {
            // A missing attribute leaves the current value; fields are set directly, so nothing is
            // marked modified and no event is raised.
            XmlAttribute program = node.Attributes == null ? null : node.Attributes["ProgramName"];
            XmlAttribute arguments = node.Attributes == null ? null : node.Attributes["ProgramArguments"];
            if (program != null)
            {
                m_Program = program.Value;
            }
            if (arguments != null)
            {
                m_Arguments = arguments.Value;
            }
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            source.ReadString("Program", out m_Program, false);
            source.ReadString("Arguments", out m_Arguments, false);
            source.ReadObject("WaitMode", m_WaitMode, out m_WaitMode);
            double waitTime;
            // The wait time changes only when a value was read, so a missing entry keeps the
            // current one.
            if (source.ReadDouble("WaitTime", out waitTime, false))
            {
                m_WaitTime.Value = waitTime;
            }
            source.ReadObject("Setups", m_SetupCollection, false);
            // Null results from the reads become empty strings, keeping the never-null rule of
            // Program and Arguments.
            m_Program = m_Program ?? string.Empty;
            m_Arguments = m_Arguments ?? string.Empty;
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString("Program", m_Program);
            target.WriteString("Arguments", m_Arguments);
            target.WriteObject("WaitMode", m_WaitMode);
            // Without a value no WaitTime entry is written, and ReadFrom then keeps its current
            // wait time.
            if (m_WaitTime.Value.HasValue)
            {
                target.WriteDouble("WaitTime", m_WaitTime.Value.Value);
            }
            target.WriteObject("Setups", m_SetupCollection);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void SetField(ref string field, string value, string propertyName)
        {
            if (field != value)
            {
                field = value;
                IsModified = true;
                NotifyPropertyChanged(propertyName);
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed between the test and
            // the call cannot cause a null call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
