using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker.DataVaultPicker
{
    /// <summary>
    /// A drop-down list of the data vaults the user may see (those of every known host that
    /// <see cref="DataVaultBindingList.CanShowDataVault"/> shows), less the kinds the Show...
    /// properties leave out, with an optional "favorites only" check box. The list is read when
    /// the control is first shown or asked about a vault.
    /// </summary>
    public class DataVaultPickerControl : UserControl
    {
        private readonly ComboBox m_ComboBox;
        private readonly CheckBox m_FavoritesOnly;
        private bool m_Loaded;
        private bool m_ShowCm6DataSources = true;
        private bool m_ShowControllerVaults = true;
        private bool m_ShowLockedDataSources = true;
        private IDataSource m_SelectedDataSource;

        public DataVaultPickerControl()
        {
            m_ComboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name" };
            m_FavoritesOnly = new CheckBox { Dock = DockStyle.Right, AutoSize = true, Text = "Favorites", Visible = false };
            m_ComboBox.SelectedIndexChanged += OnComboBoxSelectedIndexChanged;
            m_FavoritesOnly.CheckedChanged += (sender, e) => Reload();
            Controls.Add(m_ComboBox);
            Controls.Add(m_FavoritesOnly);
            Height = m_ComboBox.PreferredHeight;
        }

        /// <summary>Raised when another data vault is selected.</summary>
        public event EventHandler<DataSourceChangedEventArgs> SelectedDataSourceChanged;

        [DefaultValue(8)]
        public int MaximumDropDownItems
        {
            get { return m_ComboBox.MaxDropDownItems; }
            set { m_ComboBox.MaxDropDownItems = value; }
        }

        /// <summary>Whether data vaults of the version 6 data system are offered.</summary>
        [DefaultValue(true)]
        public bool ShowCm6DataSources
        {
            get { return m_ShowCm6DataSources; }
            set { m_ShowCm6DataSources = value; ReloadIfLoaded(); }
        }

        /// <summary>Whether the vaults of instrument controllers are offered.</summary>
        [DefaultValue(true)]
        public bool ShowControllerVaults
        {
            get { return m_ShowControllerVaults; }
            set { m_ShowControllerVaults = value; ReloadIfLoaded(); }
        }

        /// <summary>Whether locked data vaults are offered.</summary>
        [DefaultValue(true)]
        public bool ShowLockedDataSources
        {
            get { return m_ShowLockedDataSources; }
            set { m_ShowLockedDataSources = value; ReloadIfLoaded(); }
        }

        /// <summary>Whether the check box that limits the list to the favorite vaults is shown.</summary>
        [DefaultValue(false)]
        public bool ShowFavoriteFilter
        {
            get { return m_FavoritesOnly.Visible; }
            set { m_FavoritesOnly.Visible = value; ReloadIfLoaded(); }
        }

        /// <summary>The selected data vault; null when none is. Setting a vault the list lacks selects none.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDataSource SelectedDataSource
        {
            get { return m_SelectedDataSource; }
            set
            {
                EnsureLoaded();
                m_ComboBox.SelectedItem = value == null ? null : m_ComboBox.Items.Cast<IDataSource>().FirstOrDefault(item => item.Url == value.Url);
                if (m_ComboBox.SelectedItem == null)
                    SetSelected(null);
            }
        }

        /// <summary>Whether the list offers this data vault.</summary>
        public bool ContainsDataSource(IDataSource dataSource)
        {
            EnsureLoaded();
            return dataSource != null && m_ComboBox.Items.Cast<IDataSource>().Any(item => item.Url == dataSource.Url);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignMode)
                EnsureLoaded();
        }

        private void EnsureLoaded()
        {
            if (!m_Loaded)
                Reload();
        }

        private void ReloadIfLoaded()
        {
            if (m_Loaded)
                Reload();
        }

        private void Reload()
        {
            m_Loaded = true;
            IDataSource selected = m_SelectedDataSource;
            m_ComboBox.BeginUpdate();
            try
            {
                m_ComboBox.Items.Clear();
                foreach (IDataSource dataSource in new DataVaultBindingList())
                {
                    if (IsOffered(dataSource))
                        m_ComboBox.Items.Add(dataSource);
                }
            }
            finally
            {
                m_ComboBox.EndUpdate();
            }
            m_ComboBox.SelectedItem = selected == null ? null : m_ComboBox.Items.Cast<IDataSource>().FirstOrDefault(item => item.Url == selected.Url);
            if (m_ComboBox.SelectedItem == null)
                SetSelected(null);
        }

        private bool IsOffered(IDataSource dataSource)
        {
            try
            {
                return DataVaultBindingList.CanShowDataVault(dataSource) &&
                       (m_ShowCm6DataSources || dataSource.Type != DataSourceType.Chromeleon6Legacy) &&
                       (m_ShowControllerVaults || !dataSource.IsControllerVault) &&
                       (m_ShowLockedDataSources || !dataSource.Locked) &&
                       (!m_FavoritesOnly.Visible || !m_FavoritesOnly.Checked || dataSource.IsFavorite());
            }
            catch (Exception)
            {
                // A vault that cannot be asked is not offered.
                return false;
            }
        }

        private void OnComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            SetSelected(m_ComboBox.SelectedItem as IDataSource);
        }

        private void SetSelected(IDataSource dataSource)
        {
            if (ReferenceEquals(dataSource, m_SelectedDataSource))
                return;
            m_SelectedDataSource = dataSource;
            SelectedDataSourceChanged?.Invoke(this, new DataSourceChangedEventArgs(dataSource));
        }
    }
}
