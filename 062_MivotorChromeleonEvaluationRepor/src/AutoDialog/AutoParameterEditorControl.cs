/*
 * Builds a parameter editor automatically from the public properties of a parameter container type
 * that carry a ParameterAttribute, then copies values between those controls and a container
 * instance. InitializeFor must run before anything else: it reflects over the type, orders the
 * parameters by their Order value, groups conditional parameters under the unconditional parameter
 * they name, creates and stacks the controls, and attaches event handlers. FillControls pushes
 * property values into the controls and GetValues writes control values back through reflection;
 * both walk one ordered list that holds root and dependent parameters alike. Enum properties
 * become radio-button groups that host their dependents' controls; other parameters get a titled
 * separator line above their own control.
 */
using System;
using System.ComponentModel;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Editor;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Reflection;
using System.Drawing;
using NumericUpDownExt = Syncfusion.Windows.Forms.Tools.NumericUpDownExt;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog
{
    public class AutoParameterEditorControl : BaseParameterEditorControl
    {
        private const int SeparatorHeight = 20;
        /// <summary>
        /// Every attributed property, root or dependent, sorted by ParameterAttribute.Order; filled
        /// by CollectParameters and used by FillControls, GetValues and OnContextChanged.
        /// </summary>
        private List<Parameter> m_Parameters;
        /// <summary>
        /// Only the parameters without a ConditionAttribute; BuildControls lays out just these, and
        /// dependents appear only through their root's radio-button group.
        /// </summary>
        private List<Parameter> m_RootProperties;
        private Type m_ParameterContainerType;
        private GlobalizedPropertyAttributeInfo m_GlobalizedPropertyAttributeInfo;
        private IContainer components;
        /// <summary>
        /// Vertical gap in pixels added after each stand-alone control, and passed to radio-button
        /// groups for spacing between their buttons.
        /// </summary>
        private int m_AdditionalGapBetweenButtons = 5;
        /// <summary>
        /// Left indent in pixels for stand-alone controls and for sub controls inside radio-button
        /// groups.
        /// </summary>
        private int m_SubControlIndent = 19;

        public AutoParameterEditorControl()
        {
            InitializeComponent();
        }

        protected override void FillControls(IParameterContainer parameters)
        {
            // The loop matches the control type in a fixed order: radio group, numeric box, text
            // box, then any other IParameterControl. A parameter whose Control is null matches no
            // branch and is left alone.
            foreach (var p in m_Parameters)
            {
                var value = p.Property.GetValue(parameters, null);
                if (p.Control is EnumRadioButtonsControl)
                {
                    (p.Control as EnumRadioButtonsControl).Value = (Enum) value;
                    // A dependent is enabled only while the enum holds the value named in its
                    // condition, so a dependent tied to another value is disabled when the values
                    // are filled in.
                    foreach (var dependent in p.DependentParameter)
                    {
                        if (dependent.Control != null)
                        {
                            dependent.Control.Enabled = value.Equals(dependent.ConditionAttribute.Value);
                        }
                    }
                }
                else if (p.Control is NumericUpDownExt)
                {
                    var control = p.Control as NumericUpDownExt;
                    // Numeric properties are widened to double for the control, whether they are
                    // int or double.
                    ParameterEditorControlUtilities.SafeSetValue(control, Convert.ToDouble(value));
                }
                else if (p.Control is TextBox)
                {
                    p.Control.Text = (string) value;
                    (p.Control as TextBox).ReadOnly = p.FormulaAttribute != null && !AllowFormulaCustomization;
                }
                else if (p.Control is IParameterControl)
                {
                    (p.Control as IParameterControl).Value = value;
                }
            }
        }

        protected override void GetValues(IParameterContainer parameters)
        {
            foreach (var p in m_Parameters)
            {
                object value = null;
                if (p.Control is EnumRadioButtonsControl)
                {
                    value = (p.Control as EnumRadioButtonsControl).Value;
                }
                else if (p.Control is NumericUpDownExt)
                {
                    double val = ParameterEditorControlUtilities.GetDisplayedValue(p.Control as NumericUpDownExt);
                    if (p.Property.PropertyType.Equals(typeof(int)))
                    {
                        // The displayed double is truncated toward zero for int properties, so 2.7
                        // is stored as 2. A property type that is neither int nor double is
                        // skipped.
                        value = (int) val;
                    }
                    else if (p.Property.PropertyType.Equals(typeof(double)))
                    {
                        value = val;
                    }
                    else
                    {
                        continue;
                    }
                }
                else if (p.Control is TextBox)
                {
                    value = p.Control.Text;
                }
                else if (p.Control is IParameterControl)
                {
                    value = (p.Control as IParameterControl).Value;
                }
                else
                {
                    continue;
                }
                // A parameter whose Control is null or matches no branch is skipped above and
                // keeps its stored value.
                p.Property.SetValue(parameters, value, null);
            }
        }

        /// <summary>
        /// Editor-supplied controls are the only ones that receive the current context and trigger
        /// formula node; built-in controls have no use for them.
        /// </summary>
        protected override void OnContextChanged()
        {
            foreach (var parameter in m_Parameters)
            {
                var control = parameter.Control as IParameterControl;
                if (control != null)
                {
                    control.SetContext(Context, TriggerFormulaNode);
                }
            }
        }

        /// <summary>
        /// The order of steps matters: the tree needs the sorted list, the controls need the tree,
        /// and handlers can attach only once the controls exist.
        /// </summary>
        public override void InitializeFor(IReportVariableDescription description, Type parameterContainerType)
        {
            if (parameterContainerType == null)
            {
                throw new ArgumentNullException("parameterContainerType");
            }
            m_ParameterContainerType = parameterContainerType;
            m_GlobalizedPropertyAttributeInfo = new GlobalizedPropertyAttributeInfo(parameterContainerType);
            CollectParameters(parameterContainerType);
            BuildParameterTree();
            BuildControls();
            AttachEventHandlerToControls();
        }

        /// <summary>
        /// Looks up attribute T, including inherited ones; when several are present only the first
        /// one returned is used, and null means the property lacks it.
        /// </summary>
        private static T Get<T>(PropertyInfo property) where T : Attribute
        {
            var attributes = property.GetCustomAttributes(typeof(T), true);
            if (attributes.Length > 0)
            {
                return (T) attributes[0];
            }
            return null;
        }

        private void CollectParameters(Type parameterContainerType)
        {
            m_Parameters = new List<Parameter>();
            // GetProperties returns only public properties, so a non-public property is never
            // editable here even with a ParameterAttribute.
            var properties = parameterContainerType.GetProperties();
            foreach (var property in properties)
            {
                var parameter = Get<ParameterAttribute>(property);
                if (parameter != null)
                {
                    var p = new Parameter(property, parameter);
                    m_Parameters.Add(p);
                }
            }
            // OrderBy is stable, so parameters with equal Order keep the order in which reflection
            // returned them.
            m_Parameters = m_Parameters.OrderBy(p => p.ParameterAttribute.Order).ToList();
        }

        private void BuildParameterTree()
        {
            m_RootProperties = new List<Parameter>();
            foreach (var parameter in m_Parameters)
            {
                if (parameter.ConditionAttribute == null)
                {
                    m_RootProperties.Add(parameter);
                }
                else
                {
                    // First searches only roots that came earlier in the sorted list, so the
                    // property named by a condition must be unconditional and have a lower Order;
                    // otherwise First throws InvalidOperationException. This allows only one level
                    // of nesting.
                    var conditionParameter = m_RootProperties.First(p => p.Property.Name.Equals(parameter.ConditionAttribute.Property));
                    conditionParameter.DependentParameter.Add(parameter);
                }
            }
        }

        /// <summary>
        /// Picks the control in priority order: an explicit editor type, then a numeric box, then a
        /// text box for string properties. Null means the parameter gets no control and is skipped
        /// everywhere.
        /// </summary>
        private Control CreateControl(Parameter parameter)
        {
            if (parameter.ParameterEditorAttribute != null)
            {
                // The editor type must have a parameterless constructor and derive from Control,
                // or the cast fails.
                return (Control) Activator.CreateInstance(parameter.ParameterEditorAttribute.EditorType);
            }
            if (parameter.NumericAttribute != null)
            {
                var control = new NumericUpDownExt();
                control.Minimum = (decimal) parameter.NumericAttribute.Minimum;
                control.Maximum = (decimal) parameter.NumericAttribute.Maximum;
                // A numeric box starts at its minimum until FillControls supplies the real value.
                control.Value = (decimal) parameter.NumericAttribute.Minimum;
                control.DecimalPlaces = parameter.NumericAttribute.DecimalPlaces;
                control.ValueChanged += OnParameterChanged;
                control.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
                control.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007White;
                return control;
            }
            if (parameter.Property.PropertyType.Equals(typeof(string)))
            {
                var control = new TextBox();
                // The text box takes 80 percent of the editor's width at creation time, so a 300
                // pixel editor gives a 240 pixel box.
                control.Width = (int) (Width*0.8);
                control.TextChanged += OnParameterChanged;
                return control;
            }
            return null;
        }

        /// <summary>
        /// Uses the globalized display name when one is defined and non-empty, and otherwise the
        /// raw property name.
        /// </summary>
        private string GetTitle(Parameter parameter)
        {
            var propertyName = parameter.Property.Name;
            if (m_GlobalizedPropertyAttributeInfo != null)
            {
                var displayName = m_GlobalizedPropertyAttributeInfo.GetPropertyAttributeValue(
                    parameter.Property.Name, GlobalizedPropertyAttributeType.DisplayName);
                if (!string.IsNullOrEmpty(displayName))
                {
                    propertyName = displayName;
                }
            }
            return propertyName;
        }

        /// <summary>
        /// Places the root controls top to bottom with a running offset, then sizes the editor to
        /// that total. Padding is left out here; OnLayout adds it later.
        /// </summary>
        private void BuildControls()
        {
            var lastBottom = 0;
            foreach (var parameter in m_RootProperties)
            {
                // A custom editor overrides the radio-button treatment even for an enum property.
                if (parameter.Property.PropertyType.IsEnum && parameter.ParameterEditorAttribute == null)
                {
                    var control = new EnumRadioButtonsControl();
                    parameter.Control = control;
                    control.Title = GetTitle(parameter);
                    control.EnumType = parameter.Property.PropertyType;
                    control.Width = Width;
                    control.AdditionalGapBetweenButtons = m_AdditionalGapBetweenButtons;
                    control.SubControlIndent = m_SubControlIndent;
                    foreach (var dependentParameter in parameter.DependentParameter)
                    {
                        var dependentControl = CreateControl(dependentParameter);
                        dependentParameter.Control = dependentControl;
                        if (dependentControl != null)
                        {
                            // Each dependent is hosted under the enum value named in its
                            // condition; dependents without a control are not hosted.
                            control.SetSubControl((Enum) dependentParameter.ConditionAttribute.Value, dependentControl);
                        }
                    }
                    // The radio buttons are created only after all sub controls are registered, so
                    // every sub control is placed in the group.
                    control.CreateRadioButtons();
                    control.Height = control.ContentHeight;
                    control.Location = new Point(0, lastBottom);
                    Controls.Add(control);
                    lastBottom += control.Height;
                }
                else
                {
                    var control = CreateControl(parameter);
                    if (control != null)
                    {
                        var separator = new SeparatorLine {Height = SeparatorHeight, Width = Width, Text = GetTitle(parameter), Location = new Point(0, lastBottom)};
                        lastBottom += SeparatorHeight;
                        Controls.Add(separator);
                        parameter.Control = control;
                        control.Location = new Point(GetIndentOfControl(parameter), lastBottom);
                        Controls.Add(control);
                        // Example: a separator at 0 moves the offset to 20, and a control 20
                        // pixels high then ends at 45 once the 5 pixel gap is added.
                        lastBottom += (control.Height + m_AdditionalGapBetweenButtons);
                    }
                }
            }
            Height = lastBottom;
        }

        /// <summary>
        /// Adds the editor attribute's extra indent to the base indent, so an Indent of 10 gives 29
        /// pixels; controls without an editor attribute sit at 19.
        /// </summary>
        private int GetIndentOfControl(Parameter parameter)
        {
            var indent = m_SubControlIndent;
            if (parameter.ParameterEditorAttribute != null)
            {
                indent += parameter.ParameterEditorAttribute.Indent;
            }
            return indent;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);

            PerformStackedLayoutOfChildren();
        }

        /// <summary>
        /// Re-stacks every child in collection order on each layout pass, so heights that changed
        /// since BuildControls still stack without overlap. Only Top is reset; each control keeps
        /// its horizontal indent.
        /// </summary>
        private void PerformStackedLayoutOfChildren()
        {
            try
            {
                IsPerformingLayout = true;
                int lastBottom = 0;
                foreach (Control control in Controls)
                {
                    control.Top = lastBottom;
                    lastBottom += control.Height;
                    // Separators and radio groups get no trailing gap, so a separator sits
                    // directly on top of the control it titles.
                    if (!(control is SeparatorLine) && !(control is EnumRadioButtonsControl))
                    {
                        lastBottom += m_AdditionalGapBetweenButtons;
                    }
                }
                // Unlike BuildControls, the final height here includes the vertical padding.
                Height = lastBottom + Padding.Vertical;
            }
            finally 
            {
                // The finally block clears the flag even when a child's Height or Top setter
                // throws.
                IsPerformingLayout = false;
            }
        }

        private bool IsPerformingLayout { get; set; }

        /// <summary>
        /// Releases the designer component container, if any, before the base control is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(AutoParameterEditorControl));
            SuspendLayout();
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "AutoParameterEditorControl";
            ResumeLayout(false);
        }

        /// <summary>
        /// Wraps one attributed property together with its attributes, which are read once at
        /// construction, and the control built for it.
        /// </summary>
        private class Parameter
        {
            public PropertyInfo Property { get; private set; }
            public ParameterAttribute ParameterAttribute { get; private set; }
            public ParameterEditorAttribute ParameterEditorAttribute { get; private set; }
            public ConditionAttribute ConditionAttribute { get; private set; }
            public NumericAttribute NumericAttribute { get; private set; }
            public FormulaAttribute FormulaAttribute { get; private set; }
            /// <summary>
            /// Filled only on root parameters by BuildParameterTree; it stays empty for dependents.
            /// </summary>
            public List<Parameter> DependentParameter { get; private set; }
            /// <summary>
            /// Set during BuildControls and stays null when no control could be created for the
            /// parameter.
            /// </summary>
            public Control Control { get; set; }

            public Parameter(PropertyInfo property, ParameterAttribute parameter)
            {
                Property = property;
                ParameterAttribute = parameter;
                NumericAttribute = Get<NumericAttribute>(property);
                ConditionAttribute = Get<ConditionAttribute>(property);
                ParameterEditorAttribute = Get<ParameterEditorAttribute>(property);
                FormulaAttribute = Get<FormulaAttribute>(property);
                DependentParameter = new List<Parameter>();
            }
        }
    }
}
