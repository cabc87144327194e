using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Syncfusion.Drawing;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages
{
    partial class RowPropertiesPropertyPage
    {
        private IContainer components;
        private FormBackgroundPanel formBackgroundPanel1;
        private CheckBoxAdv m_InjectionCheckBox;
        private CheckBoxAdv m_ComponentCheckBox;
        private CheckBoxAdv m_ChannelCheckBox;
        private SeparatorLine m_SeparatorLineShowRows;
        private Label m_LabelHeaderRows;
        private FlowLayoutPanel flowLayoutPanel1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RowPropertiesPropertyPage));
            this.formBackgroundPanel1 = new FormBackgroundPanel(this.components);
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.m_InjectionCheckBox = new CheckBoxAdv();
            this.m_ChannelCheckBox = new CheckBoxAdv();
            this.m_ComponentCheckBox = new CheckBoxAdv();
            this.m_LabelHeaderRows = new Label();
            this.m_SeparatorLineShowRows = new SeparatorLine();
            ((ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.m_InjectionCheckBox)).BeginInit();
            ((ISupportInitialize)(this.m_ChannelCheckBox)).BeginInit();
            ((ISupportInitialize)(this.m_ComponentCheckBox)).BeginInit();
            this.SuspendLayout();
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new BrushInfo(GradientStyle.Vertical, Color.WhiteSmoke, Color.FromArgb(231, 243, 255));
            this.formBackgroundPanel1.Border3DStyle = Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.flowLayoutPanel1);
            this.formBackgroundPanel1.Controls.Add(this.m_LabelHeaderRows);
            this.formBackgroundPanel1.Controls.Add(this.m_SeparatorLineShowRows);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = ((Office2007Theme)(-1));
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.BackColor = Color.Transparent;
            this.flowLayoutPanel1.Controls.Add(this.m_InjectionCheckBox);
            this.flowLayoutPanel1.Controls.Add(this.m_ChannelCheckBox);
            this.flowLayoutPanel1.Controls.Add(this.m_ComponentCheckBox);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // m_InjectionCheckBox
            // 
            resources.ApplyResources(this.m_InjectionCheckBox, "m_InjectionCheckBox");
            this.m_InjectionCheckBox.Name = "m_InjectionCheckBox";
            this.m_InjectionCheckBox.Office2007ColorScheme = ((Office2007Theme)(-1));
            this.m_InjectionCheckBox.Style = CheckBoxAdvStyle.Office2007;
            this.m_InjectionCheckBox.ThemesEnabled = false;
            this.m_InjectionCheckBox.CheckedChanged += new CheckedChangedEventHandler(this.OnVisibleHeaderCheckBox_CheckedChanged);
            // 
            // m_ChannelCheckBox
            // 
            resources.ApplyResources(this.m_ChannelCheckBox, "m_ChannelCheckBox");
            this.m_ChannelCheckBox.Name = "m_ChannelCheckBox";
            this.m_ChannelCheckBox.Office2007ColorScheme = ((Office2007Theme)(-1));
            this.m_ChannelCheckBox.Style = CheckBoxAdvStyle.Office2007;
            this.m_ChannelCheckBox.ThemesEnabled = false;
            this.m_ChannelCheckBox.CheckedChanged += new CheckedChangedEventHandler(this.OnVisibleHeaderCheckBox_CheckedChanged);
            // 
            // m_ComponentCheckBox
            // 
            resources.ApplyResources(this.m_ComponentCheckBox, "m_ComponentCheckBox");
            this.m_ComponentCheckBox.Name = "m_ComponentCheckBox";
            this.m_ComponentCheckBox.Office2007ColorScheme = ((Office2007Theme)(-1));
            this.m_ComponentCheckBox.Style = CheckBoxAdvStyle.Office2007;
            this.m_ComponentCheckBox.ThemesEnabled = false;
            this.m_ComponentCheckBox.CheckedChanged += new CheckedChangedEventHandler(this.OnVisibleHeaderCheckBox_CheckedChanged);
            // 
            // m_LabelHeaderRows
            // 
            resources.ApplyResources(this.m_LabelHeaderRows, "m_LabelHeaderRows");
            this.m_LabelHeaderRows.Name = "m_LabelHeaderRows";
            // 
            // m_SeparatorLineShowRows
            // 
            resources.ApplyResources(this.m_SeparatorLineShowRows, "m_SeparatorLineShowRows");
            this.m_SeparatorLineShowRows.BackColor = Color.Transparent;
            this.m_SeparatorLineShowRows.Image = null;
            this.m_SeparatorLineShowRows.LineColor = Color.LightGray;
            this.m_SeparatorLineShowRows.Name = "m_SeparatorLineShowRows";
            this.m_SeparatorLineShowRows.TabStop = false;
            // 
            // RowPropertiesPropertyPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.formBackgroundPanel1);
            this.Name = "RowPropertiesPropertyPage";
            ((ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            ((ISupportInitialize)(this.m_InjectionCheckBox)).EndInit();
            ((ISupportInitialize)(this.m_ChannelCheckBox)).EndInit();
            ((ISupportInitialize)(this.m_ComponentCheckBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
