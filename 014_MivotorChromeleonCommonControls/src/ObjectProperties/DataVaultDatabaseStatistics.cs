/*
 * Shows a data vault's database usage as a two-slice chart of free and used space. The constructor
 * sets the chart palette, and Initialize stores the vault and sets the title. Through base-class
 * overrides, GetBackgroundTaskResult fetches the size info, and
 * BackgroundTaskCompletedSuccessfully turns it into chart points and labels, or a message when the
 * edition has no size limit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
	public class DataVaultDatabaseStatistics : DataItemStatistics
	{
		/// <summary>
		/// Set by Initialize. Both background overrides dereference it, so Initialize must run
		/// before the base class starts the task.
		/// </summary>
		private IDataSource m_DataVault;
		private IContainer components = null;

		/// <summary>
		/// This constructor is required by the Windows.Forms Designer.
		/// </summary>
		public DataVaultDatabaseStatistics()
		{
			// Required for Windows.Forms Class Composition Designer support
			InitializeComponent();

			// Two colours, one for each of the two chart points added later.
			ChartCustomPalette = new[] { Color.Lime, Color.DodgerBlue };
		}

		public DataVaultDatabaseStatistics(IDataSource dataVault)
			: this()
		{
			Initialize(dataVault);
		}

		#region Initialize
		public void Initialize(IDataSource dataVault)
		{
			if (dataVault == null)
				throw new ArgumentNullException("dataVault");

			m_DataVault = dataVault;
			// The title shows the vault name together with its host name.
			var title = string.Format(CultureInfo.CurrentCulture, Resources.DatabaseName, m_DataVault.Name, m_DataVault.Host.Name);
			Initialize(title, 60, 40);
		}
		#endregion

		#region Background task
		protected override object GetBackgroundTaskResult()
		{
			// The vault is looked up again by URL through DatabaseCapacity, rather than being read
			// from m_DataVault directly.
			var vault = DatabaseCapacity.GetDataVault(m_DataVault.Url);
			var databaseSizeInfo = vault.GetDatabaseSizeInfo();
			return databaseSizeInfo;
		}

		protected override bool BackgroundTaskCompletedSuccessfully(object taskResult)
		{
			var databaseSizeInfo = (DatabaseSizeInfo)taskResult;

			// Editions without a size limit show a message instead, and returning false leaves the
			// chart unchanged.
			if (!databaseSizeInfo.IsSizeLimitedEdition)
			{
				ShowMessage(Resources.DatabaseSizeHasNoLimit);
				return false;
			}
				
			
			long maximalSize = databaseSizeInfo.EditionDatabaseSizeLimit;
			long usedSpaceInternal = databaseSizeInfo.UsedDatabaseSize;

			// Calculate/retrieve information
			var capacity = new DatabaseCapacity(m_DataVault, maximalSize);

			// Works out the MB and percent values for total, used and free space from the used
			// size and the edition limit.
			var info = capacity.GetCapacity(usedSpaceInternal);
		   
			ChartTotalAmountText = string.Format(CultureInfo.CurrentCulture, Resources.DatabaseChartTotalSpaceMB, info.TotalSpaceMB);
			
			// Update the graph
			Chart.Points.Clear();
			// Point 0 is free space and point 1 is used space; Styles[0] and Styles[1] below label
			// them in the same order.
			Chart.Points.Add(0, info.FreeSpacePercent);
			Chart.Points.Add(1, info.UsedSpacePercent);
			Chart.Styles[1].Text = string.Format(CultureInfo.CurrentCulture, 
				Resources.DatabaseChartUsedSpaceMB, info.UsedSpacePercent, info.UsedSpaceMB);
			Chart.Styles[0].Text = string.Format(CultureInfo.CurrentCulture,
				Resources.DatabaseChartFreeSpaceMB, info.FreeSpacePercent, info.FreeSpaceMB);

			return true;
		}
		#endregion

		#region Dispose and components designer
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Components are disposed only on an explicit Dispose, and only if the designer
			// created any.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVaultDatabaseStatistics));
            this.SuspendLayout();
            // 
            // DataVaultDatabaseStatistics
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DataVaultDatabaseStatistics";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
