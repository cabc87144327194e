using System;
using System.Linq;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Peak;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    /// <summary>
    ///   Holds the context of a particular row the report context. This context will
    ///   be created during the evaluation of the tables by the
    ///   <see cref = "SummaryReportTableRow" /> class.
    /// </summary>
    internal class SummaryReportTableContext : ReportTableContextBase
    {
        readonly SummaryReportTable m_Table;
        /// <summary>
        /// Created on the first request for the "table" variable and reused afterwards.
        /// </summary>
        GroupStatisticsReportObject m_TableReportObject;
        IReportObjectDescription m_Description;
        /// <summary>
        /// Chromatogram and injection names the cached fraction collection information was
        /// evaluated for.
        /// </summary>
        string m_CurrentChromatogramName;
        string m_CurrentInjectionName;

        /// <summary>
        ///   Gets the related <see cref = "SummaryReportTable" />.
        /// </summary>
        internal SummaryReportTable Table {
            get { return m_Table; }
        }

        /// <summary>
        ///   Gets (if the report containg this context has the know injections filter active) the date and time
        ///   the evaluated row's injection was added to the sequence (the injection date).
        ///   The injection date is only updated for normal peak / amount table rows (not for type "report only" and/or
        ///   for fractionation results).
        ///   This date and time does not contain the information about time zone and daylight saving time.
        /// </summary>
        internal DateTimeOffset? DateTimeThreshold { get; set; }

        /// <summary>
        /// Kept across rows and replaced only when the chromatogram or injection name changes.
        /// </summary>
        private FractionCollectionInformation FractionCollectionInformation { get; set; }

        /// <summary>
        ///   Initializes a new instance of the <see cref = "SummaryReportTableContext" /> class.
        /// </summary>
        public SummaryReportTableContext (SummaryReportTable table) :
            base (table)
        {
            m_Table = table;
        }

        /// <summary>
        ///   Gets a description of this report object.
        /// </summary>
        public override IReportObjectDescription Description {
            get {
                // Built lazily from the current injection and processing method. UpdateDescription
                // clears it so that the next read rebuilds it.
                if (m_Description == null) {
                    var customFormulaSource = GetCustomFormulaSource ();
                    var query = GetInjectionQueryDataItem ();

                    m_Description = new SummaryReportTableContextDescription (this, query, customFormulaSource);
                }

                return m_Description;
            }
        }

        public override void UpdateDescription ()
        {
            m_Description = null;
        }

        /// <summary>
        ///   Gets additional values for the identifier.
        /// </summary>
        /// <param name = "identifier">The identifier to get the additional values for.</param>
        /// <param name = "arguments">The context.</param>
        protected override ReportValue GetAdditionalValue (string identifier, IReportVariableArguments arguments)
        {
            ReportValue value = null;

            // create new object
            if ("table".Equals (identifier)) {
                if (m_TableReportObject == null) {
                    m_TableReportObject = new GroupStatisticsReportObject (Table);
                }

                value = new ReportValue(m_TableReportObject);
            }

            return value;
        }

        /// <summary>
        ///   Called from the formula editor's context helper. Prepares the context for the use with the given peak /
        ///   amount table column.
        /// </summary>
        public void PrepareColumnReportContext (IInjection defaultInjection, IChromatogram chromatogram, ColumnInstance column)
        {
            // get the general data
            Component = null;
            // Every selection is reset first, so nothing from the previously evaluated row carries
            // over. The injection falls back to the default only when no chromatogram is given.
            Peak = null;
            Injection = defaultInjection;
            Chromatogram = null;
            Fraction = null;
            Tube = null;

            // A given chromatogram's own injection takes precedence over the default injection.
            if (chromatogram != null)
            {
                Injection = chromatogram.Injection;
            }

            // Columns that need no channel leave Chromatogram, Peak and Component null. Because
            // Peak stays null, the fraction lookup below is skipped too.
            if (column.RequiresChannel)
            {
                // A quantitation trace is picked through the matching component rather than
                // through a channel, so the peak is found differently from the normal path.
                if (UseMSQuantitationChannel(chromatogram, column))
                {
                    SelectChannelAndPeakForMSQuantitationChannel(column);
                }
                else
                {
                    SelectChannel(chromatogram, column);

                    if (column.FormulaRequiresComponent)
                    {
                        SelectPeak(column);
                    }
                }
            }

            // Fraction and tube data are resolved only when a peak was found and the formula
            // refers to fraction results.
            if ((Peak != null) && IsFractionReportFormula (column.Formula))
            {
                // The cached information is re-evaluated only when none exists or the chromatogram
                // or injection name differs, compared case-insensitively. A null chromatogram or
                // injection never forces a re-evaluation on its own.
                if (this.FractionCollectionInformation == null ||
                    ((Chromatogram != null) &&
                     !String.Equals (Chromatogram.Name, m_CurrentChromatogramName, StringComparison.InvariantCultureIgnoreCase)) ||
                    ((Injection != null) &&
                     !String.Equals (Injection.Name, m_CurrentInjectionName, StringComparison.InvariantCultureIgnoreCase))) {
                    m_CurrentChromatogramName = (Chromatogram != null) ? Chromatogram.Name : String.Empty;
                    m_CurrentInjectionName = (Injection != null) ? Injection.Name : String.Empty;
                    this.FractionCollectionInformation = AuditTrailUtilities.EvaluateFractionCollectionInformation (Chromatogram);
                }

                // for now we are applying the fraction results to all peaks (as in CM). So it should work for
                //   all peaks that are inside the fraction collection's time interval.
                //   from SFTWS-4762:
                //   * Also the tube ID, the tube position numbers and the tray ID shall also
                //   be exported on all rows that are inside the collection's time frame.

                if ((this.FractionCollectionInformation != null) &&
                    this.FractionCollectionInformation.HasAnyTubes) {
                    var tubeInformations = this.FractionCollectionInformation.TubeInformations;

                    // A tube matches only when both times are known and the apex lies strictly
                    // inside them. For example, a tube from 2.0 to 3.0 matches an apex at 2.5 but
                    // not one at exactly 3.0. The first matching tube wins.
                    Func<FractionTubeInformation, bool> predicate =
                        (FractionTubeInformation t) =>
                        (Peak != null) &&
                        (t.FractionStartTime != null) &&
                        (t.FractionEndTime != null) &&
                        (t.FractionStartTime.Value < Peak.ApexPoint.X) &&
                        (t.FractionEndTime.Value > Peak.ApexPoint.X);

                    this.Tube = tubeInformations.FirstOrDefault (predicate);
                }

                // When no tube covers the apex, Tube stays null and no fraction is looked up.
                if ((this.FractionCollectionInformation != null) &&
                     this.FractionCollectionInformation.HasAnyFractions &&
                     (this.Tube != null)) {
                    this.Fraction = this.FractionCollectionInformation.GetFraction (Tube);
                }
            }
        }

        private static bool UseMSQuantitationChannel (
                                IChromatogram chromatogram,
                                ColumnInstance column)
        {
            // With a fixed channel, only the column's channel name decides; otherwise the given
            // chromatogram's channel decides. Both comparisons ignore case.
            if (column.HasFixedChannel)
            {
                return IdEquals (column.ChannelName, "MS_Quantitation");
            }
            else
            {
                if ((chromatogram != null) &&
                    IdEquals (chromatogram.Channel.ChannelName, "MS_Quantitation"))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool IdEquals (string a, string b)
        {
            return string.Equals (a, b, StringComparison.InvariantCultureIgnoreCase);
        }

        void SelectChannelAndPeakForMSQuantitationChannel (ColumnInstance column)
        {
            // With no matching component, Component, Chromatogram and Peak all stay null.
            var matchingComponent = SummaryReportTablePeakSelection.FindMatchingComponentInProcessingMethod (column.PeakSelection, ProcessingMethod, null);
            if (matchingComponent == null)
                return;

            Component = matchingComponent;

            // Peak is the first peak in the trace that is assigned to this component. It stays
            // null when there is no trace.
            Chromatogram = GetMSQuantitationTrace (Injection, matchingComponent);
            if (Chromatogram != null)
            {
                Peak = Chromatogram.Peaks.FirstOrDefault (p => p.AssignedComponent == matchingComponent);
            }
        }

        static IChromatogram GetMSQuantitationTrace (IInjection injection, IComponent component)
        {
            if (injection == null)
                return null;

            if (component == null)
                return null;

            // A null channel means no trace is returned.
            var msQuantitationChannel = component.GetMSQuantitationChannelIfEnabled ();
            if (msQuantitationChannel != null)
            {
                return injection.TryGetChromatogram (msQuantitationChannel);
            }

            return null;
        }

        void SelectChannel (IChromatogram chromatogram, ColumnInstance column)
        {
            // A fixed channel ignores the passed chromatogram. It looks the channel up by name in
            // the injection, limited by DateTimeThreshold. An unknown channel name leaves
            // Chromatogram null.
            if (column.HasFixedChannel)
            {
                if (Injection != null)
                {
                    var channel = ChannelHelpers.TryGetChannel (Injection, column.ChannelName);
                    if (channel != null)
                    {
                        Chromatogram = InjectionExtensions.TryGetChromatogramIfInjectedBefore(Injection, channel, DateTimeThreshold);
                    }
                }
                else
                {
                    Chromatogram = null;
                }
            }
            else
            {
                Chromatogram = chromatogram;
            }
        }

        void SelectPeak (ColumnInstance column)
        {
            Peak = SummaryReportTablePeakSelection.FindMatchingPeakInChromatogram (column.PeakSelection, Chromatogram);

            // A found peak supplies the component. Without a peak, the component is still searched
            // for in the processing method.
            if (Peak != null)
            {
                Component = Peak.AssignedPeakIdentification;
            }
            else
            {
                // The channel comes from the chromatogram if there is one, otherwise from the
                // column's channel name. When neither exists, it stays null.
                IChannel channel = null;

                if (Chromatogram != null)
                {
                    // there might be no peak found in the chromatogram if
                    // 1. the peak info is disabled (for mass measurements we are leaving the peak info disabled by default) or
                    // 2. the row has a fixed channel and no channel was selected previously in the channel selection context group
                    channel = Chromatogram.Channel;
                }
                else if (!string.IsNullOrEmpty (column.ChannelName))
                {
                    channel = new Channel (column.ChannelName);
                }

                Component = SummaryReportTablePeakSelection.FindMatchingComponentInProcessingMethod (column.PeakSelection, ProcessingMethod, channel);
            }
        }

        /// <summary>
        ///   Called in SummaryReportTableRow only by the evaluation code to update the context to the current
        ///   injection and row state.
        /// </summary>
        public void Prepare (SummaryReportTableRow row, ColumnInstance column)
        {
            PrepareColumnReportContext (row.Injection, row.Chromatogram, column);
        }

        protected override ReportValue CreatePeakReportObject ()
        {
            ICustomFormulaSource customFormulaSource = GetCustomFormulaSource ();
            IInjectionQueryDataItem query = GetInjectionQueryDataItem ();

            // Without a chromatogram, a peak object wrapping a null peak is returned, so the peak
            // variable still has an object.
            if (Chromatogram != null)
            {
                return base.CreatePeakReportObject ();
            }
            else
            {
                var peakObject = new PeakReportObject ((IPeak) null, query, customFormulaSource);
                return new ReportValue(peakObject);
            }
        }
    }

    internal class SummaryReportTableContextDescription : ReportTableContextDescriptionBase
    {
        /// <summary>
        ///   Initializes a new instance of the
        ///   <see cref = 
        ///          "SummaryReportTableContextDescription"
        ///          /> class to describe the supported variables and functions.
        /// </summary>
        /// <param name = "context">The report table context.</param>
        /// <param name = "query">The query common to a sequence or a batch.</param>
        /// <param name = "customFormulaSource">The custom formula source</param>
        internal SummaryReportTableContextDescription (SummaryReportTableContext context, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource) :
            base (Resources.NAME_OF_SUMMARY_TABLE_CONTEXT, HelpTopicId.RepVar_SummaryTable)
        {
            // This describes the "table" variable that GetAdditionalValue serves.
            var findVariable = new ReportVariableDescription ("table", Resources.REPORT_OBJECT_SUMMARY_TABLE, GroupStatisticsReportCategory.NeutralInstance, ReportVariableParameterDescription.NoParameters, (int) HelpTopicId.RepVar_SummaryTable);
            AddVariableDescription (findVariable);

            // A null context still registers the standard variables, with no injection, processing
            // method, query or formula source.
            if (context != null) {
                AddStandardVariables (context.Injection, context.ProcessingMethod, query, customFormulaSource);
            } else {
                AddStandardVariables (null, null, null, null);
            }
        }
    }
}
