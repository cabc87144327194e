using System;
using System.Collections.Generic;
using System.ComponentModel;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    /// <summary>
    /// The auto-repeat area of a sheet: a range of rows repeated for each injection, channel, component or
    /// peak the settings select, with the settings of each kind of repetition.
    /// </summary>
    public interface IAutoRepeatAreaDescription
        : ICM6Deserializable
        , ICloneable
        , IChangeCommandTarget
        , INotifyPropertyChanged
    {
        ISheetDescription SheetDescription { get; }

        CellRange AutoRepeatArea { get; set; }

        AutoRepeatType AutoRepeatType { get; set; }

        bool IsAutoRepeatingEnabled { get; }

        bool CombineWithChannelRepeating { get; set; }

        IAutoRepeatChannelSettings AutoRepeatChannelSettings { get; }

        IAutoRepeatInjectionSettings AutoRepeatInjectionSettings { get; }

        IAutoRepeatComponentSettings AutoRepeatComponentSettings { get; }

        IAutoRepeatPeakSettings AutoRepeatPeakSettings { get; }

        IAutoRepeatGroupSettings AutoRepeatGroupSettings { get; }

        bool InsertPageBreak { get; set; }

        int NumberOfLinesToInsert { get; set; }

        bool AvoidSplitTables { get; set; }

        bool IsModified { get; set; }

        /// <summary>Renders the repeated areas, at most <paramref name="renderMaxPages"/> pages; false if the limit stopped it.</summary>
        bool Render(int renderMaxPages);

        void Render();

        void ClearAutorepeatedAreas();

        void ClearListOfAlreadyRepeatedInjections();

        bool IsAlreadyReported(IInjection injection);

        IEnumerable<SignatureReportFormulaInfo> AutorepeatedSignatureReportFormulas { get; }

        IEnumerable<ReportFormulaInfo> AutorepeatedReportTimeOperatorFormulas { get; }

        void UpdateDataPresentationContext(bool clearAutorepeatArea);
    }

    /// <summary>What an auto-repeat area repeats.</summary>
    public enum AutoRepeatType
    {
        DoNotRepeat = 0,
        RepeatInjections = 1,
        RepeatChannels = 2,
        RepeatComponents = 3,
        RepeatPeaks = 4,
        /// <summary>A value read from a stored definition that names no known kind.</summary>
        UnknownEnumValue = 999,
    }
}
