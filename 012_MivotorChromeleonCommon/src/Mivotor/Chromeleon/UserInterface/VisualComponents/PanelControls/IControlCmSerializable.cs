// Written from the callers in 038 and 040 (040's pending/PanelControls uses them from here).
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls
{
    public interface IControlCmSerializable : ICmSerializable, ICmExtensibleDataObject, Mivotor.Common.Forms.IHostableControl
    {
        string SerializationId { get; }
    }

    public class UnknownControl : Control
    {
    }

    public static class ControlSerializationHelper
    {
        /// <summary>
        /// Only direct children are checked, not nested controls. A new list is built on each call,
        /// in the order of the control collection.
        /// </summary>
        public static List<IControlCmSerializable> GetSerializableControls(Control control)
        {
            return control.Controls.OfType<IControlCmSerializable>().ToList();
        }

        public static void SetSerializableControls(Control control, List<IControlCmSerializable> controls, IDesignerHost host)
        {
            // Existing children are removed first, so a null list leaves the control empty.
            control.Controls.Clear();
            if (controls == null)
                return;
            // Items that are not controls are skipped.
            foreach (Control child in controls.OfType<Control>())
            {
                control.Controls.Add(child);
            }
        }

        public static void ReadStandardControlProperties(Control control, ICmSerializationSource source)
        {
            string name;
            // Name changes only when the source holds it; otherwise the current name stays.
            if (source.ReadString("Name", out name))
                control.Name = name;
        }

        public static void WriteStandardControlProperties(Control control, ICmSerializationTarget target)
        {
            // Only Name is written, matching what ReadStandardControlProperties reads.
            target.WriteString("Name", control.Name);
        }
    }
}
