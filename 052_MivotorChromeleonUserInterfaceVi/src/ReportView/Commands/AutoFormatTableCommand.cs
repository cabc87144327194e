namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands
{
    internal class AutoFormatTableCommand : ReportViewCommand
    {
        protected override void DoExecute(ReportViewControl reportView)
        {
        }
    }
}
