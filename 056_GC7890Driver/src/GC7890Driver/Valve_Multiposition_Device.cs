/*
 * Exposes a GC multi-position valve whose position, BCD inversion and switching time are bound to
 * GC method and configuration fields indexed by the valve's Index. CreateCmSymbols builds the
 * three symbols and then collects their properties into SharableSymbols, which is why that step
 * must come last. Position steps are labelled with the gas prefix, and position changes are
 * reported as gas-position events. Preflight restricts BCD inversion and switching time to manual
 * mode.
 */
using System;

using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Symbols.Extensions;
using Mivotor.Chromeleon.DDK;


using Agilent.Analytical.WS7890.Client;

using GC7890Client;
using GC7890Communication;
using GC7890ConfigHelper;
using GC7890Driver.Properties;

namespace GC7890Driver
{
        internal class Valve_Multiposition_Device : ValveDevice
        {
            protected CmIntSymbol           m_Position = null;
            protected CmBoolSymbol          m_BCDInverted = null;
            protected CmDoubleSymbol        m_SwitchingTime = null;

            internal Valve_Multiposition_Device(IDDK ddk, ValveConfig valveConfig, DeviceManager DeviceMgr)
                : base(ddk, valveConfig, DeviceMgr)
            {
            }

            public override bool CreateCmSymbols(IDevice ParentDevice)
            {
                // If the base symbols fail, nothing here is created and false is returned.
                if (!base.CreateCmSymbols(ParentDevice))
                    return false;

                try
                {
                    CreatePosition();
                    CreateBCDInverted();
                    CreateStepTime();
                    CreateType();

                    // Reads the properties of all three symbols, so it has to run after they are
                    // created; called earlier, it would dereference null fields.
                    CollectSharableSymbols();
                }
                catch (Exception ex)
                {
                    // Any exception is traced by its message only and reported as failure.
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                    return false;
                }

                return true;
            }

            private void CreatePosition()
            {
                // Define the Step Item Collection(...
                int[] stepCollection = new int[Config.ExtendedConfiguration.MaxMultiPosition]; 
                // Both arrays hold one slot per position from 1 to MaxMultiPosition, with position
                // n in slot n - 1, so MaxMultiPosition 4 yields the values 1 to 4. Slots below
                // MinMultiPosition keep 0 and null, and a MinMultiPosition of 0 throws
                // IndexOutOfRangeException, which CreateCmSymbols catches and reports as failure.
                string[] stepCollectionDescription = new string[Config.ExtendedConfiguration.MaxMultiPosition]; 

                // Fill the collection... 
                for (int index = Config.ExtendedConfiguration.MinMultiPosition; 
                            index <= Config.ExtendedConfiguration.MaxMultiPosition; 
                            index++)
                {
                    // The labels reuse the gas sampling valve's prefix followed by a colon and the
                    // position number.
                    stepCollectionDescription[index - 1] = Valve_GasSamplingDevice.GasPrefix + ":" + index;
                    stepCollection[index - 1] = index;
                }

                // The range runs from the minimum to the maximum configured position, with no
                // unit, and the labels and values above are offered as the selectable steps.
                m_Position = new CmIntSymbol(m_DDK,
                                             m_DdkDevicePointer,
                                             StandardPropertyID.Position,
                                             "Position",
                                             ValveResources.HID_POSITION,
                                             Config.ExtendedConfiguration.MinMultiPosition,
                                             Config.ExtendedConfiguration.MaxMultiPosition,
                                             string.Empty,
                                             stepCollectionDescription,
                                             stepCollection);
                
                // The same method path is bound in both arguments; for example, Index 1 gives
                // "GC_Method.GC.Valve[1].MultipositionValve.Position".
                String customizeStr = String.Format("GC_Method.GC.Valve[{0}].MultipositionValve.Position", Config.ExtendedConfiguration.Index);
                m_Position.CustomizeSymbol(customizeStr, customizeStr);
                m_Position.CustomizeSymbol(true);

                // Event features
                m_Position.SemanticType = BaseCmSymbol.semanticType.EVENT;
                // Position changes are reported as gas-position events on the one-based valve
                // number.
                m_Position.SetEventInformation(EventType.V_GASPOSITION, Config.ExtendedConfiguration.Index + 1);

                // Initial updaten
                m_Position.InitialUpdate(Config.ExtendedConfiguration.MinMultiPosition);
            }

            private void CreateBCDInverted()
            {
                // The bool is typed by BoolOnOff and is initialised to its off value below.
                m_BCDInverted = new CmBoolSymbol(m_DDK,
                                             m_DdkDevicePointer,
                                             null,
                                             "BCDInverted",
                                             ValveResources.HID_BCD_INVERTED,
                                             typeof(BoolOnOff));

                // Bound to the EffectiveConfiguration and GC_Config copies of
                // Variable.Valve[Index].BCDInverted.
                String customizeStr = String.Format("Variable.Valve[{0}].BCDInverted", Config.ExtendedConfiguration.Index);
                m_BCDInverted.CustomizeSymbol("EffectiveConfiguration." + customizeStr,
                                         "GC_Config." + customizeStr);
                m_BCDInverted.CustomizeSymbol(true);

                // Initial updaten
                m_BCDInverted.InitialUpdate((int)BoolOnOff.BoolOffValue);
            }

            private void CreateStepTime()
            {
                // Switching time in seconds with one decimal, within the configured range; it is
                // stored under the StepTime variable name.
                m_SwitchingTime = new CmDoubleSymbol(m_DDK,
                                                    m_DdkDevicePointer,
                                                    null,
                                                    "SwitchingTime",
                                                    ValveResources.HID_SWITCHING_TIME,
                                                    Config.ExtendedConfiguration.MinSwitchingTime,
                                                    Config.ExtendedConfiguration.MaxSwitchingTime,
                                                    1,
                                                    "s",
                                                    "s",
                                                    null,
                                                    null,
                                                    m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
                
                String customizeStr = String.Format("Variable.Valve[{0}].StepTime", Config.ExtendedConfiguration.Index);
                m_SwitchingTime.CustomizeSymbol("EffectiveConfiguration." + customizeStr,
                                                "GC_Config." + customizeStr);
                m_SwitchingTime.CustomizeSymbol(true);

                // Initial updaten
                m_SwitchingTime.InitialUpdate(Config.ExtendedConfiguration.MinSwitchingTime);
            }

            private void CollectSharableSymbols()
            {
                // Clearing first keeps the list to exactly these three properties, even if this
                // runs again.
                SharableSymbols.Clear();
                SharableSymbols.Add(m_BCDInverted.IntProperty);
                SharableSymbols.Add(m_Position.IntProperty);
                SharableSymbols.Add(m_SwitchingTime.DoubleProperty);
            }

            public override void PreflightEndReadyCheck(PreflightEventArgs args)
            {
                base.PreflightEndReadyCheck(args);

                // Both configuration values may be set only in manual mode.
                Preflighting.OnlySettableInManualMode(m_DdkDevicePointer,
                                                     args,
                                                     m_BCDInverted.IntProperty);

                Preflighting.OnlySettableInManualMode(m_DdkDevicePointer,
                                                     args,
                                                     m_SwitchingTime.DoubleProperty);
            }
        }
}
