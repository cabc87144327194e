/*
 * A WinForms control that shows one radio button for each value of an enum type, under a title
 * line. A value can have a sub-control placed beneath its button, and that sub-control is enabled
 * only while its value is selected. Checking a button sets Value, which syncs every button's
 * Checked state and every sub-control's Enabled state, and then the handler raises ValueChanged.
 * CreateRadioButtons stacks the buttons and sub-controls from top to bottom and resizes the panel
 * and the control to fit. It runs on load, and after load it runs again when EnumType, the gap,
 * the size or a sub-control changes. Buttons are cached per enum value and reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog
{
    public class EnumRadioButtonsControl : UserControl, IBaseParameterEditorControlObservable
    {
        /// <summary>
        /// Extra pixels added after each button and its sub-control, including after the last one.
        /// </summary>
        private int m_AdditionalGapBetweenButtons = 5;
        private Type m_EnumType;
        private Enum m_Value;

        /// <summary>
        /// Sub-controls keyed by enum value. This control disposes the ones still in this map; a
        /// control replaced through SetSubControl leaves the map.
        /// </summary>
        private readonly Dictionary<Enum, Control> m_SubControls = new Dictionary<Enum, Control>();
        private readonly Dictionary<Enum, RadioButtonAdv> m_RadioButtons = new Dictionary<Enum, RadioButtonAdv>();

        private IContainer components;
        private SeparatorLine titleSeparatorLine;
        private Panel radioButtonsPanel;

        public EnumRadioButtonsControl()
        {
            // Set before InitializeComponent, so a value applied later overrides this default of
            // 19.
            SubControlIndent = 19;
            InitializeComponent();
        }

        public bool IsLoaded { get; private set; }

        [Category("Localization"), Localizable(true)]
        public string Title
        {
            get { return titleSeparatorLine.Text; }
            set { titleSeparatorLine.Text = value; }
        }

        public Type EnumType
        {
            get { return m_EnumType; }
            set
            {
                if (value != m_EnumType)
                {
                    m_EnumType = value;
                    CreateRadioButtonsIfLoaded();
                }
            }
        }

        public int AdditionalGapBetweenButtons
        {
            get { return m_AdditionalGapBetweenButtons; }
            set
            {
                if (value != m_AdditionalGapBetweenButtons)
                {
                    m_AdditionalGapBetweenButtons = value;
                    CreateRadioButtonsIfLoaded();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Enum Value
        {
            get { return m_Value; }
            set
            {
                // Enum values are boxed, so this skips the sync only when the same box is assigned
                // again; an equal value in a new box still runs both loops.
                if (!ReferenceEquals(m_Value, value))
                {
                    m_Value = value;
                    foreach (Control control in radioButtonsPanel.Controls)
                    {
                        RadioButtonAdv radioButton = control as RadioButtonAdv;
                        if (radioButton != null)
                            radioButton.Checked = (radioButton.Tag.Equals(value));
                    }
                    foreach (Enum enumValue in m_SubControls.Keys)
                    {
                        Control subControl = m_SubControls[enumValue];
                        // m_Value is dereferenced here, so Value must be non-null whenever any
                        // sub-control is registered.
                        subControl.Enabled = m_Value.Equals(enumValue);
                    }
                }
            }
        }

        public int ContentHeight { get; private set; }

        public int SubControlIndent { get; set; }

        internal void CreateRadioButtons()
        {
            // Clear only detaches the controls; the cached buttons and sub-controls are added back
            // below.
            radioButtonsPanel.Controls.Clear();
            int nextTabIndex = 0;

            // For a null or non-enum type the panel stays empty and the sizes are not updated.
            if (EnumType != null && EnumType.IsEnum)
            {
                int buttonY = 0;
                foreach (Enum enumValue in Enum.GetValues(EnumType))
                {
                    string buttonText = ChoiceHelper.ToDisplayName(enumValue);

                    RadioButtonAdv radioButton;
                    // Buttons are cached per enum value and reused on every rebuild, so only the
                    // first creation sets their width, text and handler; every rebuild sets their
                    // location before re-adding them.
                    if (!m_RadioButtons.TryGetValue(enumValue, out radioButton))
                    {
                        radioButton = new RadioButtonAdv();
                        m_RadioButtons.Add(enumValue, radioButton);

                        radioButton.Office2007ColorScheme = Office2007Theme.Managed;
                        radioButton.Style = RadioButtonAdvStyle.Standard;
                        radioButton.Width = radioButtonsPanel.Width;
                        radioButton.Text = buttonText;
                        radioButton.Tag = enumValue;
                        radioButton.TabIndex = nextTabIndex++;
                        radioButton.Checked = enumValue.Equals(m_Value);
                        radioButton.AutoHeight = true;
                        radioButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

                        radioButton.CheckChanged += radioButton_CheckChanged;
                    }

                    radioButton.Location = new Point(0, buttonY);
                    radioButtonsPanel.Controls.Add(radioButton);
                    // Uses the height after AutoHeight has been applied, so wrapped text pushes
                    // the next button down.
                    buttonY += radioButton.Size.Height;

                    Control control;
                    if (m_SubControls.TryGetValue(enumValue, out control))
                    {
                        int controlIndent = SubControlIndent;
                        control.Location = new Point(controlIndent, buttonY);
                        control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                        control.TabIndex = nextTabIndex;
                        radioButtonsPanel.Controls.Add(control);
                        buttonY += control.Height;
                    }

                    buttonY += AdditionalGapBetweenButtons;
                }
                // Example: two values with 20-pixel buttons, a 30-pixel sub-control under the
                // first, and a gap of 5. The buttons land at y=0 and y=55, and buttonY ends at 80.
                // Setting Height below re-enters through OnSizeChanged once, and that pass yields
                // the same height, so the recursion stops.
                ContentHeight = buttonY + radioButtonsPanel.Top;
                radioButtonsPanel.SetBounds(radioButtonsPanel.Left, radioButtonsPanel.Top, Width - radioButtonsPanel.Left,
                    ContentHeight - radioButtonsPanel.Top);
                Height = ContentHeight + Padding.Vertical;
            }
        }

        public event EventHandler ValueChanged;

        protected virtual void OnValueChanged()
        {
            if (ValueChanged != null)
                ValueChanged(this, EventArgs.Empty);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Set before base.OnLoad so that Load handlers which change EnumType or sub-controls
            // trigger a rebuild.
            IsLoaded = true;
            base.OnLoad(e);
            CreateRadioButtons();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Buttons keep their creation width but are anchored right, so they follow the panel's
            // new width.
            CreateRadioButtonsIfLoaded();
            // OnSizeChanged may run before InitializeComponent has created the title line.
            if (titleSeparatorLine != null)
                titleSeparatorLine.Width = Width;
        }

        private void radioButton_CheckChanged(object sender, EventArgs e)
        {
            RadioButtonAdv radioButton = (RadioButtonAdv)sender;
            // Unchecking the previous button also raises CheckChanged; ignoring it gives one
            // ValueChanged per selection.
            if (radioButton.Checked)
            {
                Value = (Enum)radioButton.Tag;
                OnValueChanged();
            }
        }

        public void SetSubControl(Enum value, Control control)
        {
            // Overwrites any earlier control for the same value.
            m_SubControls[value] = control;
            CreateRadioButtonsIfLoaded();
        }

        private void CreateRadioButtonsIfLoaded()
        {
            if (IsLoaded)
                CreateRadioButtons();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);

            // Sub-controls still in the panel were disposed together with the panel's children by
            // base.Dispose. The IsDisposed check skips those and disposes the rest.
            if (disposing)
            {
                foreach (Control subControl in m_SubControls.Values)
                {
                    if (!subControl.IsDisposed)
                        subControl.Dispose();
                }
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EnumRadioButtonsControl));
            titleSeparatorLine = new SeparatorLine();
            radioButtonsPanel = new Panel();
            SuspendLayout();

            resources.ApplyResources(titleSeparatorLine, "titleSeparatorLine");
            titleSeparatorLine.BackColor = Color.Transparent;
            titleSeparatorLine.Image = null;
            titleSeparatorLine.LineColor = Color.LightGray;
            titleSeparatorLine.Name = "titleSeparatorLine";
            titleSeparatorLine.TabStop = false;

            resources.ApplyResources(radioButtonsPanel, "radioButtonsPanel");
            radioButtonsPanel.Name = "radioButtonsPanel";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Control;
            Controls.Add(radioButtonsPanel);
            Controls.Add(titleSeparatorLine);
            Name = "EnumRadioButtonsControl";
            ResumeLayout(false);
        }
    }
}
