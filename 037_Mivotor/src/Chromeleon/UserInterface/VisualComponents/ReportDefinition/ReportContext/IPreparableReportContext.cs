namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext
{
    /// <summary>A report context that can be set to a component and channel before formulas are evaluated in it.</summary>
    internal interface IPreparableReportContext
    {
        void PrepareEvaluationForComponentAndChannel(string componentName, string channelName);
    }
}
