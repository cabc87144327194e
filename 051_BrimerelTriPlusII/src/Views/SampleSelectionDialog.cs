namespace Brimerel.TriPlusII.Views
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Xml;
    using Ctc.Palplus.Integration.Driver.Controls;

    /// <summary>
    /// Lets the user pick sample vials from the instrument's tray layout (the tray configuration
    /// packet: tray name to vial count). A vial is named "tray:number"; its type is the index of
    /// its tray in the layout.
    /// </summary>
    public class SampleSelectionDialog : Form
    {
        private ListBox listBoxVials;
        private readonly List<int> m_vialTypes = new List<int>();

        public SampleSelectionDialog()
        {
            this.listBoxVials = new ListBox();
            this.listBoxVials.SelectionMode = SelectionMode.MultiExtended;
            this.listBoxVials.Dock = DockStyle.Fill;
            this.Controls.Add(this.listBoxVials);
            this.Controls.Add(DialogButtons.Create(this));
            this.Size = new System.Drawing.Size(320, 420);
        }

        /// <summary>The layout as the bytes of the tray configuration packet; null shows no vials.</summary>
        public void SetData(byte[] layout)
        {
            SetData(layout == null ? null : UserControlDataPacket.FromByteArray(layout));
        }

        /// <summary>The layout as the XML of the tray configuration packet; null shows no vials.</summary>
        public void SetData(XmlDocument layout)
        {
            SetData(layout == null ? null : UserControlDataPacket.FromXml(layout));
        }

        private void SetData(UserControlDataPacket layout)
        {
            this.listBoxVials.Items.Clear();
            this.m_vialTypes.Clear();
            if (layout == null)
            {
                return;
            }
            int trayIndex = 0;
            foreach (KeyValuePair<string, string> tray in layout.Entries)
            {
                int count;
                if (int.TryParse(tray.Value, out count))
                {
                    for (int vial = 1; vial <= count; vial++)
                    {
                        this.listBoxVials.Items.Add(tray.Key + ":" + vial);
                        this.m_vialTypes.Add(trayIndex);
                    }
                }
                trayIndex++;
            }
        }

        public void GetSelectedSamples(out string[] strVials, out int[] nVialTypes)
        {
            List<string> vials = new List<string>();
            List<int> types = new List<int>();
            foreach (int index in this.listBoxVials.SelectedIndices)
            {
                vials.Add((string)this.listBoxVials.Items[index]);
                types.Add(this.m_vialTypes[index]);
            }
            strVials = vials.ToArray();
            nVialTypes = types.ToArray();
        }
    }
}
