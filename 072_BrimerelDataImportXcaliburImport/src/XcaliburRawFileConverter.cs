using System;
using System.IO;
using System.Transactions;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;
using BrimerelFisher.Foundation.IO;
using Brimerel.ImportFramework.ImportedResultsFramework;
using Brimerel.DataImport.Utilities;
using SampleType = BrimerelFisher.Foundation.IO.SampleType;
using InjectionExecutionStatus = Mivotor.Chromeleon.Data.InjectionStatus;

namespace Brimerel.DataImport.XcaliburImportPlugin
{
    /// <summary>
    /// Responsible for converting information from a Xcalibur Raw File into information that Chromeleon can use.
    /// </summary>
    internal class XcaliburRawFileConverter
    {
        // The Chromeleon Parent Sequence
        private readonly ISequence m_Parent;

        // The Xcalibur RawFile
        private readonly RawFile m_RawFile;

        // The Chromeleon Injection
        private IInjection m_Injection;

        /// <summary>
        /// The XcaliburRawFileConverter is responsible for converting information from a Xcalibur Raw File into
        /// information that Chromeleon can use. It is passed the Xcalibur RawFile and will create a Chromeleon Injection
        /// for you. It accepts an optional parameter for the Parent Sequence.
        /// </summary>
        /// <param name="rawFile">The Xcalibur Raw File handler</param>
        /// <param name="parent">The Chromeleon Parent Sequence</param>
        public XcaliburRawFileConverter(RawFile rawFile, ISequence parent)
        {
            m_RawFile = rawFile;
            m_Injection = null;
            m_Parent = parent;
        }

        /// <summary>
        /// Gets the Chromeleon Injection.
        /// </summary>
        public IInjection Injection
        {
            get
            {
                if (m_Injection == null)
                {
                    CreateInjection();
                }

                return m_Injection;
            }
        }

        /// <summary>
        /// Creates the Chromeleon Injection.
        /// </summary>
        private void CreateInjection()
        {
            // The sample name falls back to the file name without its extension when the file has
            // no sequence row or the row's name is blank; for example "run01.raw" gives "run01".
            var sequenceRow = m_RawFile.SeqRow;
            var rawFileFileName = m_RawFile.FileName;
            string sampleName = Path.GetFileNameWithoutExtension(rawFileFileName);
            if (sequenceRow != null)
            {
                var possibleSampleName = sequenceRow.SampleName;
                if (!string.IsNullOrWhiteSpace(possibleSampleName))
                {
                    sampleName = sequenceRow.SampleName;
                }
            }
            // The name is sanitised per item type, so the injection and the MS raw item may end up
            // with different names made from the same sample name.
            var itemName = DataItemArgumentTester.SanitiseItemName(sampleName, ItemTypeId.Injection, string.Empty);
            m_Injection = new Injection(itemName);
            if (sequenceRow != null)
            {
                // Vial, sample type and comment are only copied when the file has a sequence row;
                // otherwise they keep their defaults, and the sequence converter can fill them
                // from the sequence file.
                m_Injection.Position.Value = sequenceRow.Vial;
                m_Injection.Type.Value = (double)GetSampleType(sequenceRow.Sample);
                m_Injection.Comment.Value = sequenceRow.Comment;
            }

            // Imported data is already acquired, so the injection is marked as finished rather
            // than pending.
            m_Injection.Status.Value = (double)InjectionExecutionStatus.Finished;

            m_Injection.InjectTime.Value = new DateTimeOffset(m_RawFile.CreationDate);

            // The parent is set only when given; the single-file importer always passes the new
            // sequence.
            if (m_Parent != null)
            {
                m_Injection.Parent = m_Parent;
            }

            // if this is an MS Raw file, transfer to a MSRawItem
            if( 0< m_RawFile.GetInstrumentCountOfType(InstrumentType.Mass))
            {
                var convertedName = DataItemArgumentTester.SanitiseItemName(sampleName, ItemTypeId.MSRawItem, string.Empty);
                var metadata = new MSRawImportMetadata
                {
                    Name = convertedName
                };
                var sourceData = new FileInfo(rawFileFileName);
                // The raw file is read a second time through its own stream so the MS data can be
                // copied in its own nested transaction scope.
                using (var fileStream = sourceData.OpenRead())
                {
                    using (var scope = new TransactionScope())
                    {
                        new MSRawItem(fileStream, metadata, m_Injection);
                        scope.Complete();
                    }
                }
            }

            // create non-MS RawItems

           NonMSChannelCreator.CreateNonMSChannels(m_RawFile, m_Injection);

            // Committing the import interface writes the channels created above; any failure is
            // reported as an error event instead of being thrown, so the injection is still
            // returned and added.
            using (var imp = m_Injection.CreateImportInterface())
            {
                // The commit may throw; the exception is reported so that the import still succeeds.
                try
                {
                    imp.Commit(); // Sets the Injection.Status to Completed
                }
                catch (Exception ex)
                {
                    ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(ex));
                }
            }
        }

        /// <summary>
        /// Maps sample types: every standard variant becomes Standard, QC becomes Validate, and
        /// Program and any unlisted value fall to Unknown.
        /// </summary>
        internal static Mivotor.Chromeleon.Data.SampleType GetSampleType(BrimerelFisher.Foundation.IO.SampleType sampleType)
        {
            switch(sampleType)
            {
                case SampleType.StdClear:
                case SampleType.StdUpdate:
                case SampleType.StdBracket:
                case SampleType.StdBracketStart:
                case SampleType.StdBracketEnd:
                    return Mivotor.Chromeleon.Data.SampleType.Standard;
                case SampleType.Blank:
                    return Mivotor.Chromeleon.Data.SampleType.Blank;
                case SampleType.QC:
                    return Mivotor.Chromeleon.Data.SampleType.Validation;
                case SampleType.Unknown:
                case SampleType.Program:
                default:
                    return Mivotor.Chromeleon.Data.SampleType.Unknown;
            }
        }
    }
}
