/*
 * Wraps an enum combo box as a parameter control. Setting Value takes the enum type from the value
 * itself and then selects that value. Changes to the selection are reported through the base
 * class's value-changed notification.
 */
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog
{
    internal class EnumComboBoxControl :
        Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog.ParameterControl
    {
        const int c_ComboBoxColorTheme = -1;
        const int c_ComboBoxVisualStyle = 4;

        System.ComponentModel.IContainer components;
        Mivotor.Common.Controls.EnumComboBoxAdv m_EnumComboBox;

        public EnumComboBoxControl()
        {
            InitializeComponent();

            // Fires for both user choices and programmatic assignments through Value.
            m_EnumComboBox.SelectedValueChanged += (o, e) => { OnValueChanged(); };
        }

        public override object Value
        {
            get
            { return m_EnumComboBox.SelectedEnumValue; }
            // A null value is ignored and keeps the current selection and enum type. Any other
            // value must be an enum, because it is cast to System.Enum, and assigning it resets
            // the list to that value's type.
            set
            {
                if(value != null)
                {
                    m_EnumComboBox.EnumType = value.GetType();
                    m_EnumComboBox.SelectedEnumValue = (System.Enum) value;
                    m_EnumComboBox.SelectionStart = 0;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the fixed drop-down list behavior, so only enum entries can be chosen and no free
        /// text can be typed. Size and layout come from the control's resources.
        /// </summary>
        void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(EnumComboBoxControl));
            m_EnumComboBox = new Mivotor.Common.Controls.EnumComboBoxAdv();
            ((System.ComponentModel.ISupportInitialize) m_EnumComboBox).BeginInit();
            SuspendLayout();
            // 
            // m_EnumComboBox
            // 
            m_EnumComboBox.AllowNewText = false;
            resources.ApplyResources(m_EnumComboBox, "m_EnumComboBox");
            m_EnumComboBox.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            m_EnumComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_EnumComboBox.IgnoreThemeBackground = true;
            m_EnumComboBox.Name = "m_EnumComboBox";
            m_EnumComboBox.Office2007ColorTheme = (Syncfusion.Windows.Forms.Office2007Theme) c_ComboBoxColorTheme;
            m_EnumComboBox.Style = (Syncfusion.Windows.Forms.VisualStyle) c_ComboBoxVisualStyle;
            // 
            // EnumComboBoxControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_EnumComboBox);
            Name = "EnumComboBoxControl";
            ((System.ComponentModel.ISupportInitialize) m_EnumComboBox).EndInit();
            ResumeLayout(false);
        }
    }
}
