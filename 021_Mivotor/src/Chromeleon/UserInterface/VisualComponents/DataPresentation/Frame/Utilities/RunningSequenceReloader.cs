using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities
{
	/// <summary>
	/// Provides a mechanism that:
	/// (a) Updates injections of a prepared sequence whenever these injections are reloaded
	/// (b) Without disturbing previously opened injections and without opening injections proactively,
	///     allows respective consumers to become aware of injection objects that did not exist
	///     before the instrument actually had executed them.
	/// </summary>
	public class RunningSequenceReloader
	{
		// SafeEventManager allows subscribers of these events to unsubscribe on any event callback.
		// This is needed to be able to add/remove subscribers during a callback operation.
		private readonly GenericEventManager<InjectionsChangedEventArgs>
			m_PreparingInjectionsReloaded =
				new GenericEventManager<InjectionsChangedEventArgs>();

		private readonly GenericEventManager<InjectionChangedEventArgs>
			m_StartedInjectionReloaded =
				new GenericEventManager<InjectionChangedEventArgs>();

		private readonly GenericEventManager<InjectionChangedEventArgs>
			m_FinishedInjectionReloaded =
				new GenericEventManager<InjectionChangedEventArgs>();

		/// <summary>
		/// Occurs whenever the prepared injections of the instrument were reloaded.
		/// Here the sender is expected to be an <see cref="RunningSequenceReloader"/> instance.
		/// The <see cref="InjectionsChangedEventArgs.InjectionUris"/> is expected to contain
		/// one or more injections that were reloaded.
		/// </summary>
		public event EventHandler<InjectionsChangedEventArgs> PreparingInjectionsReloaded
		{
			add { m_PreparingInjectionsReloaded.Add(value); }
			remove { m_PreparingInjectionsReloaded.Remove(value); }
		}

		/// <summary>
		/// Occurs whenever an instrument injection has just been reloaded after it was started.
		/// Here the sender is expected to be an <see cref="RunningSequenceReloader"/> instance.
		/// The <see cref="InjectionChangedEventArgs.InjectionUri"/> is expected to contain
		/// the <see cref="IInjection.Url"/> of the affected injection.
		/// </summary>
		public event EventHandler<InjectionChangedEventArgs> StartedInjectionReloaded
		{
			add { m_StartedInjectionReloaded.Add(value); }
			remove { m_StartedInjectionReloaded.Remove(value); }
		}

		/// <summary>
		/// Occurs whenever an instrument injection has just been reloaded
		/// somewhere after its instrument injection process already has executed.
		/// Here the sender is expected to be an <see cref="RunningSequenceReloader"/> instance.
		/// The <see cref="InjectionChangedEventArgs.InjectionUri"/> is expected to contain
		/// the <see cref="IInjection.Url"/> of the affected injection.
		/// </summary>
		public event EventHandler<InjectionChangedEventArgs> FinishedInjectionReloaded
		{
			add { m_FinishedInjectionReloaded.Add(value); }
			remove { m_FinishedInjectionReloaded.Remove(value); }
		}

		// Prevents construction without a sequence.
		private RunningSequenceReloader()
		{
		}

		// A held sequence that is bound to a instrument for event handling.
		private ISequence m_Sequence;
		private ISequence Sequence
		{
			get
			{
				return m_Sequence;
			}
			set
			{
				// Reassigning the same sequence is a no-op, so the instrument is not disconnected
				// and reconnected for nothing.
				if (value == m_Sequence)
					return;

				// The old instrument is detached before the field changes, so its events never
				// reach a reloader that now holds a different sequence.
				Instrument = null;

				m_Sequence = value;

				IInstrument instrument;
				// A sequence without an instrument URI, or whose instrument cannot be found,
				// leaves Instrument null, and no instrument events are received.
				if ((m_Sequence != null) &&
					(m_Sequence.InstrumentUri != null) &&
					DataPresentation_Extensions.InstrumentAccess.TryFindInstrument(m_Sequence.InstrumentUri, out instrument))
				{
					Instrument = instrument;
				}
			}
		}

		// A attached instrument that is bound to a sequence for event handling.
		private IInstrument m_Instrument;
		private IInstrument Instrument
		{
			get
			{
				return m_Instrument;
			}
			set
			{
				// Assigning the current instrument again must not subscribe the handlers a second
				// time.
				if (value == m_Instrument)
					return;

				if (m_Instrument != null)
				{
					// Handlers are removed before DisconnectAsync so no event arrives for an
					// instrument this reloader has already let go of.
					m_Instrument.PreparingInjectionsChanged -= OnPreparingInjectionsChanged;
					m_Instrument.InjectionStarted -= OnInjectionStarted;
					m_Instrument.InjectionEnded -= OnInjectionEnded;

					m_Instrument.DisconnectAsync(this);
				}

				m_Instrument = value;

				if (m_Instrument != null)
				{
					// Handlers are attached before ConnectAsync so events raised right after
					// connecting are not missed.
					m_Instrument.PreparingInjectionsChanged += OnPreparingInjectionsChanged;
					m_Instrument.InjectionStarted += OnInjectionStarted;
					m_Instrument.InjectionEnded += OnInjectionEnded;

					m_Instrument.ConnectAsync(this);
				}
			}
		}

		// Whenever a new reloader session is initiated with this constructor,
		// an event tracking and delayed reloading mechanism will be set up.
		private RunningSequenceReloader(ISequence sequence)
		{
			// Setting the property rather than the field is what subscribes to the instrument and
			// connects it.
			Sequence = sequence;
		}

		// Access to all initiated reloading sessions.
		private static readonly Dictionary<ISequence, RunningSequenceReloader> s_RegisteredReloaders =
			new Dictionary<ISequence, RunningSequenceReloader>();

		// A list of all registrants for each reloader instance.
		private readonly List<object> m_Registrants = new List<object>();

		/// <summary>
		/// Attaches the given registrant to a instance of <see cref="RunningSequenceReloader"/>.
		/// The <paramref name="sequence"/> parameter indicates the sequence instance that is expected
		/// to receive event notifications from an instrument. The <paramref name="registrant"/> parameter
		/// indicates an object that consumes these event notifications. The registrant may unregister
		/// itself after the event handling process, see <see cref="Unregister"/>.
		/// </summary>
		public static RunningSequenceReloader Register(ISequence sequence, object registrant)
		{
			if (sequence == null)
				throw new ArgumentNullException("sequence");

			if (registrant == null)
				throw new ArgumentNullException("registrant");

			RunningSequenceReloader reloader;
			// One reloader is shared per sequence instance; later registrants for the same
			// sequence get the existing one.
			if (!s_RegisteredReloaders.TryGetValue(sequence, out reloader))
			{
				reloader = new RunningSequenceReloader(sequence);
				s_RegisteredReloaders.Add(sequence, reloader);
			}

			// A registrant is counted once, so registering twice still needs only one Unregister
			// to release it.
			if (!reloader.m_Registrants.Contains(registrant))
				reloader.m_Registrants.Add(registrant);

			return reloader;
		}

		/// <summary>
		/// Unregisters the given registrant from a instance of <see cref="RunningSequenceReloader"/>.
		/// If the number of registrants reaches zero, event subscriptions will be automatically removed
		/// and the instance of <see cref="RunningSequenceReloader"/> will be discarded.
		/// </summary>
		public void Unregister(object registrant)
		{
			if (registrant == null)
				throw new ArgumentNullException("registrant");

			// Unregistering an unknown registrant is ignored, but it still triggers cleanup if no
			// registrants remain.
			if (m_Registrants.Contains(registrant))
				m_Registrants.Remove(registrant);

			if (m_Registrants.Count == 0)
			{
				// The sequence is read before Cleanup, because Cleanup sets it to null and the
				// dictionary key would be lost.
				if (Sequence != null)
				{
					if (s_RegisteredReloaders.ContainsKey(Sequence))
						s_RegisteredReloaders.Remove(Sequence);
				}

				// After Cleanup this instance has no instrument, no sequence and no subscribers; a
				// later Register creates a fresh reloader.
				Cleanup();
			}
		}

		// Holds an instance of an injection reloader that repeatedly reloads injections.
		private LazyInjectionReloader m_LazyInjectionReloader;
		/// <summary>
		/// Reloads the provided injection repeatedly until the provided callback
		/// confirms that the expected state has been reached.
		/// </summary>
		public void LazyReloadInjection(IInjection injection, Func<IInjection, bool> reloadedCallback)
		{
			// The lazy reloader is created on first use only, so reloaders that never poll do not
			// allocate one.
			if (m_LazyInjectionReloader == null)
				m_LazyInjectionReloader = new LazyInjectionReloader();

			m_LazyInjectionReloader.Reload(injection, reloadedCallback);
		}

		/// <summary>
		/// Reloads the provided injection and, if it is the running injection of its sequence,
		/// starts the lazy reloading mechanism for it.
		/// </summary>
		public void ReloadRunningInjection(IInjection injection)
		{
			// Any failure while reloading or checking the running state is swallowed, so an
			// instrument event handler never throws.
			try
			{
				ReloadInjection(injection);

				// Is it the currently running injection of the sequence?
				if ((injection.Sequence != null) &&
				    (injection == RunningInjectionReloader.GetRunningInjection(injection.Sequence)))
				{
					// Is the injection running or does it still lack acquired data?
					if ((injection.Status.Value == (int)InjectionStatus.Running) ||
						((injection.InjectTime.Value == null) ||
						 (injection.Signals.Count == 0)))
					{
						// Lazily update this injection until it gets executed.
						LazyReloadInjection(injection, StartedInjectionReloadedCallback);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reloads all prepared instrument queue injections and raises a related event.
		/// </summary>
		private void OnPreparingInjectionsChanged(object sender, InjectionsChangedEventArgs e)
		{
			// Make sure we're in a valid state
			var sequence = Sequence;
			// A handler can still fire after the sequence was cleared; cleaning up here detaches
			// the instrument so it stops.
			if (sequence == null)
			{
			    Cleanup();
                return;
            }

			// Sanity check
			if ((!e.InjectionUris.Any()) || (!IsInSequence(sequence, e.InjectionUris.First())))
				return;

			// Reload errors are swallowed, but the finally block still raises the event so
			// subscribers always hear about the change.
			try
			{
				// Loop through all contained injections and reload those that are available.
				// No need to intiate signal-low delayed update logic as this injection has not yet started.
				foreach (var injectionUri in e.InjectionUris)
				{
					// Client-side edits of an injection are discarded first, otherwise the reload
					// would either be blocked or mix stale edits with instrument data.
					DiscardInjectionModifications(sequence, injectionUri);

					var injection = sequence.GetInjectionFromSequence(injectionUri);
					if (injection != null)
						ReloadInjection(injection);
				}
			}
			catch
			{
			}
			finally
			{
				// Raised even when no injection could be reloaded, with the original instrument
				// arguments.
				m_PreparingInjectionsReloaded.RaiseEvent(e, this);
			}
		}

		/// <summary>
		/// Enables the delayed injection reloading logic (for the started injection) and raises
		/// a related event.
		/// </summary>
		private void OnInjectionStarted(object sender, InjectionChangedEventArgs e)
		{
			// Make sure we're in a valid state
			var sequence = Sequence;
			if (sequence == null)
			{
			    Cleanup();
                return;
            }

			// Sanity check
			if (!IsInSequence(sequence, e.InjectionUri))
				return;

			try
			{
				// Pending edits are discarded before the lookup so the reloaded injection reflects
				// the instrument state.
				DiscardInjectionModifications(sequence, e.InjectionUri);

				var injection = sequence.GetInjectionFromSequence(e.InjectionUri);
				// The sequence is only refreshed when the event URI's parent is this sequence's
				// own URL, not a redirected one, and only if the sequence has no client edits.
				if (injection == null)
				{
					// The started injection may not yet be known to the sequence.
					// Therefore, the sequence is reloaded first.
					if (UriHelper.IsUriMatch(sequence.Url, e.InjectionUri.ParentUri()) &&
						ReloadSequence(sequence))
					{
						injection = sequence.GetInjectionFromSequence(e.InjectionUri);
					}
				}

				if (injection != null)
					ReloadRunningInjection(injection);
			}
			catch
			{
			}
			finally
			{
				// Subscribers are notified once here on the event itself; the lazy callback may
				// notify again once data appears.
				m_StartedInjectionReloaded.RaiseEvent(e, this);
			}
		}

		/// <summary>
		/// Finishes the delayed injection reloading logic (for the ended injection) and raises
		/// a related event.
		/// </summary>
		private void OnInjectionEnded(object sender, InjectionChangedEventArgs e)
		{
			// Make sure we're in a valid state
			var sequence = Sequence;
			if (sequence == null)
			{
			    Cleanup();
                return;
            }

			// Sanity check
			if (!IsInSequence(sequence, e.InjectionUri))
				return;

			// Declared outside the try so the finally block can tell whether an injection was
			// found.
			IInjection injection = null;

			try
			{
				injection = sequence.GetInjectionFromSequence(e.InjectionUri);
				if (injection != null)
				{
					// An injection already Ended or Failed after this reload is reported right
					// away; otherwise polling continues until it reaches one of those states.
					ReloadInjection(injection);
					// No further polls if the injection has already ended or failed.
					if (injection.Status.Value != (int)InjectionStatus.Finished &&
						injection.Status.Value != (int)InjectionStatus.Interrupted)
					{
						LazyReloadInjection(injection, FinishedInjectionReloadedCallback);
					}
				}
			}
			catch
			{
			}
			finally
			{
				// With a known injection, its plot and report caches are cleared before
				// subscribers are told; otherwise the raw event is forwarded.
				if (injection != null)
					RaiseFinishedInjectionReloaded(injection, e);
				else
					m_FinishedInjectionReloaded.RaiseEvent(e, this);
			}
		}

		/// <summary>
		/// Detaches the instrument and the sequence and removes all event subscribers.
		/// </summary>
		private void Cleanup()
		{
			// Instrument is cleared first, and clearing Sequence then finds it already null, so
			// the instrument is disconnected only once.
			Instrument = null;
			Sequence = null;

            // Removing all subscribers means consumers must register again to receive any later
            // events.
            m_PreparingInjectionsReloaded.RemoveAll();
            m_StartedInjectionReloaded.RemoveAll();
            m_FinishedInjectionReloaded.RemoveAll();
        }

		/// <summary>
		/// Reloads the provided injection if it has changed externally.
		/// </summary>
		private static void ReloadInjection(IInjection injection)
		{
			try
			{
				// Only externally changed injections are reloaded; errors are ignored so callers
				// can reload repeatedly without guarding.
				if (injection.HasChangedExternally())
					injection.Reload();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Discards pending modifications of the given injection within the transaction context of the sequence.
		/// </summary>
		private static void DiscardInjectionModifications(ISequence sequence, Uri injectionUri)
		{
			var txContext = DataTransactionContext.GetTxContext(sequence);
			if (txContext != null)
			{
				var injectionName = injectionUri.ItemNameWithExtension();
				// The match uses only the item name with extension, ignoring case, so a modified
				// injection is found even if its full URL differs from the event URI.
				var injection = txContext.AllModifiedDataItems.OfType<IInjection>().FirstOrDefault(item =>
						string.Equals(item.Url.ItemNameWithExtension(), injectionName, StringComparison.OrdinalIgnoreCase));

				if (injection != null)
					txContext.DiscardItemModifications(injection);
			}
		}

		/// <summary>
		/// Performs a reloading of the provided sequence when it is unmodified by the client.
		/// </summary>
		private static bool ReloadSequence(ISequence sequence)
		{
			var txContext = DataTransactionContext.GetTxContext(sequence);
			// A sequence with unsaved client changes is not refreshed, so those changes are not
			// overwritten; false tells the caller no refresh happened.
			if ((txContext == null) || (!txContext.IsModified(sequence)))
			{
				var consoleProxy = ServiceLocator.GetService<IConsoleProxy>();
				if (consoleProxy != null)
				{
					consoleProxy.Refresh(sequence.Url, false);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Fires a related event that injection has just finished running.
		/// </summary>
		private static void RaiseFinishedInjectionReloaded(
			IInjection injection, InjectionChangedEventArgs args = null)
		{
			// Remove cached plot images of the injection.
			ChromatogramPlotCache.RemovePlotImages(injection);

			// Remove cached report values of the injection.
			ReportColumnCache.RemoveReportValues(new[] { injection });

			// Raise the private event, see event dispatching suite
			if ((injection.Sequence != null) && s_RegisteredReloaders.TryGetValue(injection.Sequence, out RunningSequenceReloader reloader))
			{
				// The event goes through the reloader registered for the injection's sequence; if
				// none is registered, caches are still cleared but nobody is notified.
				reloader.m_FinishedInjectionReloaded.RaiseEvent(
                args ?? new InjectionChangedEventArgs(injection.Url), reloader);
			}
		}

		/// <summary>
		/// A callback used within the mechanism of LazyInjectionReloader:
		/// tests whether the provided injection is no longer waiting for
		/// execution and then triggers a related event.
		/// </summary>
		private static bool StartedInjectionReloadedCallback(IInjection injection)
		{
			try
			{
				// The injection counts as started once it leaves Preparing, gets an inject time,
				// or has any signal.
				if ((injection.Status.Value != (int)InjectionStatus.Preparing) ||
					(injection.InjectTime.Value != null) ||
					(injection.Signals.Count > 0))
				{
					// Raise the private event, see event dispatching suite
					if ((injection.Sequence != null) &&
						(injection == RunningInjectionReloader.GetRunningInjection(injection.Sequence)) &&
						s_RegisteredReloaders.TryGetValue(injection.Sequence, out RunningSequenceReloader reloader))
					{
						// Notified only if it is still the sequence's running injection, so a
						// superseded injection raises no started event.
						reloader.m_StartedInjectionReloaded.RaiseEvent(
							new InjectionChangedEventArgs(injection.Url), reloader);
					}

					return true;
				}

				return false;
			}
			catch
			{
				// An exception returns true so polling stops instead of retrying a failing
				// injection forever.
				return true;
			}
		}

		/// <summary>
		/// A callback used within the mechanism of LazyInjectionReloader:
		/// tests whether the status of provided injection is set to
		/// <see cref="InjectionStatus.Finished"/> or <see cref="InjectionStatus.Interrupted"/>
		/// and then triggers a related event.
		/// </summary>
		private static bool FinishedInjectionReloadedCallback(IInjection injection)
		{
			try
			{
				// Only Ended or Failed end the polling; any other status returns false and the
				// injection is reloaded again.
				if ((injection.Status.Value == (int)InjectionStatus.Finished) || (injection.Status.Value == (int)InjectionStatus.Interrupted))
				{
					RaiseFinishedInjectionReloaded(injection);
					return true;
				}

				return false;
			}
			catch
			{
				// On an exception polling stops, and no finished event is raised.
				return true;
			}
		}

		/// <summary>
		/// Validates that the given uri of an injection belongs to the
		/// given sequence reference.
		/// </summary>
		private static bool IsInSequence(ISequence sequence, Uri uri)
		{
			if (uri != null)
			{
				var parentUri = uri.ParentUri();
				if (parentUri != null)
				{
					// A parent that matches neither the sequence URL nor its redirect targets is
					// rejected, as is a URI without a parent.
					if (UriHelper.IsUriMatch(parentUri, sequence.Url))
						return true;

					IRedirectInfo redirectInfo;
					if (sequence.TryGetRedirectInfo(out redirectInfo) && (redirectInfo != null))
					{
						// Either redirect direction is accepted, so events addressed to the
						// original or the redirected location both belong to this sequence.
						return
							((redirectInfo.RedirectUrl != null) &&
							 UriHelper.IsUriMatch(redirectInfo.RedirectUrl, parentUri)) ||
							((redirectInfo.OriginalUrl != null) &&
							 UriHelper.IsUriMatch(redirectInfo.OriginalUrl, parentUri));
					}
				}
			}

			return false;
		}
	}
}
