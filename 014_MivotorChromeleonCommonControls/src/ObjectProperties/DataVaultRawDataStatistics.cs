/*
 * A Windows Forms user control that shows storage statistics for a data source in two child chart
 * controls, one for the drive and one for raw data. The source comes in through the constructor or
 * through Initialize, and it is stored for the Load handler, which hands it to the raw data chart.
 * The drive chart is filled only when the source counts as local; otherwise it is hidden.
 * InitializeComponent builds both charts and sets their palettes and labels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    /// <summary>
    /// Summary description for DataVaultRawDataStatistics.
    /// </summary>	
    public class DataVaultRawDataStatistics : UserControl
    {
        private Data.IDataSource m_DataVault;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DriveStatistics m_DriveStatistics;
        private RawDataStatistics m_RawDataStatistics;
        public DataVaultRawDataStatistics()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        public DataVaultRawDataStatistics(Data.IDataSource dataVault) : this()
        {
            // The chained this() call runs InitializeComponent first, so both child controls exist
            // before Initialize uses them.
            Initialize(dataVault);
        }
        /// <summary>
        /// Sets the data vault and updates statistics
        /// </summary>
        public void Initialize(Data.IDataSource dataVault)
        {
            if (dataVault == null)
                throw new ArgumentNullException("dataVault");

            // The source is kept so that OnUserControlLoad can pass it to the raw data chart
            // later.
            m_DataVault = dataVault;
            // A source that does not count as local gets no drive chart, and the control hides
            // that child.
            if (UserInterface.CommonControls.ContainedObjects.DataVaultFavorites.IsLocal(m_DataVault))
            {
                m_DriveStatistics.Initialize(m_DataVault);
            }
            else
            {
                m_DriveStatistics.Visible = false;
            }            
        }
        /// <summary>
        /// Display statistics for the CDS
        /// </summary>
        private void OnUserControlLoad(object sender, EventArgs e)
        {
            // This is skipped in the designer, where no data source is set.
            if (!DesignMode)
                m_RawDataStatistics.Initialize(m_DataVault);
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Child components are released only on an explicit Dispose, not on the finalizer
            // path.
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVaultRawDataStatistics));
            this.m_DriveStatistics = new DriveStatistics();
            this.m_RawDataStatistics = new RawDataStatistics();
            this.SuspendLayout();
            // 
            // m_DriveStatistics
            // 
            this.m_DriveStatistics.ChartCustomPalette = new System.Drawing.Color[] {
        System.Drawing.Color.Lime,
        System.Drawing.Color.DodgerBlue};
            this.m_DriveStatistics.ChartTotalAmountText = "Total Amount";
            resources.ApplyResources(this.m_DriveStatistics, "m_DriveStatistics");
            this.m_DriveStatistics.Name = "m_DriveStatistics";
            // 
            // m_RawDataStatistics
            // 
            this.m_RawDataStatistics.ChartCustomPalette = new System.Drawing.Color[] {
        System.Drawing.Color.CornflowerBlue,
        System.Drawing.Color.Blue,
        System.Drawing.Color.Aqua,
        System.Drawing.Color.GreenYellow,
        System.Drawing.Color.Yellow,
        System.Drawing.Color.Red,
        System.Drawing.Color.Orchid,
        System.Drawing.Color.SaddleBrown};
            this.m_RawDataStatistics.ChartTotalAmountText = "Total Amount";
            resources.ApplyResources(this.m_RawDataStatistics, "m_RawDataStatistics");
            this.m_RawDataStatistics.Name = "m_RawDataStatistics";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_RawDataStatistics);
            this.Controls.Add(this.m_DriveStatistics);
            this.Name = "DataVaultRawDataStatistics";
            this.Load += new System.EventHandler(this.OnUserControlLoad);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
