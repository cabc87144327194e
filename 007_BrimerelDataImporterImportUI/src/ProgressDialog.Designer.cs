using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Common.Controls;

namespace Brimerel.DataImporter.ImportUI
{
	partial class ProgressDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(Boolean disposing)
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
		void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ProgressDialog));
			this.treeView = new TreeView();
			this.labelItemCount = new Label();
            this.labelCurrentItem = new Label();
			this.buttonMain = new global::Syncfusion.Windows.Forms.ButtonAdv();
			this.progressBar = new ProgressBar();
			this.animatedImageList = new AnimatedImageList();
			this.SuspendLayout();
			//
			// treeView
			//
			componentResourceManager.ApplyResources(this.treeView, "treeView");
			this.treeView.Name = "treeView";
			this.treeView.ShowLines = false;
			this.treeView.ShowPlusMinus = false;
			this.treeView.ShowRootLines = false;
			//
			// labelItemCount
			//
			componentResourceManager.ApplyResources(this.labelItemCount, "labelItemCount");
			this.labelItemCount.BackColor = System.Drawing.Color.Transparent;
			this.labelItemCount.Name = "labelItemCount";
			//
			// labelCurrentItem
			//
			componentResourceManager.ApplyResources(this.labelCurrentItem, "labelCurrentItem");
			this.labelCurrentItem.BackColor = System.Drawing.Color.Transparent;
			this.labelCurrentItem.Name = "labelCurrentItem";
			//
			// buttonMain
			//
			componentResourceManager.ApplyResources(this.buttonMain, "buttonMain");
			this.buttonMain.Appearance = global::Syncfusion.Windows.Forms.ButtonAppearance.Metro;
			this.buttonMain.DialogResult = DialogResult.Cancel;
			this.buttonMain.Name = "buttonMain";
			this.buttonMain.UseVisualStyle = true;
			this.buttonMain.UseVisualStyleBackColor = true;
			this.buttonMain.Click += CancelCloseClick;
			//
			// progressBar
			//
			componentResourceManager.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			//
			// animatedImageList
			//
			this.animatedImageList.TreeView = this.treeView;
			//
			// ProgressDialog
			//
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonMain;
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.buttonMain);
			this.Controls.Add(this.labelCurrentItem);
			this.Controls.Add(this.treeView);
			this.Controls.Add(this.labelItemCount);
			this.Name = "ProgressDialog";
			this.UseOffice2007SchemeBackColor = true;
			this.FormClosing += ProgressDialogFormClosing;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		TreeView treeView;
		Label labelItemCount;
        Label labelCurrentItem;
		global::Syncfusion.Windows.Forms.ButtonAdv buttonMain;
		ProgressBar progressBar;
		AnimatedImageList animatedImageList;
	}
}
