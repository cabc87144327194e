// Stand-in for Syncfusion.Windows.Forms.Tools.AutoLabel (Syncfusion.Tools.Windows): a label that keeps
// itself beside the control it names. Here a plain Label that follows its labeled control: to the left of
// it (DX to the left, DY down) or above it (DX to the right, DY up) as Position says.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public enum AutoLabelPosition
    {
        Left,
        Top,
    }

    public class AutoLabel : Label
    {
        private Control m_LabeledControl;
        private int m_DX;
        private int m_DY;
        private AutoLabelPosition m_Position;

        public Control LabeledControl
        {
            get { return m_LabeledControl; }
            set
            {
                if (m_LabeledControl != null)
                {
                    m_LabeledControl.LocationChanged -= OnLabeledControlMoved;
                }
                m_LabeledControl = value;
                if (m_LabeledControl != null)
                {
                    m_LabeledControl.LocationChanged += OnLabeledControlMoved;
                }
                PlaceBesideLabeledControl();
            }
        }

        public int DX
        {
            get { return m_DX; }
            set { m_DX = value; PlaceBesideLabeledControl(); }
        }

        public int DY
        {
            get { return m_DY; }
            set { m_DY = value; PlaceBesideLabeledControl(); }
        }

        public AutoLabelPosition Position
        {
            get { return m_Position; }
            set { m_Position = value; PlaceBesideLabeledControl(); }
        }

        private void OnLabeledControlMoved(object sender, EventArgs e)
        {
            PlaceBesideLabeledControl();
        }

        private void PlaceBesideLabeledControl()
        {
            if (m_LabeledControl == null)
            {
                return;
            }
            Location = m_Position == AutoLabelPosition.Left
                ? new Point(m_LabeledControl.Left - m_DX, m_LabeledControl.Top + m_DY)
                : new Point(m_LabeledControl.Left + m_DX, m_LabeledControl.Top - m_DY);
        }
    }
}
