#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.CommonControls.Properties;

#endregion

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
	/// <summary>
	/// Provides the user interface for the insert injection recalculation postacquisition action.
	/// </summary>
	/// <remarks>
	/// This control can either be run as standalone control valid for all normal controls, i.e. one with
	/// the default constructor, or as a control valid only for Quan Processing Methods with the second constructor,
	/// that passes in the specific action, i.e. for recalculation.
	/// </remarks>
	public class InsertInjectionActionControl : ActionControl
	{
		/// <summary>
		/// Constructor call that creates a new action and is not opened specifically for a recalculation method.
		/// </summary>
		public InsertInjectionActionControl()
			: base( new InsertInjectionAction(), true )
		{
			InitializeComponent();
			SetUpControl();
		}
		
		/// <summary>
		/// Constructor call that uses an existing action and the control has to behave accordingly
		/// </summary>
		/// <param name="baseAction">Taken for updating the information</param>
		public InsertInjectionActionControl( IRCAction baseAction )
			: base( baseAction, false )
		{
			InitializeComponent();
			SetUpControl();
		}

		#region Non-Public Methods

		/// <summary>
		/// The action actually belonging to this control.
		/// </summary>
		private InsertInjectionAction Action
		{
			get
			{
				return m_Action as InsertInjectionAction;
			}
		}
		
		/// <summary>
		/// Loads the current values into the shown controls
		/// </summary>
		private void SetUpControl()
		{
			// The designer limits the spinner to 1..9999, so a stored count outside that range
			// would be rejected when assigned here.
			m_tbSourceInjection.Text = Action.SourceInjectionShortName;
            toolTip1.SetToolTip(m_tbSourceInjection, Action.SourceInjection);
			// Assigning Value raises ValueChanged, which writes the same count back into the
			// action.
			m_nudInjections.Value = Action.NumberOfReInjections;
		}

		/// <summary>
		/// Callend when the browse button gets clicked
		/// </summary>
		/// <param name="sender">The sending object</param>
		/// <param name="e">Ignored</param>
		private void OnBrowseClick( object sender, EventArgs e )
		{
            try
            {
                using ( ObjectPickerDialog browser = new ObjectPickerDialog() )
                {
                    // The picker is limited to injections and excludes recalculation results, so
                    // only a plain injection can become the source.
                    browser.InitialUrl = null;
                    browser.AddFilter(ItemTypeId.Injection);
                    browser.AddExcludeFilter( ItemTypeId.None );
                    browser.PickMode = PickMode.SingleValue;
                    browser.PickButtonText = Properties.Resources.SelectInjectionButtonText;
                    browser.Title = Properties.Resources.SelectInjectionCaption;

                    if ( browser.ShowDialog() == DialogResult.OK )
                    {
                        StringValue value = new StringValue();
                        // PickMode is SingleValue, so on OK only the first selected URL is read.
                        value.Value = browser.SelectedUrls[0].ToString();

                        Action.SourceInjection = value;
                        // The box shows the short name while the tooltip carries the full source
                        // injection, since the read-only box may be too narrow for it.
                        m_tbSourceInjection.Text = Action.SourceInjectionShortName;
                        toolTip1.SetToolTip( m_tbSourceInjection, Action.SourceInjection );
                    }
                }
            }
            catch ( Exception exception )
            {
                // Any failure in the picker is shown as a message instead of propagating out of
                // the click or double-click handler.
                MessageBox.Show( exception.Message );
            }
		}

		private void m_nudInjections_ValueChanged( object sender, EventArgs e )
		{
		    Action.NumberOfReInjections = (int)m_nudInjections.Value;
		}

        #endregion

        #region Event Handlers

        /// <summary>
        /// Overridden validation routine to implement actual control parameter checking
        /// </summary>
        /// <param name="e">The event arguments containing the cancel flag</param>
        protected override void OnValidating( CancelEventArgs e )
        {
            base.OnValidating( e );

            // ValidateChildren runs the child Validating handlers, including the empty-injection
            // check, and any failure cancels validation of the whole control.
            e.Cancel = !ValidateChildren();
        }
		/// <summary>
		/// Custom validation routine that checks that an injection has been selected
		/// </summary>
		/// <param name="sender">The control being validated.</param>
		/// <param name="e">Holder for the cancel flag</param>
		private void OnSourceInjectionValidating( object sender, CancelEventArgs e )
		{
			// The text box is read-only and filled only from the picker, so empty text means no
			// injection has been chosen yet.
			if ( m_tbSourceInjection.Text == string.Empty )
			{
				// The error is shown on the browse button because that button is the only way to
				// supply a value.
				m_errorProvider.SetError( m_BtBrowse, Resources.ErrorEmptyInjectionName );
				e.Cancel = true;
			}
			else
				m_errorProvider.SetError( m_BtBrowse, string.Empty );
		}

        #endregion

		#region Component Designer generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.TextBox m_tbSourceInjection;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button m_BtBrowse;
		private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_nudInjections;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ToolTip toolTip1;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( InsertInjectionActionControl ) );
			this.m_nudInjections = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
			this.label3 = new System.Windows.Forms.Label();
			this.m_BtBrowse = new System.Windows.Forms.Button();
			this.m_tbSourceInjection = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip( this.components );
			( ( System.ComponentModel.ISupportInitialize )( this.m_nudInjections ) ).BeginInit();
			this.SuspendLayout();
			// 
			// m_nudInjections
			// 
			this.m_nudInjections.BackColor = System.Drawing.Color.FromArgb( ( ( int )( ( ( byte )( 234 ) ) ) ), ( ( int )( ( ( byte )( 242 ) ) ) ), ( ( int )( ( ( byte )( 251 ) ) ) ) );
			this.m_nudInjections.BorderColor = System.Drawing.Color.FromArgb( ( ( int )( ( ( byte )( 177 ) ) ) ), ( ( int )( ( ( byte )( 197 ) ) ) ), ( ( int )( ( ( byte )( 218 ) ) ) ) );
			this.m_nudInjections.ColorScheme = ( ( Syncfusion.Windows.Forms.Office2007Theme )( -1 ) );
			resources.ApplyResources( this.m_nudInjections, "m_nudInjections" );
			this.m_nudInjections.Maximum = new decimal( new int[] {
				9999,
				0,
				0,
				0} );
			this.m_nudInjections.MetroColor = System.Drawing.Color.FromArgb( ( ( int )( ( ( byte )( 17 ) ) ) ), ( ( int )( ( ( byte )( 158 ) ) ) ), ( ( int )( ( ( byte )( 218 ) ) ) ) );
			this.m_nudInjections.Minimum = new decimal( new int[] {
				1,
				0,
				0,
				0} );
			this.m_nudInjections.Name = "m_nudInjections";
			this.m_nudInjections.Value = new decimal( new int[] {
				1,
				0,
				0,
				0} );
			this.m_nudInjections.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
			this.m_nudInjections.ValueChanged += new System.EventHandler( this.m_nudInjections_ValueChanged );
			// 
			// label3
			// 
			resources.ApplyResources( this.label3, "label3" );
			this.label3.Name = "label3";
			// 
			// m_BtBrowse
			// 
			resources.ApplyResources( this.m_BtBrowse, "m_BtBrowse" );
			this.m_BtBrowse.Name = "m_BtBrowse";
			this.m_BtBrowse.UseVisualStyleBackColor = true;
			this.m_BtBrowse.Click += new System.EventHandler( this.OnBrowseClick );
			// 
			// m_tbSourceInjection
			// 
			resources.ApplyResources( this.m_tbSourceInjection, "m_tbSourceInjection" );
			this.m_tbSourceInjection.Name = "m_tbSourceInjection";
			this.m_tbSourceInjection.ReadOnly = true;
			this.m_tbSourceInjection.DoubleClick += new System.EventHandler( this.OnBrowseClick );
			this.m_tbSourceInjection.Validating += new System.ComponentModel.CancelEventHandler( this.OnSourceInjectionValidating );
			// 
			// label2
			// 
			resources.ApplyResources( this.label2, "label2" );
			this.label2.Name = "label2";
			// 
			// toolTip1
			// 
			this.toolTip1.AutoPopDelay = 10000;
			this.toolTip1.InitialDelay = 200;
			this.toolTip1.ReshowDelay = 100;
			// 
			// InsertInjectionActionControl
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.m_nudInjections );
			this.Controls.Add( this.label3 );
			this.Controls.Add( this.m_BtBrowse );
			this.Controls.Add( this.m_tbSourceInjection );
			this.Controls.Add( this.label2 );
			this.Name = "InsertInjectionActionControl";
			( ( System.ComponentModel.ISupportInitialize )( this.m_nudInjections ) ).EndInit();
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		#endregion
	}
}
