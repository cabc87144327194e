using System;
using System.Globalization;
using System.Net;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    /// Parser for the weired Cm6 file identifier format.
    /// </summary>
    /// <remarks>
    /// Moniker is in the form of DSN::\datasourcename\Foldername\SubFoldername\Filename.dsn.
    /// </remarks>
    public class Chromeleon6Moniker
    {
        public const string TypePrefix_Datasource = "DSN";
        public const string TypePrefix_Folder = "DIR";
        public const string TypePrefix_Sequence = "SEQ";
        public const string TypePrefix_Program = "PGM";
        public const string TypePrefix_QuantificationMethod = "QNT";
        public const string TypePrefix_ReportDefinition = "RDF";
        public const string TypePrefix_LibrarySpectrum = "LSP";
        public const string TypePrefix_SpectraLibrary = "LIB";
        public const string TypePrefix_RawData = "RAW";
        public const string TypePrefix_3DField = "D3D";
        public const string TypePrefix_Sample = "SMP";
        public const string TypePrefix_Chromatogram = "CHM";
        public const string TypePrefix_AuditTrail = "SLG";
        public const string TypePrefix_ControlPanel = "PAN";
        public const string TypePrefix_Workspace = "WSP";
        public const string TypePrefix_History = "HST";
        public const string TypePrefix_HistoryDetail = "HDF";
        public const string TypePrefix_Query = "QRF";
        public const string TypePrefix_DatasourceInformation = "DSI";
        public const string TypePrefix_SignedResults = "SOR";
        public const string TypePrefix_XcaliburInstrumentMethod = "MET";
        public const string TypePrefix_XcaliburRawData = "XRW";
        public const string TypePrefix_Raytest = "RTG";
        public const string TypePrefix_MultiTimebaseControl = "MTC";
        public const string TypePrefix_3DAmperometry = "A3D";
        public const string TypePrefix_None = "NIL";

        #region Internal State

        string m_Moniker;
        string m_TypePrefix;
        string m_Path;
        string m_DataSource;
        string m_Name;

        string m_RawDataId;
        #endregion
        #region Constructors

        /// <summary>
        /// Creates an unused moniker instance.
        /// </summary>
        public Chromeleon6Moniker()
        {
            m_TypePrefix = TypePrefix_None;
            // The default instance keeps a non-empty moniker string, so IsEmpty is false for it
            // even though nothing was parsed.
            m_Moniker = "NIL::\\";
        }

        /// <summary>
        /// Constructor for moniker instance.
        /// </summary>
        /// <param name="moniker">String representation of the Cm6 moniker.</param>
        public Chromeleon6Moniker(string moniker) : this(moniker, false)
        {
        }

        /// <summary>
        /// Constructor for moniker instance.
        /// </summary>
        /// <param name="moniker">String representation of the Cm6 moniker.</param>
        /// <param name="noExceptionForInvalidMoniker">Ignore Cm6 moniker syntax errors and simply do not parse any further.
        /// No exception is thrown. By default setting to false to indicate valid strings must be passed.</param>
        public Chromeleon6Moniker(string moniker, bool noExceptionForInvalidMoniker)
        {
            m_Moniker = moniker;
            if (String.IsNullOrEmpty(moniker))
            {
                // We accept a null value, which is just our flag for an invalid instance. This helps
                // us to initialize some data structures directly after exit from a constructor.
                m_Moniker = null;
                return;
            }
            // The trimmed form is what gets stored and parsed, and Moniker returns it.
            m_Moniker = moniker.Trim();  // The moniker should not be sensitive on white space being at the outside.

            int dataSourceSeparator = m_Moniker.IndexOf("::\\");
            // A result below 1 also rejects an empty prefix, as in "::\x". In lenient mode the
            // type prefix, data source and name stay null, but IsEmpty is false.
            if (dataSourceSeparator < 1)
            {
                // The moniker is invalid if it does not contain a type prefix followed by '::\'.
                if (noExceptionForInvalidMoniker)
                {
                    return;
                }
                else
                {
                    throw new FormatException(string.Format(CultureInfo.CurrentCulture,
                                                            Resources.ErrorInvalidCm6Moniker,
                                                            m_Moniker));
                }
            }

            // What is the identifier: DIR, DSN, SEQ, ...?
            m_TypePrefix = m_Moniker.Substring(0, dataSourceSeparator);

            // Splitting keeps empty segments, so a trailing '\' makes Name empty, and "DSN::\ds"
            // gives Datasource "ds" and Name "ds".
            string[] fileHirachy = m_Moniker.Substring(dataSourceSeparator + 3).Split(new char[] { '\\' });
            m_DataSource = fileHirachy[0];
            m_Name = fileHirachy[fileHirachy.Length - 1];

            if (IsChromatogram)
            {
                // The component before the name holds the raw data identifier.
                if (fileHirachy.Length > 3)
                {
                    // Example: "CHM::\ds\f\sub\:R1\chrom" gives RawDataId "R1", Path "f/sub" and
                    // Name "chrom". The leading ':' is stripped from the raw data id.
                    m_RawDataId = fileHirachy[fileHirachy.Length - 2].TrimStart(new[] { ':' });
                    // With exactly four segments, the path is the single folder segment.
                    if (fileHirachy.Length > 3)
                    {
                        m_Path = fileHirachy[1];
                        for (int i = 2; i < fileHirachy.Length - 2; i++)
                        {
                            // Instead of the Cm6 file system path separator '\', use the url path separator '/'.
                            m_Path += "/" + fileHirachy[i];
                        }
                    }
                }
            }
            else if (fileHirachy.Length > 2)
            {
                // Example: "SEQ::\ds\f\sub\seq1" gives Path "f/sub". With only two segments the
                // path stays null.
                m_Path = fileHirachy[1];
                for (int i = 2; i < fileHirachy.Length - 1; i++)
                {
                    m_Path += "/" + fileHirachy[i];
                }
            }
        }
       #endregion

        #region Attributes

        /// <summary>
        /// Determines if the moniker is initialized with data. It is possible that default constructor has been used.
        /// </summary>
        public bool IsEmpty
        {
            get { return String.IsNullOrEmpty(m_Moniker); }
        }

        /// <summary>
        /// Determines if the type description is equivalent to a Sample Injection.
        /// </summary>
        public bool IsInjection
        {
            get { return HasTypePrefix(TypePrefix_Sample); }
        }

        /// <summary>
        /// Determines if the type description is equivalent to a Sequence.
        /// </summary>
        public bool IsSequence
        {
            get { return HasTypePrefix(TypePrefix_Sequence); }
        }

        /// <summary>
        /// Determines if the type description is equivalent to a Chromatogram.
        /// </summary>
        public bool IsChromatogram
        {
            get { return HasTypePrefix(TypePrefix_Chromatogram); }
        }

        /// <summary>
        /// Determines if the type description is equivalent to a Datasource.
        /// </summary>
        public bool IsDatasource
        {
            get { return HasTypePrefix(TypePrefix_Datasource); }
        }

        /// <summary>
        /// Determines if the type description is equivalent to a Folder.
        /// </summary>
        public bool IsFolder
        {
            get { return HasTypePrefix(TypePrefix_Folder); }
        }

        /// <summary>
        /// Determines if the type description is equivalent to a Control Panel.
        /// </summary>
        public bool IsControlPanel
        {
            get { return HasTypePrefix(TypePrefix_ControlPanel); }
        }

        public bool IsMultiTimebaseControl
        {
            get { return HasTypePrefix(TypePrefix_MultiTimebaseControl); }
        }

        /// <summary>
        /// Determines if this moniker is an instrument method.
        /// </summary>
        public bool IsInstrumentMethod
        {
            get { return HasTypePrefix(TypePrefix_Program); }
        }

        /// <summary>
        /// Determines if this moniker is a processing method.
        /// </summary>
        public bool IsProcessingMethod
        {
            get { return HasTypePrefix(TypePrefix_QuantificationMethod); }
        }

        /// <summary>
        /// Determines if this moniker is a report template.
        /// </summary>
        public bool IsReportTemplate
        {
            get { return HasTypePrefix(TypePrefix_ReportDefinition); }
        }

        /// <summary>
        /// Determines if this moniker is a spectra library.
        /// </summary>
        public bool IsSpectraLibrary
        {
            get { return HasTypePrefix(TypePrefix_SpectraLibrary); }
        }

        /// <summary>
        /// Determines if this moniker is an audit trail.
        /// </summary>
        public bool IsAuditTrail
        {
            get { return HasTypePrefix(TypePrefix_AuditTrail); }
        }

        /// <summary>
        /// Determines if this moniker is a signed results object.
        /// </summary>
        public bool IsSignedResults
        {
            get { return HasTypePrefix(TypePrefix_SignedResults); }
        }

        /// <summary>
        /// Gets the wrapped value of the Chromeleon6 style all encompassing moniker.
        /// Example: DSN::\datasourcename\Foldername\SubFoldername\Filename.dsn.
        /// </summary>
        public string Moniker
        {
            get { return m_Moniker; }
        }

        /// <summary>
        /// Gets the wrapped value of the Chromeleon6 style moniker prefix.
        /// Example: DSN::\datasourcename\Foldername\SubFoldername\Filename.dsn.
        ///                    -0-
        /// </summary>
        public string TypePrefix
        {
            get { return m_TypePrefix; }
        }

        /// <summary>
        /// Gets the wrapped value of the Chromeleon6 style moniker data source name.
        /// Example: DSN::\datasourcename\Foldername\SubFoldername\Filename.dsn.
        ///                              -1-
        /// </summary>
        public string Datasource
        {
            get { return m_DataSource; }
        }

        /// <summary>
        /// Gets the wrapped value of the Chromeleon6 style moniker middle sub path.
        /// Example: DSN::\datasourcename\Foldername\SubFoldername\Filename.dsn.
        ///                                                  -2-
        /// </summary>
        public string Path
        {
            get { return m_Path; }
        }

        /// <summary>
        /// Gets the wrapped value of the Chromeleon6 style moniker name.
        /// Example: DSN::\datasourcename\Foldername\SubFoldername\Filename.dsn.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// Gets or sets the Raw Data Identifier.
        /// </summary>
        public string RawDataId
        {
            get { return m_RawDataId; }
            set { m_RawDataId = value; }
        }
        #endregion

        #region Conversion Methods

        /// <summary>
        /// Determines if this moniker could be converted into an url without breaking links (char ':' invalid character in designators).
        /// </summary>
        public bool CanBeConvertedToUrl
        {
            get
            {
                // The list below must stay in step with the branches in ToUrlString. A
                // chromatogram and signed results are accepted here, but ToUrlString returns null
                // for both of them.
                if (IsEmpty) return false;
                // The following items are derived from Content Types and/or have a Datasource property:
                return (
                    // CM6_TYPENAME_DSN
                    IsDatasource ||
                    // CM6_TYPENAME_DIR
                    IsFolder ||
                    // CM6_TYPENAME_SEQ
                    IsSequence ||
                    // CM6_TYPENAME_SMP
                    IsInjection ||
                    // CM6_TYPENAME_CHM
                    IsChromatogram ||
                    // CM6_TYPENAME_SOR
                    IsSignedResults ||
                    // CM6_TYPENAME_PGM
                    IsInstrumentMethod ||
                    // CM6_TYPENAME_QNT
                    IsProcessingMethod ||
                    // CM6_TYPENAME_LIB
                    IsSpectraLibrary ||
                    // CM6_TYPENAME_SLG
                    IsAuditTrail ||
                    // CM6_TYPENAME_RDF
                    IsReportTemplate
                    );
            }
        }

        /// <summary>
        /// Accesses the shorter name needed for path and name construction of objects,
        /// without type prefixes or data source names.
        /// </summary>
        public string PathName
        {
            get
            {
                if (IsEmpty) return string.Empty;

                // Note cannot using Path.Combine because that loses the name, if this really is only a folder.
                string path = Path ?? string.Empty;

                // Separation sign between path components.
                if (!String.IsNullOrEmpty(path))
                {
                    // Path is stored with '/' separators, so it is turned back into Cm6 '\'
                    // separators. For example, Path "f/sub" and Name "seq1" give "f\sub\seq1".
                    path = path.Replace('/', '\\') + @"\";
                }
                if (!String.IsNullOrEmpty(m_Name))
                {
                    path += m_Name;
                }

                return path;
            }
        }

        /// <summary>
        /// Full file name representing the item like in Chromeleon 6.8 Manager or Explorer.
        /// </summary>
        public string PathNameWithExtension
        {
            get
            {
                if (IsEmpty) return string.Empty;

                string path = PathName;
                if (!String.IsNullOrEmpty(m_TypePrefix))
                {
                    // The extension is the lowercased type prefix, for example "f\sub\seq1.seq",
                    // and not the URL extension used in ToUrlString.
                    path = path + "." + m_TypePrefix.ToLowerInvariant();
                }

                return path;
            }
        }

        /// <summary>
        /// Gets a human readable name for this instance.
        /// </summary>
        public string TypeName
        {
            get
            {
                if (IsEmpty) return string.Empty;
                
                return GetCm6DisplayNameForType(TypePrefix);
            }
        }

        /// <summary>
        /// Constructs a chrom:// url string to a datasource and/ or item.
        /// </summary>
        private static string BuildUrlString(string host, string dsn, string path, string name,
                                             string extension)
        {
            string moniker = "chrom://";

            if (String.IsNullOrEmpty(host))
            {
                // With no host given, the local machine name is used, so the same moniker yields
                // different URLs on different machines.
                moniker += Dns.GetHostName();
            }
            else
            {
                moniker += host;
            }

            // The data source, path and name are appended without escaping, so characters that are
            // not valid in a URI pass straight through to new Uri in ToUrl.
            moniker = moniker + "/" + dsn;

            if (!String.IsNullOrEmpty(path))
            {
                moniker = moniker + "/" + path;
            }

            if (!String.IsNullOrEmpty(name))
            {
                moniker = moniker + "/" + name;
            }

            if (!String.IsNullOrEmpty(extension))
            {
                moniker = moniker + "." + extension;
            }

            return moniker;
        }

        /// <summary>
        /// Compare strings ignoring casing irregardless of localization.
        /// </summary>
        /// <param name="s1">First string to compare.</param>
        /// <param name="s2">Second string to compare.</param>
        /// <returns>Always consistently true, in case both strings are case-insensitive equivalent.</returns>
        private static bool SameStringIgnoreCaseInvariant(string s1, string s2)
        {
            bool s1IsNullOrEmpty = String.IsNullOrEmpty(s1);
            bool s2IsNullOrEmpty = String.IsNullOrEmpty(s2);
            if (s1IsNullOrEmpty || s2IsNullOrEmpty)
            {
                // If both null result true, otherwise not.
                return s2IsNullOrEmpty && s1IsNullOrEmpty; 
            }

            // Independent of the current culture.
            return (String.Compare(s1, s2, true, CultureInfo.InvariantCulture) == 0);
        }

        /// <summary>
        /// Case-insensitive check for equal type prefix.
        /// </summary>
        public bool HasTypePrefix(string prefix)
        {
            return SameStringIgnoreCaseInvariant(m_TypePrefix, prefix);
        }
        /// <summary>
        /// Case-insensitive check for equal DataSource.
        /// </summary>
        public bool HasDatasource(string datasource)
        {
            return SameStringIgnoreCaseInvariant(m_DataSource, datasource);
        }

        /// <summary>
        /// Case-insensitive check for equal name.
        /// </summary>
        public bool HasName(string name)
        {
            return SameStringIgnoreCaseInvariant(m_Name, name);
        }

        /// <summary>
        /// Case-insensitive check for equal path.
        /// </summary>
        public bool HasPath(string path)
        {
            return SameStringIgnoreCaseInvariant(m_Path, path);
        }

        /// <summary>
        /// Converts this instance to a url.
        /// </summary>
        /// <returns>A string with the url or NULL if it can't be converted. Check CanBeConvertedToUrl before calling this.</returns>
        public string ToUrlString()
        {
            if (IsEmpty) return null;

            if (IsDatasource)
                return BuildUrlString(null, m_DataSource, null, null, null);

            if (IsFolder)
                return BuildUrlString(null, m_DataSource, m_Path, m_Name, null);

            if (IsSequence)
                return BuildUrlString(null, m_DataSource, m_Path, m_Name, "seq");

            if (IsInjection)
            {
                string injectionMoniker = m_Name;
                int x;
                if (int.TryParse(m_Name, out x))
                {
                    // Remove leading zeros.
                    injectionMoniker = x.ToString(CultureInfo.InvariantCulture);
                }
                return BuildUrlString(null, m_DataSource, m_Path, injectionMoniker, "smp");
            }

            if (IsInstrumentMethod)
                return BuildUrlString(null, m_DataSource, m_Path, m_Name, "instmeth");

            if (IsProcessingMethod)
                return BuildUrlString(null, m_DataSource, m_Path, m_Name, "procmeth");

            if (IsSpectraLibrary)
                return BuildUrlString(null, m_DataSource, m_Path, m_Name, "speclib");

            if (IsAuditTrail)
                return BuildUrlString(null, m_DataSource, m_Path, m_Name, "audit");

            if (IsReportTemplate)
                return BuildUrlString(null, m_DataSource, m_Path, m_Name, "report");

            return null;
        }

        /// <summary>
        /// Converts this instance to a url.
        /// </summary>
        /// <returns>A string with the url or NULL if it can't be converted. Check CanBeConvertedToUrl before calling this.</returns>
        public Uri ToUrl()
        {
            string url = ToUrlString();
            if (url == null) return null;
            // Any string built here is passed to Uri, which throws UriFormatException on an
            // invalid URL instead of returning null.
            return new Uri(url);
        }
        #endregion

        /// <summary>
        /// Gets the Cm6 moniker. Provided for consistency.
        /// </summary>
        public override string ToString()
        {
            return m_Moniker ?? string.Empty;
        }

        /// <summary>
        /// Gets a more meaningful name for tooltips and diagnostics, prefering URLs etcetera.
        /// </summary>
        /// <returns>The url if this instance can be converted to one. Otherwise our Cm6 moniker.</returns>
        public string ToMoreMeaningfulName()
        {
            if (IsEmpty) return string.Empty;

            string simplified = ToUrlString();
            if (simplified != null) return simplified;

            // For an instance that did not parse, this returns the stored moniker text, which can
            // be a malformed string.
            return m_Moniker;
        }

        /// <summary>
        /// UI friendly string for the basic Cm6 types, like 'Injection' instead of 'SMP'.
        /// </summary>
        public static string GetCm6DisplayNameForType(string typePrefix)
        {
            // The prefix is uppercased before matching, so "smp" and "SMP" map to the same display
            // name, and null is treated as NIL.
            string s = (typePrefix == null) ? TypePrefix_None : typePrefix.ToUpperInvariant();
            switch (s)
            {
                case Chromeleon6Moniker.TypePrefix_Datasource:
                    return Resources.CM6_TYPENAME_DSN;
                case Chromeleon6Moniker.TypePrefix_Folder:
                    return Resources.CM6_TYPENAME_DIR;
                case Chromeleon6Moniker.TypePrefix_Sequence:
                    return Resources.CM6_TYPENAME_SEQ;
                case Chromeleon6Moniker.TypePrefix_Program:
                    return Resources.CM6_TYPENAME_PGM;
                case Chromeleon6Moniker.TypePrefix_QuantificationMethod:
                    return Resources.CM6_TYPENAME_QNT;
                case Chromeleon6Moniker.TypePrefix_ReportDefinition:
                    return Resources.CM6_TYPENAME_RDF;
                case Chromeleon6Moniker.TypePrefix_LibrarySpectrum:
                    return Resources.CM6_TYPENAME_LSP;
                case Chromeleon6Moniker.TypePrefix_SpectraLibrary:
                    return Resources.CM6_TYPENAME_LIB;
                case Chromeleon6Moniker.TypePrefix_RawData:
                    return Resources.CM6_TYPENAME_RAW;
                case Chromeleon6Moniker.TypePrefix_3DField:
                    return Resources.CM6_TYPENAME_D3D;
                case Chromeleon6Moniker.TypePrefix_Sample:
                    return Resources.CM6_TYPENAME_SMP;
                case Chromeleon6Moniker.TypePrefix_Chromatogram:
                    return Resources.CM6_TYPENAME_CHM;
                case Chromeleon6Moniker.TypePrefix_AuditTrail:
                    return Resources.CM6_TYPENAME_SLG;
                case Chromeleon6Moniker.TypePrefix_ControlPanel:
                    return Resources.CM6_TYPENAME_PAN;
                case Chromeleon6Moniker.TypePrefix_Workspace:
                    return Resources.CM6_TYPENAME_WSP;
                case Chromeleon6Moniker.TypePrefix_History:
                    return Resources.CM6_TYPENAME_HST;
                case Chromeleon6Moniker.TypePrefix_HistoryDetail:
                    return Resources.CM6_TYPENAME_HDF;
                case Chromeleon6Moniker.TypePrefix_Query:
                    return Resources.CM6_TYPENAME_QRF;
                case Chromeleon6Moniker.TypePrefix_DatasourceInformation:
                    return Resources.CM6_TYPENAME_DSI;
                case Chromeleon6Moniker.TypePrefix_SignedResults:
                    return Resources.CM6_TYPENAME_SOR;
                case Chromeleon6Moniker.TypePrefix_XcaliburInstrumentMethod:
                    return Resources.CM6_TYPENAME_MET;
                case Chromeleon6Moniker.TypePrefix_XcaliburRawData:
                    return Resources.CM6_TYPENAME_XRW;
                case Chromeleon6Moniker.TypePrefix_Raytest:
                    return Resources.CM6_TYPENAME_RTG;
                case Chromeleon6Moniker.TypePrefix_MultiTimebaseControl:
                    return Resources.CM6_TYPENAME_MTC;
                case Chromeleon6Moniker.TypePrefix_3DAmperometry:
                    return Resources.CM6_TYPENAME_A3D;
                case Chromeleon6Moniker.TypePrefix_None:
                    return Resources.CM6_TYPENAME_NIL;
                default:
                    // For unknown items, return whatever anyway.
                    return typePrefix;
            }
        }
    }
}
