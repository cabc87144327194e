/*
 * Builds the pump pressure section of a smart startup and registers the startup tasks that write
 * its values. The constructor reads the pressure limit properties from the device symbol and the
 * ripple property from the optional channel symbol. It sets a hardware flag from the model number
 * and then calls CreateComponents. CreateComponents fills one category node with the ripple node,
 * if there is one, and the lower and upper limit nodes. It also links the two limit nodes through
 * a constraint checker and adds the tasks. A caller then attaches the finished category with
 * AddSettingsNodesToParent.
 */
using System;
using System.Diagnostics;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.StartupComponents;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.SmartX.Components;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;
using Mivotor.Chromeleon.DDK.V2.Symbols.TypeHelper;

namespace Mivotor.DDK.V2.VPump.SmartXPlugIn
{
    /// <summary>
    /// StartupPumpPressureComponent to startup the device
    /// </summary>
    public class StartupPumpPressureComponent : StartupComponentBase
    {
        /// <summary>
        /// Default ripple upper limits for the ripple node: FR is used when m_BaseOnU3Hardware is
        /// true, H otherwise.
        /// </summary>
        private const double DefaultRippleUpperLimitH = 1.0;
        private const double DefaultRippleUpperLimitFR = 3.0;
        private const string SymbolNamePressureUpperLimit = "Pressure.UpperLimit";
        private const string SymbolNamePressureLowerLimit = "Pressure.LowerLimit";
        private const string SymbolNamePressureRippleUpperLimit = "Ripple.UpperLimit";
        private const string SymbolNameEquilibrate = "Equilibrate";
        private const DeviceCategory Category = DeviceCategory.Pump;
        /// <summary>
        /// Shared by all instances; it formats the minimum-difference value, with units, for the
        /// limit error message.
        /// </summary>
        private static readonly NumericFormatInfo PressureValueFormat;
        private readonly INumericProperty m_PressureUpperLimit;
        private readonly INumericProperty m_PressureLowerLimit;
        private ISmartXCategoryNode m_PressureCategorySetting;
        private ISmartXPropertyNode m_RippleUpperLimitSettings;
        private readonly ISymbol m_Channel;
        private readonly ISymbol m_DeviceSymbol;
        private readonly ISmartXSettingsNode m_DeviceNode;
        private readonly IProperty m_RippleUpperLimit;
        /// <summary>
        /// Minimum gap between the limits, given in bar; CreateComponents converts it into the
        /// lower limit's own unit.
        /// </summary>
        private readonly double m_PressureMinDiff;
        private readonly bool m_BaseOnU3Hardware;

        static StartupPumpPressureComponent()
        {
            PressureValueFormat = new NumericFormatInfo();
            PressureValueFormat.UseUnits = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartupPumpPressureComponent"/> class.
        /// </summary>
        /// <param name="startup">The startup.</param>
        /// <param name="deviceSymbol">The device symbol.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="channelSymbol">The symbol of the pump channel</param>
        public StartupPumpPressureComponent(ISmartStartup startup, ISymbol deviceSymbol, ISmartXSettingsNode parentNode, ISymbol channelSymbol)
            : base(startup)
        {
            // channelSymbol is not checked: a null channel only skips the ripple node and the
            // ripple, acquisition and equilibration tasks.
            if (deviceSymbol == null)
            {
                throw new ArgumentNullException("deviceSymbol");
            }

            if (parentNode == null)
            {
                throw new ArgumentNullException("parentNode");
            }

            m_DeviceSymbol = deviceSymbol;
            m_Channel = channelSymbol;
            m_DeviceNode = parentNode;
            m_PressureMinDiff = 5;
            // The as casts give null when the child is absent or has another type; the asserts
            // below only run in debug builds.
            m_PressureLowerLimit = m_DeviceSymbol.Child(SymbolNamePressureLowerLimit) as INumericProperty;
            m_PressureUpperLimit = m_DeviceSymbol.Child(SymbolNamePressureUpperLimit) as INumericProperty;
            if (m_Channel != null)
            {
                m_RippleUpperLimit = m_Channel.Child(SymbolNamePressureRippleUpperLimit) as IProperty;
            }

            Debug.Assert(m_PressureLowerLimit != null, "Unsupported device model");
            Debug.Assert(m_PressureUpperLimit != null, "Unsupported device model");
            var modelNo = DeviceHelper.GenericDevice.GetModelNo(deviceSymbol);
            // Example: "VH" followed by anything gives false, a null or empty model number gives
            // false, and any other value gives true.
            m_BaseOnU3Hardware = !string.IsNullOrEmpty(modelNo) && !modelNo.StartsWith("VH");
            // Must come last, because CreateComponents reads every field assigned above.
            CreateComponents();
        }

        /// <summary>
        /// Gets the lower limit settings
        /// </summary>
        public ISmartXPropertyNode LowerLimitSettings { get; private set; }

        /// <summary>
        /// Gets the upper limit settings
        /// </summary>
        public ISmartXPropertyNode UpperLimitSettings { get; private set; }

        /// <summary>
        /// Adds the settings nodes to parent.
        /// </summary>
        /// <param name="parentNode">The parentNode</param>
        public void AddSettingsNodesToParent(ISmartXSettingsNode parentNode)
        {
            if (parentNode == null)
            {
                throw new ArgumentNullException("parentNode");
            }

            // Adds the category built in the constructor, with the ripple and limit nodes already
            // inside it; each call adds that same node once more.
            parentNode.Children.Add(m_PressureCategorySetting);
        }

        /// <summary>
        /// Creates the components for pressure setting
        /// </summary>
        private void CreateComponents()
        {
            // The node is identified by the device symbol plus a fixed key, so each device gets
            // its own pressure category.
            m_PressureCategorySetting = Settings.CreateCategoryNode(new SettingsID(m_DeviceSymbol, "PressureCategory"),
                                                                                                       Properties.Resources.StartupSettingsPressure);

            // Set ripple upper limit
            if (m_RippleUpperLimit != null && m_Channel != null)
            {
                // The default is picked by the hardware flag, e.g. 3.0 when the model does not
                // start with "VH" and 1.0 when it does.
                m_RippleUpperLimitSettings = Settings.CreatePropertyNode(
                    m_RippleUpperLimit,
                    Properties.Resources.StartupSettingsRippleUpperLimit,
                    m_BaseOnU3Hardware ? DefaultRippleUpperLimitFR : DefaultRippleUpperLimitH);
                m_PressureCategorySetting.Children.Add(m_RippleUpperLimitSettings);
                // After the ripple node is added, its value is applied after sample introduction,
                // and an acquisition task is added for the channel.
                Tasks.Add(new SimplePropertyTask(m_RippleUpperLimitSettings, SmartStartupStage.AfterSampleIntro.ToString()), Category);
                Tasks.Add(new AcquisitionTask(m_DeviceNode, m_Channel), Category);
                // The equilibration task is added only when its own check accepts this channel.
                if (EquilibrationTask.CanUseTask(m_Channel))
                {
                    Tasks.Add(new EquilibrationTask(SmartX, m_PressureCategorySetting, m_Channel), Category);
                }
            }

            // The limit nodes get null as their default, unlike the ripple node, and each gets
            // help text.
            LowerLimitSettings = SmartX.Settings.CreatePropertyNode(
                m_PressureLowerLimit,
                Properties.Resources.StartupSettingsPressureLowerLimit,
                null);
            LowerLimitSettings.HelpText = Properties.Resources.StartupPressureLowerLimitHelpText;
            UpperLimitSettings = SmartX.Settings.CreatePropertyNode(
                m_PressureUpperLimit,
                Properties.Resources.StartupSettingsPressureUpperLimit,
                null);
            UpperLimitSettings.HelpText = Properties.Resources.StartupPressureUpperLimitHelpText;
            m_PressureCategorySetting.Children.Add(LowerLimitSettings);
            m_PressureCategorySetting.Children.Add(UpperLimitSettings);

            // The checker links the upper limit node to the lower limit node, so the two are
            // validated together.
            var upperLimitConstraintChecker = new ValueConstraintChecker(UpperLimitSettings, LowerLimitSettings);
            // Converts 5 bar into the unit of the lower limit's numeric type, so the constraint
            // and the message use the same unit as the values.
            double minDiffBaseLowerLimit =
                TypeHelper.ConvertUnitOfConstant(m_PressureLowerLimit.ValueType as ITypeNumeric, "bar", m_PressureMinDiff, false);
            string strFormattedMinDiff =
                (m_PressureLowerLimit.ValueType as ITypeNumeric).ToString(minDiffBaseLowerLimit, PressureValueFormat);
            // The converted gap, formatted with its unit, goes into the message shown when the
            // constraint fails.
            var strErrorMsg = string.Format(Properties.Resources.PressureLimitError, strFormattedMinDiff);
            upperLimitConstraintChecker.SetConstraint(
                ValueConstraintChecker.Val1GreaterEqualVal2(minDiffBaseLowerLimit), strErrorMsg);

            // The value 0, clipped to the lower limit type's range, is the constant later written
            // to the lower limit.
            double fValueLowerLimit = TypeHelper.ClipValueToRange(m_PressureLowerLimit.ValueType, 0);
            // The lambda reads CanCreateSteps when the task runs, not now, so the current state of
            // the node decides whether the lower limit is written.
            Tasks.Add(new ConstantValueTask(() => LowerLimitSettings.CanCreateSteps, m_PressureLowerLimit, fValueLowerLimit, SmartStartupStage.AfterSampleIntro.ToString()), Category);
            Tasks.Add(new SimplePropertyTask(UpperLimitSettings, SmartStartupStage.AfterSampleIntro.ToString()), Category);
            // The same lower and upper limit tasks are added again for the stage before sample
            // introduction, but only with the sequence-editing scope.
            Tasks.Add(new ConstantValueTask(() => LowerLimitSettings.CanCreateSteps, m_PressureLowerLimit, fValueLowerLimit, SmartStartupStage.BeforeSampleIntro.ToString()), Category, StartupScope.EditSequenceOnly);
            Tasks.Add(new SimplePropertyTask(UpperLimitSettings, SmartStartupStage.BeforeSampleIntro.ToString()), Category, StartupScope.EditSequenceOnly);
        }
    }
}
