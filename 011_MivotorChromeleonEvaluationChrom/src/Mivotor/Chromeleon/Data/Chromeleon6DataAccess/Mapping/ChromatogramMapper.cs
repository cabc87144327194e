/*
 * Loads a chromatogram's data from a Chromeleon 6 source into its model. LoadData runs inside an
 * initialization scope. It marks the model invalid and imported, then uses a Cm6Context to
 * evaluate report formulas on the CM6 chromatogram. A manipulated chromatogram, or one with manual
 * peak assignments, gets a fresh random dependency hash. Fixed calibration injections are
 * converted to frozen results. Otherwise the model is rebuilt only when manual assignments exist.
 */
using System;
using System.Runtime.InteropServices;
using CM6SDKLib;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;
using Mivotor.Chromeleon.Evaluation.Chromatogram;
using Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring;
using Mivotor.Chromeleon.Evaluation.Chromatogram.ImportedResults;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation;
using Mivotor.Common.Utilities;
using JetBrains.Annotations;
using log4net;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
	/// <summary>
	///    Mapper for <see cref="IChromatogram" /> that uses an <see cref="Chromeleon6ImportFramework" /> to load the underlying
	///    chromatogram data for V6.
	/// </summary>
	/// <remarks>
	///    This mapper is called by <see cref="Chromeleon6ConnectionAdapter" />.
	/// </remarks>
	[UsedImplicitly]
	internal class ChromatogramMapper : BaseChromeleon6Mapper
	{
		private static readonly ILog s_Log = LogManager.GetLogger( LogNames.ShortName( typeof( ChromatogramMapper ) ) );

		public ChromatogramMapper( Chromeleon6ConnectionAdapter adapter ) : base( adapter, typeof( IChromatogram ) )
		{
			// Register Chromatogram importer.
			if ( InjectionMapper.Cm6ChromatogramImporter == null )
			{
				// Sets the shared importer only when none is registered, so creating more mappers
				// keeps the first instance.
				InjectionMapper.Cm6ChromatogramImporter = new Chromeleon6ChromatogramImporter();
			}
		}

		//==============================================================================
		// BaseMapper implementation

		#region Overrides of BaseMapper<CmChromatogram>

		/// <inheritdoc />
		public override void LoadData( IDataItem item )
		{
			var chromatogram = (Chromatogram) item;
			var chmData = chromatogram.Data;

			using ( new InitializationScope( chromatogram ) )
			{
				InitializeCreationAndUpdateTime( chmData );

				ChromatogramModel cm7Model = chromatogram.Model;
				cm7Model.IsValid = false;

				chromatogram.SetImported( "Chromeleon 6" );

				var cm6Context = new Cm6Context( this, chromatogram );

				cm7Model.ManipulationInfo = cm6Context.GetManipulationInfo();
				// The hash is null unless the chromatogram is manipulated.
				cm7Model.ManipulationHash = CreateRandomDependencyHashIf( cm7Model.Manipulated );

				bool hasManualAssignments = cm6Context.IsManuallyAssigned();
				cm7Model.ManualAssignmentsHash = CreateRandomDependencyHashIf( hasManualAssignments );

				if ( cm7Model.IsUsedAsFixedCalibrationInjection )
				{
					ConvertToFrozenResults( chromatogram, cm6Context.ChromatogramLocation );
				}
				else if ( hasManualAssignments )
				{
					UpdateModel( chromatogram, cm6Context.ChromatogramLocation );
				}
			}
		}

		private static DependencyHash CreateRandomDependencyHashIf( bool flag )
		{
			if ( !flag ) return null;
			// A new GUID each time, so each load gives a hash that differs from any earlier one.
			var bytes = Guid.NewGuid().ToByteArray();
			return new DependencyHash( DependencyHashProvider.InitialHashAlgorithmVersion, bytes );
		}

		private static void ConvertToFrozenResults(
			Chromatogram chromatogram, CmObjLocation cm6ChmLocation )
		{
			ChromatogramModel model = chromatogram.Model;
			// Set before UpdateModel runs, so the update already sees the model as holding frozen
			// results.
			model.HasFrozenResults = true;

			UpdateModel( chromatogram, cm6ChmLocation );

			// Reads model.Peaks only after UpdateModel has run, turning the resulting peaks into
			// frozen manual assignments.
			model.FrozenComponentAssignments
				.AddMany( PeakListHelper.CreateManualComponentAssignments( model.Peaks, null ) );
		}

		private static void UpdateModel( Chromatogram chromatogram, CmObjLocation cm6ChmLocation )
		{
			ChromatogramModel model = chromatogram.Model;

			model.DelayTime = Chromeleon6ChromatogramImporter.GetDelayTime( cm6ChmLocation );

			ChromatogramModel m = model;
			DateTime? dateTime = Chromeleon6ChromatogramImporter.GetBlankRunInjectTime( cm6ChmLocation );
			// A missing blank run inject time stays null. A present one is converted using the
			// offset implied by its DateTime kind.
			m.BlankRunInjectionTime = ( dateTime != null )
				? new DateTimeOffset( (DateTime) dateTime )
				: null;

			var updater = new ChromatogramUpdater(
				chromatogram, ignored => ChromatogramUpdater.CreateImportedChromatogramModelBuilder( model ) );

			updater.UpdateThisModelOnly();
		}

		#endregion

		private class Cm6Context
		{
			public Cm6Context( ChromatogramMapper mapper, Chromatogram cm7Chromatogram )
			{
				CmInt = SharedCmInt.Instance;
				// Also sets ChromatogramLocation as a side effect. Later formula calls evaluate
				// against that location.
				Chromatogram = GetCm6ChromatogramOf( mapper, cm7Chromatogram );
			}

			private CmInt CmInt { get; set; }

			private CmChromatogram Chromatogram { get; set; }

			internal CmObjLocation ChromatogramLocation { get; private set; }

			private CmChromatogram GetCm6ChromatogramOf( ChromatogramMapper mapper, Chromatogram cm7Chromatogram )
			{
				CmChromatogram chromatogram = null;
				try
				{
					// On a COMException the error is logged and Chromatogram stays null. The query
					// methods then return false or null.
					ChromatogramLocation = mapper.GetObjLocation( cm7Chromatogram );
					chromatogram = ChromatogramLocation.Chromatogram();
				}
				catch ( COMException ex )
				{
					s_Log.Error( "can't get CM6 chromatogram", ex );
				}
				return chromatogram;
			}

			internal bool IsManuallyAssigned()
			{
				if ( Chromatogram != null )
				{
					object result = ComputeReportVar( "chm.countIf(\"peak.assigned<>''\")" );

					// Any result that is not a double counts as not assigned. Example: 3.0
					// converts to 3, which gives true.
					if ( result is double )
					{
						int count = Convert.ToInt32( result );
						return count != 0;
					}
				}

				return false;
			}

			internal ManipulationInfo GetManipulationInfo()
			{
				ManipulationInfo info = null;

				if ( Chromatogram != null )
				{
					object result = ComputeReportVar( "chm.manipulated" );
					// Any case of "yes" counts as manipulated. Any other value, including a
					// non-string, leaves the info null.
					if ( "Yes".Equals( result as string, StringComparison.OrdinalIgnoreCase ) )
					{
						string manipulationOperator = GetManipulationOperator();
						DateTimeOffset? manipulationDateTime = GetManipulationDateTime();
						info = new ManipulationInfo( manipulationDateTime, manipulationOperator, Guid.Empty );
					}
				}

				return info;
			}

			private DateTimeOffset? GetManipulationDateTime()
			{
				DateTimeOffset? manipulationdateTime = null;

				object result = ComputeReportVar( "chm.manip_time" );
				if ( result is DateTime )
				{
					manipulationdateTime = new DateTimeOffset( (DateTime) result );
				}

				return manipulationdateTime;
			}

			private string GetManipulationOperator()
			{
				var manipulationOperator = ComputeReportVar( "chm.manip_operator" ) as string;

				// An empty operator and the literal "n.a." both become null.
				if ( string.IsNullOrEmpty( manipulationOperator )
					|| manipulationOperator.Equals( "n.a." ) )
				{
					manipulationOperator = null;
				}

				return manipulationOperator;
			}


			private object ComputeReportVar( string formula )
			{
				return CmInt.Result( formula, ChromatogramLocation, null );
			}
		}
	}
}
