/*
 * Hooks the pump into the SmartX method editor. Initialize collects the pump's flow devices and
 * wraps each one as a startup flow device. It hands those to a SmartStartupModule along with the
 * plug-in and its symbol, then wraps the same devices again for shutdown. PlugInCommon holds the
 * shared helpers: finding flow devices under a pump symbol, building the startup and shutdown
 * wrappers, and answering questions about a symbol's model variant, its micropump model number and
 * whether a method gives a flow device positive flow.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.Driver;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

#endregion Using Directives

namespace Mivotor.DDK.V2.VPump.SmartXPlugIn
{
    /// <summary>
    /// The attribute binds this plug-in to the driver whose ID it carries.
    /// </summary>
    [DriverID("Brimerel.Vanquish.BinaryPump")]
    public class PlugIn : IInitSmartXPlugIn
    {
        public void Initialize(ISmartXPlugIn plugIn)
        {
            // The sequence is a lazy iterator, so each of the two calls below runs it again over
            // the symbol's children. Startup wrappers are built before the module and shutdown
            // wrappers after it.
            IEnumerable<IDevice> flowDevices = PlugInCommon.GetFlowDevicesFromPumpModule(plugIn.Symbol);

            IList<SmartStartupFlowDevice> startupFlowDevices = PlugInCommon.CreateStartupFlowDevices(plugIn, flowDevices);

            new SmartStartupModule(plugIn, plugIn.Symbol, startupFlowDevices);

            PlugInCommon.CreateShutdownFlowDevices(plugIn, flowDevices);
        }
    }

    internal static class PlugInCommon
    {
        public static string[] s_SynchronizablePumps = new string[] { };

        public static IEnumerable<string> GetMicropumpFlowUnitModelNumbers()
        {
            yield break;
        }

        public static bool IsMicropump(IPlugInBase plugIn, ISymbol flowUnitSymbol)
        {
            // A symbol with no model number is never treated as a micropump; otherwise its number
            // is matched against the sequence from GetMicropumpFlowUnitModelNumbers.
            var modelNo = DeviceHelper.GenericDevice.GetModelNo(flowUnitSymbol);

            if (modelNo == null)
                return false;

            return GetMicropumpFlowUnitModelNumbers().Contains(modelNo);
        }

        // should return IDevice, not ISymbol, because it will be used in ShutdownFlowDevice constructor.
        public static IEnumerable<IDevice> GetFlowDevicesFromPumpModule(ISymbol symbol)
        {
            // A symbol that is itself a flow device is yielded alone. Otherwise only its direct
            // children that are flow devices are yielded, not deeper descendants. Any result that
            // is not an IDevice comes out as null.
            if (DeviceHelper.GenericPump.IsFlowDevice(symbol))
                yield return symbol as IDevice;
            else
            {
                foreach (var child in symbol.Children.Where(DeviceHelper.GenericPump.IsFlowDevice))
                    yield return child as IDevice;
            }
        }

        public static IList<SmartStartupFlowDevice> CreateStartupFlowDevices(ISmartXPlugIn plugIn, IEnumerable<IDevice> flowDevices)
        {
            var startupFlowDevices = new List<SmartStartupFlowDevice>();

            foreach (var flowDevice in flowDevices)
            {
                startupFlowDevices.Add(new SmartStartupFlowDevice(plugIn, flowDevice));
            }
            return startupFlowDevices;
        }

        public static IList<ShutdownFlowDevice> CreateShutdownFlowDevices(ISmartXPlugIn plugIn, IEnumerable<IDevice> flowDevices)
        {
            var shutdownFlowDevices = new List<ShutdownFlowDevice>();

            foreach (var flowDevice in flowDevices)
            {
                shutdownFlowDevices.Add(new ShutdownFlowDevice(plugIn, flowDevice));
            }

            return shutdownFlowDevices;
        }

        internal static bool IsDualGradientPump(ISymbol device)
        {
            var modelVariant = device.Child("ModelVariant") as INumericProperty;
            // The symbol must have a numeric ModelVariant child with a value. That value is
            // rounded to the nearest integer, so 4.0 or 5.0 give true and 3.0 gives false.
            var modelVariantValue = (int)Math.Round(modelVariant.Value.Value);

            return modelVariantValue == (int)PumpModelVariants.DualGradientPump || modelVariantValue == (int)PumpModelVariants.DualPump;
        }

        /// <summary>
        /// Throws when either argument is null or the device has no flow symbol. Returns true only
        /// if some property step among all the method's symbol steps targets that flow symbol with
        /// a valid constant above zero. A flow of 0, or an expression with no constant value, does
        /// not count.
        /// </summary>
        internal static bool IsFlowDeviceUsed(ISymbol flowDevice, IBaseMethod baseMethod)
        {
            if (flowDevice == null)
                throw new ArgumentNullException("flowDevice");
            if (baseMethod == null)
                throw new ArgumentNullException("baseMethod");

            var flowProperty = DeviceHelper.GenericPump.GetFlowSymbol(flowDevice);
            if (flowProperty == null)
                throw new ArgumentException("Device Has no flow property", "flowDevice");

            return baseMethod
                .GetAllSymbolSteps()
                .OfType<IPropertyStep>()
                .Any((IPropertyStep step) =>
                     step.Symbol == flowProperty &&
                     step.ValueExpression.IsValid &&
                     step.ValueExpression.ValueAsConstantDouble != null &&
                     step.ValueExpression.ValueAsConstantDouble.Value > 0);
        }        

        #region Nested type: PumpModelVariants

        /// <summary>
        /// Integer codes compared against the rounded ModelVariant value; only DualGradientPump (4)
        /// and DualPump (5) count as dual.
        /// </summary>
        internal enum PumpModelVariants
        {
            Unknown = 0,
            Isocratic = 1,
            LowPressureGradient = 2,
            HighPressureGradient = 3,
            DualGradientPump = 4,
            DualPump = 5
        }

        #endregion Nested type: PumpModelVariants
    }
}
