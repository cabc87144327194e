/*
 * Event data carrying the selected IDataItem, which is fixed at construction.
 */
using Mivotor.Chromeleon.Data;
using System;

namespace Mivotor.Chromeleon.CommonControls.TemplatePicker
{
    public class DataItemSelectedEventArgs : EventArgs
    {
        public IDataItem Item { get; private set; }

        public DataItemSelectedEventArgs(IDataItem item)
        {
            Item = item;
        }
    }
}
