namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
    partial class SignalToNoiseRatioParameterEditorControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalToNoiseRatioParameterEditorControl));
            this.m_InjectionSelectionComboBox = new Mivotor.Common.Controls.SpecialCaseComboBox();
            this.separatorLine1 = new Mivotor.Common.Controls.SeparatorLine();
            this.separatorLine2 = new Mivotor.Common.Controls.SeparatorLine();
            this.separatorLine3 = new Mivotor.Common.Controls.SeparatorLine();
            this.m_NoiseMethodComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_TimeIntervalComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_BrowseButton = new System.Windows.Forms.Button();
            this.m_TimeIntervalControlsFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.m_FactorTimeSpanPanel = new System.Windows.Forms.Panel();
            this.m_TimeSpanComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_FactorNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.m_FixedTimeRangePanel = new System.Windows.Forms.Panel();
            this.m_EndTimeNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_StartTimeNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.m_TimeNumPointsPanel = new System.Windows.Forms.Panel();
            this.m_TimeOffsetNumberOfPointsNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.m_TimeNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.m_MinimumOfNumPointsPanel = new System.Windows.Forms.Panel();
            this.m_MinimumOfNumPointsNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.label7 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.m_InjectionSelectionComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NoiseMethodComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TimeIntervalComboBox)).BeginInit();
            this.m_TimeIntervalControlsFlowLayoutPanel.SuspendLayout();
            this.m_FactorTimeSpanPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_TimeSpanComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_FactorNumericUpDown)).BeginInit();
            this.m_FixedTimeRangePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_EndTimeNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_StartTimeNumericUpDown)).BeginInit();
            this.m_TimeNumPointsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_TimeOffsetNumberOfPointsNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TimeNumericUpDown)).BeginInit();
            this.m_MinimumOfNumPointsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_MinimumOfNumPointsNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // m_InjectionSelectionComboBox
            // 
            this.m_InjectionSelectionComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            resources.ApplyResources(this.m_InjectionSelectionComboBox, "m_InjectionSelectionComboBox");
            this.m_InjectionSelectionComboBox.Name = "m_InjectionSelectionComboBox";
            this.m_InjectionSelectionComboBox.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlass)));
            this.m_InjectionSelectionComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.m_InjectionSelectionComboBox.TextValue = "";
            // 
            // separatorLine1
            // 
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.Image = null;
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // separatorLine2
            // 
            resources.ApplyResources(this.separatorLine2, "separatorLine2");
            this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine2.Image = null;
            this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine2.Name = "separatorLine2";
            this.separatorLine2.TabStop = false;
            // 
            // separatorLine3
            // 
            resources.ApplyResources(this.separatorLine3, "separatorLine3");
            this.separatorLine3.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine3.Image = null;
            this.separatorLine3.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine3.Name = "separatorLine3";
            this.separatorLine3.TabStop = false;
            // 
            // m_NoiseMethodComboBox
            // 
            this.m_NoiseMethodComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_NoiseMethodComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.m_NoiseMethodComboBox, "m_NoiseMethodComboBox");
            this.m_NoiseMethodComboBox.Name = "m_NoiseMethodComboBox";
            this.m_NoiseMethodComboBox.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlass)));
            this.m_NoiseMethodComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            // 
            // m_TimeIntervalComboBox
            // 
            this.m_TimeIntervalComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_TimeIntervalComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.m_TimeIntervalComboBox, "m_TimeIntervalComboBox");
            this.m_TimeIntervalComboBox.Name = "m_TimeIntervalComboBox";
            this.m_TimeIntervalComboBox.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlass)));
            this.m_TimeIntervalComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            // 
            // m_BrowseButton
            // 
            resources.ApplyResources(this.m_BrowseButton, "m_BrowseButton");
            this.m_BrowseButton.Name = "m_BrowseButton";
            this.m_BrowseButton.UseVisualStyleBackColor = true;
            this.m_BrowseButton.Click += new System.EventHandler(this.OnBrowseButtonClick);
            // 
            // m_TimeIntervalControlsFlowLayoutPanel
            // 
            this.m_TimeIntervalControlsFlowLayoutPanel.Controls.Add(this.m_FactorTimeSpanPanel);
            this.m_TimeIntervalControlsFlowLayoutPanel.Controls.Add(this.m_FixedTimeRangePanel);
            this.m_TimeIntervalControlsFlowLayoutPanel.Controls.Add(this.m_TimeNumPointsPanel);
            this.m_TimeIntervalControlsFlowLayoutPanel.Controls.Add(this.m_MinimumOfNumPointsPanel);
            resources.ApplyResources(this.m_TimeIntervalControlsFlowLayoutPanel, "m_TimeIntervalControlsFlowLayoutPanel");
            this.m_TimeIntervalControlsFlowLayoutPanel.Name = "m_TimeIntervalControlsFlowLayoutPanel";
            // 
            // m_FactorTimeSpanPanel
            // 
            this.m_FactorTimeSpanPanel.Controls.Add(this.m_TimeSpanComboBox);
            this.m_FactorTimeSpanPanel.Controls.Add(this.m_FactorNumericUpDown);
            this.m_FactorTimeSpanPanel.Controls.Add(this.label2);
            this.m_FactorTimeSpanPanel.Controls.Add(this.label1);
            resources.ApplyResources(this.m_FactorTimeSpanPanel, "m_FactorTimeSpanPanel");
            this.m_FactorTimeSpanPanel.Name = "m_FactorTimeSpanPanel";
            // 
            // m_TimeSpanComboBox
            // 
            this.m_TimeSpanComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_TimeSpanComboBox.Items.AddRange(new object[] {
            resources.GetString("m_TimeSpanComboBox.Items"),
            resources.GetString("m_TimeSpanComboBox.Items1")});
            this.m_TimeSpanComboBox.ItemsImageIndexes.AddRange(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem[] {
            new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.m_TimeSpanComboBox, "peak.width"),
            new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.m_TimeSpanComboBox, "peak.width(50)")});
            resources.ApplyResources(this.m_TimeSpanComboBox, "m_TimeSpanComboBox");
            this.m_TimeSpanComboBox.Name = "m_TimeSpanComboBox";
            this.m_TimeSpanComboBox.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlass)));
            this.m_TimeSpanComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            // 
            // m_FactorNumericUpDown
            // 
            this.m_FactorNumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_FactorNumericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            resources.ApplyResources(this.m_FactorNumericUpDown, "m_FactorNumericUpDown");
            this.m_FactorNumericUpDown.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_FactorNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_FactorNumericUpDown.Name = "m_FactorNumericUpDown";
            this.m_FactorNumericUpDown.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlass)));
            this.m_FactorNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_FactorNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_FixedTimeRangePanel
            // 
            this.m_FixedTimeRangePanel.Controls.Add(this.m_EndTimeNumericUpDown);
            this.m_FixedTimeRangePanel.Controls.Add(this.m_StartTimeNumericUpDown);
            this.m_FixedTimeRangePanel.Controls.Add(this.label4);
            this.m_FixedTimeRangePanel.Controls.Add(this.label3);
            resources.ApplyResources(this.m_FixedTimeRangePanel, "m_FixedTimeRangePanel");
            this.m_FixedTimeRangePanel.Name = "m_FixedTimeRangePanel";
            // 
            // m_EndTimeNumericUpDown
            // 
            this.m_EndTimeNumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_EndTimeNumericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_EndTimeNumericUpDown.DecimalPlaces = 3;
            this.m_EndTimeNumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            resources.ApplyResources(this.m_EndTimeNumericUpDown, "m_EndTimeNumericUpDown");
            this.m_EndTimeNumericUpDown.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_EndTimeNumericUpDown.Name = "m_EndTimeNumericUpDown";
            this.m_EndTimeNumericUpDown.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlass)));
            this.m_EndTimeNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            // 
            // m_StartTimeNumericUpDown
            // 
            this.m_StartTimeNumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_StartTimeNumericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_StartTimeNumericUpDown.DecimalPlaces = 3;
            this.m_StartTimeNumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            resources.ApplyResources(this.m_StartTimeNumericUpDown, "m_StartTimeNumericUpDown");
            this.m_StartTimeNumericUpDown.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_StartTimeNumericUpDown.Name = "m_StartTimeNumericUpDown";
            this.m_StartTimeNumericUpDown.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlass)));
            this.m_StartTimeNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_StartTimeNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // m_TimeNumPointsPanel
            // 
            this.m_TimeNumPointsPanel.Controls.Add(this.m_TimeOffsetNumberOfPointsNumericUpDown);
            this.m_TimeNumPointsPanel.Controls.Add(this.m_TimeNumericUpDown);
            this.m_TimeNumPointsPanel.Controls.Add(this.label6);
            this.m_TimeNumPointsPanel.Controls.Add(this.label5);
            resources.ApplyResources(this.m_TimeNumPointsPanel, "m_TimeNumPointsPanel");
            this.m_TimeNumPointsPanel.Name = "m_TimeNumPointsPanel";
            // 
            // m_TimeOffsetNumberOfPointsNumericUpDown
            // 
            this.m_TimeOffsetNumberOfPointsNumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_TimeOffsetNumberOfPointsNumericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            resources.ApplyResources(this.m_TimeOffsetNumberOfPointsNumericUpDown, "m_TimeOffsetNumberOfPointsNumericUpDown");
            this.m_TimeOffsetNumberOfPointsNumericUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_TimeOffsetNumberOfPointsNumericUpDown.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_TimeOffsetNumberOfPointsNumericUpDown.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.m_TimeOffsetNumberOfPointsNumericUpDown.Name = "m_TimeOffsetNumberOfPointsNumericUpDown";
            this.m_TimeOffsetNumberOfPointsNumericUpDown.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlass)));
            this.m_TimeOffsetNumberOfPointsNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            // 
            // m_TimeNumericUpDown
            // 
            this.m_TimeNumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_TimeNumericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.m_TimeNumericUpDown.DecimalPlaces = 3;
            this.m_TimeNumericUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            resources.ApplyResources(this.m_TimeNumericUpDown, "m_TimeNumericUpDown");
            this.m_TimeNumericUpDown.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_TimeNumericUpDown.Name = "m_TimeNumericUpDown";
            this.m_TimeNumericUpDown.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlass)));
            this.m_TimeNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // m_MinimumOfNumPointsPanel
            // 
            this.m_MinimumOfNumPointsPanel.Controls.Add(this.m_MinimumOfNumPointsNumericUpDown);
            this.m_MinimumOfNumPointsPanel.Controls.Add(this.label7);
            resources.ApplyResources(this.m_MinimumOfNumPointsPanel, "m_MinimumOfNumPointsPanel");
            this.m_MinimumOfNumPointsPanel.Name = "m_MinimumOfNumPointsPanel";
            // 
            // m_MinimumOfNumPointsNumericUpDown
            // 
            this.m_MinimumOfNumPointsNumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_MinimumOfNumPointsNumericUpDown.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            resources.ApplyResources(this.m_MinimumOfNumPointsNumericUpDown, "m_MinimumOfNumPointsNumericUpDown");
            this.m_MinimumOfNumPointsNumericUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_MinimumOfNumPointsNumericUpDown.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_MinimumOfNumPointsNumericUpDown.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.m_MinimumOfNumPointsNumericUpDown.Name = "m_MinimumOfNumPointsNumericUpDown";
            this.m_MinimumOfNumPointsNumericUpDown.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlass)));
            this.m_MinimumOfNumPointsNumericUpDown.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.m_MinimumOfNumPointsNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // SignalToNoiseRatioParameterEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_TimeIntervalControlsFlowLayoutPanel);
            this.Controls.Add(this.m_BrowseButton);
            this.Controls.Add(this.m_TimeIntervalComboBox);
            this.Controls.Add(this.m_NoiseMethodComboBox);
            this.Controls.Add(this.separatorLine3);
            this.Controls.Add(this.separatorLine2);
            this.Controls.Add(this.separatorLine1);
            this.Controls.Add(this.m_InjectionSelectionComboBox);
            this.Name = "SignalToNoiseRatioParameterEditorControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_InjectionSelectionComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NoiseMethodComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TimeIntervalComboBox)).EndInit();
            this.m_TimeIntervalControlsFlowLayoutPanel.ResumeLayout(false);
            this.m_FactorTimeSpanPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_TimeSpanComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_FactorNumericUpDown)).EndInit();
            this.m_FixedTimeRangePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_EndTimeNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_StartTimeNumericUpDown)).EndInit();
            this.m_TimeNumPointsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_TimeOffsetNumberOfPointsNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_TimeNumericUpDown)).EndInit();
            this.m_MinimumOfNumPointsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_MinimumOfNumPointsNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion


        private Mivotor.Common.Controls.SpecialCaseComboBox m_InjectionSelectionComboBox;
        private Mivotor.Common.Controls.SeparatorLine separatorLine1;
        private Mivotor.Common.Controls.SeparatorLine separatorLine2;
        private Mivotor.Common.Controls.SeparatorLine separatorLine3;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_NoiseMethodComboBox;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_TimeIntervalComboBox;
        private System.Windows.Forms.Button m_BrowseButton;
        private System.Windows.Forms.FlowLayoutPanel m_TimeIntervalControlsFlowLayoutPanel;
        private System.Windows.Forms.Panel m_FactorTimeSpanPanel;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_TimeSpanComboBox;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_FactorNumericUpDown;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel m_FixedTimeRangePanel;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_EndTimeNumericUpDown;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_StartTimeNumericUpDown;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel m_TimeNumPointsPanel;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_TimeOffsetNumberOfPointsNumericUpDown;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_TimeNumericUpDown;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel m_MinimumOfNumPointsPanel;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_MinimumOfNumPointsNumericUpDown;
        private System.Windows.Forms.Label label7;
    }
}
