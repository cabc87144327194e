using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.CommonControls.ObjectProperties
{
    /// <summary>
    /// The general part of an item's properties: its name with the icon of its type, the type, where
    /// it is stored, and who created and last changed it when.
    /// </summary>
    public partial class GeneralProperties : UserControl
    {
        private IDataItem m_DataItem;

        public GeneralProperties()
        {
            InitializeComponent();
        }

        /// <summary>The item shown; setting it fills the fields.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDataItem DataItem
        {
            get { return m_DataItem; }
            set
            {
                m_DataItem = value;
                ShowItem();
            }
        }

        private void ShowItem()
        {
            if (m_DataItem == null)
            {
                m_PictureBoxIcon.Image = null;
                m_LabelNameValue.Text = m_LabelTypeValue.Text = m_LabelLocationValue.Text = string.Empty;
                m_LabelCreatedValue.Text = m_LabelModifiedValue.Text = string.Empty;
                return;
            }

            int imageIndex = ContainedObjectType.GetNormalImageIndex(m_DataItem);
            m_PictureBoxIcon.Image = imageIndex >= 0 ? ContainedObjectType.ImageList.Images[imageIndex] : null;
            m_LabelNameValue.Text = m_DataItem.Name;
            m_LabelTypeValue.Text = ItemTypeCollection.KnownTypes[m_DataItem.GetType()].Name;
            // A data vault is shown by its own address; any other item by its parent's.
            Uri location = m_DataItem is IDataSource || m_DataItem.Parent == null ? m_DataItem.Url : m_DataItem.Parent.Url;
            m_LabelLocationValue.Text = location != null ? Uri.UnescapeDataString(location.AbsoluteUri) : string.Empty;
            m_LabelCreatedValue.Text = Describe(m_DataItem.CreationLogEntry);
            m_LabelModifiedValue.Text = Describe(m_DataItem.LastUpdateLogEntry);
        }

        /// <summary>"time by user" of a transaction log entry, empty when there is none.</summary>
        private static string Describe(ITransactionLogEntry entry)
        {
            if (entry == null)
                return string.Empty;
            string user = entry.User != null ? entry.User.Name : string.Empty;
            string time = entry.StartTime.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
            return string.IsNullOrEmpty(user) ? time : string.Format(CultureInfo.CurrentCulture, "{0} ({1})", time, user);
        }
    }
}
