namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  partial class SelectChannelsControl
  {
    #region --- private Members ---

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.CheckedListBox checkedListBoxFixedChannels;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvFixedChannel;
    private Mivotor.Common.Controls.SeparatorLine separatorLineChannels;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvSelectedChannel;
    private System.Windows.Forms.Panel panel1;
    #endregion

    #region --- Component Designer generated code ---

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectChannelsControl));
      this.checkedListBoxFixedChannels = new System.Windows.Forms.CheckedListBox();
      this.radioButtonAdvFixedChannel = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.separatorLineChannels = new Mivotor.Common.Controls.SeparatorLine();
      this.radioButtonAdvSelectedChannel = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.panel1 = new System.Windows.Forms.Panel();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvFixedChannel)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvSelectedChannel)).BeginInit();
      this.SuspendLayout();
      // 
      // checkedListBoxFixedChannels
      // 
      resources.ApplyResources(this.checkedListBoxFixedChannels, "checkedListBoxFixedChannels");
      this.checkedListBoxFixedChannels.CheckOnClick = true;
      this.checkedListBoxFixedChannels.FormattingEnabled = true;
      this.checkedListBoxFixedChannels.Name = "checkedListBoxFixedChannels";
      this.checkedListBoxFixedChannels.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnItemCheck);
      this.checkedListBoxFixedChannels.Leave += new System.EventHandler(this.CheckedListBoxFixedChannelsLeave);
      this.checkedListBoxFixedChannels.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CheckedListBoxFixedChannelsMouseUp);
      // 
      // radioButtonAdvFixedChannel
      // 
      this.radioButtonAdvFixedChannel.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.radioButtonAdvFixedChannel, "radioButtonAdvFixedChannel");
      this.radioButtonAdvFixedChannel.MetroColor = System.Drawing.Color.Empty;
      this.radioButtonAdvFixedChannel.Name = "radioButtonAdvFixedChannel";
      this.radioButtonAdvFixedChannel.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.UseXPStyles;
      this.radioButtonAdvFixedChannel.ThemesEnabled = false;
      this.radioButtonAdvFixedChannel.CheckChanged += new System.EventHandler(this.OnCheckChanged);
      // 
      // separatorLineChannels
      // 
      resources.ApplyResources(this.separatorLineChannels, "separatorLineChannels");
      this.separatorLineChannels.BackColor = System.Drawing.Color.Transparent;
      this.separatorLineChannels.Image = null;
      this.separatorLineChannels.LineColor = System.Drawing.Color.DimGray;
      this.separatorLineChannels.Name = "separatorLineChannels";
      this.separatorLineChannels.TabStop = false;
      // 
      // radioButtonAdvSelectedChannel
      // 
      this.radioButtonAdvSelectedChannel.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.radioButtonAdvSelectedChannel, "radioButtonAdvSelectedChannel");
      this.radioButtonAdvSelectedChannel.MetroColor = System.Drawing.Color.Empty;
      this.radioButtonAdvSelectedChannel.Name = "radioButtonAdvSelectedChannel";
      this.radioButtonAdvSelectedChannel.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.UseXPStyles;
      this.radioButtonAdvSelectedChannel.ThemesEnabled = false;
      this.radioButtonAdvSelectedChannel.CheckChanged += new System.EventHandler(this.OnCheckChanged);
      // 
      // panel1
      // 
      this.panel1.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";
      // 
      // SelectChannelsControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.checkedListBoxFixedChannels);
      this.Controls.Add(this.radioButtonAdvFixedChannel);
      this.Controls.Add(this.separatorLineChannels);
      this.Controls.Add(this.radioButtonAdvSelectedChannel);
      this.Controls.Add(this.panel1);
      this.Name = "SelectChannelsControl";
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvFixedChannel)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvSelectedChannel)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion 
    #endregion
  }
}
