using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Cm6History;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
    /// <summary>
    /// Implements a report object with Cm6 history properties as report variables.
    /// </summary>
    public class Cm6HistoryReportContext : ReportObjectBase
    {
        private IReportObjectDescription m_Description;
        private IDataItem m_DataItem;
        private ICm6HistoryEntry m_HistoryEntry;
        private ICm6HistoryDetail m_HistoryDetail;

        /// <summary>
        /// Initializes a new instance of the <see cref="Cm6HistoryReportContext"/> class.
        /// </summary>
        /// <param name="item">The <see cref="IDataItem"/> to be used.</param>
        /// <param name="historyEntry">The <see cref="ICm6HistoryEntry"/> to be used.</param>
        /// <param name="historyDetail">The <see cref="ICm6HistoryDetail"/> to be used.</param>
        public Cm6HistoryReportContext(
            IDataItem item,
            ICm6HistoryEntry historyEntry,
            ICm6HistoryDetail historyDetail)
        {
            m_DataItem = item;
            m_HistoryEntry = historyEntry;
            m_HistoryDetail = historyDetail;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cm6HistoryReportContext"/> class.
        /// </summary>
        /// <param name="item">The <see cref="IDataItem"/> to be used.</param>
        public Cm6HistoryReportContext(IDataItem item)
        {
            m_DataItem = item;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Cm6HistoryReportContext"/> class.
        /// </summary>
        public Cm6HistoryReportContext()
        {
        }

		/// <summary>
		/// Gets or sets the <see cref="IDataItem"/>.
		/// </summary>
		/// <value>
		/// The data item.
		/// </value>
		/// <remarks>
		/// The <see cref="Cm6HistoryReportContext"/> is used in different places.
		/// This property is set by the caller.
		/// </remarks>
		public IDataItem DataItem
		{
			get
			{
				return m_DataItem;
			}
			set
			{
				m_DataItem = value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="ICm6HistoryEntry"/>.
		/// </summary>
		/// <value>
		/// The history entry.
		/// </value>
		/// <remarks>
		/// The <see cref="Cm6HistoryReportContext"/> is used in different places.
		/// This property is set by the caller.
		/// </remarks>
		public ICm6HistoryEntry HistoryEntry
		{
			get
			{
				return m_HistoryEntry;
			}
			set
			{
				m_HistoryEntry = value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="ICm6HistoryDetail"/>.
		/// </summary>
		/// <value>
		/// The history detail.
		/// </value>
		/// <remarks>
		/// The <see cref="Cm6HistoryReportContext"/> is used in different places.
		/// This property is set by the caller.
		/// </remarks>
		public ICm6HistoryDetail HistoryDetail {
			get {
				return m_HistoryDetail;
			}
			set {
				m_HistoryDetail = value;
			}
		}

		/// <inheritdoc />
		public override IReportObjectDescription Description {
			get {
				// The description is built lazily once and cached; the category set is fixed for
				// this context, so it never needs rebuilding.
				if (m_Description == null)
				{
					ReportObjectDescription description = new ReportObjectDescription();
					description.AddGeneralCategory();
					description.AddGlobalFunctionsCategory();
					description.AddCm6HistoryCategory();
					m_Description = description;
				}

				return m_Description;
			}
		}

        /// <inheritdoc />
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments) {
            // ToLower uses the current culture, so ids are compared after culture-specific
            // lowering; only "gen" and "history" are handled locally.
            string id = identifier.ToLower();

            switch (id) {
                case "gen":
                    return new ReportValue(new GeneralReportObject());
                case "history":
                    // A fresh history object is built on each lookup from the current fields, so
                    // changes made through the property setters show up in the next evaluation;
                    // any of the three may still be null.
                    return new ReportValue(new Cm6HistoryReportObject(m_DataItem, m_HistoryEntry, m_HistoryDetail));
            }

            // Anything that is not a local id falls through to the global functions; a null result
            // from there becomes an unknown-variable error value.
            ReportValue globalValue = GlobalFunctionsReportObject.TryGetValue(identifier, arguments);
            return globalValue ?? new ReportValue(
                new UnknownReportVariableException(identifier));
        }
    }
}
