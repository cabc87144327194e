/*
 * A standalone window that hosts one InstrumentView, which the designer code marks as detached.
 * Tab, overlay and visibility properties pass straight through to the inner view. The instrument
 * is stored on the form, sets the title, and reaches the view only when the form loads.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using Syncfusion.Windows.Forms;

namespace Mivotor.Chromeleon.InstrumentViews
{
	public class InstrumentViewForm : Office2007Form
	{
		private IInstrument m_Instrument;

		/// <summary>
		/// This pass-through and the others need m_InstrumentView to exist, which the constructor
		/// ensures by calling InitializeComponent.
		/// </summary>
		public string DefaultTabName
		{
			get { return m_InstrumentView.DefaultTabName; }
			set { m_InstrumentView.DefaultTabName = value; }
		}

		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public string OverlayName
		{
			get { return m_InstrumentView.OverlayName; }
			set { m_InstrumentView.OverlayName = value; }
		}

		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public IInstrument Instrument
		{
			get { return m_Instrument; }
			set
			{
				// Assigning the same instrument again does nothing; assigning null clears the
				// field but leaves the title as it was.
				if ( m_Instrument != value )
				{
					m_Instrument = value;
					if ( m_Instrument != null )
					{
						Text = String.Format( CultureInfo.CurrentCulture, Resources.UniqueNameFormat, m_Instrument.Name, m_Instrument.ServerName );
					}
				}
			}
		}

		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public InstrumentView.ToolbarVisibilityOptions ToolbarVisibility
		{
			get { return m_InstrumentView.ToolbarVisibility; }
			set { m_InstrumentView.ToolbarVisibility = value; }
		}

		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public InstrumentView.TabVisibilityOptions TabVisibility
		{
			get { return m_InstrumentView.TabVisibility; }
			set { m_InstrumentView.TabVisibility = value; }
		}

		public InstrumentViewForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clears the instrument through its setter before the designer components are disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				Instrument = null;
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The view receives the instrument only here, and the setter never forwards it, so an
		/// instrument assigned after loading does not reach the view.
		/// </summary>
		protected override void OnLoad( EventArgs e )
		{
			base.OnLoad( e );
			if ( Instrument != null )
			{
				m_InstrumentView.Instrument = Instrument;
			}
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( InstrumentViewForm ) );
			this.m_InstrumentView = new Mivotor.Chromeleon.InstrumentViews.InstrumentView();
			this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider( this.components );
			this.SuspendLayout();
			// 
			// m_InstrumentView
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic( this.m_InstrumentView, (Mivotor.Chromeleon.Help.HelpTopicId)(0) );
			this.m_InstrumentView.BackColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 238 ) ) ) ), ( (int)( ( (byte)( 242 ) ) ) ), ( (int)( ( (byte)( 253 ) ) ) ) );
			resources.ApplyResources( this.m_InstrumentView, "m_InstrumentView" );
			this.m_InstrumentView.IsDetached = true;
			this.m_InstrumentView.Name = "m_InstrumentView";
			// 
			// InstrumentViewForm
			// 
			this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic( this, (Mivotor.Chromeleon.Help.HelpTopicId)(1319) );
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.m_InstrumentView );
			this.Name = "InstrumentViewForm";
			this.ResumeLayout( false );
		}

		private System.ComponentModel.IContainer components;
		private InstrumentView m_InstrumentView;
		private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
	}
}
