/*
 * A fixed chromatogram link source with the id "integration", a name taken from resources, and the
 * Chromatogram link source type.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
  class ChromatogramDummyLinkSource : ILinkSource
  {
    #region ILinkSource Members

    public string Id
    {
      get { return "integration"; }
    }

    public string Name
    {
      get { return Properties.Resources.ChromatogramDummyLinkSourceName; }
    }

    public LinkSourceType LinkSourceType
    {
      get { return LinkSourceType.Chromatogram; }
    }

    #endregion
  }

}
