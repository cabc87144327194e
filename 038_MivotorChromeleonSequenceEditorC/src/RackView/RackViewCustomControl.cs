// Written from the callers in 034, 038 and 039. Plain stand-in for the rack renderer: it reads the tray
// description with 012's RackDescription and draws each tray as a row of numbered tubes (no shapes, places,
// rotation or overview picture); a click on a tube raises ClickedOnTube.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.LogicUtil.TrayLayout;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.RackView
{
    /// <summary>How a part of the rack view is drawn.</summary>
    public class DrawStyle
    {
        /// <summary>
        /// Defaults to true, so the plot area gets a border unless a style turns it off.
        /// </summary>
        public bool DrawBorder { get; set; } = true;

        /// <summary>
        /// Color.Empty means "no own fill": OnPaint then skips the background fill, or gives a tube
        /// the default fill.
        /// </summary>
        public Color BackgroundBrushColor { get; set; } = Color.Empty;
    }

    /// <summary>The style of the plot area (the whole rack).</summary>
    public class PlotAreaStyle : DrawStyle
    {
    }

    /// <summary>The tube a user clicked: the position prefix of its tray and its physical name.</summary>
    public class ClickedOnTubeEventArgs : EventArgs
    {
        public ClickedOnTubeEventArgs(string positionPrefix, string physicalName)
        {
            PositionPrefix = positionPrefix;
            PhysicalName = physicalName;
        }

        public string PositionPrefix { get; private set; }

        public string PhysicalName { get; private set; }
    }

    /// <summary>A tube drawn in its own style, for the item (injection) it stands for.</summary>
    public class FormattedTube
    {
        /// <summary>
        /// Each formatted tube gets its own DrawStyle, so recolouring one tube leaves the others
        /// unchanged.
        /// </summary>
        public FormattedTube(TubeDescription tube, Guid itemId)
        {
            Tube = tube;
            ItemId = itemId;
            Style = new DrawStyle();
        }

        public TubeDescription Tube { get; private set; }

        public Guid ItemId { get; private set; }

        public DrawStyle Style { get; private set; }
    }

    /// <summary>Draws the trays and tubes of a tray description.</summary>
    public class RackViewCustomControl : UserControl
    {
        /// <summary>
        /// The tube diameter in pixels at 100 percent zoom; TubeBounds scales it by m_ZoomPercent.
        /// </summary>
        private const int TubeSize = 24;
        /// <summary>
        /// This is the default tooltip template and also the placeholder that OnMouseMove replaces
        /// with the tube's position.
        /// </summary>
        private const string DefaultToolTipTemplate = "%Position%";

        private RackDescription m_Rack = new RackDescription(string.Empty);
        private string m_RackDescriptionText = string.Empty;
        /// <summary>
        /// The list can hold several entries for the same tube; OnPaint uses the last one.
        /// </summary>
        private readonly List<FormattedTube> m_FormattedTubes = new List<FormattedTube>();
        private readonly ToolTip m_ToolTip = new ToolTip();
        private DrawStyle m_RackStyle = new PlotAreaStyle();
        private int m_ZoomPercent = 100;

        public RackViewCustomControl()
        {
            // Double buffering keeps the full repaint that every Invalidate triggers from
            // flickering.
            DoubleBuffered = true;
            BackColor = SystemColors.Window;
        }

        public event EventHandler<ClickedOnTubeEventArgs> ClickedOnTube;

        public bool ShowRackCaption { get; set; }
        public bool ShowLogicalNames { get; set; }
        public bool ShowPhysicalNames { get; set; }
        public bool ShowTrayNames { get; set; }
        public bool ShowOverview { get; set; }
        public bool Light { get; set; }
        public bool PlotAllTrays { get; set; }
        public bool HideUnusedTrays { get; set; }
        public bool PlotGrid { get; set; }
        public bool EnableScaling { get; set; }
        public bool EnableRotation { get; set; }
        public bool ShowToolTip { get; set; }
        public bool DebugMode { get; set; }

        /// <summary>The text shown over a tube; %Position% stands for its position.</summary>
        public string ToolTipInformation { get; set; }

        /// <summary>The position prefixes of the trays in use; null: all trays.</summary>
        public IList<string> ActiveTrays { get; set; }

        public object DataEnvironment { get; set; }

        public static string GetDefaultToolTipTemplate()
        {
            return DefaultToolTipTemplate;
        }

        public static string ConcatPosition(string positionPrefix, string physicalName)
        {
            return new RackPosition(positionPrefix, physicalName).ToString();
        }

        public static string[] SplitPosition(string position)
        {
            return position.SplitPosition();
        }

        /// <summary>The tray description the injection's device published at its run, from its audit trail; empty when none did.</summary>
        public static string CheckAuditTrailForDescription(IEnumerable<AuditTrailMessage> messages)
        {
            if (messages == null)
                return string.Empty;
            // Returns the first non-empty tray description in message order, or an empty string
            // when the messages are null or none carries one.
            return messages.Select(message => message.InjectionTrayDescription).FirstOrDefault(text => !string.IsNullOrEmpty(text)) ?? string.Empty;
        }

        /// <summary>The tray description of the inject devices of the instrument the injection's sequence runs on; empty when it is not reached.</summary>
        public static string GetDescriptionFromDevice(IInjection injection)
        {
            ISequence sequence = injection == null ? null : injection.Sequence;
            IInstrument instrument;
            // Returns empty when there is no sequence, the sequence has no instrument URI, the
            // instrument cannot be found, or it has no symbol table.
            if (sequence == null || sequence.InstrumentUri == null || !new InstrumentAccess().TryFindInstrument(sequence.InstrumentUri, out instrument)
                || instrument.SymbolTable == null)
                return string.Empty;

            // The first inject device whose tray definition can be read wins.
            foreach (IDevice device in instrument.SymbolTable.GetInjectDevices())
            {
                string trayDefinition;
                if (DeviceHelper.TryGetTrayDefinition(device, out trayDefinition))
                    return trayDefinition;
            }
            return string.Empty;
        }

        public void SetRackDescription(string rackDescription, bool resetFormatting)
        {
            // Null becomes empty, so RackDescriptionText never returns null, and the text is
            // parsed again into m_Rack.
            m_RackDescriptionText = rackDescription ?? string.Empty;
            m_Rack = new RackDescription(m_RackDescriptionText);
            // With false, tube formatting made earlier is kept alongside the newly parsed
            // description.
            if (resetFormatting)
                m_FormattedTubes.Clear();
            Invalidate();
        }

        public string RackDescriptionText
        {
            get { return m_RackDescriptionText; }
        }

        public bool HasValidRackDescription()
        {
            // The description counts as valid as soon as it yields at least one tube.
            return m_Rack.Tubes.Count > 0;
        }

        public void SetRackViewStyle(DrawStyle style)
        {
            // Null restores the default plot area style.
            m_RackStyle = style ?? new PlotAreaStyle();
            Invalidate();
        }

        public void ResetAllTubesFormatting()
        {
            // Nothing is repainted here; the cleared formatting shows only after Plot or another
            // call that invalidates.
            m_FormattedTubes.Clear();
        }

        /// <summary>Gives the tube at the position its own style for the item; null when the rack has no such tube.</summary>
        public FormattedTube FormatTube(string positionPrefix, string physicalName, Guid itemId)
        {
            TubeDescription tube = m_Rack.FindTube(positionPrefix, physicalName, false);
            if (tube == null)
                return null;
            var formatted = new FormattedTube(tube, itemId);
            // Every call appends a new entry, even for a tube that is already formatted; the
            // newest entry decides how the tube is painted.
            m_FormattedTubes.Add(formatted);
            return formatted;
        }

        /// <summary>The formatted tube of the item at the position; null when there is none.</summary>
        public FormattedTube FindFormattedTube(string positionPrefix, string physicalName, Guid itemId)
        {
            TubeDescription tube = m_Rack.FindTube(positionPrefix, physicalName, false);
            // When the rack has no such tube, the lookup yields null, and FormatTube never stores
            // an entry without a tube, so the result is null.
            return m_FormattedTubes.FirstOrDefault(formatted => formatted.Tube == tube && formatted.ItemId == itemId);
        }

        public void Plot()
        {
            // Only schedules a repaint; the drawing itself happens in OnPaint.
            Invalidate();
        }

        public void EnlargePlot(int percent)
        {
            m_ZoomPercent += percent;
            Invalidate();
        }

        public void ShrinkPlot(int percent)
        {
            // The zoom never drops below 10 percent.
            m_ZoomPercent = Math.Max(10, m_ZoomPercent - percent);
            Invalidate();
        }

        public void ScaleToFullSize()
        {
            m_ZoomPercent = 100;
            Invalidate();
        }

        private IEnumerable<IGrouping<string, TubeDescription>> ShownTrays()
        {
            // GroupBy keeps the order in which the prefixes first appear; a tray is shown when
            // PlotAllTrays is set, when ActiveTrays is null, or when ActiveTrays lists its prefix.
            return m_Rack.Tubes.GroupBy(tube => tube.PositionPrefix)
                         .Where(tray => PlotAllTrays || ActiveTrays == null || ActiveTrays.Contains(tray.Key));
        }

        /// <summary>The places of the tubes: a line of trays, each tray as rows of tubes.</summary>
        private IEnumerable<KeyValuePair<TubeDescription, Rectangle>> TubeBounds()
        {
            // At 150 percent zoom: 24 * 150 / 100 = 36 pixels. At 10 percent the integer result is
            // 2, which the floor raises to 4.
            int size = Math.Max(4, TubeSize * m_ZoomPercent / 100);
            // With tray names on, one line of text height is left free above the first tray.
            int top = ShowTrayNames ? Font.Height + 4 : 4;
            foreach (var tray in ShownTrays())
            {
                var tubes = tray.ToList();
                // A roughly square grid: 10 tubes give ceil(sqrt(10)) = 4 columns.
                int columns = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(tubes.Count)));
                for (int index = 0; index < tubes.Count; index++)
                {
                    // Tubes fill the grid row by row with a 2-pixel gap; with 4 columns, index 5
                    // lands in column 1 of row 1.
                    yield return new KeyValuePair<TubeDescription, Rectangle>(tubes[index],
                        new Rectangle(4 + index % columns * (size + 2), top + index / columns * (size + 2), size, size));
                }
                // The rounded-up division counts rows, so 10 tubes in 4 columns take 3 rows; the
                // next tray starts below them plus a gap, which is larger when names are shown.
                top += ((tubes.Count + columns - 1) / columns) * (size + 2) + (ShowTrayNames ? Font.Height + 8 : 8);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The plot area is filled only when its style sets a colour.
            if (m_RackStyle.BackgroundBrushColor != Color.Empty)
            {
                using (var brush = new SolidBrush(m_RackStyle.BackgroundBrushColor))
                    e.Graphics.FillRectangle(brush, ClientRectangle);
            }
            if (m_RackStyle.DrawBorder)
                ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);

            foreach (var place in TubeBounds())
            {
                // The most recent formatting of a tube wins.
                FormattedTube formatted = m_FormattedTubes.LastOrDefault(item => item.Tube == place.Key);
                // Without its own colour a tube gets the window colour in Light mode and the
                // control colour otherwise.
                Color fill = formatted != null && formatted.Style.BackgroundBrushColor != Color.Empty
                    ? formatted.Style.BackgroundBrushColor
                    : (Light ? SystemColors.Window : SystemColors.Control);
                using (var brush = new SolidBrush(fill))
                    e.Graphics.FillEllipse(brush, place.Value);
                e.Graphics.DrawEllipse(SystemPens.ControlDarkDark, place.Value);
                // Physical names take precedence over logical names when both flags are set.
                string name = ShowPhysicalNames ? place.Key.PhysicalName : ShowLogicalNames ? place.Key.Name : null;
                if (name != null)
                    TextRenderer.DrawText(e.Graphics, name, Font, place.Value, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        private TubeDescription TubeAt(Point point)
        {
            // Uses the same layout as OnPaint, so a hit test matches the drawn places; the first
            // tube containing the point is returned.
            return TubeBounds().Where(place => place.Value.Contains(point)).Select(place => place.Key).FirstOrDefault();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            TubeDescription tube = TubeAt(e.Location);
            // The event is raised only for a click on a tube that has a handler attached.
            if (tube != null && ClickedOnTube != null)
                ClickedOnTube(this, new ClickedOnTubeEventArgs(tube.PositionPrefix, tube.PhysicalName));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // With tooltips off, the text becomes null, which clears any tooltip shown.
            TubeDescription tube = ShowToolTip ? TubeAt(e.Location) : null;
            // A custom ToolTipInformation without %Position% is shown unchanged; with it, the
            // placeholder becomes the tube's combined position.
            string text = tube == null ? null
                : (ToolTipInformation ?? DefaultToolTipTemplate).Replace(DefaultToolTipTemplate, ConcatPosition(tube.PositionPrefix, tube.PhysicalName));
            // The tooltip is set only when its text changes, so moving over the same tube does not
            // reset it on every mouse event.
            if (m_ToolTip.GetToolTip(this) != (text ?? string.Empty))
                m_ToolTip.SetToolTip(this, text);
        }

        protected override void Dispose(bool disposing)
        {
            // The ToolTip belongs to this control and is disposed along with it.
            if (disposing)
                m_ToolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
