using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    partial class LinkedObjectsPropertiesControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkedObjectsPropertiesControl));
            this.listView = new System.Windows.Forms.ListView();
            this.buttonUnlink = new System.Windows.Forms.Button();
            this.labelDescription = new System.Windows.Forms.Label();
            this.labelLinkOptions = new System.Windows.Forms.Label();
            formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            ((System.ComponentModel.ISupportInitialize)(formBackgroundPanel1)).BeginInit();
            formBackgroundPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // formBackgroundPanel1
            // 
            formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            formBackgroundPanel1.Controls.Add(this.listView);
            formBackgroundPanel1.Controls.Add(this.buttonUnlink);
            formBackgroundPanel1.Controls.Add(this.labelDescription);
            formBackgroundPanel1.Controls.Add(this.labelLinkOptions);
            resources.ApplyResources(formBackgroundPanel1, "formBackgroundPanel1");
            formBackgroundPanel1.Name = "formBackgroundPanel1";
            formBackgroundPanel1.Office2007ColorSchema = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            // 
            // listView
            // 
            resources.ApplyResources(this.listView, "listView");
            this.listView.HideSelection = false;
            this.listView.Name = "listView";
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.List;
            this.listView.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            this.listView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnKeyUp);
            // 
            // buttonUnlink
            // 
            resources.ApplyResources(this.buttonUnlink, "buttonUnlink");
            this.buttonUnlink.Name = "buttonUnlink";
            this.buttonUnlink.UseVisualStyleBackColor = true;
            this.buttonUnlink.Click += new System.EventHandler(this.buttonUnlink_Click);
            // 
            // labelDescription
            // 
            resources.ApplyResources(this.labelDescription, "labelDescription");
            this.labelDescription.Name = "labelDescription";
            // 
            // labelLinkOptions
            // 
            resources.ApplyResources(this.labelLinkOptions, "labelLinkOptions");
            this.labelLinkOptions.BackColor = System.Drawing.Color.Transparent;
            this.labelLinkOptions.Name = "labelLinkOptions";
            // 
            // LinkedObjectsPropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(formBackgroundPanel1);
            this.Name = "LinkedObjectsPropertiesControl";
            ((System.ComponentModel.ISupportInitialize)(formBackgroundPanel1)).EndInit();
            formBackgroundPanel1.ResumeLayout(false);
            formBackgroundPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private FormBackgroundPanel formBackgroundPanel1;
        private Label labelLinkOptions;
        private Label labelDescription;
        private Button buttonUnlink;
        private ListView listView;

        public static readonly string PageCaption = Resources.LinkedObjectsPropertyPage_Caption;

        public static HelpTopicId HelpTopicId = HelpTopicId.Linking_Properties_LinkedObjects;

        public const string ID = "LinkedObjectsProperties";
   }
}
