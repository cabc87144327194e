/*
 * Builds a pump's shutdown and standby settings for a SmartX instrument method editor plug-in.
 * CreateComponents runs the shutdown setup first. That step creates a custom gradient node and
 * keeps it in a private property. Standby setup runs next, and then the shutdown task that uses
 * that node is added. Each phase creates a ramp-down flow component and passes its final flow
 * settings to a pressure component. The pressure component's limit help texts are then set for
 * that phase.
 */
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.ShutdownComponents;

namespace Mivotor.DDK.V2.VPump.SmartXPlugIn
{
    /// <summary>
    /// ShutdownStandby The definition of components and first task (flows and pressure) for the shutdown/standby with newly defined Gradient 
    /// </summary>
    public class ShutdownStandbyPumpFlowDeviceComponent : ShutdownStandbyDeviceBase
    {
        /// <summary>
        /// Customer defined gradient
        /// </summary>
        private ISmartXCustomGradientNode CustomGradientNode { get; set; }

        /// <summary>
        /// Constructor ShutdownStandbyPumpFlowDeviceComponent
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="deviceSymbol"></param>
        /// <param name="shutdownParentSettingsNode"></param>
        /// <param name="standbyParentSettingsNode"></param>
        public ShutdownStandbyPumpFlowDeviceComponent(ISmartXPlugIn plugIn,
                                               ISymbol deviceSymbol,
                                               ISmartXSettingsNode shutdownParentSettingsNode,
                                               ISmartXSettingsNode standbyParentSettingsNode)
                                        : base(plugIn, deviceSymbol, shutdownParentSettingsNode, standbyParentSettingsNode)
        {
        }

        /// <summary>
        /// Create all components for shutdown and standby
        /// </summary>
        public override void CreateComponents()
        {
            // The order matters. CreateShutdownTasks reads CustomGradientNode, which is assigned
            // only here, so the task step must come after this call or it would wrap an unset
            // node.
            CreateShutdownComponents();
            CreateStandbyComponents();
            CreateShutdownTasks();
        }

        /// <summary>
        /// For Corner header access
        /// </summary>
        public PumpRampDownFlowComponent StandbyFlowComponent { get; private set; }

        /// <summary>
        /// CreateStandbyComponents
        /// </summary>
        private void CreateStandbyComponents()
        {
            // Unlike the shutdown flow component, the standby one gets null as its last argument,
            // so standby has no custom gradient node.
            StandbyFlowComponent = new PumpRampDownFlowComponent(PlugIn.SmartStandby,
                                                                DeviceSymbol,
                                                                StandbyParentNode,
                                                                null);

            // The pressure component takes the flow component's FinalFlowSettings, so the flow
            // component must already exist at this point.
            var PressureStandby = new PumpPressureComponent(PlugIn.SmartStandby,
                                                           DeviceSymbol,
                                                           StandbyParentNode,
                                                           StandbyFlowComponent.FinalFlowSettings);
            // Both limit help texts are replaced with standby-specific resource text. The shutdown
            // pressure component gets the same treatment with its own texts.
            PressureStandby.LowerLimitSettings.HelpText = Properties.Resources.StandbyPressureLowerLimitHelpText;
            PressureStandby.UpperLimitSettings.HelpText = Properties.Resources.StandbyPressureUpperLimitHelpText;
        }

        /// <summary>
        /// CreateShutdownComponents
        /// </summary>
        private void CreateShutdownComponents()
        {
            // The settings ID combines this device's symbol with the fixed key "CustomGradient".
            var customGradientSettingsId = new SettingsID(DeviceSymbol, "CustomGradient");

            CustomGradientNode = ShutdownSettings.CreateCustomGradientNode(customGradientSettingsId,
                                                                           DeviceSymbol,
                                                                           Properties.Resources.ShutdownSettingsDefineFlowGradient);
            // The help text, the selectable flag and the advanced flag are all configured before
            // the node is added to the shutdown parent's children.
            CustomGradientNode.HelpText = Properties.Resources.ShutdownSettingsDefineFlowGradientHelpText;
            CustomGradientNode.SetSelectable(false);
            CustomGradientNode.IsAdvancedSetting = false;
            ShutdownParentNode.Children.Add(CustomGradientNode);

            // The ramp-down flow component receives the custom gradient node that was just
            // attached. This ties the shutdown flow settings to that gradient.
            var RampDownFlow = new PumpRampDownFlowComponent(PlugIn.SmartShutdown,
                                                            DeviceSymbol,
                                                            ShutdownParentNode,
                                                            CustomGradientNode);

            // Like the standby pressure component, this one is given the ramp-down final flow
            // settings as its last argument.
            var PressureShutdown = new PumpPressureComponent(PlugIn.SmartShutdown,
                                                           DeviceSymbol,
                                                           ShutdownParentNode,
                                                           RampDownFlow.FinalFlowSettings);
            // These are the shutdown counterparts of the standby help texts, applied to the
            // pressure limits fed by the shutdown ramp-down.
            PressureShutdown.LowerLimitSettings.HelpText = Properties.Resources.ShutdownPressureLowerLimitHelpText;
            PressureShutdown.UpperLimitSettings.HelpText = Properties.Resources.ShutdownPressureUpperLimitHelpText;
        }

        /// <summary>
        /// Creates and configure all tasks for shutdown and standby for vanquish pump
        /// </summary>
        private void CreateShutdownTasks()
        {
            // Only one task is added: it wraps the custom gradient node created during shutdown
            // setup and is filed under the Pump device category.
            ShutdownTasks.Add(new CustomGradientTask(CustomGradientNode), DeviceCategory.Pump);
        }
    }
}
