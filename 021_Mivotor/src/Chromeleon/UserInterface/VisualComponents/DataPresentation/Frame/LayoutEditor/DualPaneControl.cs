/*
 * Hosts two child panes in a split container and keeps their layout consistent with the layout
 * editor. Instances come either from a module id or recursively from a PaneLayoutItem tree. On
 * load, any empty panel gets a default single pane, and the splitter is placed from a stored
 * ratio. Keyboard commands can swap the panes, flip the orientation or nudge a splitter, and the
 * layout can be written back out as a PaneLayoutItem or as XML. Layout data always stores the
 * Orientation value opposite to the one the split container uses, so each read and write goes
 * through ConvertLayoutOrientation.
 */
using System;
using System.Text;
using System.Globalization;

using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools.XPMenus;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LayoutEditor
{
    public partial class DualPaneControl : BasePaneControl
    {
        /// <summary>
        /// Share of the total length given to the first pane when the control loads; with a
        /// vertical container 400 high, 0.5 puts the splitter at 200.
        /// </summary>
        double m_DefaultSplitRatio = 0.5;
        private double DefaultSplitRatio {
            get { return m_DefaultSplitRatio; }
            set { m_DefaultSplitRatio = value; }
        }

        private Orientation Orientation
        {
            get { return m_SplitContainer.Orientation; }
            set { m_SplitContainer.Orientation = value; }
        }

        public DualPaneControl()
        {
            InitializeComponent();
        }

        internal static DualPaneControl Create(string moduleId)
        {

            var control = new DualPaneControl
            {
                Module = ModuleInfo.GetKnownModule(moduleId),
                Dock = DockStyle.Fill
            };
            return control;
        }

        /// <summary>
        /// The sub items are turned into child controls here, so both panels are already filled and
        /// OnLoad will not add default panes.
        /// </summary>
        internal static DualPaneControl Create(PaneLayoutItem paneLayout)
        {

            var control = Create(string.Empty);
            control.m_SplitContainer.Orientation = ConvertLayoutOrientation(paneLayout.SplitterOrientation);
            control.DefaultSplitRatio = paneLayout.RelativeFirstSplitPaneSize;
            control.m_SplitContainer.Panel1.Controls.Add(ControlHelper.CreateFromPaneLayout(paneLayout.SubItem1));
            control.m_SplitContainer.Panel2.Controls.Add(ControlHelper.CreateFromPaneLayout(paneLayout.SubItem2));
            return control;
        }

        /// <summary>
        /// Requires both panels to hold at least one control, since Controls[0] is read. Returns
        /// the control in the other panel, or null when the argument is neither panel's first
        /// control.
        /// </summary>
        internal Control GetUnselectedPaneControl(Control selectedPaneControl)
        {
            if (ReferenceEquals(selectedPaneControl, m_SplitContainer.Panel1.Controls[0]))
                return m_SplitContainer.Panel2.Controls[0];
            if (ReferenceEquals(selectedPaneControl, m_SplitContainer.Panel2.Controls[0]))
                return m_SplitContainer.Panel1.Controls[0];
            return null;
        }

        /// <summary>
        /// Both references are taken before clearing, because Clear empties the panel and the moved
        /// controls must be re-added to the opposite one.
        /// </summary>
        internal void SwitchPanes()
        {
            var control1 = m_SplitContainer.Panel1.Controls[0];
            var control2 = m_SplitContainer.Panel2.Controls[0];
            m_SplitContainer.Panel1.Controls.Clear();
            m_SplitContainer.Panel1.Controls.Add(control2);
            m_SplitContainer.Panel2.Controls.Clear();
            m_SplitContainer.Panel2.Controls.Add(control1);
        }

        internal void SwitchOrientation()
        {

            if (Orientation == Orientation.Vertical)
                Orientation = Orientation.Horizontal;
            else Orientation = Orientation.Vertical;
        }

        internal bool ResizeSplit(IPane selectedPane, Keys resizeKey)
        {
            var splitContainerAdv = m_SplitContainer;
            // Up and Down move a splitter of a Vertical container; Left and Right move a
            // Horizontal one.
            var resizeOrientation = (resizeKey == Keys.Up || resizeKey == Keys.Down) ? Orientation.Vertical : Orientation.Horizontal;
            // Walks outward through enclosing dual pane controls until one has the wanted
            // orientation. If there is no such ancestor, the loop stops on a mismatch, nothing
            // moves and the method returns false.
            while (resizeOrientation != splitContainerAdv.Orientation)
            {
                if (splitContainerAdv.Parent == null || splitContainerAdv.Parent.Parent == null)
                    break;
                var dualControl = ControlHelper.FindParent<DualPaneControl>(splitContainerAdv.Parent.Parent);
                if (dualControl == null)
                    break;
                splitContainerAdv = dualControl.m_SplitContainer;
            }

            var originalDistance = splitContainerAdv.SplitterDistance;
            if (resizeOrientation == splitContainerAdv.Orientation)
            {
                var sign = 0;
                // Both branches give +1 for Right or Down and -1 for Left or Up. A pane that is
                // neither of this control's panes gives 0 and leaves the splitter unchanged.
                if (ReferenceEquals(selectedPane, Pane1))
                    sign = resizeKey == Keys.Right || resizeKey == Keys.Down ? 1 : -1;
                else if (ReferenceEquals(selectedPane, Pane2))
                    sign = resizeKey == Keys.Left || resizeKey == Keys.Up ? -1 : 1;

                splitContainerAdv.SplitterDistance += splitContainerAdv.SplitterIncrement * sign;
            }

            // False when the distance did not change, such as when the container keeps the
            // splitter at its limit.
            return originalDistance != splitContainerAdv.SplitterDistance;
        }

        /// <summary>
        /// Default panes are added only outside the designer. Only Panel1's default pane receives
        /// the module id and true.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (!DesignMode)
            {
                if (m_SplitContainer.Panel1.Controls.Count == 0)
                {
                    var pane = SinglePaneControl.Create(Module != null ? Module.Id : string.Empty, true);
                    m_SplitContainer.Panel1.Controls.Add(pane);
                }
                if (m_SplitContainer.Panel2.Controls.Count == 0)
                    m_SplitContainer.Panel2.Controls.Add(SinglePaneControl.Create(string.Empty, false));
                // For example, a Horizontal container 600 wide with ratio 0.5 gets distance 300.
                m_SplitContainer.SplitterDistance = (int) (TotalSplitterDistance() * DefaultSplitRatio);
            }
            base.OnLoad(e);
        }

        public override PaneLayoutItem ToPaneLayout()
        {
            // Inverse of the placement in OnLoad. Pane1 and Pane2 throw unless each panel holds
            // exactly one IPane.
            var ratio = (double)m_SplitContainer.SplitterDistance / TotalSplitterDistance();
            return PaneLayoutItem.CreateSplitPane(
                ConvertLayoutOrientation(Orientation),
                ratio,
                Pane1.ToPaneLayout(),
                Pane2.ToPaneLayout(),
                null);
        }

        public override string ToLayoutXml()
        {
            var builder = new StringBuilder();
            // Unlike TotalSplitterDistance, this subtracts the splitter width and pairs Horizontal
            // with Width. Distance 300 of width 600 minus 4 gives 0.503, written as "0.5".
            var totalLength = Orientation == Orientation.Horizontal
                                  ? m_SplitContainer.Width - m_SplitContainer.SplitterWidth
                                  : m_SplitContainer.Height - m_SplitContainer.SplitterWidth;
            var ratio = (double)m_SplitContainer.SplitterDistance / totalLength;
            builder.AppendFormat(CultureInfo.InvariantCulture, "<{0} {1}=\"{2}\" {3}=\"{4:f1}\">{5}", "Splitter",
                                 "orientation", ConvertLayoutOrientation(Orientation).ToString().ToLower(), "pane1size",
                                 ratio, System.Environment.NewLine);
            builder.AppendLine(Tabify(Pane1.ToLayoutXml()));
            builder.AppendLine(Tabify(Pane2.ToLayoutXml()));
            builder.AppendFormat(CultureInfo.InvariantCulture, "</{0}>", "Splitter");
            return builder.ToString();
        }
        #region Event Handlers
        void OnSplitterMoved(object sender, Syncfusion.Windows.Forms.Tools.Events.SplitterMoveEventArgs e)
        {
            UpdateStatus();
        }

        void OnOrientationChanged(object sender, EventArgs e)
        {
            UpdateStatus();
        }
        #endregion

        /// <summary>
        /// Does nothing when no layout editor is found for this control.
        /// </summary>
        private void UpdateStatus()
        {
            var editor = ControlHelper.GetLayoutEditor(this);
            if (editor != null)
                editor.UpdateStatus();
        }

        static Orientation ConvertLayoutOrientation(Orientation orientation)
        {
            return orientation == Orientation.Vertical ? Orientation.Horizontal : Orientation.Vertical;
        }

        /// <summary>
        /// Splits on CR and LF separately and drops empty entries, so blank lines vanish.
        /// "&lt;a&gt;\r\n&lt;b/&gt;" becomes "\t&lt;a&gt;\r\n\t&lt;b/&gt;" with no trailing
        /// newline.
        /// </summary>
        static string Tabify(string text)
        {
            var newText = new StringBuilder();
            foreach (var line in text.Split(System.Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                newText.AppendFormat(CultureInfo.InvariantCulture, "\t{0}{1}", line, System.Environment.NewLine);
            return newText.ToString().TrimEnd(System.Environment.NewLine.ToCharArray());
        }

        private int TotalSplitterDistance()
        {
            return Orientation == Orientation.Vertical ? m_SplitContainer.Height : m_SplitContainer.Width;
        }
    }
}
