using System;
using System.ComponentModel;
using System.Threading;
using log4net;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring
{
	/// <summary>
	/// A helper class that is responsible to break a chromatogram's binding when 
	/// its injection or the injection's processing method or other suffer property change.
	/// </summary>
	/// <remarks>It relies on <see cref="INotifyPropertyChanged.PropertyChanged"/> mechanism, thus 
	/// the dependency source class has to notify all potential dependency changes properly.</remarks>
	/// <seealso cref="IDependency"/>
	internal class ChromatogramInjectionBinding : IDisposable
	{
		//==============================================================================
		// Static fields 

		private static readonly ILog s_Log = LogManager.GetLogger( typeof( ChromatogramInjectionBinding ) );

		//==============================================================================
		// Private fields

		/// <summary>
		/// Weak reference to the <see cref="Chromatogram"/> that is bound to the <see cref="Injection"/>.
		/// </summary>
		private readonly WeakReference<IChromatogramInvalidationTarget> m_WeakChromatogramReference;

		private IInjection m_Injection;

		/// <summary>
		/// the injection's processing method is autmatically computed. Depending on the new result, 
		/// this binding object has to be updated.
		/// </summary>
		private ChromatogramProcessingMethodBinding m_ProcessingMethodBinding;

		private bool m_HandledDataDisposingEvent;

		//==============================================================================
		// Read-only properties

		public IInjection Injection
		{
			get { return m_Injection; }
		}

		public IChromatogramInvalidationTarget Chromatogram
		{
			get
			{
				IChromatogramInvalidationTarget chromatogram;
				// Returns null once the chromatogram has been collected or released by Dispose.
				m_WeakChromatogramReference.TryGetTarget( out chromatogram );
				return chromatogram;
			}
		}

		/// <summary>
		/// Gets the <see cref="IProcessingMethod"/> that the underlying injection is associated with.
		/// </summary>
		public IProcessingMethod ProcessingMethod
		{
			get
			{
				if ( m_ProcessingMethodBinding == null ) return null;
				return m_ProcessingMethodBinding.ProcessingMethod;
			}
		}

		internal ChromatogramProcessingMethodBinding ProcessingMethodBinding
		{
			get { return m_ProcessingMethodBinding; }
		}

		public bool IsDisposed
		{
			// Dispose clears m_Injection, and it is null nowhere else, so it serves as the
			// disposed flag.
			get { return m_Injection == null; }
		}

		/// <summary>
		/// Create a helper binding to support the chromatogram with the native injection.
		/// This framework allows to set the underlying injection to null so that the dependency binding
		/// helper can rebuild the binding later. To make it simple that a chromatogram only has one
		/// dependency binding. This helper is created only when the data item loads its data. 
		/// There is no clear evidence to support the affection between a chromatogram and the native
		/// injection would change.
		/// </summary>
		/// <param name="chromatogram"></param>
		/// <param name="injection"></param>
		public ChromatogramInjectionBinding( IChromatogramInvalidationTarget chromatogram, IInjection injection )
		{
			m_WeakChromatogramReference = new WeakReference<IChromatogramInvalidationTarget>( chromatogram );
			m_Injection = injection;

			// Validate ChromatogramData whenever the injection's data changes
			// (this comes in two flavors: when the component is removed from the parent or when it is remove from the database (DeleteFromDatabase)
			injection.PropertyChanged += OnInjectionPropertyChanged;

			// Validate ChromatogramData whenever the injection is comitted
			injection.Committed += OnInjectionCommitted;

			// Validate ChromatogramData whenever the injection is data disposed
			injection.DataDisposed += OnInjectionDataDisposed;

			// There is a race condition between data loading for injection and chromatogram. The data loading happens in the 
			// LoadData() method and Revert() is the dispose of the ite's data. When they are called, the data item is always
			// committed in order to notify other objects (the in-memories beheavor when the data is partly loaded like chm.Name works). 
			// Hence, the notification for the changing in the processing method cannot be received by the in-memory chm since
			// it itself is not monitoring anything else in CM7 Core.
			// To resolve this issue, we have to extend the lifetime for the in-memory chm if the injection is disposing the data 
			// and listening to the event.
			injection.DataDisposing += OnInjectionDataDisposing;

			// The binding attaches last, after all handlers are registered, so later injection
			// changes are not missed.
			AttachTo( FindProcessingMethodForInjection() );
		}

		/// <summary>
		/// Binds <see cref="m_Injection" /> to the current processing method of <paramref name="method" />.
		/// </summary>
		private void AttachTo( IProcessingMethod method )
		{
			if ( method == null ) return;

			try
			{
				// Several bindings can share one processing method binding, so changes to it are
				// made under a lock on that object.
				m_ProcessingMethodBinding = ChromatogramProcessingMethodBinding.GetOrCreateFor( method );

				bool gotLock = false;
				try
				{
					Monitor.Enter( m_ProcessingMethodBinding, ref gotLock );

					m_ProcessingMethodBinding.Add( this );

					// A data-disposing event handled before this attach left a reload depth that
					// must also be counted on the new method binding; detaching removes it again.
					if ( m_HandledDataDisposingEvent ) m_ProcessingMethodBinding.IncreaseDataItemReloadDepth();
				}
				finally
				{
					if ( gotLock ) Monitor.Exit( m_ProcessingMethodBinding );
				}
			}
			catch ( Exception ex )
			{
				// Attach failures are logged and reported on the chromatogram instead of being
				// thrown out of constructors and event handlers.
				s_Log.Error( "can't attach chromatogram to processing method", ex );

				IChromatogramInvalidationTarget chrom;
				if ( m_WeakChromatogramReference.TryGetTarget( out chrom ) )
				{
					chrom.SetError( ex );
				}
			}
		}

		private void DetachFromProcessingMethod()
		{
			if ( m_ProcessingMethodBinding == null ) return;

			bool gotLock = false;
			try
			{
				Monitor.Enter( m_ProcessingMethodBinding, ref gotLock );

				m_ProcessingMethodBinding.Remove( this );

				if ( m_HandledDataDisposingEvent ) m_ProcessingMethodBinding.DecreaseDataItemReloadDepth();
			}
			finally
			{
				if ( gotLock ) Monitor.Exit( m_ProcessingMethodBinding );
			}

			// dispose ProcessingMethodBinding if it is orphaned (when injection is removed from IR method)
			if ( m_ProcessingMethodBinding.IsOrphaned ) m_ProcessingMethodBinding.Dispose();

			m_ProcessingMethodBinding = null;
		}

		//==============================================================================
		// Event handling

		private void OnInjectionPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			if ( IsDisposed ) return;

			// The absence of PropertyName indicates that all properties has changed (see MSDN)
			string propertyName = e.PropertyName;
			// An empty property name means all properties changed, so the binding is rebuilt even
			// when the method did not change, and the peak list is cleared.
			if ( string.IsNullOrEmpty( propertyName ) )
			{
				RebuildBinding( FindProcessingMethodForInjection() );
			}
			else if ( propertyName.Equals( "ProcessingMethodName" ) || propertyName.Equals( "Parent" ) )
			{
				RebuildBindingIfProcessingMethodHasChanged( FindProcessingMethodForInjection() );
			}
		}

		private void OnInjectionCommitted( object sender, DataItemCommittedEventArgs e )
		{
			if ( IsDisposed ) return;

			RebuildBindingIfProcessingMethodHasChanged( FindProcessingMethodForInjection() );
		}

		private void RebuildBindingIfProcessingMethodHasChanged( IProcessingMethod newProcessingMethod )
		{
			// Reference comparison: a different instance of the same method still triggers a
			// rebuild.
			if ( !ReferenceEquals( newProcessingMethod, ProcessingMethod ) ) RebuildBinding( newProcessingMethod );
		}

		private void RebuildBinding( IProcessingMethod newProcessingMethod )
		{
			DetachFromProcessingMethod();
			AttachTo( newProcessingMethod );

			// Clear the chromatogram's data whenever the injection has changed
			if ( ProcessingMethodBinding == null || ProcessingMethodBinding.DataItemReloadDepth == 0 )
			{
				ChromatogramProcessingMethodBinding.InvalidatePeakListWithoutHashComputation( Chromatogram, true );
			}
		}

		private IProcessingMethod FindProcessingMethodForInjection()
		{
			var injection = Injection;
			return injection == null ? null : injection.TryGetProcessingMethodOrParent();
		}

		private void OnInjectionDataDisposing( object sender, DisposeEventArgs e )
		{
			if ( ProcessingMethodBinding != null )
			{
				// The flag pairs this increase with exactly one decrease in
				// OnInjectionDataDisposed or in a detach.
				m_HandledDataDisposingEvent = true;
				ProcessingMethodBinding.IncreaseDataItemReloadDepth();
			}
		}

		private void OnInjectionDataDisposed( object sender, DisposeEventArgs e )
		{
			// Without an earlier disposing event there is nothing to undo, so the depth is never
			// decreased below what was added.
			if ( !m_HandledDataDisposingEvent ) return;

			m_HandledDataDisposingEvent = false;
			if ( ProcessingMethodBinding != null )
			{
				ProcessingMethodBinding.DecreaseDataItemReloadDepth();
			}
		}

		//==============================================================================
		// Disposing

		public void Dispose()
		{
			// Calling Dispose again does nothing.
			if ( m_Injection == null ) return;

			m_Injection.PropertyChanged -= OnInjectionPropertyChanged;
			m_Injection.Committed -= OnInjectionCommitted;
			m_Injection.DataDisposed -= OnInjectionDataDisposed;
			m_Injection.DataDisposing -= OnInjectionDataDisposing;
			// Detach runs while the disposing flag is still set, so any outstanding reload depth
			// is released.
			DetachFromProcessingMethod();

			m_Injection = null;

			IChromatogramInvalidationTarget chrom = Chromatogram;
			// The chromatogram is told only if it is still alive; the weak reference is then
			// cleared so it is never notified twice.
			if ( chrom != null ) chrom.BindingToInjectionDisposed();

			m_WeakChromatogramReference.SetTarget( null );
		}
	}
}
