using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LayoutEditor
{
	partial class BasePaneControl
	{
		private IContainer components = null;

		#region Windows Forms Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasePaneControl));
			this.SuspendLayout();
			// 
			// BasePaneControl
			// 
			this.AllowDrop = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.DoubleBuffered = true;
			this.Name = "BasePaneControl";
			this.DragOver += new System.Windows.Forms.DragEventHandler(this.OnDragOver);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
