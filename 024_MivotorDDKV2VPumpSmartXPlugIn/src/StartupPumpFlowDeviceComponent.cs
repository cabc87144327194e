/*
 * Builds the pump part of a smart startup by turning a pump device symbol into settings nodes and
 * startup tasks. The constructor checks its arguments, requires a flow property, reads the solvent
 * symbols and registers the solvent-state and solvent-name tasks. CreateComponents then builds
 * pressure, flow, solvent selection, purge and flush parts in a fixed order and attaches their
 * nodes to DeviceNode. The purge tasks and the stage delay share the Enabler predicate, so they
 * depend on both the device node and the purge category being selected. A non-empty model number
 * that does not start with "VH" switches on manual purge, which adds screw messages, purge values
 * and the flush category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper;

namespace Mivotor.DDK.V2.VPump.SmartXPlugIn
{
    public class StartupPumpFlowDeviceComponent : StartupDeviceBase
    {
        /// <summary>
        /// Lower bound for the flow ramp, in minutes; CreateFlowComponents converts it with
        /// MethodTime.FromMinutes.
        /// </summary>
        private const double DefaultFlowRampMinDurationMinutes = 1;
        private const DeviceCategory Category = DeviceCategory.Pump;

        /// <summary>
        /// True when no solvent symbol has a default set property; in that case
        /// ApplicationSolventSettings is never created and stays null.
        /// </summary>
        private readonly bool m_IsIsocratic;
        /// <summary>
        /// Decided once from the model number in the constructor; it controls the purge values, the
        /// screw messages and whether a flush category exists.
        /// </summary>
        private readonly bool m_NeedsManualPurge;

        private ApplicationSolventSettings m_ApplicationSolventSettings;
        private PumpFlowSettings m_FlowSettings;
        private INumericProperty Flow { get; set; }
        private StartupPumpPressureComponent m_PumpPressureComponent;

        private ISmartXCategoryNode m_SolventSelectionCategory;
        private ISmartXCategoryNode m_PumpPurgeCategory;
        private ISmartXCategoryNode m_PumpFlushSystemCategory;

        private readonly PumpSolventState m_SolventState;
        /// <summary>
        /// Read once in the constructor; the same list backs m_SolventState, which the init, flow
        /// ramp and flush tasks all receive.
        /// </summary>
        private readonly List<IStruct> m_SolventSymbols;
        private ISmartXPropertyNode m_purgeTimeSettings;
        /// <summary>
        /// Delays from the Purge stage to the Idle stage by the valve-closing time set in
        /// CreatePurgeComponents.
        /// </summary>
        private StageDelayTask m_stageDelayTask;

        public StartupPumpFlowDeviceComponent(ISmartStartup startup, ISymbol deviceSymbol, ISmartXSettingsNode parentSettingsNode)
            : base(startup)
        {
            // Every Create method uses both arguments, so null is rejected here instead of failing
            // later inside the component build.
            if (deviceSymbol == null)
            {
                throw new ArgumentNullException("deviceSymbol");
            }

            if (parentSettingsNode == null)
            {
                throw new ArgumentNullException("parentSettingsNode");
            }

            DeviceSymbol = deviceSymbol;
            DeviceNode = parentSettingsNode;

            Flow = Mivotor.Chromeleon.DDK.V2.Symbols.DeviceHelper.GenericPump.GetFlowSymbol(DeviceSymbol);
            // With no flow symbol there is nothing to ramp, so construction fails with an
            // ArgumentException naming deviceSymbol.
            if (Flow == null)
            {
                throw new ArgumentException(Properties.Resources.StartupPumpFlowDeviceComponent_StartupPumpFlowDeviceComponent_Device_must_have_a_flow_property_, "deviceSymbol");
            }

            // These defaults are only read when CreateComponents runs, so callers can change them
            // after construction. DefaultFinalFlow is treated as ml/min, and DefaultZeroFlow
            // becomes the ramp start.
            DefaultFinalFlow = 1;
            DefaultPurgeFlow = 5;
            DefaultZeroFlow = 0;

            m_SolventSymbols = new List<IStruct>(Mivotor.Chromeleon.DDK.V2.Symbols.DeviceHelper.GenericPump.GetSolventSymbols(DeviceSymbol, false));
            m_SolventState = new PumpSolventState(m_SolventSymbols);

            // The lambdas read DeviceNode.CanCreateSteps each time they are invoked, so its
            // current value is used rather than the value at construction.
            Tasks.Add(new InitSolventStateTask(m_SolventState, () => DeviceNode.CanCreateSteps), DeviceCategory.Pump, StartupScope.Analysis);
            Tasks.Add(new SolventNamesTask(SmartX, deviceSymbol, () => DeviceNode.CanCreateSteps), DeviceCategory.Pump, StartupScope.Analysis);

            // All returns true on an empty list, so a pump with no solvent symbols counts as
            // isocratic.
            m_IsIsocratic = m_SolventSymbols.All(symbol => symbol.DefaultSetProperty == null);

            var modelNumber = Mivotor.Chromeleon.DDK.V2.Symbols.DeviceHelper.GenericDevice.GetModelNo(DeviceSymbol);
            // For example, a null or empty model gives false, a model beginning "VH" gives false,
            // and any other model gives true.
            m_NeedsManualPurge = !String.IsNullOrEmpty(modelNumber) && !modelNumber.StartsWith("VH");
        }

        private ISymbol DeviceSymbol { get; set; }
        private ISmartXSettingsNode DeviceNode { get; set; }
        public double DefaultFinalFlow { get; set; }
        public double DefaultPurgeFlow { get; set; }
        public double DefaultZeroFlow { get; set; }
        public ISymbol PressureChannel { get; private set; }

        /// <summary>
        /// Order matters: pressure comes before flow because CreateFlowComponents reads the
        /// pressure limit settings, and flow comes before flush because FlushSystemTask takes
        /// m_ApplicationSolventSettings. Solvent settings nodes are already added during
        /// CreateFlowComponents, so they come before the nodes added here.
        /// </summary>
        public override void CreateComponents()
        {
            CreatePressureComponents();
            CreateFlowComponents();
            CreateSolventSelectionComponents();
            CreatePurgeComponents();
            CreateFlushComponents();

            DeviceNode.Children.Add(m_FlowSettings.FinalFlowNode);
            if (m_PumpPressureComponent != null)
            {
                m_PumpPressureComponent.AddSettingsNodesToParent(DeviceNode);
            }
            DeviceNode.Children.Add(m_SolventSelectionCategory);
            DeviceNode.Children.Add(m_PumpPurgeCategory);
            // The flush category exists only for manual-purge pumps; otherwise it is null.
            if (m_PumpFlushSystemCategory != null)
            {
                DeviceNode.Children.Add(m_PumpFlushSystemCategory);
            }
        }

        private void CreateFlowComponents()
        {
            if (!m_IsIsocratic)
            {
                m_ApplicationSolventSettings = new ApplicationSolventSettings(SmartX, DeviceSymbol);
            }

            // Converts DefaultFinalFlow from ml/min into the unit of the flow property's data
            // type. For example, with the default of 1 and a property already in ml/min, the value
            // stays 1.
            var defaultFlow = TypeHelper.ConvertUnitOfConstant(Flow.DataType, "ml/min", DefaultFinalFlow, true);
            m_FlowSettings = new PumpFlowSettings(DeviceSymbol, Flow, SmartX, defaultFlow);

            // Keeps final flow among the basic settings rather than the advanced ones.
            m_FlowSettings.FinalFlowNode.IsAdvancedSetting = false;

            if (m_ApplicationSolventSettings != null)
            {
                m_ApplicationSolventSettings.AddSettingsNodesToParent(DeviceNode);
            }

            // Without a pressure component both limits are null, and they are passed to the ramp
            // task unchanged.
            var pressureLowerLimitProperty = m_PumpPressureComponent != null ? m_PumpPressureComponent.LowerLimitSettings : null;
            var pressureUpperLimitProperty = m_PumpPressureComponent != null ? m_PumpPressureComponent.UpperLimitSettings : null;

            var flowRampTask = new FlowRampTask(DeviceSymbol, Flow, m_FlowSettings, m_ApplicationSolventSettings, m_SolventState, pressureLowerLimitProperty, pressureUpperLimitProperty);
            // The ramp starts at DefaultZeroFlow (0 by default) and lasts at least
            // DefaultFlowRampMinDurationMinutes, which is one minute.
            flowRampTask.StartFlow = DefaultZeroFlow;
            flowRampTask.MinimumDuration = MethodTime.FromMinutes(DefaultFlowRampMinDurationMinutes);
            Tasks.Add(flowRampTask, DeviceCategory.Pump, StartupScope.Analysis);
        }

        private void CreatePressureComponents()
        {
            // Picks the first property sink whose audit level is at least Readonly; this is null
            // if the device has none, and that null is passed on to the pressure component.
            PressureChannel = GetChannels().FirstOrDefault();
            m_PumpPressureComponent = new StartupPumpPressureComponent(SmartX, DeviceSymbol, DeviceNode, PressureChannel);
        }

        private void CreateSolventSelectionComponents()
        {
            m_SolventSelectionCategory = Settings.CreateCategoryNode(new SettingsID(DeviceSymbol, "SolventSelection"), Properties.Resources.StartupSettingsSolventSelection);
            m_SolventSelectionCategory.HelpText = Properties.Resources.StartupSettingsSolventSelectionHelpText;
            m_SolventSelectionCategory.SetSelectable(true);
            m_SolventSelectionCategory.IsAdvancedSetting = false;

            // Solvent Selection ("%A_Selector" and "%B_Selector")
            INumericProperty percentASelectorSymbol = DeviceSymbol.Child("%A_Selector") as INumericProperty;
            // The as casts give null when a child is missing or not numeric, and the property
            // nodes are built from whatever results.
            INumericProperty percentBSelectorSymbol = DeviceSymbol.Child("%B_Selector") as INumericProperty;

            ISmartXPropertyNode percentASelector = SmartX.Settings.CreatePropertyNode(percentASelectorSymbol, Properties.Resources.StartupSettingsPercentASelector);
            percentASelector.HelpText = Properties.Resources.StartupSettingsPercentASelectorHelpText;

            ISmartXPropertyNode percentBSelector = SmartX.Settings.CreatePropertyNode(percentBSelectorSymbol, Properties.Resources.StartupSettingsPercentBSelector);
            percentBSelector.HelpText = Properties.Resources.StartupSettingsPercentBSelectorHelpText;

            m_SolventSelectionCategory.Children.Add(percentASelector);
            m_SolventSelectionCategory.Children.Add(percentBSelector);

            // Both selector values are applied in the BeginSetup stage, which is identified by the
            // enum's string form.
            Tasks.Add(new SimplePropertyTask(percentASelector, SmartStartupStage.BeginSetup.ToString()), DeviceCategory.Pump);
            Tasks.Add(new SimplePropertyTask(percentBSelector, SmartStartupStage.BeginSetup.ToString()), DeviceCategory.Pump);
        }

        private void CreatePurgeComponents()
        {
            // These apply only to manual purge: 3.0 and 60 are passed as the third
            // CreatePropertyNode argument for flow and time, and null is passed otherwise.
            const double manualPurgeTime = 60;
            const double manualPurgeFlow = 3.0;

            m_PumpPurgeCategory = Settings.CreateCategoryNode(new SettingsID(DeviceSymbol, "PurgePump"), Properties.Resources.StartupSettingsPurgePump);
            m_PumpPurgeCategory.HelpText = Properties.Resources.StartupSettingsPurgePumpHelpText;
            m_PumpPurgeCategory.SetSelectable(true);
            m_PumpPurgeCategory.IsAdvancedSetting = false;

            // Purge parameters
            INumericProperty purgeFlowSymbol = DeviceSymbol.Child("PurgeFlow") as INumericProperty;
            INumericProperty purgeTimeSymbol = DeviceSymbol.Child("PurgeTime") as INumericProperty;
            INumericProperty purgeSymbol = DeviceSymbol.Child("Purge") as INumericProperty;

            double? purgeFlow = m_NeedsManualPurge ? manualPurgeFlow : null;
            ISmartXPropertyNode purgeFlowSettings = SmartX.Settings.CreatePropertyNode(purgeFlowSymbol, Properties.Resources.StartupSettingsPurgeFlow, purgeFlow);
            purgeFlowSettings.HelpText = Properties.Resources.StartupSettingsPurgeFlowHelpText;

            double? maxPurgeTime = m_NeedsManualPurge ? manualPurgeTime : null;
            m_purgeTimeSettings = SmartX.Settings.CreatePropertyNode(purgeTimeSymbol, Properties.Resources.StartupSettingsPurgeTime, maxPurgeTime);
            m_purgeTimeSettings.HelpText = Properties.Resources.StartupSettingsPurgeTimeHelpText;

            m_PumpPurgeCategory.Children.Add(purgeFlowSettings);
            m_PumpPurgeCategory.Children.Add(m_purgeTimeSettings);

            Tasks.Add(new SimplePropertyTask(purgeFlowSettings, SmartStartupStage.Purge.ToString()), DeviceCategory.Pump);
            Tasks.Add(new SimplePropertyTask(m_purgeTimeSettings, SmartStartupStage.Purge.ToString()), DeviceCategory.Pump);

            // The open-screw message is registered before the Purge = On assignment and, unlike
            // the property tasks, is limited to the Analysis scope.
            if (m_NeedsManualPurge)
            {
                var messageCommand = SmartX.PlugIn.BaseMethod.SymbolTable.Child("Message") as ICommand;

                var openScrewWarning = new SimpleCommandTask(Enabler, SmartStartupStage.Purge.ToString(), messageCommand, Properties.Resources.PurgeOpenScrewWarning);

                Tasks.Add(openScrewWarning, DeviceCategory.Pump, StartupScope.Analysis);
            }

            // Switches purge on at the Purge stage, gated by Enabler.
            Tasks.Add(new AssignPropertyTask(Enabler, purgeSymbol, "On", SmartStartupStage.Purge.ToString()), DeviceCategory.Pump);

            // The same five seconds sets the Purge-to-Idle delay and the offsets of the wait and
            // close-screw tasks, so changing this one value keeps all three aligned.
            double closeValveSeconds = 5;
            m_stageDelayTask = new StageDelayTask(Enabler, SmartStartupStage.Purge, SmartStartupStage.Idle, MethodTime.FromSeconds(closeValveSeconds));
            Tasks.Add(m_stageDelayTask, DeviceCategory.Pump);

            var waitCommand = SmartX.PlugIn.BaseMethod.SymbolTable.Child("Wait") as ICommand;
            // Builds the Wait text from the Purge symbol's path; for example, a path of Pump.Purge
            // gives "Pump.Purge = Off".
            var waitCommandText = String.Format("{0} = {1}", DeviceSymbol.Child("Purge").Path, "Off");
            var waitTask = new SimpleCommandTask(Enabler, SmartStartupStage.Purge.ToString(), waitCommand, waitCommandText);
            waitTask.TimeOffset = MethodTime.FromSeconds(closeValveSeconds);
            Tasks.Add(waitTask, DeviceCategory.Pump, StartupScope.Analysis);

            if (m_NeedsManualPurge)
            {
                var messageCommand = SmartX.PlugIn.BaseMethod.SymbolTable.Child("Message") as ICommand;

                // The close-screw message uses the same five-second offset as the wait task.
                var openScrewWarning = new SimpleCommandTask(Enabler, SmartStartupStage.Purge.ToString(), messageCommand, Properties.Resources.PurgeCloseScrewWarning);

                openScrewWarning.TimeOffset = MethodTime.FromSeconds(closeValveSeconds);
                Tasks.Add(openScrewWarning, DeviceCategory.Pump, StartupScope.Analysis);

            }
        }

        /// <summary>
        /// Only manual-purge pumps get a flush category; otherwise the field stays null and
        /// CreateComponents skips it.
        /// </summary>
        private void CreateFlushComponents()
        {
            if (m_NeedsManualPurge)
            {
                m_PumpFlushSystemCategory = Settings.CreateCategoryNode(DeviceSymbol, "FlushSystem", Properties.Resources.StartupSettingsFlushSystem, Properties.Resources.StartupSettingsFlushSystemHelpText);
                m_PumpFlushSystemCategory.SetSelectable(true);
                m_PumpFlushSystemCategory.IsAdvancedSetting = false;

                // The flush settings add their nodes under the flush category, not directly under
                // DeviceNode.
                var flushSystemSettings = new FlushSystemSettings(SmartX, DeviceSymbol);

                flushSystemSettings.AddSettingsNodesToParent(m_PumpFlushSystemCategory);

                Tasks.Add(new FlushSystemTask(m_ApplicationSolventSettings, flushSystemSettings, m_SolventState), DeviceCategory.Pump, StartupScope.Analysis);
            }
        }

        /// <summary>
        /// Shared gate for the purge and delay tasks. It reads m_PumpPurgeCategory, so it depends
        /// on CreatePurgeComponents having set that field before it is invoked.
        /// </summary>
        private bool Enabler()
        {
            return DeviceNode.Selected && m_PumpPurgeCategory.Selected;
        }

        /// <summary>
        /// A lazy iterator: the filter runs only during enumeration, and FirstOrDefault in
        /// CreatePressureComponents stops at the first match.
        /// </summary>
        private IEnumerable<ISymbol> GetChannels()
        {
            foreach (ISymbol sym in DeviceSymbol.ChildrenOfType(SymbolType.PropertySink))
            {
                if (sym.AuditLevel >= AuditLevel.Readonly)
                {
                    yield return sym;
                }
            }
        }
    }
}
