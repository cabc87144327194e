/*
 * A Windows Forms user control for editing a plot's left, middle and right titles, the title font,
 * and a switch that turns title drawing on or off. Each title has two editors: a plain TextBox and
 * a VariableFormulaTextBox. SupportReportFormulas shows one set and hides the other. The title
 * getters read from the visible set, while the setters write to both. Edits reach subscribers
 * through the LeftTitleValidated, MiddleTitleValidated and RightTitleValidated events. Plain boxes
 * raise them on Validated or on an Enter key-up, and formula boxes raise them on FormulaChanged.
 * Formula settings are pushed to all three formula boxes and read back from the left one.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.CommonControls.PlotControls
{
	/// <summary>
	/// UserControl that allows to specify titles
	/// </summary>
	public class TitlesControl : UserControl
	{
		private System.Windows.Forms.TextBox textBoxRightTitle;
		private System.Windows.Forms.TextBox textBoxMiddleTitle;
		private System.Windows.Forms.TextBox textBoxLeftTitle;
		private System.Windows.Forms.Label labelCaptionFont;
		private Mivotor.Common.Controls.SmartFontControl smartFontControl;
		private Mivotor.Common.Controls.SeparatorLine separatorLineRightTitle;
		private Mivotor.Common.Controls.SeparatorLine separatorLineMiddleTitle;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxDrawTitles;
		private Mivotor.Common.Controls.SeparatorLine separatorLineLeftTitle;
	    private VariableFormulaTextBox variableFormulaTextBoxRightTitle;
	    private VariableFormulaTextBox variableFormulaTextBoxMiddleTitle;
	    private VariableFormulaTextBox variableFormulaTextBoxLeftTitle;
	    /// <summary>
	    /// Backing value for SupportReportFormulas. It starts false, so until it is set, the title
	    /// getters return the plain text box contents.
	    /// </summary>
	    private bool m_SupportReportFormulas;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Events
		/// <summary>
		/// The events use explicit add/remove over private delegate fields, so the handlers below
		/// can invoke the field directly. Each raise checks for null because the field is null
		/// while nobody is subscribed.
		/// </summary>
		private EventHandler m_TitleFontChanged;
		public event EventHandler TitleFontChanged
		{
			add    { m_TitleFontChanged = (EventHandler)Delegate.Combine(m_TitleFontChanged, value); }
			remove { m_TitleFontChanged = (EventHandler)Delegate.Remove(m_TitleFontChanged, value); }
		}
		private EventHandler m_DrawTitlesCheckedChanged;
		public event EventHandler DrawTitlesCheckedChanged
		{
			add    { m_DrawTitlesCheckedChanged = (EventHandler)Delegate.Combine(m_DrawTitlesCheckedChanged, value); }
			remove { m_DrawTitlesCheckedChanged = (EventHandler)Delegate.Remove(m_DrawTitlesCheckedChanged, value); }
		}
		private EventHandler m_LeftTitleValidated;
		public event EventHandler LeftTitleValidated
		{
			add    { m_LeftTitleValidated = (EventHandler)Delegate.Combine(m_LeftTitleValidated, value); }
			remove { m_LeftTitleValidated = (EventHandler)Delegate.Remove(m_LeftTitleValidated, value); }
		}
		private EventHandler m_MiddleTitleValidated;
		public event EventHandler MiddleTitleValidated
		{
			add    { m_MiddleTitleValidated = (EventHandler)Delegate.Combine(m_MiddleTitleValidated, value); }
			remove { m_MiddleTitleValidated = (EventHandler)Delegate.Remove(m_MiddleTitleValidated, value); }
		}
		private EventHandler m_RightTitleValidated;
		public event EventHandler RightTitleValidated
		{
			add    { m_RightTitleValidated = (EventHandler)Delegate.Combine(m_RightTitleValidated, value); }
			remove { m_RightTitleValidated = (EventHandler)Delegate.Remove(m_RightTitleValidated, value); }
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// Relays SmartFontControl's ControlledFontChanged with this control as sender, so
		/// subscribers see TitlesControl rather than the inner font control. The original event
		/// args are passed through unchanged.
		/// </summary>
		private void OnControlledFontChanged(object sender, EventArgs e)
		{
			if ( m_TitleFontChanged != null )
			{
				m_TitleFontChanged(this, e);
			}
		}

		/// <summary>
		/// Forwards the check box's CheckedChangedEventArgs as plain EventArgs. It does not change
		/// the Enabled state of any editor; only the DrawTitles setter does that.
		/// </summary>
		private void OnDrawTitlesCheckedChanged(object sender, CheckedChangedEventArgs e)
		{
			if ( m_DrawTitlesCheckedChanged != null )
			{
				m_DrawTitlesCheckedChanged(this, e);
			}
		}
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public TitlesControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

	    /// <summary>
	    /// The getter reads only the left formula box. It matches the other two only as long as the
	    /// value is always set through this property, which writes all three.
	    /// </summary>
	    public bool AllowCustomizedFormula
	    {
	        get
	        {
	            return variableFormulaTextBoxLeftTitle.AllowCustomizedFormula;
	        }
            set
	        {
	            variableFormulaTextBoxLeftTitle.AllowCustomizedFormula = value;
	            variableFormulaTextBoxMiddleTitle.AllowCustomizedFormula = value;
	            variableFormulaTextBoxRightTitle.AllowCustomizedFormula = value;
	            
	        }
	    }

	    public bool SupportReportFormulas
	    {
	        get
	        {
	            return m_SupportReportFormulas;
	        }
            // Swaps which editor set is visible: true shows the formula boxes and hides the plain
            // ones, and false does the reverse. No text is copied between the sets. A user edit
            // made in one set is not seen by the other set until a title setter writes both.
            set
	        {
	            m_SupportReportFormulas = value;
                textBoxLeftTitle.Visible = !value;
                textBoxMiddleTitle.Visible = !value;
                textBoxRightTitle.Visible = !value;
	            variableFormulaTextBoxLeftTitle.Visible = value;
	            variableFormulaTextBoxMiddleTitle.Visible = value;
	            variableFormulaTextBoxRightTitle.Visible = value;
	        }
	    }

	    /// <summary>
	    /// As with the other formula settings, the value goes to all three formula boxes and is
	    /// read back from the left one.
	    /// </summary>
	    public IReportObject ReportContext
	    {
	        get
	        {
	            return variableFormulaTextBoxLeftTitle.ReportContext;
	        }
            set
	        {
	            variableFormulaTextBoxLeftTitle.ReportContext = value;
	            variableFormulaTextBoxMiddleTitle.ReportContext = value;
	            variableFormulaTextBoxRightTitle.ReportContext = value;
	        }
	    }

	    public CustomFormulaSourceManager CustomFormulaSourceManager
	    {
	        get
	        {
	            return variableFormulaTextBoxLeftTitle.CustomFormulaSourceManager;
	        }
            set
	        {
	            variableFormulaTextBoxLeftTitle.CustomFormulaSourceManager = value;
	            variableFormulaTextBoxMiddleTitle.CustomFormulaSourceManager = value;
	            variableFormulaTextBoxRightTitle.CustomFormulaSourceManager = value;
	        }
	    }

        public ICustomFormulaSource CustomFormulaSource
	    {
	        get
	        {
	            return variableFormulaTextBoxLeftTitle.CustomFormulaSource;
	        }
            set
	        {
	            variableFormulaTextBoxLeftTitle.CustomFormulaSource = value;
	            variableFormulaTextBoxMiddleTitle.CustomFormulaSource = value;
	            variableFormulaTextBoxRightTitle.CustomFormulaSource = value;
	        }
	    }

	    /// <summary>
	    /// Sets Enabled on the font control and on all six title editors, including the hidden set.
	    /// That way, switching SupportReportFormulas later shows editors that already match the
	    /// check box.
	    /// </summary>
	    public bool DrawTitles
	    {
	        get
	        {
	            return checkBoxDrawTitles.Checked;
	        }
            set
	        {
	            checkBoxDrawTitles.Checked = value;
                smartFontControl.Enabled = value;
                textBoxLeftTitle.Enabled = value;
                textBoxMiddleTitle.Enabled = value;
                textBoxRightTitle.Enabled = value;
                variableFormulaTextBoxLeftTitle.Enabled = value;
                variableFormulaTextBoxMiddleTitle.Enabled = value;
                variableFormulaTextBoxRightTitle.Enabled = value;

	        }
	    }

	    public Font TitleFont
	    {
	        get
	        {
	            return smartFontControl.ControlledFont;
	        }
            set
	        {
	            smartFontControl.ControlledFont = value;
	        }
	    }

	    /// <summary>
	    /// The getter picks its source from SupportReportFormulas, and the setter writes both
	    /// editors. For example, after LeftTitle = "A", both boxes hold "A", so the getter returns
	    /// "A" whichever mode is active.
	    /// </summary>
	    public string LeftTitle
	    {
	        get
	        {
	            if ( SupportReportFormulas )
	            {
	                return variableFormulaTextBoxLeftTitle.Formula;
	            }
	            return textBoxLeftTitle.Text;
	        }
            set
	        {
	            textBoxLeftTitle.Text = value;                    
	            variableFormulaTextBoxLeftTitle.Formula = value;  
	        }
	    }

	    public string MiddleTitle
	    {
	        get
	        {
	            if ( SupportReportFormulas )
	            {
	                return variableFormulaTextBoxMiddleTitle.Formula;
	            }
                return textBoxMiddleTitle.Text;
	        }
            set
	        {
	            textBoxMiddleTitle.Text = value;
	            variableFormulaTextBoxMiddleTitle.Formula = value;
	        }
        }

	    public string RightTitle
	    {
	        get
	        {
	            if ( SupportReportFormulas )
	            {
	                return variableFormulaTextBoxRightTitle.Formula;
	            }
	            return textBoxRightTitle.Text;
	        }
            set
	        {
	            textBoxRightTitle.Text = value;
	            variableFormulaTextBoxRightTitle.Formula = value;
	        }
	    }

	    /// <summary>
	    /// Maps a plain text box to its matching event, and ignores any other sender. It is reached
	    /// from Validated and from OnTextBoxKeyUp. Pressing Enter and then leaving the box can
	    /// therefore raise the same event twice.
	    /// </summary>
	    private void OnValidated(object sender, EventArgs e)
		{
			if ( sender == textBoxLeftTitle )
			{
				if ( m_LeftTitleValidated != null )
				{
					m_LeftTitleValidated(this, e);
				}
			}
			else if ( sender == textBoxMiddleTitle )
			{
				if ( m_MiddleTitleValidated != null )
				{
					m_MiddleTitleValidated(this, e);
				}
			}
			else if ( sender == textBoxRightTitle )
			{
				if ( m_RightTitleValidated != null )
				{
					m_RightTitleValidated(this, e);
				}
			}
		}

        /// <summary>
        /// Formula boxes raise the same *TitleValidated events as the plain boxes, but on every
        /// FormulaChanged. Subscribers can handle both modes through one event per title.
        /// </summary>
        private void OnFormulaChanged(object sender, EventArgs e)
	    {
	        if ( sender == variableFormulaTextBoxLeftTitle )
	        {
	            if ( m_LeftTitleValidated != null )
	            {
                    m_LeftTitleValidated(this, e);
	            }
	        }
	        else if ( sender == variableFormulaTextBoxMiddleTitle )
	        {
                if ( m_MiddleTitleValidated != null )
                {
                    m_MiddleTitleValidated(this, e);
                }
	        }
	        else if ( sender == variableFormulaTextBoxRightTitle )
	        {
                if ( m_RightTitleValidated != null )
                {
                    m_RightTitleValidated(this, e);
                }
	        }
	    }
        
		/// <summary>
		/// Lets Enter commit a plain title without moving focus, by reusing the Validated routing.
		/// The as-cast skips any sender that is not a TextBox.
		/// </summary>
		private void OnTextBoxKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				TextBox box = sender as TextBox;
				if (box != null)
				{
					OnValidated(box, new System.EventArgs());
				}
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components holds only designer-created components. The child controls are disposed
			// by base.Dispose through the Controls collection.
			if( disposing )
			{
				if(components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TitlesControl));
            this.textBoxRightTitle = new System.Windows.Forms.TextBox();
            this.textBoxMiddleTitle = new System.Windows.Forms.TextBox();
            this.textBoxLeftTitle = new System.Windows.Forms.TextBox();
            this.labelCaptionFont = new System.Windows.Forms.Label();
            this.checkBoxDrawTitles = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.variableFormulaTextBoxRightTitle = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.VariableFormulaTextBox();
            this.variableFormulaTextBoxMiddleTitle = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.VariableFormulaTextBox();
            this.variableFormulaTextBoxLeftTitle = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.VariableFormulaTextBox();
            this.smartFontControl = new Mivotor.Common.Controls.SmartFontControl();
            this.separatorLineRightTitle = new Mivotor.Common.Controls.SeparatorLine();
            this.separatorLineMiddleTitle = new Mivotor.Common.Controls.SeparatorLine();
            this.separatorLineLeftTitle = new Mivotor.Common.Controls.SeparatorLine();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxDrawTitles)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxRightTitle
            // 
            resources.ApplyResources(this.textBoxRightTitle, "textBoxRightTitle");
            this.textBoxRightTitle.Name = "textBoxRightTitle";
            this.textBoxRightTitle.Validated += new System.EventHandler(this.OnValidated);
            this.textBoxRightTitle.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnTextBoxKeyUp);
            // 
            // textBoxMiddleTitle
            // 
            resources.ApplyResources(this.textBoxMiddleTitle, "textBoxMiddleTitle");
            this.textBoxMiddleTitle.Name = "textBoxMiddleTitle";
            this.textBoxMiddleTitle.Validated += new System.EventHandler(this.OnValidated);
            this.textBoxMiddleTitle.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnTextBoxKeyUp);
            // 
            // textBoxLeftTitle
            // 
            resources.ApplyResources(this.textBoxLeftTitle, "textBoxLeftTitle");
            this.textBoxLeftTitle.Name = "textBoxLeftTitle";
            this.textBoxLeftTitle.Validated += new System.EventHandler(this.OnValidated);
            this.textBoxLeftTitle.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnTextBoxKeyUp);
            // 
            // labelCaptionFont
            // 
            resources.ApplyResources(this.labelCaptionFont, "labelCaptionFont");
            this.labelCaptionFont.BackColor = System.Drawing.Color.Transparent;
            this.labelCaptionFont.Name = "labelCaptionFont";
            // 
            // checkBoxDrawTitles
            // 
            resources.ApplyResources(this.checkBoxDrawTitles, "checkBoxDrawTitles");
            this.checkBoxDrawTitles.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxDrawTitles.Name = "checkBoxDrawTitles";
            this.checkBoxDrawTitles.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.checkBoxDrawTitles.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.checkBoxDrawTitles.ThemesEnabled = false;
            this.checkBoxDrawTitles.WrapText = false;
            this.checkBoxDrawTitles.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnDrawTitlesCheckedChanged);
            // 
            // variableFormulaTextBoxRightTitle
            // 
            resources.ApplyResources(this.variableFormulaTextBoxRightTitle, "variableFormulaTextBoxRightTitle");
            this.variableFormulaTextBoxRightTitle.BackColor = System.Drawing.Color.Transparent;
            this.variableFormulaTextBoxRightTitle.Name = "variableFormulaTextBoxRightTitle";
            this.variableFormulaTextBoxRightTitle.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.variableFormulaTextBoxRightTitle.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.variableFormulaTextBoxRightTitle.FormulaChanged += new System.EventHandler(this.OnFormulaChanged);
            // 
            // variableFormulaTextBoxMiddleTitle
            // 
            resources.ApplyResources(this.variableFormulaTextBoxMiddleTitle, "variableFormulaTextBoxMiddleTitle");
            this.variableFormulaTextBoxMiddleTitle.BackColor = System.Drawing.Color.Transparent;
            this.variableFormulaTextBoxMiddleTitle.Name = "variableFormulaTextBoxMiddleTitle";
            this.variableFormulaTextBoxMiddleTitle.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.variableFormulaTextBoxMiddleTitle.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.variableFormulaTextBoxMiddleTitle.FormulaChanged += new System.EventHandler(this.OnFormulaChanged);
            // 
            // variableFormulaTextBoxLeftTitle
            // 
            resources.ApplyResources(this.variableFormulaTextBoxLeftTitle, "variableFormulaTextBoxLeftTitle");
            this.variableFormulaTextBoxLeftTitle.BackColor = System.Drawing.Color.Transparent;
            this.variableFormulaTextBoxLeftTitle.Name = "variableFormulaTextBoxLeftTitle";
            this.variableFormulaTextBoxLeftTitle.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.variableFormulaTextBoxLeftTitle.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.variableFormulaTextBoxLeftTitle.FormulaChanged += new System.EventHandler(this.OnFormulaChanged);
            // 
            // smartFontControl
            // 
            resources.ApplyResources(this.smartFontControl, "smartFontControl");
            this.smartFontControl.BackColor = System.Drawing.Color.Transparent;
            this.smartFontControl.Name = "smartFontControl";
            this.smartFontControl.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.smartFontControl.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.smartFontControl.ControlledFontChanged += new System.EventHandler(this.OnControlledFontChanged);
            // 
            // separatorLineRightTitle
            // 
            resources.ApplyResources(this.separatorLineRightTitle, "separatorLineRightTitle");
            this.separatorLineRightTitle.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineRightTitle.Image = null;
            this.separatorLineRightTitle.LineColor = System.Drawing.Color.LightGray;
            this.separatorLineRightTitle.Name = "separatorLineRightTitle";
            this.separatorLineRightTitle.TabStop = false;
            // 
            // separatorLineMiddleTitle
            // 
            resources.ApplyResources(this.separatorLineMiddleTitle, "separatorLineMiddleTitle");
            this.separatorLineMiddleTitle.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineMiddleTitle.Image = null;
            this.separatorLineMiddleTitle.LineColor = System.Drawing.Color.LightGray;
            this.separatorLineMiddleTitle.Name = "separatorLineMiddleTitle";
            this.separatorLineMiddleTitle.TabStop = false;
            // 
            // separatorLineLeftTitle
            // 
            resources.ApplyResources(this.separatorLineLeftTitle, "separatorLineLeftTitle");
            this.separatorLineLeftTitle.BackColor = System.Drawing.Color.Transparent;
            this.separatorLineLeftTitle.Image = null;
            this.separatorLineLeftTitle.LineColor = System.Drawing.Color.LightGray;
            this.separatorLineLeftTitle.Name = "separatorLineLeftTitle";
            this.separatorLineLeftTitle.TabStop = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxRightTitle);
            this.Controls.Add(this.textBoxMiddleTitle);
            this.Controls.Add(this.textBoxLeftTitle);
            this.Controls.Add(this.labelCaptionFont);
            this.Controls.Add(this.smartFontControl);
            this.Controls.Add(this.separatorLineRightTitle);
            this.Controls.Add(this.separatorLineMiddleTitle);
            this.Controls.Add(this.checkBoxDrawTitles);
            this.Controls.Add(this.separatorLineLeftTitle);
            this.Controls.Add(this.variableFormulaTextBoxRightTitle);
            this.Controls.Add(this.variableFormulaTextBoxMiddleTitle);
            this.Controls.Add(this.variableFormulaTextBoxLeftTitle);
            this.Name = "TitlesControl";
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxDrawTitles)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

	}
}
