using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.PeakMatching;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
	internal class ComponentAssignment
	{
		private static IList<Guid> s_EmptyReadonlyCandidateList;

		private readonly IList<Guid> m_CandidateComponentCopiedIds;
		private readonly IComponent m_AssignedComponent;
		private readonly double? m_ExpectedTime;
		private readonly double? m_ExpectedWindow;
		private readonly string m_ArbitraryName;
		private readonly ManualComponentAssignment m_ManualComponentAssignment;
		private readonly bool m_Frozen;

		private static IList<Guid> EmptyReadonlyCandidateList
		{
			get
			{
				// Created lazily without locking; two threads may each build one, which is
				// harmless because both are empty and read-only.
				if ( s_EmptyReadonlyCandidateList == null )
				{
					s_EmptyReadonlyCandidateList = new List<Guid>( 0 ).AsReadOnly();
				}

				return s_EmptyReadonlyCandidateList;
			}
		}

		public IComponent AssignedComponent
		{
			get { return m_AssignedComponent; }
		}

		public IList<Guid> CandidateComponentCopiedIds
		{
			get
			{
				if ( m_CandidateComponentCopiedIds != null )
				{
					// A fresh read-only copy is returned each time, so callers cannot change the
					// stored candidate list.
					return m_CandidateComponentCopiedIds.ToList().AsReadOnly();
				}

				// When no candidate list was given, the assigned component alone is the candidate;
				// with no component either, the list is empty.
				if ( AssignedComponent == null )
				{
					return EmptyReadonlyCandidateList;
				}

				return new List<Guid>( 1 ) {AssignedComponent.CopiedId};
			}
		}

		public double? ExpectedTime
		{
			get { return m_ExpectedTime; }
		}

		public double? ExpectedWindow
		{
			get { return m_ExpectedWindow; }
		}

		public string ArbitraryName
		{
			get { return m_ArbitraryName; }
		}

		public string Name
		{
			get
			{
				// An arbitrary name takes precedence over the component name; with neither, the
				// result is an empty string, never null.
				var name = string.Empty;

				if ( !string.IsNullOrEmpty( m_ArbitraryName ) )
				{
					name = m_ArbitraryName;
				}
				else if ( AssignedComponent != null )
				{
					name = AssignedComponent.Name.Value;
				}

				return name;
			}
		}

		public ManualComponentAssignment ManualComponentAssignment
		{
			get { return m_ManualComponentAssignment; }
		}

		public bool Frozen
		{
			get { return m_Frozen; }
		}

		/// <summary>
		///    Creates a "assignment" that represents "nothing is assigned" only.
		/// </summary>
		/// <param name="frozen">Tells whether this assignment is frozen (<c>true</c>) or not (<c>false</c>).</param>
		public ComponentAssignment( bool frozen = false )
		{
			// The "nothing assigned" assignment always reports an empty candidate list, not one
			// built from a component.
			m_CandidateComponentCopiedIds = EmptyReadonlyCandidateList;
			m_Frozen = frozen;
		}

		/// <summary>
		///    Creates an assignment of the given component.
		/// </summary>
		/// <param name="component">The <see cref="IComponent">component</see> to assign.</param>
		/// <param name="window">
		///    the window where the component is supposed to elute. If this information is already
		///    available it should be given, so it does avoid a temporary computation of a
		///    <see cref="IPeakMatchingContext" /> if it is used later.
		/// </param>
		/// <param name="candidates">A list with all candidates that were part of the peak matching context.</param>
		public ComponentAssignment( IComponent component, RetentionWindow window = null, Guid[] candidates = null )
		{
			m_AssignedComponent = component;

			if ( window != null )
			{
				m_ExpectedTime = window.Time;
				m_ExpectedWindow = window.HalfWidth;
			}

			// The candidates array may be null; the CandidateComponentCopiedIds property then
			// falls back to the assigned component.
			m_CandidateComponentCopiedIds = candidates;
		}

		/// <summary>
		///    Creates a "manually assigned" peak to a given component.
		/// </summary>
		/// <param name="manualComponentAssignment">
		///    The reference to the manual component assignment that should be
		///    found in the IR method. Can be <c>null</c>.
		/// </param>
		/// <param name="arbitraryName">An arbitrary component name</param>
		/// <param name="frozen">Whether the component assignment is frozen to escape further re-computations.</param>
		internal ComponentAssignment( ManualComponentAssignment manualComponentAssignment, string arbitraryName, bool frozen )
		{
			m_ManualComponentAssignment = manualComponentAssignment;
			m_ArbitraryName = arbitraryName;
			m_Frozen = frozen;
		}

		/// <summary>
		///    Creates a "manually assigned" peak to a given component.
		/// </summary>
		/// <param name="manualComponentAssignment">
		///    The reference to the manual component assignment that should be
		///    found in the IR method. Can be <c>null</c>.
		/// </param>
		/// <param name="component">The <see cref="IComponent">component</see> to assign.</param>
		/// <param name="window">The retention window.</param>
		/// <param name="frozen">Whether the component assignment is frozen to escape further re-computations.</param>
		internal ComponentAssignment( ManualComponentAssignment manualComponentAssignment, IComponent component,
			RetentionWindow window, bool frozen )
			: this( component, window )
		{
			m_ManualComponentAssignment = manualComponentAssignment;
			m_Frozen = frozen;
		}
	}
}
