// Written from the callers in 034, 038 and 039: the rack view with the injections of a sequence on their positions.
using System.Drawing;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.LogicUtil.TrayLayout;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.RackView
{
    /// <summary>Shows the sequence's injections on the tubes of their positions.</summary>
    public class InjectionRackViewControl : RackViewCustomControl
    {
        /// <summary>Marks the tube of each injection's position (an injection with no or an unknown position marks none).</summary>
        public void FormatTubes(ISequence sequence)
        {
            if (sequence == null)
                return;
            foreach (IInjection injection in sequence.Injections)
            {
                string position = injection.Position == null ? null : injection.Position.BindingValue;
                if (string.IsNullOrEmpty(position))
                    continue;
                string[] parts = position.SplitPosition();
                FormattedTube tube = FormatTube(parts[0], parts[1], injection.Id);
                if (tube != null)
                    tube.Style.BackgroundBrushColor = Color.LightSkyBlue;
            }
        }
    }
}
