// Written from its caller in 044 (ReportSetupControl): the report setup of an instrument's queue - whether its
// sequences are printed and exported, when, with which settings (kept as the XML of the settings forms' editing
// objects) - and the print and export settings forms, opened on the queue's working sequence through 058's
// batch report collections and kept until they are closed or reset.
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views;
using Mivotor.Common.Serialization;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.InstrumentViews
{
    internal class ReportSettings : INotifyPropertyChanged
    {
        /// <summary>The name the print settings are written under in <see cref="XmlPrintSettings"/>.</summary>
        public const string PrintSettingsName = "PrintSettings";

        /// <summary>The name the export settings are written under in <see cref="XmlExportSettings"/>.</summary>
        public const string ExportSettingsName = "ExportSettings";

        private bool m_PrintReport;
        private bool m_ExportReport;
        private ReportingOption m_ReportingOption;
        private string m_XmlPrintSettings = string.Empty;
        private string m_XmlExportSettings = string.Empty;
        private string m_PrintLabel;
        private string m_ExportLabel;
        private BatchReportPrintSequenceCollection m_PrintSequences;
        private BatchReportExportSequenceCollection m_ExportSequences;

        public ReportSettings(IInstrument instrument)
        {
            if (instrument == null)
                throw new ArgumentNullException("instrument");
            Instrument = instrument;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IInstrument Instrument { get; private set; }

        public bool PrintReport
        {
            get { return m_PrintReport; }
            set { Set(ref m_PrintReport, value); }
        }

        public bool ExportReport
        {
            get { return m_ExportReport; }
            set { Set(ref m_ExportReport, value); }
        }

        /// <summary>When the reports are made (after each injection, sequence or the queue).</summary>
        public ReportingOption ReportingOption
        {
            get { return m_ReportingOption; }
            set { Set(ref m_ReportingOption, value); }
        }

        /// <summary>The print settings the user set up; empty for the default template.</summary>
        public string XmlPrintSettings
        {
            get { return m_XmlPrintSettings; }
            set { Set(ref m_XmlPrintSettings, value ?? string.Empty); }
        }

        /// <summary>The export settings the user set up; empty for the default template.</summary>
        public string XmlExportSettings
        {
            get { return m_XmlExportSettings; }
            set { Set(ref m_XmlExportSettings, value ?? string.Empty); }
        }

        /// <summary>What the setup shows for the print settings.</summary>
        public string PrintLabel
        {
            get { return m_PrintLabel; }
            set { Set(ref m_PrintLabel, value); }
        }

        public string ExportLabel
        {
            get { return m_ExportLabel; }
            set { Set(ref m_ExportLabel, value); }
        }

        /// <summary>The print settings form, null until it is prepared.</summary>
        public PrintSettingsFormExtended PrintSettingsForm { get; private set; }

        public ExportSettingsFormExtended ExportSettingsForm { get; private set; }

        /// <summary>
        /// The sequence the reports are set up on: that of the first queued sequence not yet finished (else of the
        /// first queued one); null when the queue is empty or the sequence cannot be read.
        /// </summary>
        public ISequence GetWorkingSequence()
        {
            var items = Instrument.QueueItems.ToList();
            ISequenceQueueUiItem item = items.FirstOrDefault(queueItem => queueItem.RunState != SequenceQueueItemState.Finished)
                ?? items.FirstOrDefault();
            ISequence sequence;
            return item != null && item.SequenceUri != null && ItemCache.TryGetItem(item.SequenceUri, out sequence) ? sequence : null;
        }

        /// <summary>Opens the print settings form on the sequence, with the print settings set up so far; nothing without a sequence.</summary>
        public void PreparePrintSettingsForm(ISequence sequence)
        {
            ClosePrintSettingsForm();
            if (sequence == null)
                return;
            m_PrintSequences = new BatchReportPrintSequenceCollection(new[] { sequence });
            PrintSettingsForm = new PrintSettingsFormExtended(m_PrintSequences);
            if (!string.IsNullOrEmpty(XmlPrintSettings))
                PrintSettingsForm.SetPrintSettings(Read(XmlPrintSettings, PrintSettingsName, PrintSettingsForm.EditingObject));
        }

        public void ClosePrintSettingsForm()
        {
            if (PrintSettingsForm != null)
            {
                PrintSettingsForm.Dispose();
                PrintSettingsForm = null;
            }
            if (m_PrintSequences != null)
            {
                m_PrintSequences.Dispose();
                m_PrintSequences = null;
            }
        }

        /// <summary>Opens the export settings form on the sequence, with the export settings set up so far; nothing without a sequence.</summary>
        public void PrepareExportSettingsForm(ISequence sequence)
        {
            CloseExportSettingsForm();
            if (sequence == null)
                return;
            m_ExportSequences = new BatchReportExportSequenceCollection(new[] { sequence });
            ExportSettingsForm = new ExportSettingsFormExtended(m_ExportSequences);
            if (!string.IsNullOrEmpty(XmlExportSettings))
                ExportSettingsForm.SetExportSettings(Read(XmlExportSettings, ExportSettingsName, ExportSettingsForm.EditingExportSettings));
        }

        public void CloseExportSettingsForm()
        {
            if (ExportSettingsForm != null)
            {
                ExportSettingsForm.Dispose();
                ExportSettingsForm = null;
            }
            if (m_ExportSequences != null)
            {
                m_ExportSequences.Dispose();
                m_ExportSequences = null;
            }
        }

        /// <summary>Reads the settings written as XML (see ReportSetupControl) into the editing object.</summary>
        private static T Read<T>(string xml, string name, T editingObject)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return new CmDataReader(document).Source.ReadObject(name, editingObject, true);
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
                return;
            field = value;
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
