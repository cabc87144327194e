/*
 * A user control that shows an error as a red-backed caption label plus a message label, with
 * layout and texts applied from resources. Its two text properties read and write the labels
 * directly.
 */
#region using

using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    internal class ErrorControl : UserControl
    {
        #region Constructor

        public ErrorControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Holds no value of its own; it reads and writes the message label's text.
        /// </summary>
        public string ErrorMessage
        {
            get { return labelMessage.Text; }
            set { labelMessage.Text = value; }
        }

        public string CaptionText
        {
            get { return labelCaption.Text; }
            set { labelCaption.Text = value; }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// The components container is disposed only on an explicit Dispose. Base.Dispose disposes
        /// the child labels held in Controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows.Forms Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorControl));
            labelCaption = new System.Windows.Forms.Label();
            labelMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelCaption
            // 
            resources.ApplyResources(labelCaption, "labelCaption");
            labelCaption.BackColor = System.Drawing.Color.Red;
            labelCaption.Name = "labelCaption";
            // 
            // labelMessage
            // 
            resources.ApplyResources(labelMessage, "labelMessage");
            labelMessage.Name = "labelMessage";
            // 
            // ErrorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(labelMessage);
            this.Controls.Add(labelCaption);
            this.Name = "ErrorControl";
            this.ResumeLayout(false);
        }
        #endregion

        #region Private fields

        private System.ComponentModel.IContainer components;
        private Label labelCaption;
        private Label labelMessage;
        #endregion
    }
}
