namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands
{
    internal class InsertTableCommand : ReportViewCommand
    {
        protected override void DoExecute(ReportViewControl reportView)
        {
        }
    }
}
