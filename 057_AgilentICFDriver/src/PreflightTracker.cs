/*
 * Resolves the value a device property has for a run. The run context's precondition for the
 * property's device gives the starting value. Each assignment step in the program then overrides
 * it in step order, so the last assignment wins. Integer and double versions are kept separate,
 * and AssignedValue ignores the precondition. Values are recomputed from the stored run context on
 * every call.
 */
namespace Agilent.ICF.Driver
{
    using CmSymbols = Mivotor.Chromeleon.Symbols;

    // This class is for reporting information that a sample device will need to track
    //    changes in property values in the pretreatment actions. The pretreatment actions
    //    at any given time need to know the current values of these properties.
    internal class PreflightTracker
    {
        /// <summary>
        /// Every method reads this context, and CurrentValue and AssignedValue also iterate its
        /// ProgramSteps, so both must be non-null.
        /// </summary>
        private CmSymbols.IRunContext m_runContext;

        public PreflightTracker( CmSymbols.IRunContext runContext )
        {
            m_runContext = runContext;
        }

        // The stripchart and sample device preconditions will give us the values by device property
        public int? PreconditionValue( CmSymbols.IIntProperty intProperty )
        {
            // Looks up the precondition of the device that owns the property, then that property's
            // value within it. The value is cast to IIntPropertyValue and its possibly null Value
            // is returned.
            CmSymbols.IDevice device = intProperty.Device;
            CmSymbols.IPropertyValue propValue = m_runContext.Precondition( device ).PropertyValue( intProperty );
            CmSymbols.IIntPropertyValue intPropValue = propValue as CmSymbols.IIntPropertyValue;
            return intPropValue.Value;
        }

        public double? PreconditionValue( CmSymbols.IDoubleProperty doubleProperty )
        {
            CmSymbols.IDevice device = doubleProperty.Device;
            CmSymbols.IPropertyValue propValue = m_runContext.Precondition( device ).PropertyValue( doubleProperty );
            CmSymbols.IDoublePropertyValue doublePropValue = propValue as CmSymbols.IDoublePropertyValue;
            return doublePropValue.Value;
        }

        public int? CurrentValue( CmSymbols.IIntProperty intProperty )
        {
            // Example: a precondition of 5 with steps assigning 2 then 7 returns 7; with no
            // matching step the precondition 5 is returned.
            int? val = this.PreconditionValue( intProperty );
            foreach( CmSymbols.IProgramStep step in this.m_runContext.ProgramSteps )
            {
                CmSymbols.IPropertyAssignmentStep propertyAssignmentStep = step as CmSymbols.IPropertyAssignmentStep;
                // Properties are compared by reference, so only assignments to this same property
                // object count.
                if( propertyAssignmentStep != null && propertyAssignmentStep.Property == intProperty )
                {
                    CmSymbols.IPropertyValue value = propertyAssignmentStep.Value;
                    CmSymbols.IIntPropertyValue intValue = value as CmSymbols.IIntPropertyValue;
                    val = intValue.Value;
                }
            }

            return val;
        }

        public double? CurrentValue( CmSymbols.IDoubleProperty doubleProperty )
        {
            // Same precondition-then-assignments order as the integer overload, for double
            // properties.
            double? val = this.PreconditionValue( doubleProperty );

            foreach( CmSymbols.IProgramStep step in this.m_runContext.ProgramSteps )
            {
                CmSymbols.IPropertyAssignmentStep propertyAssignmentStep = step as CmSymbols.IPropertyAssignmentStep;
                if( propertyAssignmentStep != null && propertyAssignmentStep.Property == doubleProperty )
                {
                    CmSymbols.IPropertyValue value = propertyAssignmentStep.Value;
                    CmSymbols.IDoublePropertyValue doubleValue = value as CmSymbols.IDoublePropertyValue;
                    val = doubleValue.Value;
                }
            }
            return val;
        }

        public double? AssignedValue( CmSymbols.IDoubleProperty doubleProperty )
        {
            // Starts at null, so a program that never assigns the property yields null rather than
            // the precondition, unlike CurrentValue.
            double? val = null;

            foreach( CmSymbols.IProgramStep step in this.m_runContext.ProgramSteps )
            {
                CmSymbols.IPropertyAssignmentStep propertyAssignmentStep = step as CmSymbols.IPropertyAssignmentStep;
                if( propertyAssignmentStep != null && propertyAssignmentStep.Property == doubleProperty )
                {
                    CmSymbols.IPropertyValue value = propertyAssignmentStep.Value;
                    CmSymbols.IDoublePropertyValue doubleValue = value as CmSymbols.IDoublePropertyValue;
                    val = doubleValue.Value;
                }
            }
            return val;
        }
   }
}
