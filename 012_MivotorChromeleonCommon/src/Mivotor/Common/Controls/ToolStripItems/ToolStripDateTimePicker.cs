using System;
using System.Windows.Forms;

namespace Mivotor.Common.Controls.ToolStripItems
{
    /// <summary>A date and time picker on a tool strip.</summary>
    public class ToolStripDateTimePicker : ToolStripControlHost
    {
        public ToolStripDateTimePicker()
            : base(new DateTimePicker())
        {
        }

        /// <summary>
        /// Mono's host disposes its control from the finalizer as well, when the picker's font may be gone already
        /// (its layout then threw on the finalizer thread and ended the process): only a Dispose call disposes it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                base.Dispose(disposing);
        }

        public DateTimePicker DateTimePicker
        {
            get { return (DateTimePicker)Control; }
        }

        public DateTime Value
        {
            get { return DateTimePicker.Value; }
            set { DateTimePicker.Value = value; }
        }

        public DateTimePickerFormat Format
        {
            get { return DateTimePicker.Format; }
            set { DateTimePicker.Format = value; }
        }

        public string CustomFormat
        {
            get { return DateTimePicker.CustomFormat; }
            set { DateTimePicker.CustomFormat = value; }
        }

        public DateTime MinDate
        {
            get { return DateTimePicker.MinDate; }
            set { DateTimePicker.MinDate = value; }
        }

        public DateTime MaxDate
        {
            get { return DateTimePicker.MaxDate; }
            set { DateTimePicker.MaxDate = value; }
        }
    }
}
