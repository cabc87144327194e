/*
 * Placeholder with two resource-configured labels, docked into the properties dialog's content
 * panel when there is no content or the content has no pages.
 */
#region Using directives

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow
{
	internal class EmptyPropertyDialog : UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;
		private Label labelMessage;
		private Label m_Label;

		public EmptyPropertyDialog()
		{
			InitializeComponent();
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on explicit disposal, not during finalization.
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmptyPropertyDialog));
            this.labelMessage = new System.Windows.Forms.Label();
            this.m_Label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            resources.ApplyResources(this.labelMessage, "labelMessage");
            this.labelMessage.Name = "labelMessage";
            // 
            // m_Label
            // 
            resources.ApplyResources(this.m_Label, "m_Label");
            this.m_Label.Name = "m_Label";
            // 
            // EmptyPropertyDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_Label);
            this.Controls.Add(this.labelMessage);
            this.Name = "EmptyPropertyDialog";
            this.ResumeLayout(false);

		}
		#endregion
	}
}
