/*
 * Carries a frame count, an unfiltered frame count and a query text as one value; the properties
 * are set only in the constructor, so an instance does not change after creation.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
  public class FramesCountUpdatedData
  {
    public int FramesCount { get; private set; }

    public int UnfilteredFramesCount { get; private set; }

    public string QueryText { get; private set; }

    public FramesCountUpdatedData(int framesCount, int unfilteredFramesCount, string queryText)
    {
      FramesCount = framesCount;
      UnfilteredFramesCount = unfilteredFramesCount;
      QueryText = queryText;
    }
  }
}
