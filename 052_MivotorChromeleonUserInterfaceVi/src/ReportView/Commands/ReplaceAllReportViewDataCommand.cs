namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands
{
    internal class ReplaceAllReportViewDataCommand : ReportViewCommand
    {
        protected override void DoExecute(ReportViewControl reportView)
        {
        }
    }
}
