/*
 * User control that shows a procedure's name in a gradient header and its description, type and
 * state in a details panel. Setting Procedure moves the Committed subscription from the old object
 * to the new one and refills the labels, so each commit refreshes the display. Dispose drops that
 * subscription. The theme property recolors the header and panel from the matching color table.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
	/// <summary>
	/// Represents the control that enables the user to view public attributes and status
	/// of a Procedure.
	/// </summary>
	public class ProcedureStatusControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components = null;

		private Syncfusion.Windows.Forms.Tools.GradientLabel m_GradientLabelName;
		private System.Windows.Forms.Label m_LabelDescription;
		private System.Windows.Forms.Label m_LabelType;
		private System.Windows.Forms.Label m_LabelStatus;
		private System.Windows.Forms.Label m_LabelDescriptionBorder;
		private System.Windows.Forms.Label m_LabelTypeBorder;
		private Syncfusion.Windows.Forms.Tools.GradientPanel m_PanelDetails;
		private System.Windows.Forms.Label m_LabelHeaderLeftBorder;
		private System.Windows.Forms.Label m_LabelHeaderTopBorder;

		private IProcedure m_Procedure;
		private Office2007Theme m_Theme;

		#region Public Properties

		/// <summary>
		/// Gets or sets a value indicating the Office2007 theme used for drawing the control.
		/// </summary>
		[DefaultValue(Office2007Theme.Default)]
		[Category("Appearance")]
		[Description("Gets or sets a value indicating the Office2007 theme used for drawing the control.")]
		public Office2007Theme Office2007Theme
		{
			get { return (m_Theme); }
			set
			{
				if (value != m_Theme)
				{
					m_Theme = value;
					UpdateColors(Office2007Colors.GetColorTable(m_Theme));
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="IProcedure"/> object
		/// that this control is going to display.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IProcedure Procedure
		{
			get
			{
				return (m_Procedure);
			}
			set
			{
				if (value != m_Procedure)
				{
					if (m_Procedure != null)
						m_Procedure.Committed -= OnProcedureCommitted;

					m_Procedure = value;
					// Labels are refilled before subscribing. Assigning null leaves the previous
					// text in place, because UpdateControlValues skips a null procedure.
					UpdateControlValues();

					if (m_Procedure != null)
						m_Procedure.Committed += OnProcedureCommitted;
				}
			}
		}

		#endregion

		public ProcedureStatusControl()
		{
			InitializeComponent();
			// The setter recolors only when the theme changes. If Default equals the field's
			// initial value, nothing happens here, and OnCreateControl applies the colors once the
			// handle exists.
			Office2007Theme = Office2007Theme.Default;

			// These two separator labels keep the Default theme's dark header color. UpdateColors
			// does not touch them, so they look the same under other themes.
			m_LabelDescriptionBorder.BackColor = Office2007Colors.Default.GroupBarHeaderColorDark;
			m_LabelTypeBorder.BackColor = Office2007Colors.Default.GroupBarHeaderColorDark;
		}

		#region Protected Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaching here stops the procedure's Committed event from reaching a disposed
				// control.
				if (m_Procedure != null)
					m_Procedure.Committed -= OnProcedureCommitted;

				if (components != null)
					components.Dispose();
			}

			base.Dispose(disposing);
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			if (!DesignMode && IsHandleCreated)
				UpdateColors(Office2007Colors.GetColorTable(m_Theme));
		}

		#endregion

		#region Event Handlers

		private void OnProcedureCommitted(object sender, DataItemCommittedEventArgs e)
		{
			UpdateControlValues();
		}

		#endregion

		private void UpdateColors(Office2007Colors colors)
		{
			ForeColor = colors.GroupBarHeaderTextColor;
			BackColor = colors.GroupBarBorderColor;
			// The header runs dark to light, while the details panel below runs light to dark.
			m_GradientLabelName.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Horizontal, new System.Drawing.Color[] { colors.GroupBarHeaderColorDark, colors.GroupBarHeaderColorLight });
			m_PanelDetails.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Horizontal, new System.Drawing.Color[] { colors.GroupBarHeaderColorLight, colors.GroupBarHeaderColorDark });

			Invalidate();
		}

		private void UpdateControlValues()
		{
			if (Procedure != null)
			{
				m_GradientLabelName.Text = Procedure.Name;
				// Each line is built from a culture-aware resource format string; the state text
				// is the enum's description from EnumHelper.
				m_LabelDescription.Text = String.Format(CultureInfo.CurrentCulture, Properties.Resources.StatusDescriptionFormatText, Procedure.Description);
				m_LabelType.Text = String.Format(CultureInfo.CurrentCulture, Properties.Resources.StatusTypeFormat, Procedure.Type);
				m_LabelStatus.Text = String.Format(CultureInfo.CurrentCulture, Properties.Resources.StatusStateFormat, EnumHelper.GetEnumDescription(Procedure.State));
			}
		}

		/// <summary>
		/// Positions and sizes come from the control's resources, with layout suspended until all
		/// child labels and the panel are added.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcedureStatusControl));
			m_GradientLabelName = new Syncfusion.Windows.Forms.Tools.GradientLabel();
			m_LabelDescription = new System.Windows.Forms.Label();
			m_LabelType = new System.Windows.Forms.Label();
			m_LabelStatus = new System.Windows.Forms.Label();
			m_LabelDescriptionBorder = new System.Windows.Forms.Label();
			m_LabelTypeBorder = new System.Windows.Forms.Label();
			m_PanelDetails = new Syncfusion.Windows.Forms.Tools.GradientPanel();
			m_LabelHeaderLeftBorder = new System.Windows.Forms.Label();
			m_LabelHeaderTopBorder = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(m_PanelDetails)).BeginInit();
			m_PanelDetails.SuspendLayout();
			SuspendLayout();
			// 
			// m_GradientLabelName
			// 
			m_GradientLabelName.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Horizontal, System.Drawing.Color.FromArgb(((int)(((byte)(237)))), ((int)(((byte)(240)))), ((int)(((byte)(247))))), System.Drawing.SystemColors.ActiveCaptionText);
			m_GradientLabelName.BorderSides = System.Windows.Forms.Border3DSide.Left | System.Windows.Forms.Border3DSide.Top | System.Windows.Forms.Border3DSide.Right | System.Windows.Forms.Border3DSide.Bottom;
			m_GradientLabelName.BorderStyle = System.Windows.Forms.Border3DStyle.Adjust;
			resources.ApplyResources(m_GradientLabelName, "m_GradientLabelName");
			m_GradientLabelName.Name = "m_GradientLabelName";
			m_GradientLabelName.UseMnemonic = false;
			// 
			// m_LabelDescription
			// 
			resources.ApplyResources(m_LabelDescription, "m_LabelDescription");
			m_LabelDescription.AutoEllipsis = true;
			m_LabelDescription.BackColor = System.Drawing.Color.Transparent;
			m_LabelDescription.Name = "m_LabelDescription";
			m_LabelDescription.UseMnemonic = false;
			// 
			// m_LabelType
			// 
			resources.ApplyResources(m_LabelType, "m_LabelType");
			m_LabelType.AutoEllipsis = true;
			m_LabelType.BackColor = System.Drawing.Color.Transparent;
			m_LabelType.Name = "m_LabelType";
			m_LabelType.UseMnemonic = false;
			// 
			// m_LabelStatus
			// 
			resources.ApplyResources(m_LabelStatus, "m_LabelStatus");
			m_LabelStatus.AutoEllipsis = true;
			m_LabelStatus.BackColor = System.Drawing.Color.Transparent;
			m_LabelStatus.Name = "m_LabelStatus";
			m_LabelStatus.UseMnemonic = false;
			// 
			// m_LabelDescriptionBorder
			// 
			resources.ApplyResources(m_LabelDescriptionBorder, "m_LabelDescriptionBorder");
			m_LabelDescriptionBorder.BackColor = System.Drawing.SystemColors.ActiveCaption;
			m_LabelDescriptionBorder.Name = "m_LabelDescriptionBorder";
			// 
			// m_LabelTypeBorder
			// 
			resources.ApplyResources(m_LabelTypeBorder, "m_LabelTypeBorder");
			m_LabelTypeBorder.BackColor = System.Drawing.SystemColors.ActiveCaption;
			m_LabelTypeBorder.Name = "m_LabelTypeBorder";
			// 
			// m_PanelDetails
			// 
			resources.ApplyResources(m_PanelDetails, "m_PanelDetails");
			m_PanelDetails.BorderStyle = System.Windows.Forms.BorderStyle.None;
			m_PanelDetails.Controls.Add(m_LabelDescription);
			m_PanelDetails.Controls.Add(m_LabelTypeBorder);
			m_PanelDetails.Controls.Add(m_LabelType);
			m_PanelDetails.Controls.Add(m_LabelDescriptionBorder);
			m_PanelDetails.Controls.Add(m_LabelStatus);
			m_PanelDetails.Name = "m_PanelDetails";
			// 
			// m_LabelHeaderLeftBorder
			// 
			m_LabelHeaderLeftBorder.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(m_LabelHeaderLeftBorder, "m_LabelHeaderLeftBorder");
			m_LabelHeaderLeftBorder.Name = "m_LabelHeaderLeftBorder";
			// 
			// m_LabelHeaderTopBorder
			// 
			resources.ApplyResources(m_LabelHeaderTopBorder, "m_LabelHeaderTopBorder");
			m_LabelHeaderTopBorder.BackColor = System.Drawing.Color.White;
			m_LabelHeaderTopBorder.Name = "m_LabelHeaderTopBorder";
			// 
			// ProcedureStatusControl
			// 
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			Controls.Add(m_LabelHeaderLeftBorder);
			Controls.Add(m_LabelHeaderTopBorder);
			Controls.Add(m_GradientLabelName);
			Controls.Add(m_PanelDetails);
			DoubleBuffered = true;
			Name = "ProcedureStatusControl";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(m_PanelDetails)).EndInit();
			m_PanelDetails.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
