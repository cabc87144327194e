/*
 * A user control for editing a page setup's six margins and its two centering flags. The
 * IPageSetup holds margins in inches, and the spin boxes show them in centimetres or inches
 * depending on the current region. Assigning PageSetup loads the boxes under the m_Init flag, so
 * those loads are not written back. It also hands the same setup to the visualization control, so
 * both work on one object. After that, each user edit is converted to inches and checked against
 * the paper size and the opposite margin, then either stored or reverted. Focus changes drive
 * which margin the visualization highlights.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;
using Mivotor.Common;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	public class MarginSettingsControl : UserControl, IPageSetupControl
	{
		private Mivotor.Common.Controls.SeparatorLine separatorLineCenterOnPage;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_CenterHorizontally;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_CenterVertically;
		private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_LeftMargin;
		private System.Windows.Forms.Label m_LabelLeftMargin;
		private System.Windows.Forms.Label m_LabelTopMargin;
		private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_TopMargin;
		private System.Windows.Forms.Label m_LabelBottomMargin;
		private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_BottomMargin;
		private System.Windows.Forms.Label m_LabelRightMargin;
		private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_RightMargin;
		private System.Windows.Forms.Label m_LabelFooterMargin;
		private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_FooterMargin;
		private System.Windows.Forms.Label m_LabelHeaderMargin;
		private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_HeaderMargin;
		private MarginsVisualizationControl m_MarginsControl;
		private System.Windows.Forms.Panel m_MarginsPanel;
		private System.Windows.Forms.Label m_UnitHeaderMargin;
		private System.Windows.Forms.Label m_UnitFooterMargin;
		private System.Windows.Forms.Label m_UnitTopMargin;
		private System.Windows.Forms.Label m_UnitRightMargin;
		private System.Windows.Forms.Label m_UnitLeftMargin;
		private System.Windows.Forms.Label m_UnitBottomMargin;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
	
		public MarginSettingsControl()
		{
			InitializeComponent();

			// The unit label is chosen once here, but the conversion helpers query the region
			// again on every call.
			string STR_UNIT;
			if( System.Globalization.RegionInfo.CurrentRegion.IsMetric )
				STR_UNIT = "cm";
			else
				STR_UNIT = "inch";

			m_UnitFooterMargin.Text = STR_UNIT;
			m_UnitHeaderMargin.Text = STR_UNIT;
			m_UnitLeftMargin.Text   = STR_UNIT;
			m_UnitRightMargin.Text  = STR_UNIT;
			m_UnitTopMargin.Text   = STR_UNIT;
			m_UnitBottomMargin.Text  = STR_UNIT;
		}

		/// <summary>
		/// True only while Initialize is pushing stored values into the spin boxes, so
		/// OnValueChanged neither validates nor writes them back.
		/// </summary>
		bool m_Init;
		private void Initialize( Mivotor.Common.Controls.IPageSetup pageSetup )
		{
			m_Init = true;
			m_CenterHorizontally.Checked = pageSetup.CenterHorizontally;
			m_CenterVertically.Checked = pageSetup.CenterVertically;

			// Stored inches become the displayed unit; for example, 1.0 inch in a metric region
			// becomes 2.54 cm, shown as 2.5 because the boxes keep one decimal place.
			m_LeftMargin.Value   = (decimal) ConvertInchesToLocalUnit( pageSetup.LeftMargin   );
			m_TopMargin.Value    = (decimal) ConvertInchesToLocalUnit( pageSetup.TopMargin    );
			m_RightMargin.Value  = (decimal) ConvertInchesToLocalUnit( pageSetup.RightMargin  );
			m_BottomMargin.Value = (decimal) ConvertInchesToLocalUnit( pageSetup.BottomMargin );
			m_HeaderMargin.Value = (decimal) ConvertInchesToLocalUnit( pageSetup.HeaderMargin );
			m_FooterMargin.Value = (decimal) ConvertInchesToLocalUnit( pageSetup.FooterMargin );

			// Refreshed once, after all six values are set, rather than once per box.
			m_MarginsControl.Refresh();
			m_Init = false;
		}

		#region IPageSetupControl Members

		Mivotor.Common.Controls.IPageSetup m_PageSetup = null;
		[System.ComponentModel.Browsable( false )]
		public Mivotor.Common.Controls.IPageSetup PageSetup
		{
			get
			{
				return m_PageSetup;
			}
			set
			{
				// The field must be set before Initialize, because setting the spin box values
				// raises OnValueChanged, which throws if m_PageSetup is still null even though
				// m_Init suppresses the write. A null value clears the field but leaves the boxes
				// and the visualization showing the previous setup.
				m_PageSetup = value;

				if( value != null )
				{
					this.Initialize( value );
					m_MarginsControl.PageSetup = value;
				}
			}
		}

		/// <summary>
		/// Always reports valid, because OnValueChanged already rejects out-of-range margins as
		/// each one is edited.
		/// </summary>
		public bool ValidateControl()
		{
			return true;
		}

		#endregion

		#region Event-Handler
		/// <summary>
		/// Handles both checkboxes. It has no m_Init guard, so Initialize also triggers it, and it
		/// then writes the just-loaded flag back unchanged.
		/// </summary>
		private void OnCheckedChanged( object sender, Syncfusion.Windows.Forms.Tools.CheckedChangedEventArgs e )
		{
			if( m_PageSetup == null )
				throw new Exception( "PageSetup is a null-reference" );

			if( sender == m_CenterHorizontally )
				m_PageSetup.CenterHorizontally = m_CenterHorizontally.Checked;
			else if( sender == m_CenterVertically )
				m_PageSetup.CenterVertically = m_CenterVertically.Checked;

			m_MarginsControl.Refresh();
		}

		private void OnValueChanged( object sender, System.EventArgs e )
		{
			if( m_PageSetup == null )
				throw new Exception( "PageSetup is a null-reference" );

			NumericUpDown ctrlNumeric = sender as NumericUpDown;
			if( !m_Init && ctrlNumeric != null )
			{
				// PaperSize is measured in hundredths of an inch, so dividing by 100 gives inches;
				// for example, 850 x 1100 becomes 8.5 x 11.
				PageSettings settings = m_PageSetup.ReadPageSettings();
				double STR_PAGEWIDTH = settings.PaperSize.Width  / 100.0;
				double STR_PAGEHIGHT = settings.PaperSize.Height / 100.0;

				// All comparisons below happen in inches, matching the units stored on
				// m_PageSetup.
				double STR_CURENTVALUE = ConvertLocalUnitToInches( (double) ctrlNumeric.Value );

				// A margin is accepted only if it leaves room for the opposite margin. For
				// example, with a width of 8.5 and a right margin of 0.75, a left margin of 7.75
				// is stored, but 8.0 is rejected. On rejection the box is reset to the stored
				// value, which raises ValueChanged again with that value.
				if( sender == m_LeftMargin )
				{
					if( STR_CURENTVALUE <= STR_PAGEWIDTH - m_PageSetup.RightMargin )
					{
						m_PageSetup.LeftMargin = STR_CURENTVALUE;
					}
					else 
					{
						m_LeftMargin.Value = (decimal) ConvertInchesToLocalUnit( m_PageSetup.LeftMargin );
					}
				}
				else if( sender == m_TopMargin )
				{
					if( STR_CURENTVALUE <= STR_PAGEHIGHT - m_PageSetup.BottomMargin )
					{
						m_PageSetup.TopMargin = STR_CURENTVALUE;
					}
					else 
					{
						m_TopMargin.Value = (decimal) ConvertInchesToLocalUnit( m_PageSetup.TopMargin );
					}
				}
				else if( sender == m_RightMargin )
				{
					if( STR_CURENTVALUE <= STR_PAGEWIDTH - m_PageSetup.LeftMargin )
					{
						m_PageSetup.RightMargin = STR_CURENTVALUE;
					}
					else 
					{
						m_RightMargin.Value = (decimal) ConvertInchesToLocalUnit( m_PageSetup.RightMargin );
					}
				}
				else if( sender == m_BottomMargin )
				{
					if( STR_CURENTVALUE <= STR_PAGEHIGHT - m_PageSetup.TopMargin )
					{
						m_PageSetup.BottomMargin = STR_CURENTVALUE;
					}
					else 
					{
						m_BottomMargin.Value = (decimal) ConvertInchesToLocalUnit( m_PageSetup.BottomMargin );
					}
				}
				else if( sender == m_HeaderMargin )
				{
					// Header and footer are checked only against each other and the page height,
					// not against the top or bottom margins.
					if( STR_CURENTVALUE <= STR_PAGEHIGHT - m_PageSetup.FooterMargin )
					{
						m_PageSetup.HeaderMargin = STR_CURENTVALUE;
					}
					else 
					{
						m_HeaderMargin.Value = (decimal) ConvertInchesToLocalUnit( m_PageSetup.HeaderMargin );
					}
				}
				else if( sender == m_FooterMargin )
				{
					if( STR_CURENTVALUE <= STR_PAGEHIGHT - m_PageSetup.HeaderMargin )
					{
						m_PageSetup.FooterMargin = STR_CURENTVALUE;
					}
					else 
					{
						m_FooterMargin.Value = (decimal) ConvertInchesToLocalUnit( m_PageSetup.FooterMargin );
					}
				}

				
      			// Redraws after every edit, whether it was accepted or reverted.
      			m_MarginsControl.Refresh();
			}
		}

		/// <summary>
		/// Highlights the margin that belongs to the focused spin box; any other sender clears the
		/// highlight.
		/// </summary>
		private void OnEnter(object sender, System.EventArgs e)
		{
			if( sender == m_LeftMargin )
				m_MarginsControl.SelectMargin( MarginsVisualizationControl.Margins.Left );
			else if( sender == m_TopMargin )
				m_MarginsControl.SelectMargin( MarginsVisualizationControl.Margins.Top );
			else if( sender == m_RightMargin )
				m_MarginsControl.SelectMargin( MarginsVisualizationControl.Margins.Right );
			else if( sender == m_BottomMargin )
				m_MarginsControl.SelectMargin( MarginsVisualizationControl.Margins.Bottom );
			else if( sender == m_HeaderMargin )
				m_MarginsControl.SelectMargin( MarginsVisualizationControl.Margins.Header );
			else if( sender == m_FooterMargin )
				m_MarginsControl.SelectMargin( MarginsVisualizationControl.Margins.Footer );
			else
				m_MarginsControl.SelectMargin( MarginsVisualizationControl.Margins.None );
		}

		/// <summary>
		/// Shared by all six spin boxes, so moving focus between boxes clears the highlight before
		/// the next Enter sets it again.
		/// </summary>
		private void OnLeave(object sender, System.EventArgs e)
		{
			m_MarginsControl.SelectMargin( MarginsVisualizationControl.Margins.None );
		}
		#endregion

		/// <summary>
		/// In non-metric regions the displayed unit already is inches, so the value passes through
		/// unchanged.
		/// </summary>
		private static double ConvertInchesToLocalUnit(double value)
		{
			if( System.Globalization.RegionInfo.CurrentRegion.IsMetric )
				return PhysicalUnits.Convert(PhysicalUnits.Unit.INCH, PhysicalUnits.Unit.CENTIMETER, value );
			else
				return value;
		}

		/// <summary>
		/// The inverse of ConvertInchesToLocalUnit, applied to user input before it is validated or
		/// stored.
		/// </summary>
		private static double ConvertLocalUnitToInches(double value)
		{
			if( System.Globalization.RegionInfo.CurrentRegion.IsMetric )
				return PhysicalUnits.Convert(PhysicalUnits.Unit.CENTIMETER, PhysicalUnits.Unit.INCH, value );
			else
				return value;
		}

		#region Internal
		/// <summary>
		/// Each getter builds a new instance on every call, so a caller that changes the returned
		/// value does not affect later callers.
		/// </summary>
		internal static Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands.MarginsCommandValue MarginsNormalValue
		{
			get
			{
				return new Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands.MarginsCommandValue( 0.7, 0.75, 0.7, 0.75,  0.3, 0.3  );
			}
		}
		internal static Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands.MarginsCommandValue MarginsWideValue
		{
			get
			{
				return new Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands.MarginsCommandValue( 1.0, 1.0, 1.0, 1.0,  0.5, 0.5  );
			}
		}
		internal static Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands.MarginsCommandValue MarginsNarrowValue
		{
			get
			{
				return new Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands.MarginsCommandValue( 0.25, 0.75, 0.25, 0.75, 0.3, 0.3);
			}
		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit Dispose call, not during
			// finalization.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarginSettingsControl));
			this.m_CenterVertically = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.m_CenterHorizontally = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.m_LeftMargin = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
			this.m_LabelLeftMargin = new System.Windows.Forms.Label();
			this.m_LabelTopMargin = new System.Windows.Forms.Label();
			this.m_TopMargin = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
			this.m_LabelBottomMargin = new System.Windows.Forms.Label();
			this.m_BottomMargin = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
			this.m_LabelRightMargin = new System.Windows.Forms.Label();
			this.m_RightMargin = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
			this.m_LabelFooterMargin = new System.Windows.Forms.Label();
			this.m_FooterMargin = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
			this.m_LabelHeaderMargin = new System.Windows.Forms.Label();
			this.m_HeaderMargin = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
			this.m_MarginsPanel = new System.Windows.Forms.Panel();
			this.m_UnitHeaderMargin = new System.Windows.Forms.Label();
			this.m_UnitFooterMargin = new System.Windows.Forms.Label();
			this.m_UnitTopMargin = new System.Windows.Forms.Label();
			this.m_UnitRightMargin = new System.Windows.Forms.Label();
			this.m_UnitLeftMargin = new System.Windows.Forms.Label();
			this.m_UnitBottomMargin = new System.Windows.Forms.Label();
			this.m_MarginsControl = new MarginsVisualizationControl();
			this.separatorLineCenterOnPage = new Mivotor.Common.Controls.SeparatorLine();
			((System.ComponentModel.ISupportInitialize)(this.m_CenterVertically)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_CenterHorizontally)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_LeftMargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_TopMargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_BottomMargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_RightMargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_FooterMargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_HeaderMargin)).BeginInit();
			this.m_MarginsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_CenterVertically
			// 
			resources.ApplyResources(this.m_CenterVertically, "m_CenterVertically");
			this.m_CenterVertically.Name = "m_CenterVertically";
			this.m_CenterVertically.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_CenterVertically.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Windows2000;
			this.m_CenterVertically.ThemesEnabled = false;
			this.m_CenterVertically.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
			// 
			// m_CenterHorizontally
			// 
			resources.ApplyResources(this.m_CenterHorizontally, "m_CenterHorizontally");
			this.m_CenterHorizontally.Name = "m_CenterHorizontally";
			this.m_CenterHorizontally.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_CenterHorizontally.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Windows2000;
			this.m_CenterHorizontally.ThemesEnabled = false;
			this.m_CenterHorizontally.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
			// 
			// m_LeftMargin
			// 
			this.m_LeftMargin.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_LeftMargin.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
			this.m_LeftMargin.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_LeftMargin.Cursor = System.Windows.Forms.Cursors.Default;
			this.m_LeftMargin.DecimalPlaces = 1;
			this.m_LeftMargin.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			resources.ApplyResources(this.m_LeftMargin, "m_LeftMargin");
			this.m_LeftMargin.Name = "m_LeftMargin";
			this.m_LeftMargin.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
			this.m_LeftMargin.ValueChanged += new System.EventHandler(this.OnValueChanged);
			this.m_LeftMargin.Leave += new System.EventHandler(this.OnLeave);
			this.m_LeftMargin.Enter += new System.EventHandler(this.OnEnter);
			// 
			// m_LabelLeftMargin
			// 
			resources.ApplyResources(this.m_LabelLeftMargin, "m_LabelLeftMargin");
			this.m_LabelLeftMargin.Name = "m_LabelLeftMargin";
			// 
			// m_LabelTopMargin
			// 
			resources.ApplyResources(this.m_LabelTopMargin, "m_LabelTopMargin");
			this.m_LabelTopMargin.Name = "m_LabelTopMargin";
			// 
			// m_TopMargin
			// 
			this.m_TopMargin.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_TopMargin.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
			this.m_TopMargin.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_TopMargin.Cursor = System.Windows.Forms.Cursors.Default;
			this.m_TopMargin.DecimalPlaces = 1;
			this.m_TopMargin.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			resources.ApplyResources(this.m_TopMargin, "m_TopMargin");
			this.m_TopMargin.Name = "m_TopMargin";
			this.m_TopMargin.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
			this.m_TopMargin.ValueChanged += new System.EventHandler(this.OnValueChanged);
			this.m_TopMargin.Leave += new System.EventHandler(this.OnLeave);
			this.m_TopMargin.Enter += new System.EventHandler(this.OnEnter);
			// 
			// m_LabelBottomMargin
			// 
			resources.ApplyResources(this.m_LabelBottomMargin, "m_LabelBottomMargin");
			this.m_LabelBottomMargin.Name = "m_LabelBottomMargin";
			// 
			// m_BottomMargin
			// 
			this.m_BottomMargin.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_BottomMargin.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
			this.m_BottomMargin.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_BottomMargin.Cursor = System.Windows.Forms.Cursors.Default;
			this.m_BottomMargin.DecimalPlaces = 1;
			this.m_BottomMargin.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			resources.ApplyResources(this.m_BottomMargin, "m_BottomMargin");
			this.m_BottomMargin.Name = "m_BottomMargin";
			this.m_BottomMargin.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
			this.m_BottomMargin.ValueChanged += new System.EventHandler(this.OnValueChanged);
			this.m_BottomMargin.Leave += new System.EventHandler(this.OnLeave);
			this.m_BottomMargin.Enter += new System.EventHandler(this.OnEnter);
			// 
			// m_LabelRightMargin
			// 
			resources.ApplyResources(this.m_LabelRightMargin, "m_LabelRightMargin");
			this.m_LabelRightMargin.Name = "m_LabelRightMargin";
			// 
			// m_RightMargin
			// 
			this.m_RightMargin.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_RightMargin.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
			this.m_RightMargin.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_RightMargin.Cursor = System.Windows.Forms.Cursors.Default;
			this.m_RightMargin.DecimalPlaces = 1;
			this.m_RightMargin.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			resources.ApplyResources(this.m_RightMargin, "m_RightMargin");
			this.m_RightMargin.Name = "m_RightMargin";
			this.m_RightMargin.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
			this.m_RightMargin.ValueChanged += new System.EventHandler(this.OnValueChanged);
			this.m_RightMargin.Leave += new System.EventHandler(this.OnLeave);
			this.m_RightMargin.Enter += new System.EventHandler(this.OnEnter);
			// 
			// m_LabelFooterMargin
			// 
			resources.ApplyResources(this.m_LabelFooterMargin, "m_LabelFooterMargin");
			this.m_LabelFooterMargin.Name = "m_LabelFooterMargin";
			// 
			// m_FooterMargin
			// 
			this.m_FooterMargin.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_FooterMargin.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
			this.m_FooterMargin.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_FooterMargin.Cursor = System.Windows.Forms.Cursors.Default;
			this.m_FooterMargin.DecimalPlaces = 1;
			this.m_FooterMargin.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			resources.ApplyResources(this.m_FooterMargin, "m_FooterMargin");
			this.m_FooterMargin.Name = "m_FooterMargin";
			this.m_FooterMargin.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
			this.m_FooterMargin.ValueChanged += new System.EventHandler(this.OnValueChanged);
			this.m_FooterMargin.Leave += new System.EventHandler(this.OnLeave);
			this.m_FooterMargin.Enter += new System.EventHandler(this.OnEnter);
			// 
			// m_LabelHeaderMargin
			// 
			resources.ApplyResources(this.m_LabelHeaderMargin, "m_LabelHeaderMargin");
			this.m_LabelHeaderMargin.Name = "m_LabelHeaderMargin";
			// 
			// m_HeaderMargin
			// 
			this.m_HeaderMargin.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
			this.m_HeaderMargin.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
			this.m_HeaderMargin.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
			this.m_HeaderMargin.Cursor = System.Windows.Forms.Cursors.Default;
			this.m_HeaderMargin.DecimalPlaces = 1;
			this.m_HeaderMargin.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			resources.ApplyResources(this.m_HeaderMargin, "m_HeaderMargin");
			this.m_HeaderMargin.Name = "m_HeaderMargin";
			this.m_HeaderMargin.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
			this.m_HeaderMargin.ValueChanged += new System.EventHandler(this.OnValueChanged);
			this.m_HeaderMargin.Leave += new System.EventHandler(this.OnLeave);
			this.m_HeaderMargin.Enter += new System.EventHandler(this.OnEnter);
			// 
			// m_MarginsPanel
			// 
			this.m_MarginsPanel.Controls.Add(this.m_UnitHeaderMargin);
			this.m_MarginsPanel.Controls.Add(this.m_UnitFooterMargin);
			this.m_MarginsPanel.Controls.Add(this.m_UnitTopMargin);
			this.m_MarginsPanel.Controls.Add(this.m_UnitRightMargin);
			this.m_MarginsPanel.Controls.Add(this.m_UnitLeftMargin);
			this.m_MarginsPanel.Controls.Add(this.m_UnitBottomMargin);
			this.m_MarginsPanel.Controls.Add(this.m_MarginsControl);
			this.m_MarginsPanel.Controls.Add(this.m_LeftMargin);
			this.m_MarginsPanel.Controls.Add(this.m_LabelHeaderMargin);
			this.m_MarginsPanel.Controls.Add(this.m_LabelLeftMargin);
			this.m_MarginsPanel.Controls.Add(this.m_HeaderMargin);
			this.m_MarginsPanel.Controls.Add(this.m_TopMargin);
			this.m_MarginsPanel.Controls.Add(this.m_LabelFooterMargin);
			this.m_MarginsPanel.Controls.Add(this.m_LabelTopMargin);
			this.m_MarginsPanel.Controls.Add(this.m_FooterMargin);
			this.m_MarginsPanel.Controls.Add(this.m_BottomMargin);
			this.m_MarginsPanel.Controls.Add(this.m_LabelRightMargin);
			this.m_MarginsPanel.Controls.Add(this.m_LabelBottomMargin);
			this.m_MarginsPanel.Controls.Add(this.m_RightMargin);
			resources.ApplyResources(this.m_MarginsPanel, "m_MarginsPanel");
			this.m_MarginsPanel.Name = "m_MarginsPanel";
			// 
			// m_UnitHeaderMargin
			// 
			resources.ApplyResources(this.m_UnitHeaderMargin, "m_UnitHeaderMargin");
			this.m_UnitHeaderMargin.Name = "m_UnitHeaderMargin";
			// 
			// m_UnitFooterMargin
			// 
			resources.ApplyResources(this.m_UnitFooterMargin, "m_UnitFooterMargin");
			this.m_UnitFooterMargin.Name = "m_UnitFooterMargin";
			// 
			// m_UnitTopMargin
			// 
			resources.ApplyResources(this.m_UnitTopMargin, "m_UnitTopMargin");
			this.m_UnitTopMargin.Name = "m_UnitTopMargin";
			// 
			// m_UnitRightMargin
			// 
			resources.ApplyResources(this.m_UnitRightMargin, "m_UnitRightMargin");
			this.m_UnitRightMargin.Name = "m_UnitRightMargin";
			// 
			// m_UnitLeftMargin
			// 
			resources.ApplyResources(this.m_UnitLeftMargin, "m_UnitLeftMargin");
			this.m_UnitLeftMargin.Name = "m_UnitLeftMargin";
			// 
			// m_UnitBottomMargin
			// 
			resources.ApplyResources(this.m_UnitBottomMargin, "m_UnitBottomMargin");
			this.m_UnitBottomMargin.Name = "m_UnitBottomMargin";
			// 
			// m_MarginsControl
			// 
			resources.ApplyResources(this.m_MarginsControl, "m_MarginsControl");
			this.m_MarginsControl.Name = "m_MarginsControl";
			this.m_MarginsControl.PageSetup = null;
			// 
			// separatorLineCenterOnPage
			// 
			resources.ApplyResources(this.separatorLineCenterOnPage, "separatorLineCenterOnPage");
			this.separatorLineCenterOnPage.BackColor = System.Drawing.Color.Transparent;
			this.separatorLineCenterOnPage.Image = null;
			this.separatorLineCenterOnPage.LineColor = System.Drawing.Color.LightGray;
			this.separatorLineCenterOnPage.Name = "separatorLineCenterOnPage";
			this.separatorLineCenterOnPage.TabStop = false;
			// 
			// MarginSettingsControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_CenterVertically);
			this.Controls.Add(this.separatorLineCenterOnPage);
			this.Controls.Add(this.m_CenterHorizontally);
			this.Controls.Add(this.m_MarginsPanel);
			this.Name = "MarginSettingsControl";
			((System.ComponentModel.ISupportInitialize)(this.m_CenterVertically)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_CenterHorizontally)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_LeftMargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_TopMargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_BottomMargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_RightMargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_FooterMargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_HeaderMargin)).EndInit();
			this.m_MarginsPanel.ResumeLayout(false);
			this.m_MarginsPanel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
