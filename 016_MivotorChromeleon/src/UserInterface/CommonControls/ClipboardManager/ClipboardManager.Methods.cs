// Written from the callers in 038 (the sequence editor copies injections with their methods).
using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    public static partial class ClipboardManager
    {
        /// <summary>
        /// Gives the destination injection the instrument and processing methods the source injection
        /// uses. Injections name their methods in their sequence: a method the destination's sequence
        /// lacks is copied into it; one of the same name the sequence holds is used as it is.
        /// </summary>
        public static void CopyInjectionMethods(IInjection source, IInjection destination)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (destination == null)
                throw new ArgumentNullException("destination");

            var sequence = destination.Parent as ISequence;
            if (sequence == null)
                return;

            IInstrumentMethod instrumentMethod = source.InstrumentMethod;
            if (instrumentMethod != null)
            {
                destination.InstrumentMethod = sequence.InstrumentMethods.ContainsKey(instrumentMethod.Name)
                    ? sequence.InstrumentMethods[instrumentMethod.Name]
                    : (IInstrumentMethod)instrumentMethod.CopyTo(sequence);
            }

            IProcessingMethod processingMethod = source.ProcessingMethod;
            if (processingMethod != null)
            {
                destination.ProcessingMethod = sequence.ProcessingMethods.ContainsKey(processingMethod.Name)
                    ? sequence.ProcessingMethods[processingMethod.Name]
                    : (IProcessingMethod)processingMethod.CopyTo(sequence);
            }
        }
    }
}
