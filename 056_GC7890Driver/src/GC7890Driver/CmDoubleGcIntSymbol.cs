/*
 * Bridges a double-valued symbol to an integer field in the GC status and method data. Status
 * polls read the integer by reflection under the reflection lock, convert it from driver to symbol
 * unit and update the double property only when it differs from w. Preflight transfer converts
 * each matching assignment back to driver units and writes it as a rounded integer.
 */
using System;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using GC7890Helper;
using GC7890Toolbox;

namespace GC7890Driver
{
    internal class CmDoubleGcIntSymbol : CmDoubleSymbol
    {
        #region Constructor

        public CmDoubleGcIntSymbol(IDDK ddk, IDevice ParentDevice, StandardPropertyID? StandardPropID, string sDeviceName, string sHelpString,
                                double Min, double Max, int Digits, string sSymbolUnit, string sDriverUnit, string[] sNamedNames, Array sNamedValues, long instrumentMap)
            : base(ddk, ParentDevice, StandardPropID, sDeviceName, sHelpString, Min, Max, Digits, sSymbolUnit, sDriverUnit, sNamedNames, sNamedValues, instrumentMap)
        {
        }

        #endregion

        #region UpdateSymbolValue and preflight methods

        /// <summary>
        /// Returns false only when the argument check fails; otherwise true, whether or not the
        /// value changed.
        /// </summary>
        public override bool UpdateSymbolValue(Object GCStatusInformation)
        {
            int propValue = 0;

            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_UpdateSymbolValue(GCStatusInformation))
                    return false;

                // convert to symbol unit
                PropertyReflector<int> Reflector = new PropertyReflector<int>();
                // The field is read as an int, so the comparison with w below happens on the raw
                // driver value before any conversion.
                propValue = Reflector.GetPropertyValueByReflection(this.m_sReflectionPropertyUpdateQualifier, GCStatusInformation);
            }

            // cache old value
            if ((this.w == null) || (this.w.Value != propValue))
            {
                this.w = propValue;
                #region Difference Science

                // Conversion and update happen only on change, so repeated polls with the same
                // integer leave the property alone.
                double CDSValue = UnitConverter.ConvertValue(propValue, this.m_sDriverUnit, this.m_sSymbolUnit);
                this.m_DoubleProperty.Update(CDSValue);

                #endregion
            }

            return true;
        }

        /// <summary>
        /// Every program step assigning this symbol's double property is converted to driver units
        /// and written in step order.
        /// </summary>
        public override bool OnTransferPreflightToRun_PropertyAssignment(PreflightData Data)     // called for every property in the method (copy from method to run)
        {
            lock (m_ReflectionStringAccessMutex)
            {
                if (!CheckArgsFor_OnTransferPreflightToRun_PropertyAssignment(Data))
                    return false;

                PreflightData TData = Data;

                foreach (IProgramStep ps in TData.PreflightEventArguments.RunContext.ProgramSteps)
                {
                    IPropertyAssignmentStep iProperty = ps as IPropertyAssignmentStep;

                    if (iProperty != null && iProperty.Property == m_DoubleProperty)
                    {
                        IDoublePropertyValue iProperyValue = iProperty.Value as IDoublePropertyValue;

                        double CDSValue = iProperyValue.Value.Value;

                        double temp = UnitConverter.ConvertValue(CDSValue, this.m_sSymbolUnit, this.m_sDriverUnit);

                        PropertyReflector<int> Reflector = new PropertyReflector<int>();
                        // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5
                        // is written as 2, 3.5 as 4 and 2.6 as 3.
                        Reflector.AssignPropertyValueByReflection(this.m_sReflectionPropertyAssignmentQualifier, TData, Convert.ToInt32(temp));

                        // invokes callback functions to dependend devices
                        SetOldValueNullIfNeeded(temp);
                        InvokeDependendPropertyCallbacks(TData, false);
                    }
                }
            }
            return true;
        }

        #endregion
    }
}
