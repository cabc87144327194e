// Stand-in for Syncfusion.Windows.Forms.Tools.DateTimePickerAdv and MonthCalendarAdv (Syncfusion.Tools.Windows):
// the themed date/time picker and its drop-down calendar. Here the picker is the plain Windows Forms
// DateTimePicker, which drops down its own calendar; the settings of the themed calendar (Calendar) and the
// theme settings are kept but draw nothing of their own.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Syncfusion.Drawing;
using Syncfusion.Windows.Forms.Grid;

namespace Syncfusion.Windows.Forms.Tools
{
    public class MonthCalendarAdv : Control, ISupportInitialize
    {
        public bool AllowMultipleSelection { get; set; }

        public CultureInfo Culture { get; set; } = CultureInfo.CurrentCulture;

        public Font DaysFont { get; set; }

        public Font WeekFont { get; set; }

        public Font HeaderFont { get; set; }

        public GridBorderStyle GridLines { get; set; }

        public Color HeaderStartColor { get; set; }

        public Color HeaderEndColor { get; set; }

        public int HeaderHeight { get; set; }

        public Color HeadForeColor { get; set; }

        public bool HeadGradient { get; set; }

        public Office2007Theme Office2007Theme { get; set; }

        public Size ScrollButtonSize { get; set; }

        public DateTime[] SelectedDates { get; set; } = new DateTime[0];

        public bool SizeToFit { get; set; }

        public VisualStyle Style { get; set; }

        public bool ThemedEnabledScrollButtons { get; set; }

        public bool ThemedEnabledGrid { get; set; }

        public BrushInfo WeekInterior { get; set; }

        public ButtonAdv NoneButton { get; } = new ButtonAdv();

        public ButtonAdv TodayButton { get; } = new ButtonAdv();

        /// <summary>Raised when the calendar's None button is clicked.</summary>
        public event EventHandler NoneButtonClick
        {
            add { NoneButton.Click += value; }
            remove { NoneButton.Click -= value; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class DateTimePickerAdv : DateTimePicker, ISupportInitialize
    {
        public MonthCalendarAdv Calendar { get; } = new MonthCalendarAdv();

        public BrushInfo BackgroundColor { get; set; }

        public Border3DStyle Border3DStyle { get; set; }

        public Color BorderColor { get; set; }

        public BorderStyle BorderStyle { get; set; }

        public Size CalendarSize { get; set; }

        public Image DropDownImage { get; set; }

        public Color DropDownNormalColor { get; set; }

        /// <summary>The earliest value (kept as set; the base control keeps its own earliest date).</summary>
        public DateTime MinValue { get; set; }

        private DateTime? m_Value;

        /// <summary>The value, from MinValue on; the base control, whose dates begin in 1753, shows an earlier one as its earliest date with the value's time.</summary>
        public new DateTime Value
        {
            get { return m_Value ?? base.Value; }
            set
            {
                if (value < MinValue)
                    throw new ArgumentOutOfRangeException("value");
                base.Value = value < MinDate ? MinDate.Date + value.TimeOfDay : value;
                m_Value = value;
            }
        }

        public Office2007Theme Office2007Theme { get; set; }

        public bool ShowDropButton { get; set; } = true;

        public VisualStyle Style { get; set; }

        public bool UseCurrentCulture { get; set; }

        public bool ThemesEnabled { get; set; }

        public bool ThemedChildControls { get; set; }

        public bool FlatDropButton { get; set; }

        public bool NoneButtonVisible { get; set; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (EnableNullKeys && EnableNullDate && (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back))
            {
                IsNullDate = true;
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        /// <summary>Whether the picker may hold no date (IsNullDate), shown as NullString.</summary>
        public bool EnableNullDate { get; set; }

        /// <summary>Whether Delete or Backspace clears the date (when EnableNullDate allows no date).</summary>
        public bool EnableNullKeys { get; set; }

        public string NullString { get; set; } = string.Empty;

        private bool m_IsNullDate;

        /// <summary>True while the picker holds no date: it shows NullString (its check box unchecked).</summary>
        public bool IsNullDate
        {
            get { return m_IsNullDate; }
            set
            {
                m_IsNullDate = value;
                Format = value ? DateTimePickerFormat.Custom : DateTimePickerFormat.Long;
                CustomFormat = value ? "'" + NullString + "'" : null;
            }
        }

        protected override void OnValueChanged(EventArgs eventargs)
        {
            m_Value = null;
            if (m_IsNullDate && Focused)
            {
                IsNullDate = false;
            }
            base.OnValueChanged(eventargs);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
