/*
 * Checks whether every sample in a procedure's sequence layout names an instrument method
 * associated with its sequence definition.
 */
using System;
using System.Linq;

namespace Mivotor.Chromeleon.Data
{
    public static class IProcedureExtensions
    {
        public static bool AreInstrumentMethodsAssigned(this IProcedure procedure)
        {
            var instrumentMethods = procedure != null ? procedure.SequenceDefinition.AssociatedInstrumentMethods : null;

            // A null procedure stops here before Any runs on the null list; no associated methods
            // also gives false.
            if (procedure != null && instrumentMethods.Any())
            {
                // With zero samples, All returns true.
                return procedure.SequenceDefinition.Layout.Samples.All<IProcedureSample>(sample =>
                    ContainsMethod(instrumentMethods, sample.InstrumentMethodName));
            }

            return false;
        }

        private static bool ContainsMethod(IExtendedBindingList<IAssociatedMethod<IInstrumentMethod>> associatedMethods, string methodName)
        {
            // Names match ignoring case, using invariant culture rules.
            return associatedMethods.Any(am =>
                am.Method.Name.Equals(methodName, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
