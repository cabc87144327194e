/*
 * Supports integration report tables with a column header, a per-cell evaluation context and a
 * variable description. The column header stores an injection selection id and a custom formula
 * source, and it writes the injection only when the serialization conditions mark a comparison
 * table. Before a cell is evaluated, the context is prepared from a row and column. It first sets
 * injection, chromatogram, peak and component from the selected row peak. For fraction-oriented
 * formulas it then resolves the fraction-collection tube and fraction, caching the evaluated
 * information by chromatogram and injection name between rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Serialization;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	/// <summary>
	/// Column header that adds an injection selection and a custom formula source to the base
	/// header; the channel selection is parsed on demand from the inherited FixedChannelName.
	/// </summary>
	[CmDataContract]
	class IntegrationReportTableColumn : ReportTableColumnHeader
	{
		/// <summary>
		/// Key for the injection id, used only by the structured WriteTo/ReadFrom pair.
		/// </summary>
		private const string InjectionID = "Injection";

		private string m_Injection;
		/// <summary>
		/// The parameterless and formula-source-only constructors both default to the
		/// selected-injection id.
		/// </summary>
		public IntegrationReportTableColumn() 
		{
			Injection = ColumnInjectionSelection.SelectedInjectionId;
		}
		
		public IntegrationReportTableColumn(Chromeleon.Data.ICustomFormulaSource customFormulaSource)
		{
			Injection = ColumnInjectionSelection.SelectedInjectionId;
			CustomFormulaSource = customFormulaSource;
		}
		public IntegrationReportTableColumn(string injection, Chromeleon.Data.ICustomFormulaSource customFormulaSource)
		{
			Injection = injection;
			CustomFormulaSource = customFormulaSource;
		}
		/// <summary>
		/// Copies the backing field directly, so the setter's validation is not repeated, and
		/// shares the same formula source reference.
		/// </summary>
		public IntegrationReportTableColumn(IntegrationReportTableColumn other) : base(other)
		{
			m_Injection = other.m_Injection;
			CustomFormulaSource = other.CustomFormulaSource;
		}

		public ICustomFormulaSource CustomFormulaSource
		{
			get;
			protected set;
		}

		public string Injection
		{
			get { return m_Injection; }
			// Throws ArgumentException for any value ColumnInjectionSelection.TryParse returns
			// null for, leaving the previous value unchanged.
			set 
			{
				if (ColumnInjectionSelection.TryParse(value) == null)
					throw new ArgumentException("invalid value " + value, "value");

				m_Injection = value;
			}
		}
		public ColumnChannelSelection ChannelSelection
		{
			get { return ColumnChannelSelection.TryParse(this.FixedChannelName); }
		}
		public ColumnInjectionSelection InjectionSelection
		{
			// If the stored id does not parse, for example a string taken as-is by ReadFrom, this
			// falls back to a selected-injection mode selection instead of returning null.
			get { return ColumnInjectionSelection.TryParse(Injection) ?? new ColumnInjectionSelection(ColumnInjectionSelectionMode.SelectedInjection); }
		}
		

		public override ReportTableColumnHeader Clone()
		{
			return new IntegrationReportTableColumn(this);
		}

		/// <summary>
		/// In formatted output, the injection mode and injection formula appear only for comparison
		/// tables, while the channel formula is written for every table type.
		/// </summary>
		public override void WriteTo(ICmFormattedSerializationTarget target)
		{
			base.WriteTo(target);
			if (IsSerializingComparisonTable(target.Conditions))
			{
				target.WriteProperty(Resources.FORMATTED_INJECTION_SELECTION_MODE, InjectionSelection.ToDisplayName());
				target.WriteProperty(Resources.FORMATTED_INJECTION_HEADER_FORMULA, GetInjectionFormula());
			}
			target.WriteProperty(Resources.FORMATTED_CHANNEL_HEADER_FORMULA, GetChannelFormula());
		}
		protected override string GetFormattedFixedChannelName()
		{
			return ChannelSelection.ToDisplayName();
		}

		#region ReportTableColumn implementation
		public override ICustomFormulaSource GetCustomFormulaSource()
		{
			return CustomFormulaSource;
		}

		public override void SetCustomFormulaSource(ICustomFormulaSource source)
		{
			CustomFormulaSource = source;
		}
		#endregion
		#region ISerializable implementation
		/// <summary>
		/// Writes the injection id only for comparison tables; ReadFrom applies the same condition,
		/// so both sides agree on whether the key is present.
		/// </summary>
		public override void WriteTo(ICmSerializationTarget target)
		{
			base.WriteTo(target);
			if (IsSerializingComparisonTable(target.Conditions))
			{
				target.WriteString(InjectionID, m_Injection);
			}
		}
		public override void ReadFrom(ICmSerializationSource source)
		{
			base.ReadFrom(source);
			// Resetting first means a non-comparison read, or a comparison read that yields null,
			// ends with the selected-injection id rather than a value left over from before.
			m_Injection = null;
			if (IsSerializingComparisonTable(source.Conditions))
			{
				source.ReadString(InjectionID, out m_Injection, false);
			}
			if (m_Injection == null)
				m_Injection = ColumnInjectionSelection.SelectedInjectionId;
		}
		#endregion

		private static bool IsSerializingComparisonTable(ICmSerializationConditions conditions)
		{
			// The check is case-insensitive, so "Comparison" also matches; a null value compares
			// unequal and gives false.
			return string.Equals((string)conditions.GetDefinedValue("ReportTableType"), 
				"comparison", StringComparison.OrdinalIgnoreCase);
		}
	}

	/// <summary>
	/// Evaluation context for integration table cells. It exposes the current row peak and its
	/// injection, chromatogram, peak and component to report formulas, plus the tube and fraction
	/// when a formula is fraction-oriented.
	/// </summary>
	class IntegrationReportTableContext : ReportTableContextBase
	{
		readonly IntegrationReportTableBase m_Table;

		public IntegrationReportTableContext(IntegrationReportTableBase table)
			: base(table)
		{
			m_Table = table;
		}

		internal IntegrationReportTableBase Table { get { return m_Table; } }
		internal RowPeak RowPeak { get; private set; }
		private FractionCollectionInformation CurrentFracCollInfo { get; set; }

		public override IReportObjectDescription Description
		{
			get
			{
				// The description is built once and cached until UpdateDescription clears it, so
				// changes to the formula source or query only show after that call.
				if (m_Description == null)
				{
					ICustomFormulaSource customFormulaSource = GetCustomFormulaSource();
					IInjectionQueryDataItem queryDataItem = GetInjectionQueryDataItem();
					m_Description = new IntegrationReportTableContextDescription(this, queryDataItem, customFormulaSource);
				}
				return m_Description;
			}
		}
		public override void UpdateDescription()
		{
			m_Description = null;
		}

		private GroupStatisticsReportObject m_TableReportObject;
		IReportObjectDescription m_Description;
		/// <summary>
		/// Handles only the "table" identifier, returning a GroupStatisticsReportObject over the
		/// table that is created on first request and reused; every other identifier yields null.
		/// </summary>
		protected override ReportValue GetAdditionalValue(string identifier, IReportVariableArguments arguments)
		{
			ReportValue result = null;

			switch (identifier)
			{
				case "table":
					{
						if (m_TableReportObject == null)
						{
							m_TableReportObject = new GroupStatisticsReportObject(Table);
						}
						result = new ReportValue(m_TableReportObject);
						break;
					}
			}
			
			return result;
		}

		public void Prepare(IntegrationReportTableRow row, ColumnInstance column)
		{
			// Order matters: Prepare(RowPeak) clears Tube and Fraction, and PrepareFractionAndTube
			// then recomputes them for the same row and column.
			Prepare(column.SelectPeak(row));

			PrepareFractionAndTube(row, column);
		}

		public void Prepare(RowPeak rowPeak)
		{
			// Tube and Fraction are reset on every call; a null row peak also clears Injection,
			// Chromatogram, Peak and Component.
			this.RowPeak = rowPeak;
			this.Tube = null;
			this.Fraction = null;
			
			if (rowPeak == null)
			{
				Injection = null;
				Chromatogram = null;
				Peak = null;
				Component = null;
			}
			else
			{
				Injection = rowPeak.Injection;
				Peak = rowPeak.Peak;
				Chromatogram = rowPeak.Chromatogram;
				Component = rowPeak.Identification;
			}
		}

		/// <summary>
		/// Fraction-collection information is evaluated from the audit trail only when nothing is
		/// cached or the chromatogram or injection name differs, ignoring case; otherwise the
		/// cached result is reused across rows.
		/// </summary>
		private void SelectTubeAndFractionForRowPeak(RowPeak rowPeak)
		{
			if (rowPeak != null)
			{
				// Check if we must re-evaluate fraction collection information
				if (CurrentFracCollInfo == null ||
					rowPeak.Chromatogram != null && !string.Equals(rowPeak.Chromatogram.Name, m_CurrentChromatogramName, StringComparison.InvariantCultureIgnoreCase) ||
					rowPeak.Injection != null && !string.Equals(rowPeak.Injection.Name, m_CurrentInjectionName, StringComparison.InvariantCultureIgnoreCase))
				{
					// A missing chromatogram or injection is remembered as an empty name.
					m_CurrentChromatogramName = rowPeak.Chromatogram != null ? rowPeak.Chromatogram.Name : string.Empty;
					m_CurrentInjectionName = rowPeak.Injection != null ? rowPeak.Injection.Name : string.Empty;
					CurrentFracCollInfo = AuditTrailUtilities.EvaluateFractionCollectionInformation(rowPeak.Chromatogram);
				}
			}
			// Recalcut tube only if the current tube is not known.
			if (Tube == null && rowPeak != null && rowPeak.Peak != null && CurrentFracCollInfo != null && CurrentFracCollInfo.HasAnyTubes)
			{
				var tubeInformations = CurrentFracCollInfo.TubeInformations;
				// Takes the first tube whose start and end times both exist and strictly enclose
				// the peak apex X; for example, a tube from 2.0 to 3.0 matches an apex at 2.5 but
				// not one at exactly 3.0.
				Tube = tubeInformations.FirstOrDefault((t) => (
				                                          	rowPeak.Peak != null && 
				                                          	t.FractionStartTime.HasValue &&
				                                          	t.FractionEndTime.HasValue &&
				                                          	t.FractionStartTime.Value < rowPeak.Peak.ApexPoint.X &&
				                                          	t.FractionEndTime.Value > rowPeak.Peak.ApexPoint.X
				                                          ));
			}
			// A fraction is looked up only when a tube is known and the information reports
			// fractions; otherwise Fraction keeps its current value.
			if (Tube != null && CurrentFracCollInfo != null && CurrentFracCollInfo.HasAnyFractions)
				Fraction = CurrentFracCollInfo.GetFraction(Tube);
		}

		/// <summary>
		/// Names of the chromatogram and injection whose information is currently cached in
		/// CurrentFracCollInfo.
		/// </summary>
		string m_CurrentChromatogramName;
		string m_CurrentInjectionName;

		/// <summary>
		/// Injection name and per-signal fraction information cached for the all-channels lookup
		/// below.
		/// </summary>
		string m_PeakInjectionName;
		readonly List<FractionCollectionInformation> m_InjectionFractionInformation = new List<FractionCollectionInformation>();

		private void PrepareFractionAndTube(IntegrationReportTableRow row, ColumnInstance column)
		{
			// Check if column formula is fraction orientated:
			if (row == null || column == null || !IsFractionReportFormula(column.Formula)) return;

			// The row's own tube is set before the lookup, so SelectTubeAndFractionForRowPeak
			// skips the apex search whenever the row already carries one.
			Tube = row.FractionTube;

			RowPeak peak = column.SelectPeak(row);
			
			SelectTubeAndFractionForRowPeak(peak);

			// For a selected-channel column, the row's tube and fraction take precedence over
			// anything the lookup found.
			if (row.FractionTube != null && column.ChannelSelection.Mode == ColumnChannelSelectionMode.SelectedChannel)
			{
				Tube = row.FractionTube;
			}
			if (row.Fraction != null && column.ChannelSelection.Mode == ColumnChannelSelectionMode.SelectedChannel)
			{
				Fraction = row.Fraction;
			}
			// For an all-channels column, the fraction comes from the first signal chromatogram of
			// the peak's injection that has fractions and maps the current tube; the per-signal
			// information is rebuilt only when the injection name changes.
			if (column.ChannelSelection.Mode == ColumnChannelSelectionMode.AllChannels && Tube != null && peak != null && peak.Injection != null && peak.Injection.Signals != null)
			{
				// Check if we must re-evaluate fraction information
				if (!String.Equals(m_PeakInjectionName, peak.Injection.Name, StringComparison.InvariantCultureIgnoreCase))
				{
					m_PeakInjectionName = peak.Injection.Name;
					m_InjectionFractionInformation.Clear();
					foreach (ISignal signal in peak.Injection.Signals)
					{
						if (signal == null) continue;
						FractionCollectionInformation cfi = AuditTrailUtilities.EvaluateFractionCollectionInformation(signal.Chromatogram);
						if (cfi != null) m_InjectionFractionInformation.Add(cfi);
					}
				}
				foreach (var cfi in m_InjectionFractionInformation)
				{
					if (!cfi.HasAnyFractions) continue;
					var f = cfi.GetFraction(Tube);
					if (f != null) 
					{
						Fraction = f;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Header cells take peak data from the first row with a peak and the component from the
		/// first row whose identification is an IComponent. If injection or chromatogram is still
		/// unknown, they fall back to the column's default chromatogram reference.
		/// </summary>
		public void PrepareForHeaderRow(ColumnInstance columnInstance, List<IntegrationReportTableRow> rows)
		{
			IntegrationReportTableRow firstIntegrationRow = rows.FirstOrDefault(r => r.Peak != null);
			IntegrationReportTableRow firstComponentRow = rows.FirstOrDefault(r => r.PeakIdentification is IComponent);
			
			Prepare(firstIntegrationRow, columnInstance);
			// Component and Peak are overwritten after Prepare, so they can come from different
			// rows.
			Component = firstComponentRow != null ? firstComponentRow.PeakIdentification : null;
			Peak = firstIntegrationRow != null ? firstIntegrationRow.Peak : null;

			if (Injection == null)
				Injection = columnInstance.DefaultChromatogramReference.Injection;
			// The fallback chromatogram uses the component chosen above, which is passed as null
			// when it is not an IComponent.
			if (Chromatogram == null)
				Chromatogram = columnInstance.DefaultChromatogramReference.TryGetChromatogram(Component as IComponent);
		}
	}

	/// <summary>
	/// Describes the variables the integration context offers: first "table", then the standard
	/// variables built from the context's injection and processing method, or from null arguments
	/// when no context is given.
	/// </summary>
	class IntegrationReportTableContextDescription : ReportTableContextDescriptionBase
	{
		internal IntegrationReportTableContextDescription(IntegrationReportTableContext context, IInjectionQueryDataItem query, ICustomFormulaSource customFormulaSource) :
			base(Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.NAME_OF_INTEGRATION_TABLE_CONTEXT, HelpTopicId.RepVar_IntegrationTable)
		{
			var variableDescription = new ReportVariableDescription("table",
			                                                        Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.
				                                                        REPORT_OBJECT_INTEGRATION_TABLE, GroupStatisticsReportCategory.NeutralInstance,
			                                                        ReportVariableParameterDescription.NoParameters, (int)HelpTopicId.RepVar_IntegrationTable);
			AddVariableDescription(variableDescription);

			if (context != null)
				AddStandardVariables(context.Injection, context.ProcessingMethod, query, customFormulaSource);
			else
				AddStandardVariables(null, null, null, null);
		}
	}
}
