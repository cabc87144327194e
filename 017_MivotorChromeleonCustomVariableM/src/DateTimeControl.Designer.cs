namespace Mivotor.Chromeleon.CustomVariableManager
{
  partial class DateTimeControl
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label m_LabelDateDefault;
    private Syncfusion.Windows.Forms.Tools.DateTimePickerAdv m_DateTimeDefaultValue;
    private System.Windows.Forms.ErrorProvider m_ErrorProvider;

    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( DateTimeControl ) );
      this.m_LabelDateDefault = new System.Windows.Forms.Label();
      this.m_DateTimeDefaultValue = new Syncfusion.Windows.Forms.Tools.DateTimePickerAdv();
      this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider( this.components );
      ( (System.ComponentModel.ISupportInitialize)( this.m_DateTimeDefaultValue ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize)( this.m_DateTimeDefaultValue.Calendar ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize)( this.m_ErrorProvider ) ).BeginInit();
      this.SuspendLayout();
      // 
      // m_LabelDateDefault
      // 
      resources.ApplyResources( this.m_LabelDateDefault, "m_LabelDateDefault" );
      this.m_LabelDateDefault.Name = "m_LabelDateDefault";
      // 
      // m_DateTimeDefaultValue
      // 
      this.m_DateTimeDefaultValue.Border3DStyle = System.Windows.Forms.Border3DStyle.Flat;
      this.m_DateTimeDefaultValue.BorderColor = System.Drawing.Color.White;
      this.m_DateTimeDefaultValue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      // 
      // 
      // 
      this.m_DateTimeDefaultValue.Calendar.AllowMultipleSelection = false;
      this.m_DateTimeDefaultValue.Calendar.Culture = new System.Globalization.CultureInfo( "en-US" );
      this.m_DateTimeDefaultValue.Calendar.DaysFont = new System.Drawing.Font( "Verdana", 8F );
      this.m_DateTimeDefaultValue.Calendar.Dock = ( (System.Windows.Forms.DockStyle)( resources.GetObject( "m_DateTimeDefaultValue.Calendar.Dock" ) ) );
      this.m_DateTimeDefaultValue.Calendar.Font = ( (System.Drawing.Font)( resources.GetObject( "m_DateTimeDefaultValue.Calendar.Font" ) ) );
      this.m_DateTimeDefaultValue.Calendar.ForeColor = System.Drawing.SystemColors.ControlText;
      this.m_DateTimeDefaultValue.Calendar.GridLines = Syncfusion.Windows.Forms.Grid.GridBorderStyle.Solid;
      this.m_DateTimeDefaultValue.Calendar.HeaderEndColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 231 ) ) ) ), ( (int)( ( (byte)( 242 ) ) ) ), ( (int)( ( (byte)( 255 ) ) ) ) );
      this.m_DateTimeDefaultValue.Calendar.HeaderFont = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F );
      this.m_DateTimeDefaultValue.Calendar.HeaderHeight = 20;
      this.m_DateTimeDefaultValue.Calendar.HeaderStartColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 179 ) ) ) ), ( (int)( ( (byte)( 209 ) ) ) ), ( (int)( ( (byte)( 252 ) ) ) ) );
      this.m_DateTimeDefaultValue.Calendar.HeadForeColor = System.Drawing.SystemColors.ControlText;
      this.m_DateTimeDefaultValue.Calendar.HeadGradient = true;
      this.m_DateTimeDefaultValue.Calendar.Location = ( (System.Drawing.Point)( resources.GetObject( "m_DateTimeDefaultValue.Calendar.Location" ) ) );
      this.m_DateTimeDefaultValue.Calendar.Name = "monthCalendar";
      this.m_DateTimeDefaultValue.Calendar.ScrollButtonSize = new System.Drawing.Size( 24, 24 );
      this.m_DateTimeDefaultValue.Calendar.SelectedDates = new System.DateTime[0];
      this.m_DateTimeDefaultValue.Calendar.Size = ( (System.Drawing.Size)( resources.GetObject( "m_DateTimeDefaultValue.Calendar.Size" ) ) );
      this.m_DateTimeDefaultValue.Calendar.SizeToFit = true;
      this.m_DateTimeDefaultValue.Calendar.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
      this.m_DateTimeDefaultValue.Calendar.TabIndex = ( (int)( resources.GetObject( "m_DateTimeDefaultValue.Calendar.TabIndex" ) ) );
      this.m_DateTimeDefaultValue.Calendar.ThemedEnabledGrid = true;
      this.m_DateTimeDefaultValue.Calendar.WeekFont = new System.Drawing.Font( "Verdana", 8F );
      this.m_DateTimeDefaultValue.Calendar.WeekInterior = new Syncfusion.Drawing.BrushInfo( Syncfusion.Drawing.GradientStyle.PathRectangle, System.Drawing.Color.PeachPuff, System.Drawing.Color.AntiqueWhite );
      // 
      // 
      // 
      this.m_DateTimeDefaultValue.Calendar.NoneButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
      this.m_DateTimeDefaultValue.Calendar.NoneButton.BackColor = System.Drawing.SystemColors.Window;
      this.m_DateTimeDefaultValue.Calendar.NoneButton.ImeMode = ( (System.Windows.Forms.ImeMode)( resources.GetObject( "m_DateTimeDefaultValue.Calendar.NoneButton.ImeMode" ) ) );
      this.m_DateTimeDefaultValue.Calendar.NoneButton.Location = ( (System.Drawing.Point)( resources.GetObject( "m_DateTimeDefaultValue.Calendar.NoneButton.Location" ) ) );
      this.m_DateTimeDefaultValue.Calendar.NoneButton.Size = ( (System.Drawing.Size)( resources.GetObject( "m_DateTimeDefaultValue.Calendar.NoneButton.Size" ) ) );
      this.m_DateTimeDefaultValue.Calendar.NoneButton.Text = resources.GetString( "m_DateTimeDefaultValue.Calendar.NoneButton.Text" );
      this.m_DateTimeDefaultValue.Calendar.NoneButton.UseVisualStyle = true;
      // 
      // 
      // 
      this.m_DateTimeDefaultValue.Calendar.TodayButton.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
      this.m_DateTimeDefaultValue.Calendar.TodayButton.BackColor = System.Drawing.SystemColors.Window;
      this.m_DateTimeDefaultValue.Calendar.TodayButton.ImeMode = ( (System.Windows.Forms.ImeMode)( resources.GetObject( "m_DateTimeDefaultValue.Calendar.TodayButton.ImeMode" ) ) );
      this.m_DateTimeDefaultValue.Calendar.TodayButton.Location = ( (System.Drawing.Point)( resources.GetObject( "m_DateTimeDefaultValue.Calendar.TodayButton.Location" ) ) );
      this.m_DateTimeDefaultValue.Calendar.TodayButton.Size = ( (System.Drawing.Size)( resources.GetObject( "m_DateTimeDefaultValue.Calendar.TodayButton.Size" ) ) );
      this.m_DateTimeDefaultValue.Calendar.TodayButton.Text = resources.GetString( "m_DateTimeDefaultValue.Calendar.TodayButton.Text" );
      this.m_DateTimeDefaultValue.Calendar.TodayButton.UseVisualStyle = true;
      this.m_DateTimeDefaultValue.CalendarSize = new System.Drawing.Size( 189, 176 );
      this.m_DateTimeDefaultValue.CalendarTitleBackColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 179 ) ) ) ), ( (int)( ( (byte)( 209 ) ) ) ), ( (int)( ( (byte)( 252 ) ) ) ) );
      this.m_DateTimeDefaultValue.CalendarTitleForeColor = System.Drawing.SystemColors.ControlText;
      this.m_DateTimeDefaultValue.DropDownImage = null;
      resources.ApplyResources( this.m_DateTimeDefaultValue, "m_DateTimeDefaultValue" );
      this.m_DateTimeDefaultValue.MinValue = new System.DateTime( ( (long)( 0 ) ) );
      this.m_DateTimeDefaultValue.Name = "m_DateTimeDefaultValue";
      this.m_DateTimeDefaultValue.NoneButtonVisible = false;
      this.m_DateTimeDefaultValue.NullString = "No date/time selected";
      this.m_DateTimeDefaultValue.ShowCheckBox = false;
      this.m_DateTimeDefaultValue.ShowUpDown = true;
      this.m_DateTimeDefaultValue.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
      this.m_DateTimeDefaultValue.ThemedChildControls = true;
      this.m_DateTimeDefaultValue.ThemesEnabled = true;
      this.m_DateTimeDefaultValue.Value = new System.DateTime( 2012, 4, 26, 0, 0, 0, 0 );
      this.m_DateTimeDefaultValue.ValueChanged += new System.EventHandler( this.OnDateTimeValidated );
      this.m_DateTimeDefaultValue.Validated += new System.EventHandler( this.OnDateTimeValidated );
      // 
      // m_ErrorProvider
      // 
      this.m_ErrorProvider.ContainerControl = this;
      // 
      // DateTimeControl
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.Controls.Add( this.m_DateTimeDefaultValue );
      this.Controls.Add( this.m_LabelDateDefault );
      this.Name = "DateTimeControl";
      resources.ApplyResources( this, "$this" );
      ( (System.ComponentModel.ISupportInitialize)( this.m_DateTimeDefaultValue.Calendar ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize)( this.m_DateTimeDefaultValue ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize)( this.m_ErrorProvider ) ).EndInit();
      this.ResumeLayout( false );
      this.PerformLayout();
    }
  }
}
