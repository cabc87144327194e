/*
 * Holds either a non-null value or an exception and converts either one into a ReportValue for
 * report formulas. The constructors reject null, and implicit conversions let code return a plain
 * value or an exception wherever an Errorable is expected. The ToReportValue overloads wrap a
 * stored error directly; otherwise they pass the value through a selector. A default instance has
 * no exception, so HasError is false and Value returns default(T).
 */
using System;
using System.Diagnostics.Contracts;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    internal struct Errorable<T>
    {
        private readonly T m_Value;
        private readonly Exception m_Exception;

        public Errorable(T value)
        {
            // For a value-type T, the boxed value is never null, so every value is accepted.
            if (ReferenceEquals(value, null)) throw new ArgumentNullException(nameof(value));

            m_Value = value;
            m_Exception = null;
        }

        public Errorable(Exception exception)
        {
            if (exception == null) throw new ArgumentNullException(nameof(exception));

            m_Value = default(T);
            m_Exception = exception;
        }

        public static Errorable<T> CreateError(string message)
        {
            return new Errorable<T>(new FormulaEvaluationException(message));
        }

        public T Value
        {
            get
            {
                // The stored exception becomes the inner exception, so the original failure is
                // kept.
                if (HasError) throw new InvalidOperationException("value not valid", Error);

                return m_Value;
            }
        }

        public bool HasValue
        {
            // Checks only the stored value, not whether an error is present.
            get { return !ReferenceEquals(m_Value, null); }
        }

        public Exception Error
        {
            get { return m_Exception; }
        }

        public bool HasError
        {
            get { return m_Exception != null; }
        }

        public ReportValue ToReportValue()
        {
            return ToReportValue(string.Empty);
        }

        public ReportValue ToReportValue(string identifier)
        {
            // For example, an Errorable<int> of 5 becomes ReportValue(5.0), while a string value
            // with no selector reaches the final throw.
            if (HasError) return new ReportValue(Error);
            else if(Value is double || Value is int)
                return new ReportValue(Convert.ToDouble(Value));
            else if (Value is IReportObject)
                return new ReportValue((IReportObject)Value);
            else
                throw new InvalidOperationException();
        }

        public ReportValue ToReportValue(Func<T, double?> selector)
        {
            // Each selector overload funnels into the ReportValue-selector overload, so errors are
            // handled in one place.
            return ToReportValue(value => ReportUtilities.ToReportValue(selector.Invoke(value)));
        }

        public ReportValue ToReportValue(Func<T, double> selector)
        {
            return ToReportValue(value => new ReportValue(selector.Invoke(value)));
        }

        public ReportValue ToReportValue(Func<T, string> selector)
        {
            return ToReportValue(value => new ReportValue(selector.Invoke(value)));
        }

        public ReportValue ToReportValue(Func<T, bool> selector)
        {
            return ToReportValue(value => new ReportValue(selector.Invoke(value)));
        }
        public ReportValue ToReportValue(Func<T, ReportValue> selector)
        {
            // On error, the selector is never invoked.
            if (HasError) return new ReportValue(Error);
            else return selector.Invoke(Value);
        }

        public static implicit operator Errorable<T>(T value)
        {
            return new Errorable<T>(value);
        }
        
        public static implicit operator Errorable<T>(Exception error)
        {
            return new Errorable<T>(error);
        }

        /// <summary>
        /// Throws InvalidOperationException when an error is stored.
        /// </summary>
        public static implicit operator T (Errorable<T> errorable)
        {
            return errorable.Value;
        }
        
        public static implicit operator ReportValue(Errorable<T> errorable)
        {
            return errorable.ToReportValue();
        }

        /// <summary>
        /// Yields null when no error is stored.
        /// </summary>
        public static implicit operator Exception(Errorable<T> errorable)
        {
            return errorable.Error;
        }
    }
}
