using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    /// <summary>
    /// Describes one instance of a <see cref="SummaryReportTableColumn"/>:
    /// the copy of a column description to be rendered in a real summary report table.
    /// </summary>
    /// <remarks>
    /// Instances are basically wrappers around their corresponding <see cref="SummaryReportTableColumn"/>.
    /// </remarks>
    internal class ColumnInstance : IColumnInstance<ColumnInstance>
    {
        #region construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnInstance"/> class.
        /// </summary>
        /// <param name="description">The description of the column.</param>
        /// <param name="peakSelection">Defines the peak selection to use when extracting values from the injection results.</param>
        /// <param name="channelName">The name of the channel this instance is assigned to.<br/>
        /// Should be an empty string when the description does not contain an explicit reference to a channel.</param>
        /// <param name="isEllipsis">Indicates whether this column instance is an ellipsis.<br/>
        /// Note that strictly-typed ellipsis has to have its <see cref="SummaryReportTableColumn.ColumnType"/> set
        /// to <see cref="SummaryReportTableColumn.ColumnTypes.Ellipsis"/>.
        /// The <paramref name="isEllipsis"/> indicates whether this column instance represents an ellipsis that has
        /// not been determined yet as untyped or strictly-typed.
        /// After the ellipsis has been determined and the <see cref="Description"/> has been modified accordingly,
        /// <paramref name="isEllipsis"/> should be set back to <c>false</c>.</param>
        public ColumnInstance(SummaryReportTableColumn description, SummaryReportTablePeakSelection peakSelection, string channelName, bool isEllipsis = false)
        {
            // All three arguments are required. A channel that is not fixed is shown by an empty
            // string, never by null.
            if (description == null)
            {
                throw new ArgumentNullException("description");
            }
            if (peakSelection == null)
            {
                throw new ArgumentNullException("peakSelection");
            }
            if (channelName == null)
            {
                throw new ArgumentNullException("channelName");
            }

            this.m_Description = description;
            this.m_PeakSelection = peakSelection;
            this.m_ChannelName = channelName;
            this.m_IsEllipsis = isEllipsis;
        }

        #endregion


        #region configuration

        /// <summary>
        /// Gets the description of the column.
        /// </summary>
        public SummaryReportTableColumn Description
        {
            get { return this.m_Description; }
        }

        /// <summary>
        /// Gets a value indicating whether the formulae of column of this instance
        /// contain any table variable occurrencies.
        /// </summary>
        public bool ContainsTableVariables { get; set; }

        /// <summary>
        /// Gets the name of the channel this instance is assigned to.
        /// </summary>
        /// <remarks>
        /// Empty string if the description does not contain an explicit reference to a channel
        /// </remarks>
        public string ChannelName
        {
            get { return this.m_ChannelName; }
        }

        /// <summary>
        /// Gets a value indicating whether this column instance represents an ellipsis that has
        /// not been determined yet as untyped or strictly-typed.
        /// Note that strictly-typed ellipsis has to have its <see cref="SummaryReportTableColumn.ColumnType"/> set
        /// to <see cref="SummaryReportTableColumn.ColumnTypes.Ellipsis"/>.
        /// The <see cref="IsEllipsis"/> indicates whether this column instance represents an ellipsis that has
        /// not been determined yet as untyped or strictly-typed.
        /// After the ellipsis has been determined and the <see cref="Description"/> has been modified accordingly,
        /// <see cref="IsEllipsis"/> should be set back to <c>false</c>.
        /// </summary>
        public bool IsEllipsis
        {
            get { return this.m_IsEllipsis; }
        }

        #endregion

        #region delegation of query to SummaryReportTableColumn

        /// <summary>
        /// Gets the peak selection settings to use when extracting values
        /// from the injection results.
        /// </summary>
        public SummaryReportTablePeakSelection PeakSelection
        {
            get { return this.m_PeakSelection; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is assigned to a specific (fixed) channel.
        /// </summary>
        public bool HasFixedChannel
        {
            get { return this.Description.HasFixedChannel; }
        }

        /// <summary>
        /// Gets the formula to execute to calculate the values stored in this column.
        /// </summary>
        public ReportFormula Formula
        {
            get { return this.Description.Formula; }
        }

        /// <summary>
        /// Gets the formula to execute to calculate the column header.
        /// </summary>
        public ReportFormula HeaderFormula
        {
            get { return this.Description.HeaderFormula; }
        }

        /// <summary>
        /// Gets the formula to execute to calculate the units of the value in this column.
        /// </summary>
        public ReportFormula UnitFormula
        {
            get { return this.Description.UnitFormula; }
        }

        /// <summary>
        /// Gets the formula to execute to calculate the injection placeholder.
        /// </summary>
        public ReportFormula InjectionFormula
        {
            get { return this.Description.InjectionFormula; }
        }

        /// <summary>
        /// Gets the formula to execute to determine the channel of the column.
        /// </summary>
        public ReportFormula ChannelFormula
        {
            get { return this.Description.ChannelFormula; }
        }

        /// <summary>
        /// Gets the formula to execute to determine the component of the column.
        /// </summary>
        public ReportFormula ComponentFormula
        {
            get { return this.Description.ComponentFormula; }
        }
        #endregion

        #region cached query for PlotView caching

        private bool? m_RequiresChannel;
        private bool? m_FormulaRequiresComponent;

        /// <summary>
        /// Gets a value indicating whether the <see cref="ReportFormula"/>s
        /// refer to channel names.
        /// </summary>
        /// <remarks>This work to avoid recalculation of table validity</remarks>
        public bool RequiresChannel
        {
            get
            {
                // The answer is cached after the first read. The description's formulas are
                // expected not to change while this instance lives, or the cached value becomes
                // stale.
                if (!m_RequiresChannel.HasValue)
                {
                    m_RequiresChannel = m_Description.RequiresChannel;
                }
                return m_RequiresChannel.Value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="ReportFormula"/>s
        /// refer to component names.
        /// </summary>
        /// <remarks>This work to avoid recalculation of table validity</remarks>
        public bool FormulaRequiresComponent
        {
            get
            {
                if (!m_FormulaRequiresComponent.HasValue)
                {
                    // The value is computed once per instance and then reused, for the same reason
                    // as RequiresChannel.
                    m_FormulaRequiresComponent = m_Description.FormulaRequiresComponent;
                }
                return m_FormulaRequiresComponent.Value;
            }
        }

        /// <summary>
        /// Gets the id of the column description.
        /// </summary>
        /// <remarks>This work to avoid repeated recalculation of table validity</remarks>
        public Guid DescriptionId { get { return m_Description.ColumnId; } }

        #endregion

        public ColumnInstance AsEllipsis()
        {
            // This returns a new instance that shares the description, the peak selection and the
            // channel, and is flagged as an ellipsis. The current instance is left unchanged,
            // because its fields are read-only.
            return new ColumnInstance(Description, PeakSelection, ChannelName, isEllipsis: true);
        }

        /// <summary>
        /// Creates a one to one mapping instance for each of the supplied descriptions
        /// </summary>
        /// <param name="descriptions">The descriptions.</param>
        /// <param name="columnLayoutInfo">Column layout info that determines an order of the descriptions in the resulting enumeration.</param>
        /// <returns>
        /// one to one mapping instance for each of the supplied descriptions
        /// </returns>
        public static IEnumerable<ColumnInstance> CreateDefaultInstances(
            ColumnDescriptionList<SummaryReportTableColumn> descriptions,
            ColumnInstanceLayoutInfo columnLayoutInfo)
        {
            // With no descriptions the sequence is empty rather than failing. Because the method
            // is an iterator, none of this runs until the result is enumerated.
            if (descriptions == null)
            {
                yield break;
            }

            if (columnLayoutInfo != null)
            {
                // The layout info decides both the order and which columns appear. Columns that
                // are missing from the layout are left out.
                foreach (var guid in columnLayoutInfo)
                {
                    // order columns like in the layout info
                    var col = descriptions.FirstOrDefault(c => c.ColumnId == guid);
                    if (col != null)
                    {
                        yield return CreateDefaultInstance(col);
                    }
                }
            }
            else
            {
                foreach (var col in descriptions)
                {
                    yield return CreateDefaultInstance(col);
                }
            }
        }

        private static ColumnInstance CreateDefaultInstance(SummaryReportTableColumn description)
        {
            // Default instances get a fresh peak selection and an empty channel name, meaning no
            // explicit channel.
            return new ColumnInstance(description, new SummaryReportTablePeakSelection(), string.Empty);
        }

        #region fields

        private readonly SummaryReportTableColumn m_Description;
        private readonly SummaryReportTablePeakSelection m_PeakSelection;
        private readonly string m_ChannelName;
        private readonly bool m_IsEllipsis;

        #endregion
    }
}
