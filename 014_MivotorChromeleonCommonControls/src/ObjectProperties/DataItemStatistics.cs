using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.Data;

using Syncfusion.Windows.Forms.Chart;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
  /// <summary>
  /// Displays statistics for a data database item.
  /// </summary>
  public abstract partial class DataItemStatistics : UserControl
  {
    /// <summary>
    /// The size of a kilobyte (1KB).
    /// </summary>
    public const long BytesPerKB = 1 << 10;

    /// <summary>
    /// The size of a megabyte (1MB).
    /// </summary>
    public const long BytesPerMB = 1024 * BytesPerKB;

    /// <summary>
    /// The size of a gigabyte (1GB).
    /// </summary>
    public const long BytesPerGB = 1024 * BytesPerMB;

    /// <summary>
    /// Classifies a data byte unit
    /// </summary>
    public enum DataUnit
    {
      B, KB, MB, GB,
    };

    private readonly ChartSeries m_Chart;

    /// <summary>Required designer variable.</summary>
    private System.ComponentModel.IContainer components = null;
    private Syncfusion.Windows.Forms.Chart.ChartControl m_ChartControl;
    private PictureBox m_ProgressPictureBox;
    private Label m_InfoLabel;
    private Label m_TotalAmountLabel;
    private Label m_TitleLabel;
    private BackgroundWorker m_BackgroundWorker;
    private Label m_ProgressLabel;

    /// <summary>
    /// Initializes a new instance of the <see cref="DataItemStatistics"/> class.
    /// </summary>
    public DataItemStatistics()
    {
      InitializeComponent();
      m_ChartControl.Dock = DockStyle.Fill;

      // Relies on InitializeComponent adding exactly one series, so index 0 is the pie series the
      // rest of the class fills.
      m_Chart = m_ChartControl.Series[0];
      m_Chart.ConfigItems.PieItem.LabelStyle = ChartAccumulationLabelStyle.OutsideInColumn;
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    /// <param name="title">The chart title.</param>
    public void Initialize(string title)
    {
      Initialize(title, 0, 0);
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    /// <param name="title">The chart title.</param>
    /// <param name="titleHeight">The height of the chart title label.</param>
    /// <param name="totalAmountHeight">The height of the total-amount label.</param>
    public void Initialize(string title, int titleHeight, int totalAmountHeight)
    {
      m_TitleLabel.Text = title;
      // Zero or negative heights keep the designer height.
      if (titleHeight > 0)
        m_TitleLabel.Height = titleHeight;
      m_TotalAmountLabel.Text = string.Empty;
      if (totalAmountHeight > 0)
        m_TotalAmountLabel.Height = totalAmountHeight;

      // Drops the designer sample points (30 and 70) and any points left from an earlier run
      // before new data arrives.
      m_Chart.Points.Clear();
      ShowProgress(true);
      // BackgroundWorker throws InvalidOperationException if it is still busy, so Initialize must
      // not be called again before the previous run completes.
      m_BackgroundWorker.RunWorkerAsync();
    }

    /// <summary>
    /// Gets the data analysis chart.
    /// </summary>
    /// <value>The chart.</value>
    [Browsable(false)]
    public ChartSeries Chart
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return m_Chart; }
    }

    /// <summary>
    /// Gets or sets the data analysis text of the chart that displays the total amount of metadata in the database.
    /// </summary>
    /// <value>The text of the total amount.</value>
    [Browsable(false)]
    public String ChartTotalAmountText
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return m_TotalAmountLabel.Text; }
      set { m_TotalAmountLabel.Text = value; }
    }

    [Browsable(false)]
    public Color[] ChartCustomPalette
    {
      [System.Diagnostics.DebuggerStepThrough]
      get { return m_ChartControl.CustomPalette; }
      set
      {
        // CustomPalette only takes effect while Palette is Custom.
        m_ChartControl.Palette = ChartColorPalette.Custom;
        m_ChartControl.CustomPalette = value;
      }
    }

    private void ShowError(string errText)
    {
      ShowMessage(errText, Color.Red);
    }

    protected void ShowMessage(string text)
    {
      ShowMessage(text, SystemColors.ControlText);
    }

    private void ShowMessage(string text, Color foreColor)
    {
      // ShowProgress(false) hides the info label and brings the chart to the front, so the label
      // has to be shown and raised after it.
      ShowProgress(false);
      // The label fills the chart's place; the chart (without data) is hidden behind it.
      m_ChartControl.Visible = false;
      m_InfoLabel.Visible = true;
      m_InfoLabel.Text = text;
      m_InfoLabel.ForeColor = foreColor;
      m_InfoLabel.Dock = DockStyle.Fill;
      m_InfoLabel.BringToFront();
    }

    private void ShowProgress(bool show)
    {
      m_InfoLabel.Visible = false;
      m_ChartControl.Visible = !show;
      m_ProgressPictureBox.Visible = show;
      m_ProgressLabel.Visible = show;
      if (!show)
        m_ChartControl.BringToFront();
    }

    private void OnUserControlLoad(object sender, EventArgs e)
    {
      ResizeControls();
    }

    private void OnUserControlResize(object sender, EventArgs e)
    {
      ResizeControls();
    }

    private void ResizeControls()
    {
      // Centres within the parent, for example (300 - 100) / 2 = 100.
      m_ProgressPictureBox.Left = (m_ProgressPictureBox.Parent.Width - m_ProgressPictureBox.Width) / 2;
      m_ProgressPictureBox.Top = (m_ProgressPictureBox.Parent.Height - m_ProgressPictureBox.Height) / 2;
      m_ProgressLabel.Left = (m_ProgressLabel.Parent.Width - m_ProgressLabel.Width) / 2;
      // Puts the progress text 8 pixels below the animation.
      m_ProgressLabel.Top = m_ProgressPictureBox.Top + m_ProgressPictureBox.Height + 8;
    }

    private void OnChartControlPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
      // Close pop up when ESC is pressed. This mimicks the behavior of a normal popup, for which ESC is closing the popup.
      if (e.KeyCode == Keys.Escape)
      {
        Form theForm = FindForm();
        // FindForm returns null when the control is not hosted in a form.
        if (theForm != null)
          theForm.DialogResult = DialogResult.Cancel;
      }
    }

    /// <summary>
    /// Gathers the statistics on the background worker (with an item cache of its own) and
    /// returns them for <see cref="BackgroundTaskCompletedSuccessfully"/>.
    /// </summary>
    protected abstract object GetBackgroundTaskResult();

    /// <summary>
    /// Shows the result of <see cref="GetBackgroundTaskResult"/> on the UI thread; false leaves
    /// the progress view as it is.
    /// </summary>
    protected abstract bool BackgroundTaskCompletedSuccessfully(object taskResult);

    private void OnBackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
    {
      using (ItemCache cache = new ItemCache())
      {
        // Current is reset in the finally block before the using block disposes the cache, so it
        // is cleared even when the work throws.
        ItemCache.Current = cache;
        try
        {
          e.Result = GetBackgroundTaskResult();
        }
        finally
        {
          ItemCache.Current = null;
        }
      }
    }

    private void OnBackgroundWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // The completion event can arrive after the control was disposed; touching the labels then
      // would throw.
      if (IsDisposed)
        return;

      // Reading e.Result when Error is set throws, so failures and cancellation are handled before
      // it is used.
      if (e.Cancelled || e.Error != null)
      {
        ShowError(e.Cancelled ? Resources.OperationCanceled : e.Error.Message);
        return;
      }

      try
      {
        // When this returns false the progress view is left as it is.
        if (BackgroundTaskCompletedSuccessfully(e.Result))
          ShowProgress(false);
      }
      catch (Exception x)
      {
        ShowError(x.Message);
      }
    }

    /// <summary>
    /// Convert a <paramref name="bytes"/> value to KB/MB/GB.  
    /// It returns the rounded KB/MB/GB.  
    /// If it is GB, only returns 1 digit after the comma.
    /// </summary>
    /// <param name="bytes">The bytes.</param>
    /// <param name="unit">The return unit KB/MB/GB.</param>
    /// <returns></returns>
    protected static double RoundData(long bytes, out DataUnit unit)
    {
      double returnValue;
      // Rounds to whole KB or MB with banker's rounding: 1536 bytes give 1.5, which rounds to 2
      // KB, and 2560 bytes give 2.5, which rounds to 2 KB. A value just below a limit can round up
      // to 1024 in the lower unit. GB keeps one decimal, so 1.5 * BytesPerGB gives 1.5.
      if (bytes < BytesPerKB)
      {
        unit = DataUnit.B;
        returnValue = bytes;
      }
      else if (bytes < BytesPerMB)
      {
        unit = DataUnit.KB;
        returnValue = Math.Round(bytes / (double)BytesPerKB);
      }
      else if (bytes < BytesPerGB)
      {
        unit = DataUnit.MB;
        returnValue = Math.Round(bytes / (double)BytesPerMB);
      }
      else
      {
        unit = DataUnit.GB;
        returnValue = Math.Round(bytes / (double)BytesPerGB, 1);
      }

      return returnValue;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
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
      ComponentResourceManager resources = new ComponentResourceManager(typeof(DataItemStatistics));
      ChartSeries chartSeries1 = new ChartSeries();
      this.m_ChartControl = new Syncfusion.Windows.Forms.Chart.ChartControl();
      this.m_ProgressPictureBox = new System.Windows.Forms.PictureBox();
      this.m_InfoLabel = new System.Windows.Forms.Label();
      this.m_TotalAmountLabel = new System.Windows.Forms.Label();
      this.m_TitleLabel = new System.Windows.Forms.Label();
      this.m_BackgroundWorker = new System.ComponentModel.BackgroundWorker();
      this.m_ProgressLabel = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.m_ProgressPictureBox)).BeginInit();
      this.SuspendLayout();
      // 
      // m_ChartControl
      // 
      this.m_ChartControl.BackInterior = new Syncfusion.Drawing.BrushInfo(System.Drawing.SystemColors.Control);
      this.m_ChartControl.ChartArea.BackInterior = new Syncfusion.Drawing.BrushInfo(Color.Transparent);
      this.m_ChartControl.ChartArea.CursorLocation = new System.Drawing.Point(0, 0);
      this.m_ChartControl.ChartArea.CursorReDraw = false;

      this.m_ChartControl.CustomPalette = new[] { 
        Color.CornflowerBlue, 
        Color.Blue, 
        Color.Aqua, 
        Color.GreenYellow, 
        Color.Yellow, 
        Color.Red, 
        Color.Orchid, 
        Color.SaddleBrown 
      };

      resources.ApplyResources(this.m_ChartControl, "m_ChartControl");
      this.m_ChartControl.IsWindowLess = false;
      this.m_ChartControl.Legend.Location = ((System.Drawing.Point)(resources.GetObject("m_ChartControl.Legend.Location")));
      this.m_ChartControl.Legend.Visible = ((bool)(resources.GetObject("m_ChartControl.Legend.Visible")));
      this.m_ChartControl.Localize = null;
      this.m_ChartControl.Name = "m_ChartControl";
      this.m_ChartControl.Palette = ChartColorPalette.Custom;
      this.m_ChartControl.PrimaryXAxis.Crossing = double.NaN;
      this.m_ChartControl.PrimaryXAxis.Margin = true;
      this.m_ChartControl.PrimaryXAxis.TitleColor = System.Drawing.SystemColors.ControlText;
      this.m_ChartControl.PrimaryYAxis.Crossing = double.NaN;
      this.m_ChartControl.PrimaryYAxis.Margin = true;
      this.m_ChartControl.PrimaryYAxis.TitleColor = System.Drawing.SystemColors.ControlText;
      chartSeries1.Name = "DatabaseCapacity";
      chartSeries1.Points.Add(1D, 30D);
      chartSeries1.Points.Add(2D, 70D);
      chartSeries1.Resolution = 0D;
      chartSeries1.StackingGroup = "Default Group";
      chartSeries1.Style.DisplayText = true;
      chartSeries1.Text = "DatabaseCapacity";
      chartSeries1.Type = ChartSeriesType.Pie;
      this.m_ChartControl.Series.Add(chartSeries1);
      this.m_ChartControl.TabStop = false;
      this.m_ChartControl.Title.Name = "Default";
      this.m_ChartControl.PreviewKeyDown += new PreviewKeyDownEventHandler(OnChartControlPreviewKeyDown);
      // 
      // m_ProgressPictureBox
      // 
      this.m_ProgressPictureBox.Image = Mivotor.Chromeleon.CommonControls.Properties.Resources.UpdateProgress;
      resources.ApplyResources(this.m_ProgressPictureBox, "m_ProgressPictureBox");
      this.m_ProgressPictureBox.Name = "m_ProgressPictureBox";
      this.m_ProgressPictureBox.TabStop = false;
      // 
      // m_InfoLabel
      // 
      resources.ApplyResources(this.m_InfoLabel, "m_InfoLabel");
      this.m_InfoLabel.Name = "m_InfoLabel";
      // 
      // m_TotalAmountLabel
      // 
      resources.ApplyResources(m_TotalAmountLabel, "m_TotalAmountLabel");
      this.m_TotalAmountLabel.Name = "m_TotalAmountLabel";
      // 
      // m_TitleLabel
      // 
      resources.ApplyResources(this.m_TitleLabel, "m_TitleLabel");
      this.m_TitleLabel.Name = "m_TitleLabel";
      // 
      // m_BackgroundWorker
      // 
      this.m_BackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(OnBackgroundWorkerDoWork);
      this.m_BackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(OnBackgroundWorkerRunWorkerCompleted);
      // 
      // m_ProgressLabel
      // 
      resources.ApplyResources(this.m_ProgressLabel, "m_ProgressLabel");
      this.m_ProgressLabel.Name = "m_ProgressLabel";
      // 
      // DataItemStatistics
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_ProgressLabel);
      this.Controls.Add(this.m_ProgressPictureBox);
      this.Controls.Add(this.m_ChartControl);
      this.Controls.Add(this.m_InfoLabel);
      this.Controls.Add(this.m_TotalAmountLabel);
      this.Controls.Add(this.m_TitleLabel);
      this.Name = "DataItemStatistics";
      this.Load += new System.EventHandler(OnUserControlLoad);
      this.Resize += new System.EventHandler(OnUserControlResize);
      ((System.ComponentModel.ISupportInitialize)(this.m_ProgressPictureBox)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
