namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// Constants used in BatchReportSettings
    /// </summary>
    public static class AutoRepeatConstants
    {
        /// <summary>
        /// Property name for property RepeatType of autorepeat channel settings
        /// </summary>
        public const string PropertyChannelRepeatType = "RepeatType";

        /// <summary>
        /// Property name for property SelectedChannelNames of autorepeat channel settings
        /// </summary>
        public const string PropertySelectedChannels = "SelectedChannelNames";

        /// <summary>
        /// Property name for property SelectedDetectors of autorepeat channel settings
        /// </summary>
        public const string PropertySelectedDetectors = "SelectedDetectors";

        /// <summary>
        /// Property name for IsModified of autorepeat channel settings
        /// </summary>
        public const string PropertyIsModified = "IsModified";

        /// <summary>
        /// Property name for component property RepeatType of autorepeat component settings
        /// </summary>
        public const string PropertyComponentRepeatType = "RepeatType";

        /// <summary>
        /// Property name for component property CustomCondition of autorepeat component settings
        /// </summary>
        public const string PropertyComponentCustomCondition = "CustomCondition";

        /// <summary>
        /// Property name for component property CustomCM6ConditionFormula of autorepeat component settings
        /// </summary>
        public const string PropertyComponentCustomCM6ConditionFormula = "CustomCM6ConditionFormula";

        /// <summary>
        /// Property name for component property SelectedComponents of autorepeat component settings
        /// </summary>
        public const string PropertySelectedComponents = "SelectedComponents";

        /// <summary>
        /// Property name for property AutoRepeatPeakSettings.IncludeIdentifiedPeaks
        /// </summary>
        public const string PropertyIncludeIdentifiedPeaks = "IncludeIdentifiedPeaks";

        /// <summary>
        /// Property name for property AutoRepeatPeakSettings.IncludeUnidentifiedPeaks
        /// </summary>
        public const string PropertyIncludeUnidentifiedPeaks = "IncludeUnidentifiedPeaks";

        /// <summary>
        /// Property name for property AutoRepeatPeakSettings.RejectPeaksByCustomConditions
        /// </summary>
        public const string PropertyRejectPeaksByCustomConditions = "RejectPeaksByCustomConditions";

        /// <summary>
        /// Property name for property AutoRepeatPeakSettings.RejectPeaksByCustomCM6Conditions
        /// </summary>
        public const string PropertyRejectPeaksByCustomCM6Conditions = "RejectPeaksByCustomCM6Conditions";

        /// <summary>
        /// Property name for property AutoRepeatPeakSettings.CustomCM6ConditionFormula
        /// </summary>
        public const string PropertyPeakCustomCM6ConditionFormula = "CustomCM6ConditionFormula";

        /// <summary>
        /// Property name for property AutoRepeatPeakSettings.CustomCondition
        /// </summary>
        public const string PropertyPeakCustomCondition = "CustomCondition";

        /// <summary>
        /// Property name for property AutoRepeatInjectionSettings.InjectionTypeCondition
        /// </summary>
        public const string PropertyInjectionTypeCondition = "InjectionTypeCondition";

        /// <summary>
        /// Property name for property AutoRepeatInjectionSettings.CustomCondition
        /// </summary>
        public const string PropertyInjectionCustomCondition = "CustomCondition";

        /// <summary>
        /// Property name for property AutoRepeatInjectionSettings.LimitNumberOfRepeats
        /// </summary>
        public const string PropertyLimitNumberOfRepeats = "LimitNumberOfRepeats";

        /// <summary>
        /// Property name for property AutoRepeatInjectionSettings.MaximumNumberOfRepeats
        /// </summary>
        public const string PropertyMaximumNumberOfRepeats = "MaximumNumberOfRepeats";

        /// <summary>
        /// Property name for property IBatchReportSettings.AutoRepeatArea
        /// </summary>
        public const string PropertyAutoRepeatArea = "AutoRepeatArea";

        /// <summary>
        /// Property name for property IBatchReportSettings.AutoRepeatType
        /// </summary>
        public const string PropertyAutoRepeatType = "AutoRepeatType";

        /// <summary>
        /// Property name for property IBatchReportSettings.CombineWithChannelRepeating
        /// </summary>
        public const string PropertyCombineWithChannelRepeating = "CombineWithChannelRepeating";

        /// <summary>
        /// Property name for property IBatchReportSettings.InsertPageBreak
        /// </summary>
        public const string PropertyInsertPageBreak = "InsertPageBreak";

        /// <summary>
        /// Property name for property IBatchReportSettings.NumberOfLinesToInsert
        /// </summary>
        public const string PropertyNumberOfLinesToInsert = "NumberOfLinesToInsert";

        /// <summary>
        /// Property name for property IBatchReportSettings.AvoidSplitTables
        /// </summary>
        public const string PropertyAvoidSplitTables = "AvoidSplitTables";

        /// <summary>
        /// Property name for property IBatchReportSettings.IsGroupingEnabled
        /// </summary>
        public const string PropertyIsGroupingEnabled = "IsGroupingEnabled";

        /// <summary>
        /// Property name for property IBatchReportSettings.SortFormula
        /// </summary>
        public const string PropertySortFormula = "SortFormula";

        /// <summary>
        /// Property name for property IBatchReportSettings.GroupSize
        /// </summary>
        public const string PropertyGroupSize = "GroupSize";
    }
}
