namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    /// <summary>
    /// Contains sorting and group field identifiers.
    /// </summary>
    public enum SortGroupFieldInfoType
    {
        /// <summary>
        /// The name of the sequence.
        /// </summary>
        Sequence,

        /// <summary>
        /// The comment of the sequence.
        /// </summary>
        Sequence_Comment,

        /// <summary>
        /// The timestamp of the sequence. It is sored in ISO 8601 format with second accuracy in UTC/GMT.
        /// </summary>
        Sequence_CreationTime,

        /// <summary>
        /// The creator name of the sequence.
        /// </summary>
        Sequence_CreationOperator,

        /// <summary>
        /// The updated timestamp of the sequence. It is sored in ISO 8601 format with second accuracy in UTC/GMT.
        /// </summary>
        Sequence_UpdateTime,

        /// <summary>
        /// The updater name of the sequence.
        /// </summary>
        Sequence_UpdateOperator,

        /// <summary>
        /// The server name of the sequence.
        /// </summary>
        Sequence_Server,

        /// <summary>
        /// The instrument name of the sequence.
        /// </summary>
        Sequence_Instrument,

        /// <summary>
        /// The folder path of the sequence.
        /// </summary>
        Sequence_Folder,

        /// <summary>
        /// The default channel name of the sequence.
        /// </summary>
        Sequence_DefaultChannel,

        /// <summary>
        /// The default report template name of the sequence.
        /// </summary>
        Sequence_DefaultReportTemplate,

        /// <summary>
        /// The default view setting name of the sequence.
        /// </summary>
        Sequence_DefaultViewSettings,

        /// <summary>
        /// The number of the injection.
        /// </summary>
        Injection_Number,

        /// <summary>
        /// The name of the injection.
        /// </summary>
        Injection_Name,

        /// <summary>
        /// The comment of the injection.
        /// </summary>
        Injection_Comment,

        /// <summary>
        /// The timestamp of the injection. It is sored in ISO 8601 format with second accuracy in UTC/GMT.
        /// </summary>
        Injection_Time,

        /// <summary>
        /// The type of the injection.
        /// </summary>
        Injection_Type,

        /// <summary>
        /// The vial of the injection.
        /// </summary>
        Injection_Position,

        /// <summary>
        /// The volume of the injection.
        /// </summary>
        Injection_Volume,

        /// <summary>
        /// The instrument method of the injection.
        /// </summary>
        Injection_InstrumentMethod,

        /// <summary>
        /// The processing method of the injection.
        /// </summary>
        Injection_ProcessingMethod,

        /// <summary>
        /// The status of the injection.
        /// </summary>
        Injection_Status,

        /// <summary>
        /// The weight of the injection.
        /// </summary>
        Injection_Weight,

        /// <summary>
        /// The dilution of the injection.
        /// </summary>
        Injection_Dilution,

        /// <summary>
        /// The internal standard of the injection.
        /// </summary>
        Injection_InternalStandard,

        /// <summary>
        /// The replicate id of the injection.
        /// </summary>
        Injection_ReplicateId,

        /// <summary>
        /// The level of the injection.
        /// </summary>
        Injection_Level,

        /// <summary>
        /// The spike group of the injection.
        /// </summary>
        Injection_SpikeGroup,

        /// <summary>
        /// The global unique identifer of the injection.
        /// </summary>
        Injection_Guid,

        /// <summary>
        /// A custom defined sequence field.
        /// </summary>
        CustomSequenceField,

        /// <summary>
        /// A custom defined injection field.
        /// </summary>
        CustomInjectionField
    }
}
