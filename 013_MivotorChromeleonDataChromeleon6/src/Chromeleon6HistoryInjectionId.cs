using System;
using System.Globalization;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    /// Represents parsed human readable Chromeleon6 History Injection Identifiers. Such can be converted
    /// back to their input representation or alternatively into a more user friendly string. All specialized
    /// getters, setter and methods instead throw in case of parsing errors of the input string. 
    /// Refer to Chromeleon 6.8 Manual section 'How to Work With History Data Files' for more information.
    /// <remarks>
    /// The Chromeleon6 SDK terms this a HistoryInjectionId but actually these are 'Human Readable Messages'
    /// about such an id, together with a hidden part which addresses the unique and atomic id.
    /// To make things a bit easier for our higher level layers this class is here to help.
    /// </remarks>
    /// </summary>
    public class Chromeleon6HistoryInjectionId
    {
        private string m_InjectionId;
        private int m_Number;
        private string m_RawDataId;
        private string m_Name;

        /// <summary>
        /// Constructs an instance for a specific item.
        /// </summary>
        /// <param name="injectionId">Value as being properly loaded from the SDK during Chromeleon 6 History read.</param>
        public Chromeleon6HistoryInjectionId(string injectionId)
        {
            // The raw input is always kept, so ToString can return it when parsing stops early.
            m_InjectionId = injectionId;
            if (String.IsNullOrEmpty(injectionId)) return;

            // Each early return leaves the fields parsed so far in place, and IsValid then reports
            // false.
            if (injectionId[0] != '#') return;

            // Expected input is '#<number> <name>;<rawDataId>'. For example, "#12 Sample A;R7"
            // gives Number 12, Name "Sample A" and RawDataId "R7".
            int firstBlank = injectionId.IndexOf(' ');

            // There must be at least one character for the numer and a leading '#'.
            if (firstBlank < 2) return;

            string injectionNumberAsString = injectionId.Substring(1, firstBlank - 1);
            // When parsing fails, TryParse sets m_Number to 0, which makes IsValid false.
            if (!int.TryParse(injectionNumberAsString, out m_Number)) return;

            string reminder = injectionId.Substring(firstBlank + 1);

            // Char ';' is invalid character in file name and hence can be used as separator of raw data identifier and injection name.
            firstBlank = reminder.LastIndexOf(';');
            // LastIndexOf is used, so a ';' inside the name is allowed, and only the part after
            // the last ';' becomes the raw data id.
            if (firstBlank < 0) return;

            m_RawDataId = reminder.Substring(firstBlank + 1);
            m_Name = reminder.Substring(0, firstBlank);
        }

        /// <summary>
        /// Checks if the id is a valid C6 one.
        /// </summary>
        public bool IsValid
        {
            // Number can be changed through its setter after construction, so validity may change
            // even though the raw InjectionId stays the same.
            get { return (m_Number >= 1 && !String.IsNullOrEmpty(m_Name) && !String.IsNullOrEmpty(m_RawDataId)); }
        }

        /// <summary>
        /// Gets the Cm6 String Representation for this instance.
        /// </summary>
        public string InjectionId { get { return m_InjectionId; } }

        /// <summary>
        /// Gets the injection number of this history version. Ids with smaller non-zero value are causally executed before the atomic invocation.
        /// </summary>
        public int Number { get { return m_Number; } set { m_Number = value; } }

        /// <summary>
        /// Gets the Cm6 Raw Data ID associated with this version, so that a full audit trail can be derived. Link is:
        /// IHistoryItem.RawDataVersion -> IRawData.Id -> Chromeleon6AuditTrailItem.AssociatedRawDataVersion -> IAuditTrailItem.AssociatedRawDataVersion . 
        /// </summary>
        public string RawDataId { get { return m_RawDataId; } }

        /// <summary>
        /// Gets the human readable name being the sample in the example for the atomic action.
        /// </summary>
        public string Name { get { return m_Name; } }

        /// <summary>
        /// Converts this (human readable) identifier to an injection name and number.
        /// Name version fails if the human readable is an unexpected format (because probably Cm 6 Version changed).
        /// </summary>
        /// <returns>Example '1 &lt;Injection Name&gt;'</returns>
        public override string ToString()
        {
            // An invalid id falls back to the raw string, and a null input gives an empty string.
            if (!IsValid) return m_InjectionId ?? string.Empty;

            return String.Format(
                CultureInfo.CurrentCulture,
                Resources.Cm6HistoryInjectionDetailName,
                m_Number,
                m_Name
                );
        }
    }
}
