// Written from the callers in 038: the rack view of the sequence editor's console pane.
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.SequenceEditorControl;
using Mivotor.Chromeleon.SequenceEditorControl.RackView;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.RackView
{
    /// <summary>
    /// Shows the sample racks of the instrument with the injections of the sequence on their positions, beside
    /// the injection table (the right panel of the editor's split container); the tool strip's button collapses
    /// the panel to the tool strip and expands it again. The tray description is looked up in the background
    /// (<see cref="RackViewDisplayAdapter"/>). The settings are kept for the user.
    /// </summary>
    public class InjectionRackViewConsoleIntegration : UserControl
    {
        private readonly InjectionRackViewControl m_RackView = new InjectionRackViewControl { Dock = DockStyle.Fill };
        private SequenceEditorViewControl m_Owner;
        private ExpandCollapseInteractions m_Interactions;
        private RackViewDisplayAdapter m_DisplayAdapter;
        private ISequence m_RequestedSequence;
        private bool m_Collapsed;

        public InjectionRackViewConsoleIntegration()
        {
            Controls.Add(m_RackView);
            m_RackView.DoubleClick += (sender, e) =>
            {
                using (var form = new RackViewPropertiesForm(this))
                    form.ShowDialog(this);
            };
            PreviousSplitterDistance = 50;
        }

        public bool ShowOverview { get { return m_RackView.ShowOverview; } set { m_RackView.ShowOverview = value; } }
        public bool ShowLogicalNames { get { return m_RackView.ShowLogicalNames; } set { m_RackView.ShowLogicalNames = value; } }
        public bool ShowPhysicalNames { get { return m_RackView.ShowPhysicalNames; } set { m_RackView.ShowPhysicalNames = value; } }
        public bool ShowTrayNames { get { return m_RackView.ShowTrayNames; } set { m_RackView.ShowTrayNames = value; } }
        public bool Light { get { return m_RackView.Light; } set { m_RackView.Light = value; } }
        public bool PlotAllTrays { get { return m_RackView.PlotAllTrays; } set { m_RackView.PlotAllTrays = value; } }
        public bool EnableScaling { get { return m_RackView.EnableScaling; } set { m_RackView.EnableScaling = value; } }
        public bool EnableRotation { get { return m_RackView.EnableRotation; } set { m_RackView.EnableRotation = value; } }
        public bool ShowToolTip { get { return m_RackView.ShowToolTip; } set { m_RackView.ShowToolTip = value; } }

        /// <summary>The width of the rack panel while it was last expanded.</summary>
        public double PreviousSplitterDistance { get; set; }

        /// <summary>Set when the user changed a setting: the settings are saved when the view closes.</summary>
        public bool SettingsModified { get; set; }

        /// <summary>Whether the rack panel is collapsed to its tool strip.</summary>
        public bool Collapsed
        {
            get { return m_Collapsed; }
            set
            {
                m_Collapsed = value;
                ApplyCollapsed();
            }
        }

        internal void Initialize(SequenceEditorViewControl owner, ExpandCollapseInteractions interactions)
        {
            m_Owner = owner;
            m_Interactions = interactions;
            m_DisplayAdapter = new RackViewDisplayAdapter(this);
            m_DisplayAdapter.RackDescriptionUpdated += (sender, e) => RefreshRackView();
            m_Interactions.ExpandCollapseButton.Click += (sender, e) =>
            {
                Collapsed = !Collapsed;
                SettingsModified = true;
            };
            RackViewUserSettingsSerializer.Load(this);
            ApplyCollapsed();
        }

        /// <summary>Shows the rack of the owner's sequence with its injections.</summary>
        public void RefreshRackView()
        {
            ISequence sequence = m_Owner == null ? null : m_Owner.Sequence;
            string trayDescription = null;
            if (sequence != null && m_DisplayAdapter != null)
            {
                foreach (IInjection injection in sequence.Injections)
                {
                    string description;
                    if (m_DisplayAdapter.TryGetCachedTrayDescription(injection, out description) && !string.IsNullOrEmpty(description))
                    {
                        trayDescription = description;
                        break;
                    }
                }
                // The descriptions of a sequence are asked for once; RackDescriptionUpdated refreshes the view.
                if (trayDescription == null && !ReferenceEquals(m_RequestedSequence, sequence) && sequence.Injections.Count > 0)
                {
                    m_RequestedSequence = sequence;
                    m_DisplayAdapter.AddOfflineTrayInfoRetrievalTasks(sequence);
                }
            }

            if (trayDescription != m_RackView.RackDescriptionText)
                m_RackView.SetRackDescription(trayDescription, true);
            m_RackView.ResetAllTubesFormatting();
            m_RackView.FormatTubes(sequence);
            Plot();
        }

        public void Plot()
        {
            m_RackView.Plot();
        }

        private void ApplyCollapsed()
        {
            SplitContainer container = m_Interactions == null ? null : m_Interactions.SplitContainer;
            if (container == null || container.Width <= 0)
                return;
            int collapsedWidth = m_Interactions.RackViewToolStrip.Width;
            if (m_Collapsed)
            {
                int width = container.Width - container.SplitterDistance - container.SplitterWidth;
                if (width > collapsedWidth)
                    PreviousSplitterDistance = width;
                container.SplitterDistance = Math.Max(container.Panel1MinSize, container.Width - collapsedWidth - container.SplitterWidth);
            }
            else
            {
                container.SplitterDistance = Math.Max(container.Panel1MinSize, container.Width - (int)PreviousSplitterDistance - container.SplitterWidth);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && SettingsModified)
                RackViewUserSettingsSerializer.Save(this);
            base.Dispose(disposing);
        }
    }
}
