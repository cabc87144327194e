/*
 * Converts an instrument air-gap value, stored as an integer scaled to a 100 µl syringe, to and
 * from microliters using a linked syringe-size symbol. Status polling reads the integer by
 * reflection, rescales it by the current syringe size and republishes it when either the raw value
 * or the syringe size has changed. Preflight takes the microliter value from a property-assignment
 * step, converts it back, and writes it into the method by reflection. Both paths dereference
 * Syringe, so it has to be set before either one runs.
 */
using System;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using GC7890Driver.Properties;
using GC7890Helper;


namespace GC7890Driver
{
    /// <summary>
    /// Handles creation and updates of the Chromeleon representation of a double symbol
    /// </summary>
    internal class CmAirGapSymbol : CmDoubleSymbol
    {
        /// <summary>
        /// Stands in for the syringe size while the syringe symbol has no value, and is also the
        /// starting m_OldSyringe, so a syringe that is still unset does not look like a change.
        /// </summary>
        private const double DUMMY_SYRINGE_SIZE = 42.0;

        /// <summary>
        /// Suppresses the mismatch audit on the first published update, when no preflight
        /// assignment has yet set m_DesiredValue.
        /// </summary>
        private bool m_FistUpdate = true;
        private double m_OldSyringe = DUMMY_SYRINGE_SIZE;
        /// <summary>
        /// Last microliter value assigned during preflight; later readbacks are compared against
        /// it.
        /// </summary>
        private double m_DesiredValue = 0.0;

        /// <summary>
        /// Corresponding syringe size symbol.
        /// </summary>
        private CmDoubleSymbol m_Syringe;
        internal CmDoubleSymbol Syringe
        {
            get { return m_Syringe; }
            set { m_Syringe = value; }
        }

        public CmAirGapSymbol(IDDK ddk,
                              IDevice ParentDevice,
                              string sDeviceName,
                              string sHelpString,
                              double min,
                              double max,
                              long instrumentMap)
            : base(ddk, ParentDevice, null, sDeviceName, sHelpString, min, max, 2, "µl", "µl", null, null, instrumentMap)
        {
        }

        public override bool UpdateSymbolValue(object GCStatusInformation)
        {
            // Without an update qualifier there is nothing to read, and returning true keeps
            // polling going without an error.
            if (string.IsNullOrEmpty(this.m_sReflectionPropertyUpdateQualifier))
                return true;

            int newVal;
            lock (m_ReflectionStringAccessMutex)
            {
                GC7890Toolbox.PropertyReflector<int> _reflector = new GC7890Toolbox.PropertyReflector<int>();
                newVal = _reflector.GetPropertyValueByReflection(m_sReflectionPropertyUpdateQualifier, GCStatusInformation);
            }

            bool newValueInsrument = !w.HasValue || w.Value != newVal;
            double syringevalue = m_Syringe.DoubleProperty.Value.GetValueOrDefault(DUMMY_SYRINGE_SIZE);
            // The microliter value depends on the syringe size, so a new size alone forces a
            // republish even when the raw value is unchanged.
            bool newValueSyringe = m_OldSyringe != syringevalue;

            if (newValueInsrument || newValueSyringe)
            {
                m_OldSyringe = syringevalue;

                w = newVal;

                // Update symbol from instrument (unit is uL / (100uL syringe))
                double value = ConvertGCtoCM(w.Value, m_Syringe.DoubleProperty);
                value = Math.Round(value, 2);
                m_DoubleProperty.Update(value);

                // Check update failure and alert user
                double epsilon = Math.Pow(10, (-1) * m_DoubleProperty.DataType.Digits) / 2;
                if (Math.Abs(value - m_DesiredValue) >= epsilon && !m_FistUpdate)
                {
                    // Only a change read from the instrument is audited; a syringe change alone
                    // just rescales the value silently.
                    if (newValueInsrument)
                        m_ParentDevice.AuditMessage(AuditLevel.Normal, string.Format(Properties.Resources.MSG_OTHER_VALUE, m_DoubleProperty.Name,
                            m_DesiredValue, value));
                }
                m_FistUpdate = false;
            }


            return true;
        }

        public override bool OnTransferPreflightToRun_PropertyAssignment(PreflightData Data)
        {
            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_OnTransferPreflightToRun_PropertyAssignment(Data))
                    return false;

                foreach (IProgramStep ProgStep in Data.PreflightEventArguments.RunContext.ProgramSteps)
                {
                    IPropertyAssignmentStep PAStep = ProgStep as IPropertyAssignmentStep;
                    if (PAStep != null && PAStep.Property == m_DoubleProperty)
                    {
                        IDoublePropertyValue DPV = PAStep.Value as IDoublePropertyValue;
                        double value = DPV.Value.Value;
                        m_DesiredValue = value;
                        double dGCValue = ConvertCMtoGC(value, m_Syringe.DoubleProperty);
                        GC7890Toolbox.PropertyReflector<int> _reflector = new GC7890Toolbox.PropertyReflector<int>();
                        _reflector.AssignPropertyValueByReflection(
                            m_sReflectionPropertyAssignmentQualifier,
                            Data,
                            (int)(dGCValue + 0.5));
                        // Forced callback invocation for dependend methods/programs
                        SetOldValueNullIfNeeded(dGCValue);
                        InvokeDependendPropertyCallbacks(Data, false);
                    }
                }

            }
            return true;
        }

        public static double ConvertCMtoGC(double cmValue, IDoubleProperty syringeSize)
        {
            double gcValue;
            // Inverse of ConvertGCtoCM; 25 µl on a 250 µl syringe gives 25 * 100 / 250 = 10.
            gcValue = cmValue * 100 / syringeSize.Value.GetValueOrDefault(DUMMY_SYRINGE_SIZE);
            return gcValue;
        }

        public static double ConvertGCtoCM(double gcValue, IDoubleProperty syringeSize)
        {
            double cmValue;
            cmValue = gcValue * syringeSize.Value.GetValueOrDefault(DUMMY_SYRINGE_SIZE) / 100;
            return cmValue;
        }

    }

}
