namespace Mivotor.Chromeleon.UserInterface.VisualComponents.SpectralView.Models
{
    /// <summary>
    /// The plot model builder of mass spectra, registered as <see cref="ISpectralPlotModelBuilder"/>
    /// by 005's InstanceController. Written from that caller: no file asks the service for a plot
    /// model, so it holds no member.
    /// </summary>
    public class MassSpectralPlotModelBuilder : ISpectralPlotModelBuilder
    {
    }
}
