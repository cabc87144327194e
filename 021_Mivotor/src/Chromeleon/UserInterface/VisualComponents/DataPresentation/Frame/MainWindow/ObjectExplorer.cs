using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    /// <summary>
    /// The service mode's object explorer: the frame's objects by name on the left, the properties of the
    /// one selected on the right (nested objects open in the grid).
    /// </summary>
    internal class ObjectExplorer : Form
    {
        private readonly ListBox m_Objects;
        private readonly PropertyGrid m_Properties;

        /// <summary>An object shown in the explorer under a name.</summary>
        public class ExplorableObject
        {
            public ExplorableObject(string name, object value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; private set; }

            public object Value { get; private set; }

            public override string ToString()
            {
                return Name;
            }
        }

        public ObjectExplorer()
        {
            m_Properties = new PropertyGrid { Dock = DockStyle.Fill };
            m_Objects = new ListBox { Dock = DockStyle.Left, Width = 220, IntegralHeight = false };
            m_Objects.SelectedIndexChanged += (sender, e) =>
            {
                var selected = m_Objects.SelectedItem as ExplorableObject;
                m_Properties.SelectedObject = selected != null ? selected.Value : null;
            };
            Text = "Object Explorer";
            ClientSize = new Size(760, 520);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(m_Properties);
            Controls.Add(m_Objects);
        }

        /// <summary>The objects listed, in their order.</summary>
        public IEnumerable<ExplorableObject> RootObjects
        {
            set
            {
                m_Objects.Items.Clear();
                foreach (ExplorableObject item in value)
                    m_Objects.Items.Add(item);
                if (m_Objects.Items.Count > 0)
                    m_Objects.SelectedIndex = 0;
            }
        }
    }
}
