using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
	partial class LinkSourceSelectionDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkSourceSelectionDialog));
			this.simpleBackgroundPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.listViewLinkSources = new System.Windows.Forms.ListView();
			this.label1 = new System.Windows.Forms.Label();
			this.simpleBackgroundPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// simpleBackgroundPanel
			// 
			this.simpleBackgroundPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
			this.simpleBackgroundPanel.Controls.Add(this.buttonCancel);
			this.simpleBackgroundPanel.Controls.Add(this.buttonOK);
			this.simpleBackgroundPanel.Controls.Add(this.listViewLinkSources);
			this.simpleBackgroundPanel.Controls.Add(this.label1);
			resources.ApplyResources(this.simpleBackgroundPanel, "simpleBackgroundPanel");
			this.simpleBackgroundPanel.Name = "simpleBackgroundPanel";
			this.simpleBackgroundPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.OnCancelButtonClicked);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.OnOKButtonClicked);
			// 
			// listViewLinkSources
			// 
			this.listViewLinkSources.HideSelection = false;
			resources.ApplyResources(this.listViewLinkSources, "listViewLinkSources");
			this.listViewLinkSources.MultiSelect = false;
			this.listViewLinkSources.Name = "listViewLinkSources";
			this.listViewLinkSources.UseCompatibleStateImageBehavior = false;
			this.listViewLinkSources.View = System.Windows.Forms.View.List;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// LinkSourceSelectionDialog
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.simpleBackgroundPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LinkSourceSelectionDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.simpleBackgroundPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private Mivotor.Common.Controls.SimpleBackgroundPanel simpleBackgroundPanel;
		private Button buttonCancel;
		private Button buttonOK;
		private ListView listViewLinkSources;
		private Label label1;
	}
}
