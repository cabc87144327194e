/*
 * Asks whether an existing item should be overwritten, skipped, or the whole run cancelled. The
 * caller sets ItemName and ItemLocation before showing the form. On load, the item type is read
 * from the location URI, texts come from resources, and the title is picked by type name. Each
 * button sets DialogResult to Yes, No or Cancel and closes the form, and ApplyForAll reports the
 * checkbox.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using BRUI = Mivotor.BackupRestore.UI.Properties;

namespace Mivotor.BackupRestore.UI
{
	internal partial class OverwriteMessageForm : Form
	{
		public OverwriteMessageForm()
		{
			InitializeComponent();
		}
		public string ItemName
		{
			get;
			set;
		}
		public string ItemLocation
		{
			get;
			set;
		}
		public bool ApplyForAll
		{
			get
			{
				return chkBoxApplyToAll.Checked;
			}
		}
		private void OnOverwriteMessageFormLoad(object sender, EventArgs e)
		{
			ResourceManager resourceMgr = new ResourceManager(typeof(OverwriteMessageForm));
			// ItemLocation must hold an absolute URI here, since the Uri constructor throws on
			// null or relative text.
			ItemType type = ItemCache.GetItemTypeFromUri(new Uri(ItemLocation));
			string name = type.Name;
			labelOverwriteItem.Text = string.Format(resourceMgr.GetString("labelOverwriteItem.Text"), name, ItemName);
			labelOverwriteQuestion.Text = resourceMgr.GetString("labelOverwriteQuestion.Text");
			chkBoxApplyToAll.Text = resourceMgr.GetString("chkBoxApplyToAll.Text");
			btnOverwrite.Text = resourceMgr.GetString("btnOverwrite.Text");
			btnSkip.Text = resourceMgr.GetString("btnSkip.Text");
			btnCancel.Text = resourceMgr.GetString("btnCancel.Text");
            labelItemLocation.Text = GetParent(new Uri(ItemLocation));
            txtLocation.Text = GetParent(new Uri(ItemLocation));

			// Any type name outside these five gets the generic title from the form's resources.
			switch (name)
            {
				case "Sequence":
					this.Text = string.Format(BRUI.Resources.OverwriteSequence, ItemName);
					break;
				case "eWorkflow":
					this.Text = string.Format(BRUI.Resources.OverwriteWorkflow, ItemName);
					break;
				case "Instrument Method":
					this.Text = string.Format(BRUI.Resources.OverwriteInstrumentMethod, ItemName);
					break;
				case "Folder":
					this.Text = string.Format(BRUI.Resources.OverwriteFolder, ItemName);
					break;
				case "Processing Method":
					this.Text = string.Format(BRUI.Resources.OverwriteProcessingMethod, ItemName);
					break;
				default:
					this.Text = resourceMgr.GetString("$this.Text");
					break;

            }
		}

        /// <summary>
        /// Method to return the parent name of the current item
        /// </summary>
        private string GetParent(Uri url)
        {
            string[] urlSegment = url.Segments;
            string parentFolderPath = " "+url.Scheme + "://";
            parentFolderPath += url.Host;
            for (int i = 0; i < urlSegment.Length - 1; i++)
            {
                parentFolderPath += Uri.UnescapeDataString(urlSegment[i]);
            }
            if(parentFolderPath.EndsWith("/"))
            {
                parentFolderPath = parentFolderPath.Substring(0, parentFolderPath.Length - 1);
            }
            return parentFolderPath;
        }
        /// <summary>
        /// The Overwrite button maps to Yes and the Skip button to No.
        /// </summary>
        private void OnBtnYesClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Yes;
			this.Close();

		}

		private void OnBtnNoClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.No;
			this.Close();

		}

		private void OnBtnCancelClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();

		}

	}
}
