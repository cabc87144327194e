using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Ctc.Palplus.Integration.Driver.Controls;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.Managers
{
    /// <summary>
    /// Runs the instrument actions of the method view. It shares the editor and instrument
    /// managers of its MethodViewManager, which sets both before Intialize.
    /// </summary>
    public class MethodExecutionManager
    {
        public MethodEditorManager methodEditorManager;
        public VirtualInstrumentManager VirtualInstrumentManager;

        public void Intialize()
        {
            LogUtility.LogMessage("MethodExecutionManager:Intialize - InstID:" + (VirtualInstrumentManager == null ? "" : VirtualInstrumentManager.AppEnvironment.InstID.ToString()));
        }

        /// <summary>
        /// Lets the user edit the tray configuration (the XML of the tray configuration packet the
        /// instrument reports: the vial count of each tray). Returns false when the user cancels or
        /// the text is no tray configuration; otherwise trayTypeString holds the edited XML.
        /// </summary>
        public static bool PrepareShowTrayConfiguration2(ref string trayTypeString)
        {
            UserControlDataPacket packet;
            try
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(trayTypeString);
                packet = UserControlDataPacket.FromXml(xml);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                return false;
            }

            using (Form form = new Form())
            {
                DataGridView grid = new DataGridView();
                grid.Dock = DockStyle.Fill;
                grid.AllowUserToAddRows = false;
                grid.Columns.Add("Tray", "Tray");
                grid.Columns.Add("Count", "Count");
                grid.Columns[0].ReadOnly = true;
                foreach (KeyValuePair<string, string> tray in packet.Entries)
                {
                    grid.Rows.Add(tray.Key, tray.Value);
                }
                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.Dock = DockStyle.Bottom;
                form.Controls.Add(grid);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                form.Text = ResourceUtility.GetString("eMenuCommandID_ShowTrayConfiguration");
                form.StartPosition = FormStartPosition.CenterScreen;
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                foreach (DataGridViewRow row in grid.Rows)
                {
                    packet.Entries[(string)row.Cells[0].Value] = Convert.ToString(row.Cells[1].Value);
                }
            }
            trayTypeString = packet.ToXml().OuterXml;
            return true;
        }
    }
}
