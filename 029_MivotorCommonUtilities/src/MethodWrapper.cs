/*
 * Runs delegates inside a catch-all: MethodWrapper invokes an action or function and passes any
 * exception to a fail handler, returning that handler's result where there is one. The overloads
 * that take arguments capture them in a lambda and reuse the basic forms. EventHandlerExtensions
 * raises an event on a thread-pool thread and logs, rather than rethrows, any exception the
 * handler throws.
 */
using System;
using System.Threading;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Calls a method and hands any exception it throws to a fail handler, whose result (if any)
    /// is then returned.
    /// </summary>
    public static class MethodWrapper
    {
        public static void Invoke(Action action, Action<Exception> failHandler)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // The exception is not rethrown; if failHandler throws, that exception reaches the
                // caller.
                failHandler(e);
            }
        }

        public static TResult Invoke<TResult>(Func<TResult> func, Func<Exception, TResult> failHandler)
        {
            try
            {
                return func();
            }
            catch (Exception exception)
            {
                return failHandler(exception);
            }
        }

        public static void Invoke<T>(Action<T> action, T arg, Action<Exception> failHandler)
        {
            Invoke(() => action(arg), failHandler);
        }

        public static void Invoke<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2, Action<Exception> failHandler)
        {
            Invoke(() => action(arg1, arg2), failHandler);
        }

        public static TResult Invoke<T, TResult>(Func<T, TResult> func, T arg, Func<Exception, TResult> failHandler)
        {
            try
            {
                return func(arg);
            }
            catch (Exception e)
            {
                return failHandler(e);
            }
        }

        public static TResult Invoke<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> func, T1 arg1, T2 arg2, T3 arg3, Func<Exception, TResult> failHandler)
        {
            // The three arguments are captured by the lambda, so the object argument is unused and
            // passed as null.
            return Invoke<object, TResult>(state => func(arg1, arg2, arg3), null, failHandler);
        }
    }

    public static class EventHandlerExtensions
    {
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(EventHandlerExtensions));

        /// <summary>Calls the handler on a pool thread; an exception it throws is logged.</summary>
        public static void FireAsync<T>(this EventHandler<T> handler, object sender, T e) where T : EventArgs
        {
            // A null handler means no subscribers, so nothing is queued.
            if (handler == null)
                return;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    // Runs on a pool thread after FireAsync has returned; the caller never waits
                    // for the handler or sees its exceptions.
                    handler(sender, e);
                }
                catch (Exception ex)
                {
                    s_Log.Error("Event handler failed.", ex);
                }
            });
        }
    }
}
