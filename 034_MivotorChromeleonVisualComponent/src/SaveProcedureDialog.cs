/*
 * Lets the user pick a data vault and a name under which a procedure is to be saved, listing the
 * procedures that vault already holds. Each change of the picker's data source runs a
 * BackgroundWorker that reads the procedures off the UI thread. Its result switches a card layout
 * between a waiting panel, the procedure list and an error panel. Save is disabled when a load
 * starts and re-enabled only after a successful one. After the dialog closes with OK, callers read
 * ProcedureName, SelectedDataSource and OverwriteExisting.
 */
namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Forms;

  using Mivotor.Chromeleon.Data;
  using Mivotor.Chromeleon.Data.Common;
  using Mivotor.Chromeleon.Data.Common.Exceptions;
  using Mivotor.Chromeleon.Discovery.Client;
  using Mivotor.Chromeleon.UserInterface.CommonControls;
  using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
  using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker.DataVaultPicker;
  using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;

  using log4net;

  using Syncfusion.Drawing;
  using Syncfusion.Windows.Forms;
  using Syncfusion.Windows.Forms.Tools;

  /// <summary>
  /// Implements Save Procedure Dialog
  /// </summary>
  public class SaveProcedureDialog : Office2007Form
  {
    private const string Cm7ImageKey = "cm7";
    /// <summary>
    /// Key under which the procedure icon is added to the image list and assigned to each list
    /// item.
    /// </summary>
    private const string ProcedureImageKey = "proc";

    /// <summary>
    /// Column keys passed to Columns.Add in InitializeDialog.
    /// </summary>
    private const string ColumnHeaderName = "name";
    private const string ColumnHeaderDescription = "description";
    private const string ColumnHeaderLastModified = "lastmodified";

    /// <summary>
    /// Card names registered with m_CardLayout in the constructor; setting SelectedCard to one of
    /// these shows the matching panel.
    /// </summary>
    private const string WaitingCard = "Waiting";
    private const string ProcedureListCard = "ProcedureList";
    private const string ErrorCard = "Error";

    private static readonly ILog s_Logger = LogManager.GetLogger(typeof(SaveProcedureDialog));

    private IDiscoveryAccess m_DiscoveryAccess;
    /// <summary>
    /// Set when the data source changes while a load is still running; the completion handler
    /// clears it and starts a new load for the current selection.
    /// </summary>
    private bool m_PendingRequest;

    /// <summary>
    /// Original <see cref="IDataSource" /> the procedure resides on
    /// </summary>
    private IDataSource m_OriginalDataSource;

    private IContainer components;
    private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
    private Label label1;
    private Button m_Save;
    private Button m_Cancel;
    private ListView m_ProcedureListView;
    private TextBox m_ProcedureNameCtrl;
    private Label label2;
    private ImageList m_ProcedureImageList;
    private ErrorProvider m_ErrorProvider;
    private Panel m_LayoutPanel;
    private CardLayout m_CardLayout;
    private Panel m_ErrorPanel;
    private Label m_ErrorMessage;
    private BannerTextProvider bannerTextProvider1;
    private Panel m_WaitingPanel;
    private PictureBox pictureBox1;
    private Label label3;
    private DataVaultPickerControl m_DataVaultPicker;

    #region Construction / Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="SaveProcedureDialog" /> class.
    /// </summary>
    public SaveProcedureDialog(IProcedure procedure)
      : this()
    {
      if (procedure != null)
      {
        // Kept so OnLoad can preselect the procedure's own vault once the picker is populated.
        m_OriginalDataSource = procedure.DataSource;
        ProcedureName = procedure.Name;
        m_ProcedureNameCtrl.Text = procedure.Name;
      }
    }

    /// <summary>
    /// Field initializers run before the constructor body, so the worker exists when its events are
    /// wired below.
    /// </summary>
    private readonly BackgroundWorker m_Worker = new BackgroundWorker();

    /// <summary>
    /// Initializes a new instance of the <see cref="SaveProcedureDialog" /> class.
    /// </summary>
    public SaveProcedureDialog()
    {
      InitializeComponent();
      // Renames the three panels, overwriting the card names InitializeComponent read from
      // resources, so the constants above select them.
      m_CardLayout.BeginInit();
      m_CardLayout.SetCardName(m_WaitingPanel, WaitingCard);
      m_CardLayout.SetCardName(m_ProcedureListView, ProcedureListCard);
      m_CardLayout.SetCardName(m_ErrorPanel, ErrorCard);
      m_CardLayout.EndInit();

      // Needed for RunWorker's CancelAsync call, which throws InvalidOperationException on a
      // worker that does not support cancellation.
      m_Worker.WorkerSupportsCancellation = true;
      m_Worker.DoWork += OnWorkerDoWork;
      m_Worker.RunWorkerCompleted += OnWorkerRunWorkerCompleted;

      m_DataVaultPicker.SelectedDataSourceChanged += OnDataVaultPickerSelectedDataSourceChanged;

      InitializeDialog();
    }

    #endregion Construction / Destruction

    #region Event handlers

    /// <summary>
    /// See <see cref="Form.OnLoad" />.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // The original source is selected only if the picker offers it; otherwise the picker's own
      // selection stands.
      if (m_OriginalDataSource != null)
      {
        if (m_DataVaultPicker.ContainsDataSource(m_OriginalDataSource))
        {
          m_DataVaultPicker.SelectedDataSource = m_OriginalDataSource;
        }
      }
    }

      #endregion Event handlers

      private void ReportError(string message)
      {
          // Only switches the card; Save keeps the state RunWorker left it in.
          m_CardLayout.SelectedCard = ErrorCard;
          m_ErrorMessage.Text = message;
      }

      private void RunWorker()
      {
          // Example: the user picks vault A, then B while A is loading; A's run is cancelled,
          // completes as Cancelled, sees the pending flag and calls RunWorker again, which loads
          // the picker's current selection B.
          if (m_Worker.IsBusy)
          {
              m_Worker.CancelAsync();
              m_PendingRequest = true;
          }
          else
          {
              var dataSource = m_DataVaultPicker.SelectedDataSource;
              if (dataSource != null)
              {
                  m_Save.Enabled = false;
                  m_CardLayout.SelectedCard = WaitingCard;
                  m_Worker.RunWorkerAsync(dataSource);
              }
              else
              {
                  // With no source the list is cleared and shown without starting the worker; the
                  // Save state is not changed.
                  ApplyDataSource(Enumerable.Empty<ProcedureMetaInformation>());
              }
          }
      }

      private void InitializeDialog()
      {
          m_ProcedureListView.Columns.Add(
            ColumnHeaderName,
            Resources.ColumnHeaderName);

          m_ProcedureListView.Columns.Add(
            ColumnHeaderDescription,
            Resources.ColumnHeaderDescription);

          m_ProcedureListView.Columns.Add(
            ColumnHeaderLastModified,
            Resources.ColumnHeaderLastModified);

          // Columns are sized to their headers before any items exist.
          m_ProcedureListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);

          m_ProcedureImageList.Images.Add(
            ProcedureImageKey,
            Resources.Procedure);

          m_CardLayout.SelectedCard = ProcedureListCard;
      }

      private void ApplyDataSource(IEnumerable<ProcedureMetaInformation> metaInformation)
        {
          m_CardLayout.SelectedCard = ProcedureListCard;

          m_ProcedureListView.Items.Clear();

          foreach (var information in metaInformation)
          {
              ListViewItem item;
              // The item's Name is the procedure name, which lets OnSaveClick detect an existing
              // procedure with Items.ContainsKey.
              item = new ListViewItem(information.ProcedureName) {Name = information.ProcedureName};
              item.SubItems.Add(information.ProcedureDescription);
              item.SubItems.Add(information.LastModified);

              m_ProcedureListView.Items.Add(item);
              item.ImageKey = ProcedureImageKey;
          }

          // Resized again after filling, still to header width.
          m_ProcedureListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
      }

      /// <summary>
    /// Gets the selected data source
    /// </summary>
    public Uri SelectedDataSource
    {
      get
      {
        // Null when no source is picked.
        IDataSource dataSource = m_DataVaultPicker.SelectedDataSource;
        if (dataSource != null)
        {
          return dataSource.Url;
        }
        return null;
      }
    }

    /// <summary>
    /// Gets the procedure name
    /// </summary>
    public string ProcedureName { get; private set; }

    /// <summary>
    /// Gets whether user selected to overwrite the existing Procedure
    /// </summary>
    public bool OverwriteExisting { get; private set; }

    private IDiscoveryAccess DiscoveryAccess
    {
      get
      {
        // Created and initialized on first access, then reused.
        if (m_DiscoveryAccess == null)
        {
          m_DiscoveryAccess = Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Instance;
          m_DiscoveryAccess.Initialize(true);
        }

        return m_DiscoveryAccess;
      }
    }

    #region Event handler

    private void OnDataVaultPickerSelectedDataSourceChanged(object sender, DataSourceChangedEventArgs e)
    {
      RunWorker();
    }

    private void OnWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // A cancelled or stale run's result is dropped; reading e.Result here would throw for a
      // cancelled run.
      if (e.Cancelled || IsDisposed)
      {
        if (m_PendingRequest)
        {
          m_PendingRequest = false;
          RunWorker();
        }

        return;
      }

      // Only set when an exception escapes DoWork; DoWork catches the exceptions of its own body.
      if (e.Error != null)
      {
        ReportError(Resources.UnknownDataSourceAccessError);
        return;
      }

      var result = e.Result as HostWorkerResult;
        // A result of another type leaves the waiting card showing.
        if (result != null)
        {
            if (result.Successful)
            {
                ApplyDataSource(result.ProcedureMetaInformations);
                m_Save.Enabled = true;
            }
            else
            {
                ReportError(result.ErrorMessage);
            }
        }
    }

    /// <summary>
    /// Static and run on the worker thread: it touches no controls and exchanges data only through
    /// e.Argument and e.Result.
    /// </summary>
    private static void OnWorkerDoWork(object sender, DoWorkEventArgs e)
    {
      var worker = sender as BackgroundWorker;

      var workerResult = new HostWorkerResult();

      var dataSource = e.Argument as IDataSource;
      try
      {
        if (dataSource != null)
        {
          // A fresh cache is made current for each run and disposed when the run ends.
          using (var itemCache = new ItemCache())
          {
            ItemCache.Current = itemCache;
            IDataItem dataItem;
            // If the cache has no item for the URL, no error is set and an empty successful result
            // shows an empty list.
            if (ItemCache.TryGetItem(dataSource.Url, out dataItem))
            {
              try
              {
                var dataSourceFromCache = dataItem as IDataSource;
                if (dataSourceFromCache != null)
                {
                  // Locked sources are reported with their name and host instead of listing
                  // procedures.
                  if (dataSourceFromCache.Locked)
                  {
                    workerResult.SetError(
                      string.Format(
                        Resources.DataSourceLocked,
                        dataSourceFromCache.Name,
                        dataSourceFromCache.Host.Name));
                  }
                  else if (!DataVaultStatusManagerHelper.IsAccessed(dataSourceFromCache)
                    || DataVaultStatusManagerHelper.IsAccessible(dataSourceFromCache))
                  {
                    // Reached when the status manager has not accessed the source yet or reports
                    // it accessible.
                    foreach (var procedure in dataSourceFromCache.Children.Procedures)
                    {
                      workerResult.ProcedureMetaInformations.Add(
                        new ProcedureMetaInformation(procedure));
                    }
                  }
                  else
                  {
                    workerResult.SetError(
                      string.Format(
                        Resources.UnableToAccessDataSource,
                        dataSourceFromCache.Name,
                        dataSourceFromCache.Host.Name));
                  }
                }
                else
                {
                  // The cached item is not a data source, so the message uses the names of the
                  // argument that was passed in.
                  workerResult.SetError(
                    string.Format(
                      Resources.UnableToAccessDataSource,
                      dataSource.Name,
                      dataSource.Host.Name));
                }
              }
              catch (DataVaultServiceException)
              {
                // SetError also discards any procedures already collected before the service
                // failed.
                workerResult.SetError(
                  string.Format(
                    Resources.UnableToAccessDataSource,
                    dataSource.Name,
                    dataSource.Host.Name));
              }
            }
          }
        }
      }
      catch (Exception)
      {
        // Any other failure, including one in the outer lookup, gets the generic message.
        workerResult.SetError(Resources.UnknownDataSourceAccessError);
      }
      finally
      {
        if (worker != null)
        {
          // Copies the cancellation request into e.Cancel so the completion handler sees Cancelled
          // and ignores this run.
          e.Cancel = worker.CancellationPending;
        }
      }

      // Assigned even for a cancelled run; the completion handler returns before reading it.
      e.Result = workerResult;
    }

    private void OnCancelClick(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    private void OnListViewSelectedIndexChanged(object sender, EventArgs e)
    {
      // MultiSelect is off, so at most one item is selected; copying its name raises TextChanged
      // and validates it.
      if (m_ProcedureListView.SelectedItems.Count == 1)
      {
        ListViewItem lvi = m_ProcedureListView.SelectedItems[0];
        m_ProcedureNameCtrl.Text = lvi.Text;
      }
    }

    private void OnSaveClick(object sender, EventArgs e)
    {
      // Runs OnProcedureNameCtrlValidating; an invalid name keeps the dialog open.
      if (ValidateChildren())
      {
        // The trimmed name is looked up among the item keys; answering No keeps the dialog open
        // with OverwriteExisting unchanged.
        if (m_ProcedureListView.Items.ContainsKey(m_ProcedureNameCtrl.Text.Trim()))
        {
          if ((MessageBox.Show(
                Resources.ProcedureNameExists,
                Resources.ProcedureNameExistsCaption,
                MessageBoxButtons.YesNo) == DialogResult.Yes))
          {
            OverwriteExisting = true;
            CloseWithOk();
          }
        }
        else
        {
          CloseWithOk();
        }
      }
    }

    private void CloseWithOk()
    {
      DialogResult = DialogResult.OK;
      // The trimmed text is stored, the same form that validation checked.
      ProcedureName = m_ProcedureNameCtrl.Text.Trim();
      Close();
    }

    private void OnProcedureNameCtrlTextChanged(object sender, EventArgs e)
    {
      // Replacing tabs changes Text and raises TextChanged again; that nested pass finds no tabs,
      // so the value stays the same and no further event follows.
      m_ProcedureNameCtrl.Text = m_ProcedureNameCtrl.Text.Replace('\t', ' ');
      string trimmedName = m_ProcedureNameCtrl.Text.Trim();
      // Shows the error icon while typing; only Validating also makes ValidateChildren fail.
      ValidationResult result = DataItemArgumentTester.ValidateItemName(trimmedName, false);
      if (result.Successful == false)
      {
        m_ErrorProvider.SetError(m_ProcedureNameCtrl, result.Message);
      }
      else
      {
        m_ErrorProvider.SetError(m_ProcedureNameCtrl, string.Empty);
      }
    }

    private void OnProcedureNameCtrlValidating(object sender, CancelEventArgs e)
    {
      string trimmedName = m_ProcedureNameCtrl.Text.Trim();
      ValidationResult result = DataItemArgumentTester.ValidateItemName(trimmedName, false);
      if (result.Successful == false)
      {
        // With AutoValidate set to EnableAllowFocusChange, focus may still leave the box, but
        // ValidateChildren returns false.
        e.Cancel = true;
        m_ErrorProvider.SetError(m_ProcedureNameCtrl, result.Message);
      }
      else
      {
        m_ErrorProvider.SetError(m_ProcedureNameCtrl, string.Empty);
      }
    }

    #endregion Event handler

    protected override void Dispose(bool disposing)
    {
      // Disposes the components registered in the container: the background panel, image list,
      // error provider, card layout and banner text provider.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds and lays out the controls; card names, sizes and texts come from the form's
    /// resources.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(SaveProcedureDialog));
      formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(components);
      m_LayoutPanel = new Panel();
      m_WaitingPanel = new Panel();
      label3 = new Label();
      pictureBox1 = new PictureBox();
      m_ProcedureListView = new ListView();
      m_ProcedureImageList = new ImageList(components);
      m_ErrorPanel = new Panel();
      m_ErrorMessage = new Label();
      m_ProcedureNameCtrl = new TextBox();
      label2 = new Label();
      m_Save = new Button();
      m_Cancel = new Button();
      label1 = new Label();
      m_ErrorProvider = new ErrorProvider(components);
      m_CardLayout = new CardLayout(components);
      bannerTextProvider1 = new BannerTextProvider(components);
      m_DataVaultPicker = new DataVaultPickerControl();
      ((ISupportInitialize)formBackgroundPanel1).BeginInit();
      formBackgroundPanel1.SuspendLayout();
      m_LayoutPanel.SuspendLayout();
      m_WaitingPanel.SuspendLayout();
      ((ISupportInitialize)pictureBox1).BeginInit();
      m_ErrorPanel.SuspendLayout();
      ((ISupportInitialize)m_ErrorProvider).BeginInit();
      ((ISupportInitialize)m_CardLayout).BeginInit();
      SuspendLayout();
      //
      // formBackgroundPanel1
      //
      formBackgroundPanel1.BackgroundColor = new BrushInfo(GradientStyle.BackwardDiagonal, Color.WhiteSmoke, Color.FromArgb(231, 243, 255));
      formBackgroundPanel1.Border3DStyle = Border3DStyle.Etched;
      formBackgroundPanel1.Controls.Add(m_DataVaultPicker);
      formBackgroundPanel1.Controls.Add(m_LayoutPanel);
      formBackgroundPanel1.Controls.Add(m_ProcedureNameCtrl);
      formBackgroundPanel1.Controls.Add(label2);
      formBackgroundPanel1.Controls.Add(m_Save);
      formBackgroundPanel1.Controls.Add(m_Cancel);
      formBackgroundPanel1.Controls.Add(label1);
      resources.ApplyResources(formBackgroundPanel1, "formBackgroundPanel1");
      formBackgroundPanel1.Name = "formBackgroundPanel1";
      formBackgroundPanel1.Office2007ColorSchema = ((Office2007Theme)(-1));
      //
      // m_LayoutPanel
      //
      resources.ApplyResources(m_LayoutPanel, "m_LayoutPanel");
      m_LayoutPanel.Controls.Add(m_WaitingPanel);
      m_LayoutPanel.Controls.Add(m_ProcedureListView);
      m_LayoutPanel.Controls.Add(m_ErrorPanel);
      m_LayoutPanel.Name = "m_LayoutPanel";
      //
      // m_WaitingPanel
      //
      m_WaitingPanel.BackColor = Color.White;
      m_WaitingPanel.BorderStyle = BorderStyle.FixedSingle;
      m_CardLayout.SetCardName(m_WaitingPanel, resources.GetString("m_WaitingPanel.CardName"));
      m_WaitingPanel.Controls.Add(label3);
      m_WaitingPanel.Controls.Add(pictureBox1);
      resources.ApplyResources(m_WaitingPanel, "m_WaitingPanel");
      m_CardLayout.SetMinimumSize(m_WaitingPanel, (Size)resources.GetObject("m_WaitingPanel.MinimumSize"));
      m_WaitingPanel.MinimumSize = new Size(200, 100);
      m_WaitingPanel.Name = "m_WaitingPanel";
      m_CardLayout.SetPreferredSize(m_WaitingPanel, (Size)resources.GetObject("m_WaitingPanel.PreferredSize"));
      //
      // label3
      //
      resources.ApplyResources(label3, "label3");
      label3.Name = "label3";
      //
      // pictureBox1
      //
      resources.ApplyResources(pictureBox1, "pictureBox1");
      pictureBox1.BackColor = Color.Transparent;
      pictureBox1.Image = Resources.Waiting;
      pictureBox1.Name = "pictureBox1";
      pictureBox1.TabStop = false;
      //
      // m_ProcedureListView
      //
      resources.ApplyResources(m_ProcedureListView, "m_ProcedureListView");
      m_CardLayout.SetCardName(m_ProcedureListView, resources.GetString("m_ProcedureListView.CardName"));
      m_CardLayout.SetMinimumSize(m_ProcedureListView, (Size)resources.GetObject("m_ProcedureListView.MinimumSize"));
      m_ProcedureListView.MultiSelect = false;
      m_ProcedureListView.Name = "m_ProcedureListView";
      m_CardLayout.SetPreferredSize(m_ProcedureListView, (Size)resources.GetObject("m_ProcedureListView.PreferredSize"));
      m_ProcedureListView.SmallImageList = m_ProcedureImageList;
      m_ProcedureListView.UseCompatibleStateImageBehavior = false;
      m_ProcedureListView.View = View.Details;
      m_ProcedureListView.SelectedIndexChanged += OnListViewSelectedIndexChanged;
      //
      // m_ProcedureImageList
      //
      m_ProcedureImageList.ColorDepth = ColorDepth.Depth32Bit;
      resources.ApplyResources(m_ProcedureImageList, "m_ProcedureImageList");
      m_ProcedureImageList.TransparentColor = Color.Transparent;
      //
      // m_ErrorPanel
      //
      m_ErrorPanel.BackColor = Color.White;
      m_ErrorPanel.BorderStyle = BorderStyle.FixedSingle;
      m_CardLayout.SetCardName(m_ErrorPanel, resources.GetString("m_ErrorPanel.CardName"));
      m_ErrorPanel.Controls.Add(m_ErrorMessage);
      resources.ApplyResources(m_ErrorPanel, "m_ErrorPanel");
      m_CardLayout.SetMinimumSize(m_ErrorPanel, (Size)resources.GetObject("m_ErrorPanel.MinimumSize"));
      m_ErrorPanel.MinimumSize = new Size(200, 100);
      m_ErrorPanel.Name = "m_ErrorPanel";
      m_CardLayout.SetPreferredSize(m_ErrorPanel, (Size)resources.GetObject("m_ErrorPanel.PreferredSize"));
      //
      // m_ErrorMessage
      //
      m_ErrorMessage.BackColor = Color.Transparent;
      resources.ApplyResources(m_ErrorMessage, "m_ErrorMessage");
      m_ErrorMessage.Name = "m_ErrorMessage";
      //
      // m_ProcedureNameCtrl
      //
      resources.ApplyResources(m_ProcedureNameCtrl, "m_ProcedureNameCtrl");
      m_ErrorProvider.SetIconAlignment(m_ProcedureNameCtrl, (ErrorIconAlignment)resources.GetObject("m_ProcedureNameCtrl.IconAlignment"));
      m_ProcedureNameCtrl.Name = "m_ProcedureNameCtrl";
      m_ProcedureNameCtrl.TextChanged += OnProcedureNameCtrlTextChanged;
      m_ProcedureNameCtrl.Validating += OnProcedureNameCtrlValidating;
      //
      // label2
      //
      resources.ApplyResources(label2, "label2");
      label2.BackColor = Color.Transparent;
      label2.Name = "label2";
      //
      // m_Save
      //
      resources.ApplyResources(m_Save, "m_Save");
      m_Save.Name = "m_Save";
      m_Save.UseVisualStyleBackColor = true;
      m_Save.Click += OnSaveClick;
      //
      // m_Cancel
      //
      resources.ApplyResources(m_Cancel, "m_Cancel");
      m_Cancel.DialogResult = DialogResult.Cancel;
      m_Cancel.Name = "m_Cancel";
      m_Cancel.UseVisualStyleBackColor = true;
      m_Cancel.Click += OnCancelClick;
      //
      // label1
      //
      resources.ApplyResources(label1, "label1");
      label1.BackColor = Color.Transparent;
      label1.Name = "label1";
      //
      // m_ErrorProvider
      //
      m_ErrorProvider.ContainerControl = this;
      //
      // m_CardLayout
      //
      m_CardLayout.ContainerControl = m_LayoutPanel;
      resources.ApplyResources(m_CardLayout, "m_CardLayout");
      //
      // m_DataVaultPicker
      //
      resources.ApplyResources(m_DataVaultPicker, "m_DataVaultPicker");
      m_DataVaultPicker.BackColor = Color.Transparent;
      m_DataVaultPicker.MinimumSize = new Size(0, 26);
      m_DataVaultPicker.Name = "m_DataVaultPicker";
      m_DataVaultPicker.ShowCm6DataSources = false;
      m_DataVaultPicker.ShowControllerVaults = false;
      m_DataVaultPicker.ShowFavoriteFilter = true;
      m_DataVaultPicker.ShowLockedDataSources = true;
      //
      // SaveProcedureDialog
      //
      AcceptButton = m_Save;
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      AutoValidate = AutoValidate.EnableAllowFocusChange;
      CancelButton = m_Cancel;
      Controls.Add(formBackgroundPanel1);
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "SaveProcedureDialog";
      ShowIcon = false;
      ShowInTaskbar = false;
      ((ISupportInitialize)formBackgroundPanel1).EndInit();
      formBackgroundPanel1.ResumeLayout(false);
      formBackgroundPanel1.PerformLayout();
      m_LayoutPanel.ResumeLayout(false);
      m_WaitingPanel.ResumeLayout(false);
      m_WaitingPanel.PerformLayout();
      ((ISupportInitialize)pictureBox1).EndInit();
      m_ErrorPanel.ResumeLayout(false);
      ((ISupportInitialize)m_ErrorProvider).EndInit();
      ((ISupportInitialize)m_CardLayout).EndInit();
      ResumeLayout(false);
    }

    /// <summary>
    /// Container for provided procedure information.
    /// </summary>
    private class ProcedureMetaInformation
    {
      /// <summary>
      /// Copies the shown values on the worker thread; LastModified uses the culture's full
      /// date/time pattern "F" and is empty when the procedure has no update log entry.
      /// </summary>
      public ProcedureMetaInformation(IProcedure procedure)
      {
        ProcedureName = procedure.Name;
        ProcedureDescription = procedure.Description;
        LastModified = procedure.LastUpdateLogEntry != null
          ? procedure.LastUpdateLogEntry.StartTime.DateTime.ToString("F")
          : string.Empty;
      }

      public string ProcedureName { get; private set; }

      public string ProcedureDescription { get; private set; }

      public string LastModified { get; private set; }
    }

    /// <summary>
    /// Container for the result of reading the procedures of a data source.
    /// </summary>
    private class HostWorkerResult
    {
      /// <summary>
      /// A result starts successful with an empty list; SetError makes it failed and clears the
      /// list, so a result carries either procedures or a message, never both.
      /// </summary>
      public HostWorkerResult()
      {
        Successful = true;
        ErrorMessage = string.Empty;
        ProcedureMetaInformations = new List<ProcedureMetaInformation>();
      }

      public IList<ProcedureMetaInformation> ProcedureMetaInformations { get; private set; }

      public bool Successful { get; private set; }

      public string ErrorMessage { get; private set; }

      public void SetError(string localizedError)
      {
        Successful = false;
        ProcedureMetaInformations.Clear();
        ErrorMessage = localizedError;
      }
    }
  }
}
