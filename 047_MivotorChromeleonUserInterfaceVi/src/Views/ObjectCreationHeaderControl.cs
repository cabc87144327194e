using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// The header of the object creation dialogs (insert sheet, plot, report table; new report template): the
    /// icon of the object to create beside the dialog's title.
    /// </summary>
    public class ObjectCreationHeaderControl : UserControl
    {
        private readonly PictureBox m_Icon = new PictureBox();
        private readonly Label m_Title = new Label();

        public ObjectCreationHeaderControl()
        {
            m_Icon.Size = new Size(32, 32);
            m_Icon.Location = new Point(8, 8);
            m_Icon.SizeMode = PictureBoxSizeMode.CenterImage;
            m_Title.AutoSize = true;
            m_Title.Location = new Point(48, 16);
            m_Title.Font = new Font(Font, FontStyle.Bold);
            Controls.Add(m_Title);
            Controls.Add(m_Icon);
            Height = 48;
            Dock = DockStyle.Top;
        }

        /// <summary>The image of the object to create.</summary>
        public Image Icon
        {
            get { return m_Icon.Image; }
            set { m_Icon.Image = value; }
        }

        protected override void OnParentChanged(System.EventArgs e)
        {
            base.OnParentChanged(e);
            FollowForm();
        }

        /// <summary>A header inside a control that joins its form later takes the title once it is shown.</summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            FollowForm();
        }

        private Form m_Form;

        private void FollowForm()
        {
            Form form = FindForm();
            if (form != null && form != m_Form)
            {
                m_Form = form;
                m_Title.Text = form.Text;
                form.TextChanged += (sender, args) => m_Title.Text = form.Text;
            }
        }
    }
}
