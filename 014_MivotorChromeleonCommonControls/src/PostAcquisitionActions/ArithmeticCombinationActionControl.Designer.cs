namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    partial class ArithmeticCombinationActionControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Designer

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(ArithmeticCombinationActionControl));
            global::Mivotor.Chromeleon.Common.DataTypes.StringValue stringValue1 = new global::Mivotor.Chromeleon.Common.DataTypes.StringValue();
            global::Mivotor.Chromeleon.Common.DataTypes.TypeString typeString1 = new global::Mivotor.Chromeleon.Common.DataTypes.TypeString();
            global::Mivotor.Chromeleon.Common.DataTypes.StringFormatInfo stringFormatInfo1 = new global::Mivotor.Chromeleon.Common.DataTypes.StringFormatInfo();
            this.toolTip1 = new global::System.Windows.Forms.ToolTip(this.components);
            this.separatorLineOutput = new global::Mivotor.Common.Controls.SeparatorLine();
            this.m_rbaCurrentSample = new global::Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_rbaFixedSample = new global::Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.separatorLineChannelB = new global::Mivotor.Common.Controls.SeparatorLine();
            this.m_tbFactorB = new global::System.Windows.Forms.TextBox();
            this.m_OriginalChannelControl = new Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.OriginalChannelControl();
            this.label6 = new global::System.Windows.Forms.Label();
            this.separatorLineChannelA = new global::Mivotor.Common.Controls.SeparatorLine();
            this.m_btnBrowse = new global::System.Windows.Forms.Button();
            this.m_tbFactorA = new global::System.Windows.Forms.TextBox();
            this.m_tbFixedSampleChannel = new global::System.Windows.Forms.TextBox();
            this.m_cbaCurrentSampleChannel = new global::Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.label4 = new global::System.Windows.Forms.Label();
            this.label1 = new global::System.Windows.Forms.Label();
            this.m_cbaOperation = new global::Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_tbResultChannel = new global::System.Windows.Forms.TextBox();
            this.label5 = new global::System.Windows.Forms.Label();
            this.label2 = new global::System.Windows.Forms.Label();
            ((global::System.ComponentModel.ISupportInitialize)(this.m_rbaCurrentSample)).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.m_rbaFixedSample)).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.m_cbaCurrentSampleChannel)).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.m_cbaOperation)).BeginInit();
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 10000;
            this.toolTip1.InitialDelay = 200;
            this.toolTip1.ReshowDelay = 100;
            // 
            // separatorLineOutput
            // 
            resources.ApplyResources(this.separatorLineOutput, "separatorLineOutput");
            this.separatorLineOutput.BackColor = global::System.Drawing.Color.Transparent;
            this.separatorLineOutput.Image = null;
            this.separatorLineOutput.LineColor = global::System.Drawing.Color.LightGray;
            this.separatorLineOutput.Name = "separatorLineOutput";
            this.separatorLineOutput.TabStop = false;
            // 
            // m_rbaCurrentSample
            // 
            this.m_rbaCurrentSample.Checked = true;
            resources.ApplyResources(this.m_rbaCurrentSample, "m_rbaCurrentSample");
            this.m_rbaCurrentSample.MetroColor = global::System.Drawing.Color.Empty;
            this.m_rbaCurrentSample.Name = "m_rbaCurrentSample";
            this.m_rbaCurrentSample.Office2007ColorScheme = global::Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_rbaCurrentSample.Style = global::Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2003;
            this.m_rbaCurrentSample.ThemesEnabled = false;
            this.m_rbaCurrentSample.CheckChanged += new global::System.EventHandler(this.OnCurrentSampleCheckChanged);
            // 
            // m_rbaFixedSample
            // 
            resources.ApplyResources(this.m_rbaFixedSample, "m_rbaFixedSample");
            this.m_rbaFixedSample.MetroColor = global::System.Drawing.Color.Empty;
            this.m_rbaFixedSample.Name = "m_rbaFixedSample";
            this.m_rbaFixedSample.Office2007ColorScheme = global::Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_rbaFixedSample.Style = global::Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2003;
            this.m_rbaFixedSample.TabStop = false;
            this.m_rbaFixedSample.ThemesEnabled = false;
            // 
            // separatorLineChannelB
            // 
            resources.ApplyResources(this.separatorLineChannelB, "separatorLineChannelB");
            this.separatorLineChannelB.BackColor = global::System.Drawing.Color.Transparent;
            this.separatorLineChannelB.Image = null;
            this.separatorLineChannelB.LineColor = global::System.Drawing.Color.LightGray;
            this.separatorLineChannelB.Name = "separatorLineChannelB";
            this.separatorLineChannelB.TabStop = false;
            // 
            // m_tbFactorB
            // 
            resources.ApplyResources(this.m_tbFactorB, "m_tbFactorB");
            this.m_tbFactorB.Name = "m_tbFactorB";
            this.m_tbFactorB.Leave += new global::System.EventHandler(this.OnFactorBLeave);
            this.m_tbFactorB.Validating += new global::System.ComponentModel.CancelEventHandler(this.OnFactorBValidating);
            // 
            // m_OriginalChannelControl
            // 
            resources.ApplyResources(this.m_OriginalChannelControl, "m_OriginalChannelControl");
            this.m_OriginalChannelControl.IsManualStep = false;
            this.m_OriginalChannelControl.Name = "m_OriginalChannelControl";
            stringValue1.BindingValue = "";
            typeString1.AllowEmptyString = true;
            typeString1.AllowNullValue = false;
            typeString1.Default = "";
            typeString1.IsValueReadOnly = true;
            typeString1.MaxLength = 255;
            stringValue1.ChromeleonType = typeString1;
            stringFormatInfo1.CultureInvariant = false;
            stringFormatInfo1.UseNames = true;
            stringValue1.DefaultFormatInfo = stringFormatInfo1;
            stringValue1.UncheckedValue = "";
            stringValue1.Value = "";
            this.m_OriginalChannelControl.OriginalChannel = stringValue1;
            this.m_OriginalChannelControl.OriginalChannelNameChanged += new global::System.EventHandler(this.OnOriginalChannelNameChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // separatorLineChannelA
            // 
            resources.ApplyResources(this.separatorLineChannelA, "separatorLineChannelA");
            this.separatorLineChannelA.BackColor = global::System.Drawing.Color.Transparent;
            this.separatorLineChannelA.Image = null;
            this.separatorLineChannelA.LineColor = global::System.Drawing.Color.LightGray;
            this.separatorLineChannelA.Name = "separatorLineChannelA";
            this.separatorLineChannelA.TabStop = false;
            // 
            // m_btnBrowse
            // 
            resources.ApplyResources(this.m_btnBrowse, "m_btnBrowse");
            this.m_btnBrowse.Name = "m_btnBrowse";
            this.m_btnBrowse.UseVisualStyleBackColor = true;
            this.m_btnBrowse.Click += new global::System.EventHandler(this.OnBrowseClick);
            // 
            // m_tbFactorA
            // 
            resources.ApplyResources(this.m_tbFactorA, "m_tbFactorA");
            this.m_tbFactorA.Name = "m_tbFactorA";
            this.m_tbFactorA.Leave += new global::System.EventHandler(this.OnFactorALeave);
            this.m_tbFactorA.Validating += new global::System.ComponentModel.CancelEventHandler(this.OnFactorAValidating);
            // 
            // m_tbFixedSampleChannel
            // 
            resources.ApplyResources(this.m_tbFixedSampleChannel, "m_tbFixedSampleChannel");
            this.m_tbFixedSampleChannel.CausesValidation = false;
            this.m_tbFixedSampleChannel.Name = "m_tbFixedSampleChannel";
            this.m_tbFixedSampleChannel.ReadOnly = true;
            this.m_tbFixedSampleChannel.TextChanged += new global::System.EventHandler(this.OnFixedSampleChannelTextChanged);
            this.m_tbFixedSampleChannel.DoubleClick += new global::System.EventHandler(this.OnBrowseClick);
            this.m_tbFixedSampleChannel.Validating += new global::System.ComponentModel.CancelEventHandler(this.OnFixedSampleChannelValidating);
            // 
            // m_cbaCurrentSampleChannel
            // 
            resources.ApplyResources(this.m_cbaCurrentSampleChannel, "m_cbaCurrentSampleChannel");
            this.m_cbaCurrentSampleChannel.BackColor = global::System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_cbaCurrentSampleChannel.Name = "m_cbaCurrentSampleChannel";
            this.m_cbaCurrentSampleChannel.Office2007ColorTheme = global::Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_cbaCurrentSampleChannel.Style = global::Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_cbaCurrentSampleChannel.DropDown += new global::System.EventHandler(this.OnCurrentSampleChannelDropDown);
            this.m_cbaCurrentSampleChannel.TextChanged += new global::System.EventHandler(this.OnCurrentSampleChannelChanged);
            this.m_cbaCurrentSampleChannel.Enter += new global::System.EventHandler(this.OnCurrentSampleChannelEnter);
            this.m_cbaCurrentSampleChannel.Validating += new global::System.ComponentModel.CancelEventHandler(this.OnCurrentSampleChannelValidating);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_cbaOperation
            // 
            resources.ApplyResources(this.m_cbaOperation, "m_cbaOperation");
            this.m_cbaOperation.BackColor = global::System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_cbaOperation.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbaOperation.Name = "m_cbaOperation";
            this.m_cbaOperation.Office2007ColorTheme = global::Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_cbaOperation.Style = global::Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_cbaOperation.SelectedIndexChanged += new global::System.EventHandler(this.m_cbaOperation_SelectedIndexChanged);
            this.m_cbaOperation.TextChanged += new global::System.EventHandler(this.OnOperationChanged);
            // 
            // m_tbResultChannel
            // 
            resources.ApplyResources(this.m_tbResultChannel, "m_tbResultChannel");
            this.m_tbResultChannel.Name = "m_tbResultChannel";
            this.m_tbResultChannel.TextChanged += new global::System.EventHandler(this.OnResultChannelNameChanged);
            this.m_tbResultChannel.Validating += new global::System.ComponentModel.CancelEventHandler(this.OnResultChannelNameValidating);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // ArithmeticCombinationActionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.separatorLineOutput);
            this.Controls.Add(this.m_rbaCurrentSample);
            this.Controls.Add(this.m_rbaFixedSample);
            this.Controls.Add(this.separatorLineChannelB);
            this.Controls.Add(this.m_tbFactorB);
            this.Controls.Add(this.m_OriginalChannelControl);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.separatorLineChannelA);
            this.Controls.Add(this.m_btnBrowse);
            this.Controls.Add(this.m_tbFactorA);
            this.Controls.Add(this.m_tbFixedSampleChannel);
            this.Controls.Add(this.m_cbaCurrentSampleChannel);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_cbaOperation);
            this.Controls.Add(this.m_tbResultChannel);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label2);
            this.Name = "ArithmeticCombinationActionControl";
            this.Load += new global::System.EventHandler(this.OnArithmeticCombinationActionControlLoad);
            ((global::System.ComponentModel.ISupportInitialize)(this.m_rbaCurrentSample)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.m_rbaFixedSample)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.m_cbaCurrentSampleChannel)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.m_cbaOperation)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_cbaOperation;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_cbaCurrentSampleChannel;
        private System.Windows.Forms.TextBox m_tbResultChannel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox m_tbFactorB;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button m_btnBrowse;
        private System.Windows.Forms.TextBox m_tbFixedSampleChannel;
        private System.Windows.Forms.TextBox m_tbFactorA;
        private System.Windows.Forms.Label label4;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_rbaCurrentSample;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_rbaFixedSample;

        //Control definition
        private System.Windows.Forms.ToolTip toolTip1;
        private OriginalChannelControl m_OriginalChannelControl;
        private global::Mivotor.Common.Controls.SeparatorLine separatorLineChannelA;
        private global::Mivotor.Common.Controls.SeparatorLine separatorLineOutput;
        private global::Mivotor.Common.Controls.SeparatorLine separatorLineChannelB;

    }
}
