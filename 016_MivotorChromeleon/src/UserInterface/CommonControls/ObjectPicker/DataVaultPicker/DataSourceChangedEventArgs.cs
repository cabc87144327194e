using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker.DataVaultPicker
{
    /// <summary>
    /// The data vault a data vault picker has newly selected.
    /// </summary>
    public class DataSourceChangedEventArgs : EventArgs
    {
        public DataSourceChangedEventArgs(IDataSource selectedDataSource)
        {
            SelectedDataSource = selectedDataSource;
        }

        public IDataSource SelectedDataSource { get; }
    }
}
