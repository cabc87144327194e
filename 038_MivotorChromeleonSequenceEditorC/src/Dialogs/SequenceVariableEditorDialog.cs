/*
 * Shows a fixed-size dialog that edits a copy of one custom variable of a sequence. The
 * constructor clones the given field and builds a CustomVariablesContext from the sequence's data
 * source and custom fields. It then loads that clone into the embedded CustomVariableControl. OK
 * saves the control's state to the context's data source and closes the dialog, while Cancel
 * closes it without saving; EditedCustomField exposes the working copy.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.CustomVariableManager;

using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms;


namespace Mivotor.Chromeleon.SequenceEditorControl.Dialogs
{
  /// <summary>
  /// Dialog for editing a custom variable of a sequence.
  /// </summary>
  public class SequenceVariableEditorDialog : Office2007Form
  {
    private Button m_ButtonCancel;
    private Button m_ButtonOk;
    private Mivotor.Chromeleon.CustomVariableManager.CustomVariableControl m_CustomVariableControl;
    private System.Windows.Forms.Panel m_PanelActions;

    /// <summary>
    /// Working copy that the dialog edits, set from the clone made in the constructor.
    /// </summary>
    private ICustomField m_CustomField;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components;

    /// <summary>
    /// Gets or sets the custom field.
    /// </summary>
    /// <value>The custom field.</value>
    public ICustomField EditedCustomField
    {
      get
      {
        return m_CustomField;
      }
      set 
      {
        m_CustomField = value;
      }
    }


    /// <summary>
    /// Initializes a new instance of the <see cref="SequenceVariableEditorDialog"/> class.
    /// </summary>
    /// <param name="sequence">The sequence.</param>
    /// <param name="customField">The custom field.</param>
    /// <param name="cellStyleInfo">The cell style info.</param>
    public SequenceVariableEditorDialog(ISequence sequence, Mivotor.Chromeleon.Data.ICustomField customField, GridTableCellStyleInfo cellStyleInfo)
    {
      InitializeComponent();
      
      // Edits are made on the object returned by Clone, not on the field the caller passed in.
      m_CustomField = (customField as ICloneable).Clone() as ICustomField;

      // The context scopes the control to sequence-level fields, drawn from this sequence's data
      // source and its custom fields.
      CustomVariablesContext _Context = new CustomVariablesContext();
      _Context.DataSource = sequence.DataSource;
      _Context.CustomFieldType = CustomFieldContext.Sequence;
      _Context.FilteredFields = sequence.CustomFields;
      _Context.ContainerType = CustomFieldContext.Sequence;
      
      // OnButtonOk later saves to the DataSource read back from m_CustomVariableControl.Context.
      m_CustomVariableControl.Initialize(_Context);
      m_CustomVariableControl.ContainerItem = sequence;
      // Switching context off again here, after Initialize, matches the value the designer set.
      m_CustomVariableControl.AllowContext = false;

      // The final true is passed straight to UpdateControls and is not stored here.
      m_CustomVariableControl.UpdateControls(EditedCustomField,
                                             EditedCustomField.TypeDefinition,
                                             EditedCustomField.ShortName,
                                             EditedCustomField.LongName,
                                             true);
    }

    #region Event Handlers
    private void OnButtonCancel(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    private void OnButtonOk(object sender, EventArgs e)
    {
      // The result is OK only while a working copy exists; a null field gives Cancel.
      DialogResult = (m_CustomField != null) ? DialogResult.OK : DialogResult.Cancel;

      m_CustomVariableControl.Save(m_CustomVariableControl.Context.DataSource);
      Close();
    }
     #endregion
    /// <summary>
    /// Disposes the designer's component container, which holds the background panel, before the
    /// base form cleans up.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      Mivotor.Common.Controls.FormBackgroundPanel m_FormBackgroundPanel;
      System.Windows.Forms.Label m_Splitter;
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceVariableEditorDialog));
      this.m_CustomVariableControl = new Mivotor.Chromeleon.CustomVariableManager.CustomVariableControl();
      this.m_PanelActions = new System.Windows.Forms.Panel();
      this.m_ButtonOk = new System.Windows.Forms.Button();
      this.m_ButtonCancel = new System.Windows.Forms.Button();
      m_FormBackgroundPanel = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
      m_Splitter = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(m_FormBackgroundPanel)).BeginInit();
      m_FormBackgroundPanel.SuspendLayout();
      this.m_PanelActions.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_FormBackgroundPanel
      // 
      m_FormBackgroundPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
      m_FormBackgroundPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
      m_FormBackgroundPanel.Controls.Add(this.m_CustomVariableControl);
      m_FormBackgroundPanel.Controls.Add(this.m_PanelActions);
      resources.ApplyResources(m_FormBackgroundPanel, "formBackgroundPanel1");
      m_FormBackgroundPanel.Name = "formBackgroundPanel1";
      m_FormBackgroundPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Custom;
      // 
      // m_CustomVariableControl
      // 
      this.m_CustomVariableControl.AllowContext = false;
      this.m_CustomVariableControl.ContainerItem = null;
      this.m_CustomVariableControl.Context = null;
      resources.ApplyResources(this.m_CustomVariableControl, "m_CustomVariableControl");
      this.m_CustomVariableControl.Name = "m_CustomVariableControl";
      // 
      // m_PanelActions
      // 
      this.m_PanelActions.Controls.Add(m_Splitter);
      this.m_PanelActions.Controls.Add(this.m_ButtonOk);
      this.m_PanelActions.Controls.Add(this.m_ButtonCancel);
      resources.ApplyResources(this.m_PanelActions, "m_PanelActions");
      this.m_PanelActions.Name = "m_PanelActions";
      // 
      // m_ButtonOk
      // 
      resources.ApplyResources(this.m_ButtonOk, "m_ButtonOk");
      this.m_ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.m_ButtonOk.Name = "m_ButtonOk";
      this.m_ButtonOk.UseVisualStyleBackColor = true;
      this.m_ButtonOk.Click += new System.EventHandler(this.OnButtonOk);
      // 
      // m_ButtonCancel
      // 
      resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
      this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.m_ButtonCancel.Name = "m_ButtonCancel";
      this.m_ButtonCancel.UseVisualStyleBackColor = true;
      this.m_ButtonCancel.Click += new System.EventHandler(this.OnButtonCancel);
      // 
      // label1
      // 
      m_Splitter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      resources.ApplyResources(m_Splitter, "label1");
      m_Splitter.Name = "label1";
      // 
      // SequenceVariableEditorDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(m_FormBackgroundPanel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SequenceVariableEditorDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(m_FormBackgroundPanel)).EndInit();
      m_FormBackgroundPanel.ResumeLayout(false);
      this.m_PanelActions.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

  }
}
