using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    ///     Provides helpful asynchronous helper methods for Tasks.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        ///     Waits for a Forms.Timer to reach its target.
        /// </summary>
        /// <param name="timer">The Timer to wait for.</param>
        /// <param name="timerCallback">
        ///     A callback that is executed every tick of the Timer. The task will complete once the
        ///     callback returns true.
        /// </param>
        /// <param name="cancellationToken">An optional token to cancel the wait.</param>
        /// <returns>Whether the Timer callback finished.</returns>
        public static async Task<bool> WaitForTimerAsync( this System.Windows.Forms.Timer timer, Func<bool> timerCallback, CancellationToken cancellationToken )
        {
            if ( timer == null )
            {
                throw new ArgumentNullException( "timer" );
            }
            if ( timerCallback == null )
            {
                throw new ArgumentNullException( "timerCallback" );
            }

            var completionSource = new TaskCompletionSource<bool>();
            EventHandler timerEventCallback = (sender, e) =>
            {
                // Cancellation is checked on each tick as well as through the registration, so a
                // cancelled wait ends at the next tick even when the callback runs. Once the
                // source is cancelled, a later TrySetResult has no effect, so the wait still
                // reports false.
                if ( cancellationToken.IsCancellationRequested )
                {
                    completionSource.TrySetCanceled();
                }

                // The callback runs on every tick until it returns true; TrySet rather than Set
                // because ticks can arrive after the task has already completed.
                if ( timerCallback() )
                {
                    completionSource.TrySetResult( true );
                }
            };

            // A registration is made only for a token that can fire; CancellationToken.None is
            // compared by value, so a default token skips this and the finally has nothing to
            // dispose.
            var registration = cancellationToken != CancellationToken.None
                ? new CancellationTokenRegistration?( cancellationToken.Register( () => completionSource.TrySetCanceled() ) )
                : null;
            try
            {
                // The handler is attached before Start so that the first tick cannot be missed.
                timer.Tick += timerEventCallback;
                timer.Start();
                return await completionSource.Task;
            }
            catch ( TaskCanceledException )
            {
                return false;
            }
            finally
            {
                // The timer is stopped and the handler detached on every exit path, so the
                // caller's timer ends up stopped even if it was running before the call.
                timer.Stop();
                timer.Tick -= timerEventCallback;
                if ( registration != null )
                {
                    registration.Value.Dispose();
                }
            }
        }

        /// <summary>
        ///     Waits for an event to fire.
        /// </summary>
        /// <param name="eventProvider">The object that owns the event to watch.</param>
        /// <param name="eventName">The name of the event to watch.</param>
        /// <param name="eventCallback">
        ///     A callback that is executed every time the event occurs. The task will complete once the
        ///     callback returns true.
        /// </param>
        /// <param name="cancellationToken">An optional token to cancel the wait.</param>
        /// <returns>Whether the event callback finished.</returns>
        public static async Task<bool> WaitForEventAsync( object eventProvider, string eventName, Func<object, EventArgs, bool> eventCallback, CancellationToken cancellationToken )
        {
            if ( eventProvider == null )
            {
                throw new ArgumentNullException( "eventProvider" );
            }
            // A blank name is rejected up front because the descriptor lookup below would find
            // nothing for it.
            if ( String.IsNullOrWhiteSpace( eventName ) )
            {
                throw new ArgumentNullException( "eventName" );
            }
            if ( eventCallback == null )
            {
                throw new ArgumentNullException( "eventCallback" );
            }

            var completionSource = new TaskCompletionSource<bool>();
            EventHandler eventCompletionSource = (sender, e) =>
            {
                if ( cancellationToken.IsCancellationRequested )
                {
                    completionSource.TrySetCanceled();
                }

                if ( eventCallback( sender, e ) )
                {
                    completionSource.TrySetResult( true );
                }
            };

            var registration = cancellationToken != CancellationToken.None
                ? new CancellationTokenRegistration?( cancellationToken.Register( () => completionSource.TrySetCanceled() ) )
                : null;
            EventDescriptor eventInfo = null;
            try
            {
                // The lookup ignores case. When no event with this name exists, nothing is
                // attached and the method falls through to return false without waiting.
                eventInfo = TypeDescriptor.GetEvents( eventProvider ).Find( eventName, true );
                if ( eventInfo != null )
                {
                    // The handler is an EventHandler, so this relies on the event accepting that
                    // delegate type.
                    eventInfo.AddEventHandler( eventProvider, eventCompletionSource );
                    return await completionSource.Task;
                }
            }
            catch ( TaskCanceledException ) { }
            finally
            {
                // eventInfo is non-null only once the lookup succeeded, so removal is attempted
                // only for a handler that may have been attached.
                if ( eventInfo != null )
                {
                    eventInfo.RemoveEventHandler( eventProvider, eventCompletionSource );
                }
                if ( registration != null )
                {
                    registration.Value.Dispose();
                }
            }
            // Reached on cancellation or when the event was not found; both report that the
            // condition was not met.
            return false;
        }

        /// <summary>
        ///     Waits for a property change.
        /// </summary>
        /// <param name="propertyChangeProvider">The object that wants to notify of a property change.</param>
        /// <param name="propertyChangeCallback">
        ///     A callback that is executed every time the propertyChanged event occurs. The task will complete
        ///     once the callback returns true. 
        /// </param>
        /// <param name="cancellationToken">An optional token to cancel the wait.</param>
        public static async Task<bool> WaitForPropertyChangeAsync( INotifyPropertyChanged propertyChangeProvider, Func<object, PropertyChangedEventArgs, bool> propertyChangeCallback, CancellationToken cancellationToken )
        {
            if ( propertyChangeProvider == null )
            {
                throw new ArgumentNullException( "propertyChangeProvider" );
            }
            if ( propertyChangeCallback == null )
            {
                throw new ArgumentNullException( "propertyChangeCallback" );
            }

            var completionSource = new TaskCompletionSource<bool>();
            PropertyChangedEventHandler eventCompletionSource = (sender, e) =>
            {
                if ( cancellationToken.IsCancellationRequested )
                {
                    completionSource.TrySetCanceled();
                }

                if ( propertyChangeCallback( sender, e ) )
                {
                    completionSource.TrySetResult( true );
                }
            };

            var registration = cancellationToken != CancellationToken.None
                ? new CancellationTokenRegistration?( cancellationToken.Register( () => completionSource.TrySetCanceled() ) )
                : null;
            try
            {
                // Subscribing inside the try means the finally always unsubscribes, so a cancelled
                // or completed wait does not keep the closure alive through the provider.
                propertyChangeProvider.PropertyChanged += eventCompletionSource;
                return await completionSource.Task;
            }
            catch ( TaskCanceledException )
            {
                return false;
            }
            finally
            {
                propertyChangeProvider.PropertyChanged -= eventCompletionSource;
                if ( registration != null )
                {
                    registration.Value.Dispose();
                }
            }
        }
    }
}
