/*
 * Works out the value a device property has during a run. It takes the precondition value from the
 * run context, then replays the program's assignment steps in order, so the last step that matches
 * wins. CurrentValue layers those assignments over the precondition, while AssignedValue looks
 * only at the steps.
 */
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.VWD3000
{
    class PreflightTracker
    {
        /// <summary>
        /// The one source for both precondition values and program steps; it is set once by the
        /// constructor and only read afterwards.
        /// </summary>
        IRunContext m_runContext;

        public PreflightTracker(IRunContext runContext)
        {
            m_runContext = runContext;
        }

        public int? PreconditionValue(IIntProperty intProperty)
        {
            IDevice dev = intProperty.Device;
            // The precondition is looked up for the property's own device, so a property on
            // another device is resolved against that device.
            IPropertyValue propVal = m_runContext.Precondition(dev).PropertyValue(intProperty);
            IIntPropertyValue intVal = propVal as IIntPropertyValue;
            return intVal.Value;
        }

        public double? PreconditionValue(IDoubleProperty doubleProperty)
        {
            IDevice dev = doubleProperty.Device;
            IPropertyValue propVal = m_runContext.Precondition(dev).PropertyValue(doubleProperty);
            IDoublePropertyValue doubleVal = propVal as IDoublePropertyValue;
            return doubleVal.Value;
        }

        public int? CurrentValue(IIntProperty intProperty)
        {
            // Starting from the precondition means a property that no step assigns keeps its
            // precondition value; for example, precondition 5 with steps assigning 7 and then 9
            // yields 9.
            int? val = PreconditionValue(intProperty);
            foreach (IProgramStep step in m_runContext.ProgramSteps)
            {
                IPropertyAssignmentStep assignStep = step as IPropertyAssignmentStep;
                // Matching uses reference equality on the property object, since interfaces cannot
                // overload ==.
                if (assignStep != null && assignStep.Property == intProperty)
                {
                    IPropertyValue propVal = assignStep.Value;
                    IIntPropertyValue intVal = propVal as IIntPropertyValue;
                    val = intVal.Value;
                }
            }
            return val;
        }

        public double? CurrentValue(IDoubleProperty doubleProperty)
        {
            double? val = PreconditionValue(doubleProperty);
            foreach (IProgramStep step in m_runContext.ProgramSteps)
            {
                IPropertyAssignmentStep assignStep = step as IPropertyAssignmentStep;
                if (assignStep != null && assignStep.Property == doubleProperty)
                {
                    IPropertyValue propVal = assignStep.Value;
                    IDoublePropertyValue doubleVal = propVal as IDoublePropertyValue;
                    val = doubleVal.Value;
                }
            }
            return val;
        }

        public double? AssignedValue(IDoubleProperty doubleProperty)
        {
            // Starting from null rather than the precondition lets callers tell "never assigned by
            // the program" apart from any precondition value.
            double? val = null;
            foreach (IProgramStep step in m_runContext.ProgramSteps)
            {
                IPropertyAssignmentStep assignStep = step as IPropertyAssignmentStep;
                if (assignStep != null && assignStep.Property == doubleProperty)
                {
                    IPropertyValue propVal = assignStep.Value;
                    IDoublePropertyValue doubleVal = propVal as IDoublePropertyValue;
                    val = doubleVal.Value;
                }
            }
            return val;
        }
    }
}
