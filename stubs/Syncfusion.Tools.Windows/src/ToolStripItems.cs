// Stand-in for the tool strip items of Syncfusion.Windows.Forms.Tools (Syncfusion.Tools.Windows) that ribbon
// strips hold besides buttons: a check box, a radio button and a combo box on a tool strip, and the color
// picker of a color split button. Here the check box and radio button are the plain Windows Forms buttons
// hosted on the strip (radio buttons on one strip exclude each other, as buttons in one container do), the
// combo box is the Windows Forms tool strip combo box, and the color picker is a grid of color buttons.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>A check box on a tool strip.</summary>
    public class ToolStripCheckBox : ToolStripControlHost
    {
        public ToolStripCheckBox()
            : base(new CheckBoxAdv { AutoSize = true, BackColor = Color.Transparent })
        {
            CheckBox.CheckedChanged += (sender, e) => OnCheckedChanged(EventArgs.Empty);
            CheckBox.CheckStateChanged += (sender, e) => CheckStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public CheckBoxAdv CheckBox
        {
            get { return (CheckBoxAdv)Control; }
        }

        public bool Checked
        {
            get { return CheckBox.Checked; }
            set { CheckBox.Checked = value; }
        }

        public CheckState CheckState
        {
            get { return CheckBox.CheckState; }
            set { CheckBox.CheckState = value; }
        }

        public event EventHandler CheckedChanged;

        public event EventHandler CheckStateChanged;

        protected virtual void OnCheckedChanged(EventArgs e)
        {
            CheckedChanged?.Invoke(this, e);
        }
    }

    /// <summary>A radio button on a tool strip; the radio buttons of one strip exclude each other.</summary>
    public class ToolStripRadioButton : ToolStripControlHost
    {
        public ToolStripRadioButton()
            : base(new RadioButton { AutoSize = true, BackColor = Color.Transparent })
        {
            RadioButton.CheckedChanged += (sender, e) => CheckedChanged?.Invoke(this, EventArgs.Empty);
        }

        public RadioButton RadioButton
        {
            get { return (RadioButton)Control; }
        }

        public bool Checked
        {
            get { return RadioButton.Checked; }
            set { RadioButton.Checked = value; }
        }

        public CheckState CheckState
        {
            get { return Checked ? CheckState.Checked : CheckState.Unchecked; }
            set { Checked = value != CheckState.Unchecked; }
        }

        public event EventHandler CheckedChanged;
    }

    /// <summary>A combo box on a tool strip.</summary>
    public class ToolStripComboBoxEx : ToolStripComboBox
    {
    }

    /// <summary>A grid of colors to pick one from; Picked tells the color.</summary>
    public class ColorPickerUIAdv : UserControl
    {
        private static readonly Color[] s_Colors =
        {
            Color.Black, Color.White, Color.Gray, Color.Silver, Color.Red, Color.Orange, Color.Yellow, Color.Lime,
            Color.Green, Color.Cyan, Color.Blue, Color.Navy, Color.Purple, Color.Magenta, Color.Brown, Color.Pink,
        };

        private readonly FlowLayoutPanel m_Panel;

        public ColorPickerUIAdv()
        {
            m_Panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
            Controls.Add(m_Panel);
            SetColors(s_Colors);
        }

        /// <summary>Offers these colors (a button each, four to a row).</summary>
        public void SetColors(Color[] colors)
        {
            m_Panel.Controls.Clear();
            foreach (Color color in colors)
            {
                var button = new Button { BackColor = color, Size = new Size(18, 18), FlatStyle = FlatStyle.Flat, Margin = new Padding(1), Tag = color };
                button.Click += (sender, e) => PickColor((Color)((Control)sender).Tag);
                m_Panel.Controls.Add(button);
            }
            Size = new Size(4 * 20 + 4, (colors.Length + 3) / 4 * 20 + 4);
        }

        /// <summary>The color offered as the automatic one (Empty: none).</summary>
        public Color AutomaticColor { get; set; }

        /// <summary>The color picked last.</summary>
        public Color SelectedColor { get; private set; }

        public event ColorPickedEventHandler Picked;

        /// <summary>Picks the color as a click on its button does.</summary>
        public void PickColor(Color color)
        {
            SelectedColor = color;
            Picked?.Invoke(this, new ColorPickedEventArgs(color));
        }

        public delegate void ColorPickedEventHandler(object sender, ColorPickedEventArgs args);

        public class ColorPickedEventArgs : EventArgs
        {
            public ColorPickedEventArgs(Color color)
            {
                Color = color;
            }

            public Color Color { get; private set; }
        }
    }
}
