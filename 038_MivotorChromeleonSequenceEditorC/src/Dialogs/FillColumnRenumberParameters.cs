using Mivotor.Common.Configuration;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.SequenceEditorControl.Dialogs
{
    /// <summary>
    /// Only members marked with CmDataMember are written to and read back from the user
    /// configuration, so a new setting needs the attribute to persist.
    /// </summary>
    [CmDataContract]
    internal class FillColumnRenumberParameters
    {
        public FillColumnRenumberParameters()
        {
        }

        /// <summary>
        /// Section and key together name the single stored entry; changing either orphans settings
        /// that users already saved.
        /// </summary>
        internal static readonly string SequenceEditorSection = "SequenceEditor";
        internal static readonly string FillColumnSettings = "FillColumnDialog";

        /// <summary>
        /// The template to use for sample names. Depending on the specific column, this may contain a {0} wildcard, which
        /// will be replaced by the generated, numbered name.
        /// </summary>
        [CmDataMember]
        public string Template
        {
            get { return m_Template; }
            set { m_Template = value; }
        }

        /// <summary>
        /// Copies the values from another instance
        /// </summary>
        public void CopyFrom(FillColumnRenumberParameters fillColumnRenumberParameters)
        {
            // Copies every persisted member; a member added later must also be added here or it
            // will not be carried over.
            Step = fillColumnRenumberParameters.Step;
            Start = fillColumnRenumberParameters.Start;
            Interval = fillColumnRenumberParameters.Interval;
            Renumber = fillColumnRenumberParameters.Renumber;
            Template = fillColumnRenumberParameters.Template;
        }

        /// <summary>
        /// Stores the serialized version of the object in the user configuration.
        /// </summary>
        /// <param name="fillColumnRenumberParameters">The object that is to be stored</param>
        /// <returns>True, if the object successfully could be written to the configuration file.</returns>
        public static bool Save(FillColumnRenumberParameters fillColumnRenumberParameters)
        {
            // The result reports whether the write succeeded; a failure is not raised as an
            // exception.
            return CmConfiguration.TryWriteUserSetting(SequenceEditorSection, FillColumnSettings,
                fillColumnRenumberParameters);
        }

        /// <summary>
        /// Loads the serialized version of a FillColumnRenumberParameters object from the configuration file.
        /// </summary>
        /// <remarks>If there is no persisted object or the serialization failed, a new empty 
        /// instance is returned.</remarks>
        public static FillColumnRenumberParameters Load()
        {
            FillColumnRenumberParameters fillColumnRenumberParameters;
            CmConfiguration.TryReadUserSetting(SequenceEditorSection, FillColumnSettings,
                out fillColumnRenumberParameters);

            // With no stored entry or a failed read, the caller gets a fresh instance with the
            // field defaults: Renumber true, Step 1, Interval 1, Start 0, empty Template.
            if (fillColumnRenumberParameters == null)
            {
                fillColumnRenumberParameters = new FillColumnRenumberParameters();
            }

            return fillColumnRenumberParameters;
        }

        /// <summary>
        /// The starting value for the generated numbers
        /// </summary>
        [CmDataMember]
        public int Start
        {
            get { return m_Start; }
            set { m_Start = value; }
        }

        private int m_Start;

        /// <summary>
        /// True, if the new column should be renumbered instead of being a simple copy
        /// </summary>
        [CmDataMember]
        public bool Renumber
        {
            get { return m_Renumber; }
            set { m_Renumber = value; }
        }

        /// <summary>
        /// Defaults to renumbering, so the first use of the dialog numbers the column rather than
        /// copying it.
        /// </summary>
        private bool m_Renumber = true;

        /// <summary>
        /// The increment by which the numbering should change
        /// </summary>
        [CmDataMember]
        public int Step
        {
            get { return m_Step; }
            set { m_Step = value; }
        }

        /// <summary>
        /// With Start 1, Step 2 and Interval 3, rows get 1,1,1,3,3,3,5 and so on.
        /// </summary>
        private int m_Step = 1;

        /// <summary>
        /// The number of rows the same sample number should be used in the renumbering
        /// </summary>
        [CmDataMember]
        public int Interval
        {
            get { return m_Interval; }
            set { m_Interval = value; }
        }

        private int m_Interval = 1;

        private string m_Template = string.Empty;
    }
}
