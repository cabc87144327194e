namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    partial class HeaderFooterControl
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HeaderFooterControl));
            this.m_ToolStrip = new System.Windows.Forms.ToolStrip();
            this.m_BtFont = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtPageNumber = new System.Windows.Forms.ToolStripButton();
            this.m_BtNumberOfPages = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtDate = new System.Windows.Forms.ToolStripButton();
            this.m_BtTime = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtSheetName = new System.Windows.Forms.ToolStripButton();
            this.m_BtReportDefinitionFileName = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtAmpersand = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.m_BtReportFormulaEditor = new System.Windows.Forms.ToolStripButton();
            this.m_LabelHeaderRight = new System.Windows.Forms.Label();
            this.m_HeaderRight = new System.Windows.Forms.RichTextBox();
            this.m_HeaderCenter = new System.Windows.Forms.RichTextBox();
            this.m_LabelHeaderCenter = new System.Windows.Forms.Label();
            this.m_HeaderLeft = new System.Windows.Forms.RichTextBox();
            this.m_LabelHeaderLeft = new System.Windows.Forms.Label();
            this.m_LabelFooterRight = new System.Windows.Forms.Label();
            this.m_FooterRight = new System.Windows.Forms.RichTextBox();
            this.m_FooterCenter = new System.Windows.Forms.RichTextBox();
            this.m_LabelFooterCenter = new System.Windows.Forms.Label();
            this.m_FooterLeft = new System.Windows.Forms.RichTextBox();
            this.m_LabelFooterLeft = new System.Windows.Forms.Label();
            this.separatorLineHeader = new Mivotor.Common.Controls.SeparatorLine();
            this.separatorLineFooter = new Mivotor.Common.Controls.SeparatorLine();
            this.labelWarning = new System.Windows.Forms.Label();
            this.labelWarningIcon = new System.Windows.Forms.Label();
            this.warningProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_ToolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.warningProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            //
            // m_ToolStrip
            //
            this.m_ToolStrip.CanOverflow = false;
            this.m_ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtFont,
            this.toolStripSeparator1,
            this.m_BtPageNumber,
            this.m_BtNumberOfPages,
            this.toolStripSeparator2,
            this.m_BtDate,
            this.m_BtTime,
            this.toolStripSeparator3,
            this.m_BtSheetName,
            this.m_BtReportDefinitionFileName,
            this.toolStripSeparator4,
            this.m_BtAmpersand,
            this.toolStripSeparator5,
            this.m_BtReportFormulaEditor});
            resources.ApplyResources(this.m_ToolStrip, "m_ToolStrip");
            this.m_ToolStrip.Name = "m_ToolStrip";
            //
            // m_BtFont
            //
            this.m_BtFont.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtFont.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Font_16x16;
            resources.ApplyResources(this.m_BtFont, "m_BtFont");
            this.m_BtFont.Name = "m_BtFont";
            this.m_BtFont.Click += new System.EventHandler(this.OnFormatFontButtonClick);
            //
            // toolStripSeparator1
            //
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            //
            // m_BtPageNumber
            //
            this.m_BtPageNumber.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtPageNumber.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PageNumber_16x16;
            resources.ApplyResources(this.m_BtPageNumber, "m_BtPageNumber");
            this.m_BtPageNumber.Name = "m_BtPageNumber";
            this.m_BtPageNumber.Click += new System.EventHandler(this.OnFormatToolButtonClick);
            //
            // m_BtNumberOfPages
            //
            this.m_BtNumberOfPages.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtNumberOfPages.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.NumberOfPages_16x16;
            resources.ApplyResources(this.m_BtNumberOfPages, "m_BtNumberOfPages");
            this.m_BtNumberOfPages.Name = "m_BtNumberOfPages";
            this.m_BtNumberOfPages.Click += new System.EventHandler(this.OnFormatToolButtonClick);
            //
            // toolStripSeparator2
            //
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            //
            // m_BtDate
            //
            this.m_BtDate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtDate.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Date_16x16;
            resources.ApplyResources(this.m_BtDate, "m_BtDate");
            this.m_BtDate.Name = "m_BtDate";
            this.m_BtDate.Click += new System.EventHandler(this.OnFormatToolButtonClick);
            //
            // m_BtTime
            //
            this.m_BtTime.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtTime.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Time_16x16;
            resources.ApplyResources(this.m_BtTime, "m_BtTime");
            this.m_BtTime.Name = "m_BtTime";
            this.m_BtTime.Click += new System.EventHandler(this.OnFormatToolButtonClick);
            //
            // toolStripSeparator3
            //
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            //
            // m_BtSheetName
            //
            this.m_BtSheetName.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtSheetName.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Sheet_16x16;
            resources.ApplyResources(this.m_BtSheetName, "m_BtSheetName");
            this.m_BtSheetName.Name = "m_BtSheetName";
            this.m_BtSheetName.Click += new System.EventHandler(this.OnFormatToolButtonClick);
            //
            // m_BtReportDefinitionFileName
            //
            this.m_BtReportDefinitionFileName.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtReportDefinitionFileName.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ReportDefinition_16x16;
            resources.ApplyResources(this.m_BtReportDefinitionFileName, "m_BtReportDefinitionFileName");
            this.m_BtReportDefinitionFileName.Name = "m_BtReportDefinitionFileName";
            this.m_BtReportDefinitionFileName.Click += new System.EventHandler(this.OnFormatToolButtonClick);
            //
            // toolStripSeparator4
            //
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            //
            // m_BtAmpersand
            //
            this.m_BtAmpersand.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtAmpersand.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Ampersand_16x16;
            resources.ApplyResources(this.m_BtAmpersand, "m_BtAmpersand");
            this.m_BtAmpersand.Name = "m_BtAmpersand";
            this.m_BtAmpersand.Click += new System.EventHandler(this.OnFormatToolButtonClick);
            //
            // toolStripSeparator5
            //
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            //
            // m_BtReportFormulaEditor
            //
            this.m_BtReportFormulaEditor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.m_BtReportFormulaEditor.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ReportFormula_16x16;
            resources.ApplyResources(this.m_BtReportFormulaEditor, "m_BtReportFormulaEditor");
            this.m_BtReportFormulaEditor.Name = "m_BtReportFormulaEditor";
            this.m_BtReportFormulaEditor.Click += new System.EventHandler(this.OnReportFormulaToolButtonClick);
            //
            // m_LabelHeaderRight
            //
            resources.ApplyResources(this.m_LabelHeaderRight, "m_LabelHeaderRight");
            this.m_LabelHeaderRight.Name = "m_LabelHeaderRight";
            //
            // m_HeaderRight
            //
            this.m_HeaderRight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.m_HeaderRight, "m_HeaderRight");
            this.m_HeaderRight.Name = "m_HeaderRight";
            this.m_HeaderRight.Enter += new System.EventHandler(this.OnEnter);
            this.m_HeaderRight.Leave += new System.EventHandler(this.OnLeave);
            this.m_HeaderRight.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
            this.m_HeaderRight.Validated += new System.EventHandler(this.OnValidated);
            //
            // m_HeaderCenter
            //
            this.m_HeaderCenter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.m_HeaderCenter, "m_HeaderCenter");
            this.m_HeaderCenter.Name = "m_HeaderCenter";
            this.m_HeaderCenter.Enter += new System.EventHandler(this.OnEnter);
            this.m_HeaderCenter.Leave += new System.EventHandler(this.OnLeave);
            this.m_HeaderCenter.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
            this.m_HeaderCenter.Validated += new System.EventHandler(this.OnValidated);
            //
            // m_LabelHeaderCenter
            //
            resources.ApplyResources(this.m_LabelHeaderCenter, "m_LabelHeaderCenter");
            this.m_LabelHeaderCenter.Name = "m_LabelHeaderCenter";
            //
            // m_HeaderLeft
            //
            this.m_HeaderLeft.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.m_HeaderLeft, "m_HeaderLeft");
            this.m_HeaderLeft.Name = "m_HeaderLeft";
            this.m_HeaderLeft.Enter += new System.EventHandler(this.OnEnter);
            this.m_HeaderLeft.Leave += new System.EventHandler(this.OnLeave);
            this.m_HeaderLeft.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
            this.m_HeaderLeft.Validated += new System.EventHandler(this.OnValidated);
            //
            // m_LabelHeaderLeft
            //
            resources.ApplyResources(this.m_LabelHeaderLeft, "m_LabelHeaderLeft");
            this.m_LabelHeaderLeft.Name = "m_LabelHeaderLeft";
            //
            // m_LabelFooterRight
            //
            resources.ApplyResources(this.m_LabelFooterRight, "m_LabelFooterRight");
            this.m_LabelFooterRight.Name = "m_LabelFooterRight";
            //
            // m_FooterRight
            //
            this.m_FooterRight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.m_FooterRight, "m_FooterRight");
            this.m_FooterRight.Name = "m_FooterRight";
            this.m_FooterRight.Enter += new System.EventHandler(this.OnEnter);
            this.m_FooterRight.Leave += new System.EventHandler(this.OnLeave);
            this.m_FooterRight.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
            this.m_FooterRight.Validated += new System.EventHandler(this.OnValidated);
            //
            // m_FooterCenter
            //
            this.m_FooterCenter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.m_FooterCenter, "m_FooterCenter");
            this.m_FooterCenter.Name = "m_FooterCenter";
            this.m_FooterCenter.Enter += new System.EventHandler(this.OnEnter);
            this.m_FooterCenter.Leave += new System.EventHandler(this.OnLeave);
            this.m_FooterCenter.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
            this.m_FooterCenter.Validated += new System.EventHandler(this.OnValidated);
            //
            // m_LabelFooterCenter
            //
            resources.ApplyResources(this.m_LabelFooterCenter, "m_LabelFooterCenter");
            this.m_LabelFooterCenter.Name = "m_LabelFooterCenter";
            //
            // m_FooterLeft
            //
            this.m_FooterLeft.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.m_FooterLeft, "m_FooterLeft");
            this.m_FooterLeft.Name = "m_FooterLeft";
            this.m_FooterLeft.Enter += new System.EventHandler(this.OnEnter);
            this.m_FooterLeft.Leave += new System.EventHandler(this.OnLeave);
            this.m_FooterLeft.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidating);
            this.m_FooterLeft.Validated += new System.EventHandler(this.OnValidated);
            //
            // m_LabelFooterLeft
            //
            resources.ApplyResources(this.m_LabelFooterLeft, "m_LabelFooterLeft");
            this.m_LabelFooterLeft.Name = "m_LabelFooterLeft";
            //
            // separatorLineHeader
            //
            resources.ApplyResources(this.separatorLineHeader, "separatorLineHeader");
            this.separatorLineHeader.BackColor = System.Drawing.Color.Transparent;
            this.warningProvider.SetIconPadding(this.separatorLineHeader, ((int)(resources.GetObject("separatorLineHeader.IconPadding"))));
            this.errorProvider.SetIconPadding(this.separatorLineHeader, ((int)(resources.GetObject("separatorLineHeader.IconPadding1"))));
            this.separatorLineHeader.Image = null;
            this.separatorLineHeader.LineColor = System.Drawing.Color.LightGray;
            this.separatorLineHeader.Name = "separatorLineHeader";
            this.separatorLineHeader.TabStop = false;
            //
            // separatorLineFooter
            //
            resources.ApplyResources(this.separatorLineFooter, "separatorLineFooter");
            this.separatorLineFooter.BackColor = System.Drawing.Color.Transparent;
            this.warningProvider.SetIconPadding(this.separatorLineFooter, ((int)(resources.GetObject("separatorLineFooter.IconPadding"))));
            this.errorProvider.SetIconPadding(this.separatorLineFooter, ((int)(resources.GetObject("separatorLineFooter.IconPadding1"))));
            this.separatorLineFooter.Image = null;
            this.separatorLineFooter.LineColor = System.Drawing.Color.LightGray;
            this.separatorLineFooter.Name = "separatorLineFooter";
            this.separatorLineFooter.TabStop = false;
            //
            // labelWarning
            //
            resources.ApplyResources(this.labelWarning, "labelWarning");
            this.labelWarning.Name = "labelWarning";
            //
            // labelWarningIcon
            //
            this.labelWarningIcon.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Warning_32x32;
            resources.ApplyResources(this.labelWarningIcon, "labelWarningIcon");
            this.labelWarningIcon.Name = "labelWarningIcon";
            //
            // warningProvider
            //
            this.warningProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.warningProvider.ContainerControl = this;
            //
            // errorProvider
            //
            this.errorProvider.ContainerControl = this;
            //
            // HeaderFooterControl
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.Controls.Add(this.labelWarning);
            this.Controls.Add(this.labelWarningIcon);
            this.Controls.Add(this.m_LabelFooterRight);
            this.Controls.Add(this.separatorLineFooter);
            this.Controls.Add(this.m_FooterRight);
            this.Controls.Add(this.m_LabelHeaderRight);
            this.Controls.Add(this.m_FooterCenter);
            this.Controls.Add(this.separatorLineHeader);
            this.Controls.Add(this.m_LabelFooterCenter);
            this.Controls.Add(this.m_HeaderRight);
            this.Controls.Add(this.m_FooterLeft);
            this.Controls.Add(this.m_LabelFooterLeft);
            this.Controls.Add(this.m_HeaderCenter);
            this.Controls.Add(this.m_LabelHeaderCenter);
            this.Controls.Add(this.m_HeaderLeft);
            this.Controls.Add(this.m_ToolStrip);
            this.Controls.Add(this.m_LabelHeaderLeft);
            this.Name = "HeaderFooterControl";
            this.m_ToolStrip.ResumeLayout(false);
            this.m_ToolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.warningProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip m_ToolStrip;
        private System.Windows.Forms.ToolStripButton m_BtFont;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton m_BtPageNumber;
        private System.Windows.Forms.ToolStripButton m_BtNumberOfPages;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton m_BtDate;
        private System.Windows.Forms.ToolStripButton m_BtTime;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton m_BtSheetName;
        private System.Windows.Forms.ToolStripButton m_BtReportDefinitionFileName;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton m_BtAmpersand;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton m_BtReportFormulaEditor;
        private System.Windows.Forms.Label m_LabelHeaderRight;
        private System.Windows.Forms.Label m_LabelHeaderCenter;
        private System.Windows.Forms.RichTextBox m_HeaderRight;
        private System.Windows.Forms.Label m_LabelHeaderLeft;
        private System.Windows.Forms.RichTextBox m_HeaderCenter;
        private System.Windows.Forms.RichTextBox m_HeaderLeft;
        private System.Windows.Forms.Label m_LabelFooterRight;
        private System.Windows.Forms.RichTextBox m_FooterRight;
        private System.Windows.Forms.RichTextBox m_FooterCenter;
        private System.Windows.Forms.Label m_LabelFooterCenter;
        private System.Windows.Forms.RichTextBox m_FooterLeft;
        private System.Windows.Forms.Label m_LabelFooterLeft;
        private Mivotor.Common.Controls.SeparatorLine separatorLineHeader;
        private Mivotor.Common.Controls.SeparatorLine separatorLineFooter;
        private System.Windows.Forms.Label labelWarning;
        private System.Windows.Forms.Label labelWarningIcon;
        private System.Windows.Forms.ErrorProvider warningProvider;
        private System.Windows.Forms.ErrorProvider errorProvider;
    }
}
