using System;
using Mivotor.Chromeleon.Data.Properties;

namespace Mivotor.Chromeleon.Data.DataItems
{
    /// <summary>
    /// The exception thrown if an instrument method error occurs.
    /// </summary>
    public class InstrumentMethodDataException : Exception
    {
        /// <summary>
        /// Initialized a new instrument method exception.
        /// </summary>
        /// <param name="message"></param>
        public InstrumentMethodDataException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Extensions to the IInstrumentMethod interface.
    /// </summary>
    public static class InstrumentMethodExtensions
    {
        /// <summary>
        /// Returns an instances of InstrumentMethodDataException if the action cannot be performed.
        /// Otherwise returns null.
        /// </summary>
        /// <param name="method"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static InstrumentMethodDataException CanPerform(this IInstrumentMethod method, InstrumentMethodAction action)
        {
            if(method == null)
            {
                throw new ArgumentNullException("method");
            }

            switch(action)
            {
                case InstrumentMethodAction.CheckOrRun:
                    // Any Cm 6 method blocks running, and the error message tells whether it must
                    // be reimported or only converted.
                    if(method.IsCm6Method)
                    {
                        string errorMessage = method.IsInconvertibleCm6Method ?
                            InstrumentMethodResources.ErrorUnableRunReimportCm6Method :
                            InstrumentMethodResources.ErrorUnableRunConvertCm6Method;

                        return new InstrumentMethodDataException(errorMessage);
                    }
                    return null;

                case InstrumentMethodAction.Edit:
                    // Editing is blocked only for inconvertible Cm 6 methods; convertible ones may
                    // be edited.
                    if(method.IsCm6Method && method.IsInconvertibleCm6Method)
                    {
                        return new InstrumentMethodDataException(InstrumentMethodResources.ErrorUnableEditCm6Method);
                    }
                    return null;

                default:
                    // A new action value must get its own case, because any unknown action throws.
                    throw new ArgumentException("Unknown action", "action");
            }
        }
    }
}
