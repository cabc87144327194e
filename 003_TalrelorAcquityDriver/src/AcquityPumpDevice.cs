/*
 * Registers a pump device and, after each base preflight end and transfer to run, compares the
 * gradient runtime found in the Talrelor method with the run's program time. When the gradient
 * runs longer, a warning is logged with both values formatted to three decimals. The check never
 * cancels the run.
 */
using System;
using System.Globalization;
using System.Xml;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Talrelor.Acquity.Common;
using Talrelor.Acquity.Driver.Properties;

namespace Talrelor.Acquity.Driver
{
    internal sealed class AcquityPumpDevice : AcquityBaseDevice
    {
        #region Fields

        /// <summary>
        /// Assigned after Create, so it is only read later from ExecuteChecks.
        /// </summary>
        private readonly DeviceConfig m_DeviceConfig;

        #endregion

        public AcquityPumpDevice(AcquityDriver driver, IAcquityDevice mainDev, DeviceConfig pumpConfig) :
            base(driver, pumpConfig, mainDev)
        {
            Create(mainDev.CmDdk, mainDev.CmDevice, Resources.HID_AcqPumpDevice);
            m_DeviceConfig = pumpConfig;
        }

        #region IDevice methods

        protected override void OnPreflightEnd(PreflightEventArgs args)
        {
            base.OnPreflightEnd(args);
            ExecuteChecks(args);
        }

        protected override void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            base.OnTransferPreflightToRun(args);
            ExecuteChecks(args);
        }
        #endregion

        /// <summary>
        /// Does nothing unless the run context carries an AcquityRunContextInfo and a method helper
        /// exists.
        /// </summary>
        private void ExecuteChecks(PreflightEventArgs args)
        {
            if (args != null && args.RunContext != null && args.RunContext.CustomData != null &&
                GetMethodHelper != null)
            {
                AcquityRunContextInfo runContext = args.RunContext.CustomData as AcquityRunContextInfo;
                if (runContext != null)
                {
                    XmlNode method = runContext.TalrelorMethodDoc;
                    double runtime;
                    // When no gradient runtime can be extracted from the method, the check is
                    // skipped silently.
                    if (GetMethodHelper.ExtractGradientRuntimeFromMethod(method, m_DeviceConfig, out runtime))
                    {
                        double ppStopTime = args.RunContext.ProgramTime.Minutes;
                        // Only a strictly longer gradient warns. For example, runtime 12.5 against
                        // 10 logs "12.500" and "10.000", while equal values log nothing.
                        if (runtime > ppStopTime)
                        {
                            DumpAuditMessage(AuditLevel.Warning,
                                             String.Format(CultureInfo.CurrentCulture,
                                                           Resources.ERR_GradientTableTiming,
                                                           runtime.ToString("F3", CultureInfo.CurrentCulture),
                                                           ppStopTime.ToString("F3", CultureInfo.CurrentCulture)));
                        }
                    }
                }
            }
        }
    }
}
