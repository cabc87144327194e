/*
 * Provides a wizard page on which the user edits the sequence title, shared with the other wizard
 * pages through an ISequenceWizardContext. After Initialize stores the context, each change of the
 * context's configuration template fills the text box with that template's title. While the user
 * types, an error icon appears once the text exceeds 1024 characters. Page validation then either
 * blocks on that same limit or writes the text into the context's SequenceTitle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.VisualComponents
{
  public class SequenceConfiguration : WizardControlBase, ISequenceWizardControl
  {
    // The maximum number of characters in the
    // sequence description.
    private const int MaxSequenceDescriptionLength
      = 1024;

    /// <summary>
    /// Set only by Initialize; the two handlers that read it are attached in that same call.
    /// </summary>
    private ISequenceWizardContext m_Context;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.TextBox m_SequenceTitleCtrl;
    private System.Windows.Forms.Label label19;
    private System.Windows.Forms.ErrorProvider m_ErrorProvider;
    private Mivotor.Common.Controls.SimpleBackgroundPanel formBackgroundPanel1;
    private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel1;

    public SequenceConfiguration()
    { 
      InitializeComponent();
    }

    protected override void ScaleControl(SizeF factor,
      BoundsSpecified specified)
    {
      // Scales the scroll minimum along with the control and truncates the result, e.g. 401x300 at
      // factor 1.25 becomes 501x375.
      AutoScrollMinSize = new Size(
        (int)(AutoScrollMinSize.Width  *factor.Width),
        (int)(AutoScrollMinSize.Height *factor.Height));
      base.ScaleControl(factor, specified);
    }

    /// <summary>
    /// Must return the title as shown in the wizard page.
    /// </summary>
    public override string Title
    {
      get
      {
        return Properties.Resources.SequenceConfigurationTitle;
      }
    }

    /// <summary>
    /// Must return the description as shown in the wizard page.
    /// </summary>
    public override string Description
    {
      get
      {
        return Properties.Resources.SequenceConfigurationDescription;
      }
    }

    /// <summary>
    /// The implementation must use the ISequenceWizardContext to exchange
    /// temporary data with other controls on the pages of the wizard.
    /// </summary>
    /// <param name="context">
    /// A temporary context that allows exchanging data with other controls
    /// on the same wizard.
    /// </param>
    void ISequenceWizardControl.Initialize(ISequenceWizardContext context)
    {
      m_Context = context;
      m_Context.ConfigurationTemplateChanged +=
        OnContextConfigurationTemplateChanged;
      // ValidatePage is hooked only if WizardPage is already set at this call; otherwise the title
      // is never written to the context.
      if (WizardPage != null)
      {
        WizardPage.ValidatePage += OnWizardPageValidatePage;
      }
    }

    /// <summary>
    /// Gets the help id of the control in the Chromeleon help file.
    /// </summary>
    Help.HelpTopicId ISequenceWizardControl.HelpId
    {
      get { return Help.HelpTopicId.Create_Sequence_Configuration; }
    }

    private void OnWizardPageValidatePage(object sender,
      CancelEventArgs e)
    {
      // Check for truncated text.
      if (m_SequenceTitleCtrl.Text.Length > MaxSequenceDescriptionLength)
      {
        m_ErrorProvider.SetError(m_SequenceTitleCtrl,
          string.Format(Properties.Resources.MaxLengthViolation,
          MaxSequenceDescriptionLength));
        // Cancelling the event keeps the wizard on this page, and the context keeps its previous
        // title.
        e.Cancel = true;
        return;
      }
      // Clear error message.
      m_ErrorProvider.SetError(m_SequenceTitleCtrl, string.Empty);
      // The context receives the title only here, on page validation, not on each keystroke.
      m_Context.SequenceTitle = m_SequenceTitleCtrl.Text;
    }

    private void OnContextConfigurationTemplateChanged(object sender,
      EventArgs e)
    {
      // A null template leaves the current text as it is.
      if (m_Context.ConfigurationTemplate != null)
      {
        // Assigning Text raises TextChanged, so a template title over the limit is flagged at
        // once.
        m_SequenceTitleCtrl.Text =
          m_Context.ConfigurationTemplate.SequenceTitle;
      }
    }

    private void OnSequenceTitleCtrlTextChanged(object sender, EventArgs e)
    {
      // Only shows or clears the error icon; blocking the page is left to
      // OnWizardPageValidatePage.
      if (m_SequenceTitleCtrl.Text.Length > MaxSequenceDescriptionLength)
      {
        m_ErrorProvider.SetError(m_SequenceTitleCtrl,
          string.Format(Properties.Resources.MaxLengthViolation,
          MaxSequenceDescriptionLength));
        return;
      }
      // Clear error message.
      m_ErrorProvider.SetError(m_SequenceTitleCtrl, string.Empty);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // The ErrorProvider was created with this container, so disposing the container also
      // releases it.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources =
        new System.ComponentModel.ComponentResourceManager(typeof(SequenceConfiguration));
      m_SequenceTitleCtrl = new System.Windows.Forms.TextBox();
      label19 = new System.Windows.Forms.Label();
      m_ErrorProvider = new System.Windows.Forms.ErrorProvider(components);
      formBackgroundPanel1 = new Mivotor.Common.Controls.SimpleBackgroundPanel();
      customTableLayoutPanel1 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
      ((System.ComponentModel.ISupportInitialize)m_ErrorProvider).BeginInit();
      formBackgroundPanel1.SuspendLayout();
      customTableLayoutPanel1.SuspendLayout();
      SuspendLayout();
      // 
      // m_SequenceTitleCtrl
      // 
      customTableLayoutPanel1.SetColumnSpan(m_SequenceTitleCtrl, 2);
      resources.ApplyResources(m_SequenceTitleCtrl, "m_SequenceTitleCtrl");
      m_ErrorProvider.SetIconAlignment(m_SequenceTitleCtrl,
        (System.Windows.Forms.ErrorIconAlignment)resources.GetObject("m_SequenceTitleCtrl.IconAlignment"));
      m_SequenceTitleCtrl.Name = "m_SequenceTitleCtrl";
      m_SequenceTitleCtrl.TextChanged += OnSequenceTitleCtrlTextChanged;
      // 
      // label19
      // 
      resources.ApplyResources(label19, "label19");
      customTableLayoutPanel1.SetColumnSpan(label19, 2);
      label19.Name = "label19";
      // 
      // m_ErrorProvider
      // 
      m_ErrorProvider.ContainerControl = this;
      // 
      // formBackgroundPanel1
      // 
      resources.ApplyResources(formBackgroundPanel1, "formBackgroundPanel1");
      formBackgroundPanel1.BackColor = System.Drawing.Color.FromArgb(231, 243, 255);
      formBackgroundPanel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      formBackgroundPanel1.Controls.Add(customTableLayoutPanel1);
      formBackgroundPanel1.Name = "formBackgroundPanel1";
      formBackgroundPanel1.Office2007ColorSchema = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
      // 
      // customTableLayoutPanel1
      // 
      resources.ApplyResources(customTableLayoutPanel1, "customTableLayoutPanel1");
      customTableLayoutPanel1.Controls.Add(m_SequenceTitleCtrl, 1, 2);
      customTableLayoutPanel1.Controls.Add(label19, 1, 1);
      customTableLayoutPanel1.Name = "customTableLayoutPanel1";
      // 
      // SequenceConfiguration
      // 
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      resources.ApplyResources(this, "$this");
      AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
      Controls.Add(formBackgroundPanel1);
      Name = "SequenceConfiguration";
      ((System.ComponentModel.ISupportInitialize)m_ErrorProvider).EndInit();
      formBackgroundPanel1.ResumeLayout(false);
      customTableLayoutPanel1.ResumeLayout(false);
      customTableLayoutPanel1.PerformLayout();
      ResumeLayout(false);
    }
  }
}
