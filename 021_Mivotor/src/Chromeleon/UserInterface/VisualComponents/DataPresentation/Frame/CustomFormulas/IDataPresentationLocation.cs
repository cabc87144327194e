namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas
{
    // used to determine in which presence custom formula object is active
    public interface IDataPresentationLocation
    {
        /// <summary>
        /// Type id of the presentation object in which the custom formula is active.
        /// </summary>
        string ObjectTypeId { get; }
    }
}
