using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    /// <summary>
    /// Displays the used and free space of the drive holding the data vault.
    /// </summary>
    public class DriveStatistics : DataItemStatistics
    {
        private Data.IDataSource m_DataVault;
        private string m_Folder;
        private string m_DriveName;
        // measured in gigabytes
        private long m_TotalSpaceGB;
        private long m_FreeSpaceGB;
        #region Constructor, Initialize

        public DriveStatistics()
        {
            InitializeComponent();

            // Palette colors are applied in point order: the first to the free slice, the second
            // to the used slice.
            ChartCustomPalette = new[] { System.Drawing.Color.Lime, System.Drawing.Color.DodgerBlue };
        }

        public DriveStatistics(Data.IDataSource dataVault)
            : this()
        {
            Initialize(dataVault);
        }

        public void Initialize(Data.IDataSource dataVault)
        {
            if (dataVault == null)
                throw new ArgumentNullException("dataVault");

            m_DataVault = dataVault;

            // Drive statistics are only available for a local data vault; the root path below is
            // resolved against the local file system.
            if (!DataVaultFavorites.IsLocal(m_DataVault))
            {
                throw new InvalidOperationException(Properties.Resources.CannotGetStatisticsForNonLocalDrive);
            }

            m_Folder = m_DataVault.GetRawServerFolderPath();
            // The root string, such as "C:\", is later compared with DriveInfo.Name, so both must
            // use the same form.
            m_DriveName = Directory.GetDirectoryRoot(m_Folder);

            string title = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.DriveTitle, m_DriveName);

            // Initialize base class.
            base.Initialize(title);
        }

        #endregion

        /// <summary>
        /// Executes inside the background task to collect data.
        /// Don't access Controls or any data that can cause conflicts with events happening in the UI thread
        /// nor cross-thread UI calls!
        /// </summary>
        /// <returns>
        /// The method throws an exception if something really bad happened.
        /// If the result is null this indicates that cancellation was requested or some other failure or inability to get information.
        /// Otherwise result contains the data collected.
        /// </returns>
        protected override object GetBackgroundTaskResult()
        {
            // arrange:
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            // act:
            DriveInfo drive = allDrives.FirstOrDefault(item => item.Name == m_DriveName);
            // assert:
            if (drive == null)
                throw new InvalidDataException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.FailedToGetDriveInfo, m_DriveName));

            if (!drive.IsReady)
            {
                throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.DriveIsNotReady, m_DriveName));
            }

            // Integer division by 1024 three times truncates to whole gigabytes, so a drive of
            // 500,107,862,016 bytes shows 465 GB; a drive under 1 GB gives zero here.
            m_TotalSpaceGB = (long)(drive.TotalSize / 1024 / 1024 / 1024);
            m_FreeSpaceGB = (long)(drive.TotalFreeSpace / 1024 / 1024 / 1024);

            // The collected sizes are stored in fields rather than returned; a null result here
            // does not mean failure.
            return null; // we do not care about the result, just that we don't throw.
        }

        /// <summary>
        /// Processes the result from GetBackgroundTaskResult back in the UI thread.
        /// </summary>
        /// <param name="taskResult">Collected data; not used.</param>
        /// <returns>The method returns False if data collected is not acceptable, True otherwise.</returns>
        protected override bool BackgroundTaskCompletedSuccessfully(object taskResult)
        {
            // Used space is derived from the truncated totals, so total 465 and free 120 gives 345
            // used even if the byte counts would round differently.
            long spaceUsedGB = m_TotalSpaceGB - m_FreeSpaceGB;
            // 100% but rounded
            int percentSpaceUsed = (int)(Math.Round((spaceUsedGB * 100.0) / m_TotalSpaceGB));
            // Free percent is taken as the remainder so the two slices always add up to exactly
            // 100; rounding each one alone could give 99 or 101.
            int percentSpaceFree = 100 - percentSpaceUsed;
            //-------------- Update UI ------------------------
            
            ChartTotalAmountText = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.DriveChartTotalSpaceGB, m_TotalSpaceGB);


            // Add new points.
            Chart.Points.Clear();
            // Point order matters: index 0 is free and index 1 is used, matching Styles[0] and
            // Styles[1] below and the two palette colors set in the constructor.
            Chart.Points.Add(0.0, percentSpaceFree);
            Chart.Points.Add(1.0, percentSpaceUsed);

            // Update the legend text.
            Chart.Styles[1].Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.DriveChartUsedSpaceGB, percentSpaceUsed, spaceUsedGB);
            // Styles[0] labels the free slice and Styles[1] the used slice; swapping the points
            // without swapping these mislabels the legend.
            Chart.Styles[0].Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.DriveChartFreeSpaceGB, percentSpaceFree, m_FreeSpaceGB);
            
            return true;  // success!
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DriveStatistics));
            this.SuspendLayout();
            // 
            // DriveStatistics
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DriveStatistics";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
