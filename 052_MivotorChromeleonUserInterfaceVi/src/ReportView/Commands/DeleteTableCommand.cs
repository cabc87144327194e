namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands
{
    internal class DeleteTableCommand : ReportViewCommand
    {
        protected override void DoExecute(ReportViewControl reportView)
        {
        }
    }
}
