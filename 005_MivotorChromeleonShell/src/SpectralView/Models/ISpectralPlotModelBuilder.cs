namespace Mivotor.Chromeleon.UserInterface.VisualComponents.SpectralView.Models
{
    /// <summary>
    /// The service that builds the plot models of the spectral views, registered by the program at
    /// start (005's InstanceController). Written from that one caller: no file calls a member of the
    /// service, so it declares none.
    /// </summary>
    public interface ISpectralPlotModelBuilder
    {
    }
}
