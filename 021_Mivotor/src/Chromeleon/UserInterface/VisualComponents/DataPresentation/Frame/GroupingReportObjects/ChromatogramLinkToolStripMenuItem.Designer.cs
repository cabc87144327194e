using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
	partial class ChromatogramLinkToolStripMenuItem
	{
		#region Windows Forms Designer generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChromatogramLinkToolStripMenuItem));
			this.CheckOnClick = true;
			this.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.Link_16x16;
			resources.ApplyResources(this, "$this");
			this.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
		}

		#endregion
	}
}
