/*
 * Supplies the row context for a table of frames taken from an injection's sieve results.
 * Initialize clears the current frame and takes the injection from the context helper.
 * GetFilteredAndSortedFrames then loads that injection's sieve results, counts every frame, and
 * passes them through FilterAndSortFrames, which applies the optional frame query and a
 * formula-based sort. The caller then sets Frame for each row, and GetValue answers the "frame"
 * identifier with a report object for that frame, leaving every other identifier to the base
 * context.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Mivotor.Chromeleon.Common.InjectionQuery.Sieve;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.Chromeleon.SieveData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
	using Frame = Brimerel.Chromeleon.SieveData.Frame;

	internal class FrameTableContext : ReportTableContextBase
	{
		#region Fields

		private readonly FrameTable m_Table;
		private IReportObjectDescription m_Description;
		/// <summary>
		/// The frame of the row being evaluated; it is null after Initialize until a caller sets
		/// it.
		/// </summary>
		private Frame m_Frame;

		#endregion

		#region Constructor

		public FrameTableContext(FrameTable table)
			: base(table)
		{
			m_Table = table;
		}

		#endregion

		#region Properties

		public FrameTable Table
		{
			[DebuggerStepThrough]
			get { return m_Table; }
		}

		public Frame Frame
		{
			[DebuggerStepThrough]
			get { return m_Frame; }
			set { m_Frame = value; }
		}

		public override IReportObjectDescription Description
		{
			get
			{
				// The description is built lazily and kept until UpdateDescription clears it.
				if (m_Description == null)
				{
					m_Description = new FrameTableContextDescription();
				}
				return m_Description;
			}
		}

		#endregion

		#region Methode

		public void Initialize(DataPresentationContextHelper contextHelper)
		{
			if (contextHelper == null)
			{
				throw new ArgumentNullException("contextHelper");
			}

			// Clears the previous frame so that no stale row survives a change of sample.
			m_Frame = null;
			Injection = contextHelper.CurrentSample;
		}

		public IList<Frame> GetFilteredAndSortedFrames(FrameTableProperties properties, out int unfilteredFramesCount, out string error)
		{
			if (properties == null)
			{
				throw new ArgumentNullException("properties");
			}

			unfilteredFramesCount = 0;
			error = string.Empty;

			if (Injection == null)
			{
				return null;
			}

			SieveResults sieveResults;
			try
			{
				bool sieveResultsExists;
				// A missing results file gives a resource error message; if the check itself
				// cannot be made, the code still tries to load the results.
				if (Injection.TryCheckSieveResultsFile(out sieveResultsExists) && !sieveResultsExists)
				{
					error = FrameTableResource.MissingSieveResultsError;
					return null;
				}

				sieveResults = Injection.GetSieveResults(true);
			}
			catch (Exception e)
			{
				// Any failure while checking or loading becomes the error text. A null return with
				// an empty error means there was no injection or no results, not a failure.
				error = e.Message;
				sieveResults = null;
			}

			if (sieveResults == null)
			{
				return null;
			}

			// The count is taken before filtering, so a caller can show, for example, 12 of 40
			// frames.
			unfilteredFramesCount = sieveResults.Frames.Count();
			IList<Frame> result = FilterAndSortFrames(sieveResults.Frames, Injection, properties);

			return result;
		}

		public static IList<Frame> FilterAndSortFrames(IEnumerable<Frame> frames, IInjection injection, FrameTableProperties properties)
		{
			if (properties == null)
			{
				throw new ArgumentNullException("properties");
			}

			// A null query keeps every frame. ToList makes a new list, so sorting never reorders
			// the sieve results' own sequence.
			IEnumerable<Frame> filteredFrames = properties.FrameQuery == null ? frames : FrameQueryExecution.ExecuteQuery(properties.FrameQuery, frames);
			List<Frame> sortedFrames = filteredFrames.ToList();
			// Sorting happens only when the default order is off and a formula is given; otherwise
			// the query's order is kept. List.Sort is not stable, so frames that compare equal may
			// swap places.
			if (!properties.UseDefaultSortOrder && !string.IsNullOrEmpty(properties.SortFormula))
			{
				sortedFrames.Sort(new FrameComparer(injection, properties.SortFormula));
			}
			return sortedFrames;
		}

		public override void UpdateDescription()
		{
			// The next read of Description builds a fresh instance.
			m_Description = null;
		}

		protected override ReportValue GetAdditionalValue(string identifier, IReportVariableArguments arguments)
		{
			// Returning null makes the base GetValue turn any unmatched identifier into an
			// unknown-variable error value.
			return null;
		}

		public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
		{
			ReportValue value;
			// The match ignores case. A frame report object is built even when Frame is null.
			if (string.Equals(identifier, "frame", StringComparison.InvariantCultureIgnoreCase))
			{
				FrameReportObject frameReportObject = new FrameReportObject(Frame);
				value = new ReportValue(frameReportObject);
			}
			else
			{
				value = base.GetValue(identifier, arguments);
			}

			return value;
		}

		#endregion
	}
}
