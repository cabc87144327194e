using System;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using GC7890Helper;
using GC7890Toolbox;
using GC7890Driver.Properties;

namespace GC7890Driver
{
    /// <summary>
    /// Injection speed in µl/min. The instrument works with a syringe-dependent value, converted as
    /// 6000 * syringe size / speed. Negative values in the named list mark the slow and fast
    /// presets and are passed on unconverted.
    /// </summary>
    internal class CmInjectorSpeedSymbol : CmDoubleSymbol
    {
        #region Members

        // value to be used when syringe value is unset to prevent exceptions
        private const double DUMMY_SYRINGE_SIZE = 42;

        #endregion

        #region Constructor

        public CmInjectorSpeedSymbol(IDDK ddk, IDevice ParentDevice, string sDeviceName, string sHelpString,
                                double min, double max, int[] slowFastValue, long instrumentMap)
            : base(ddk, ParentDevice, null, sDeviceName, sHelpString, min, max, 1, "µl/min", "µl/min", new string[] { "Slow", "Fast" }, slowFastValue, instrumentMap)
        {
        }

        #endregion

        #region Other Symbols

        private double m_DesiredValue = 0;

        private bool m_FistUpdate = true;
        /// <summary>
        /// The old syringe size starts at the placeholder, so an unset syringe does not count as a
        /// change on the first update.
        /// </summary>
        private double m_OldSyringe = DUMMY_SYRINGE_SIZE;

        private CmDoubleSymbol m_Syringe;

        /// <summary>
        /// Must be set before the first update or preflight, since both read it without a null
        /// check.
        /// </summary>
        internal CmDoubleSymbol Syringe
        {
            get { return m_Syringe; }
            set { m_Syringe = value; }
        }

        #endregion

        #region UpdateSymbolValue and preflight methods

        public override bool UpdateSymbolValue(Object GCStatusInformation)
        {
            // With no read qualifier there is nothing to read and the update is skipped.
            if (string.IsNullOrEmpty(this.m_sReflectionPropertyUpdateQualifier))
            {
                return true;
            }

            int propValue;

            lock (m_ReflectionStringAccessMutex)
            {
                // convert to symbol unit
                PropertyReflector<int> Reflector = new PropertyReflector<int>();
                propValue = Reflector.GetPropertyValueByReflection(this.m_sReflectionPropertyUpdateQualifier, GCStatusInformation);
            }

            // cache old value
            bool hasPropertyChanged = (this.w == null) || (this.w.Value != propValue);
            // syringe changed
            bool syringeHasChanged = m_OldSyringe != (m_Syringe.DoubleProperty.Value ?? DUMMY_SYRINGE_SIZE);
            if (hasPropertyChanged || syringeHasChanged)
            {
                this.m_OldSyringe = this.m_Syringe.DoubleProperty.Value ?? DUMMY_SYRINGE_SIZE;
                this.w = propValue;

                double CDSValue;

                // find out if it is a fast or a slow setting
                int slowFastId = 0;
                // The named values are negative, so a preset is found by comparing each one with
                // the negated raw value; for example, a raw 5 matches a named -5.
                while (slowFastId < m_sNamedValues.Length && (int)m_sNamedValues.GetValue(slowFastId) != -(int)w.Value)
                    slowFastId++;

                // slow or fast setting
                if (slowFastId < m_sNamedValues.Length)
                {
                    // A preset is shown as its negated raw value, so the user sees the named
                    // negative value.
                    CDSValue = -this.w.Value;
                }
                // normal
                else
                {
                    try
                    {
                        // The same formula converts in both directions: 6000 * 10 / 600 = 100.
                        CDSValue = this.ConvertCmGC(this.w.Value, this.m_OldSyringe);
                    }
                    catch
                    {
                        // if the syringe diameter doesn't allow a correct calculation, we just use the old value
                        // NOTE: We skip the error message since it doesn't make sense to create one
                        CDSValue = m_DoubleProperty.Value ?? 0;
                    }
                }

                // round to one decimal digit
                CDSValue = Math.Round(CDSValue, 1);
                m_DoubleProperty.Update(CDSValue);

                // report to the user in case the actually applied value differs from the desired one
                if (Math.Abs(CDSValue - this.m_DesiredValue) > 10 * Double.Epsilon)
                {
                    if (hasPropertyChanged)
                    {
                        // inform about change in all cases except for the first time an analysis is opened
                        if (!m_FistUpdate)
                        {
                            // Reported only when the instrument value itself changed, not just the
                            // syringe, and not on the first update.
                            m_ParentDevice.AuditMessage(AuditLevel.Error, string.Format(Resources.MSG_OTHER_VALUE, this.m_DoubleProperty.Name, this.m_DesiredValue, CDSValue));
                        }
                    }
                }
                m_FistUpdate = false;
            }

            return true;
        }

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
                        // Remembered so later status updates can report when the instrument
                        // applied something else.
                        this.m_DesiredValue = CDSValue;

                        double CMSetValue;
                        // slow or fast setting
                        if (CDSValue < 0)
                        {
                            // Negative values are presets; the negated value is sent, e.g. -5 is
                            // sent as 5.
                            CMSetValue = -CDSValue;
                        }
                        // normal
                        else
                        {
                            double temp = UnitConverter.ConvertValue(CDSValue, this.m_sSymbolUnit, this.m_sDriverUnit);
                            try
                            {
                                CMSetValue = this.ConvertCmGC(temp, this.m_Syringe.DoubleProperty.Value ?? DUMMY_SYRINGE_SIZE);
                            }
                            catch
                            {
                                // division by zero exception -> can't fix it, but at least report it
                                m_ParentDevice.AuditMessage(AuditLevel.Warning, InjectorResources.MSG_DIVISION_BY_ZERO);
                                // When conversion fails, the unconverted value is sent.
                                CMSetValue = temp;
                            }
                        }

                        PropertyReflector<int> Reflector = new PropertyReflector<int>();
                        // The cast truncates the converted speed toward zero.
                        Reflector.AssignPropertyValueByReflection(this.m_sReflectionPropertyAssignmentQualifier, TData, (Int32)CMSetValue);

                        // invokes callback functions to dependend devices
                        SetOldValueNullIfNeeded(CMSetValue);
                        InvokeDependendPropertyCallbacks(TData, false);
                    }
                }
            }
            return true;
        }
        #endregion

        #region Conversions

        // (6000*syringeSize)/(CM unit)
        private double ConvertCmGC(double input, double syringeSize)
        {
            // A speed of about zero throws, and both callers catch this to fall back.
            if (Math.Abs(input) < 10 * Double.Epsilon)
            {
                throw new Exception();
            }

            return (6000 * syringeSize) / input;
        }

        #endregion
    }
}
