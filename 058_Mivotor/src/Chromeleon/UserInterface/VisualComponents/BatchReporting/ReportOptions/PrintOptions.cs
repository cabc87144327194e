namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportOptions
{
    /// <summary>
    /// Contains print options like output type etc.
    /// </summary>
    internal class PrintOptions
    {
        /// <summary>
        /// Print output type, fixed at construction; it has no public setter.
        /// </summary>
        public PrintOptions(BatchPrintEngine.PrintOutType printOutType)
        {
            PrintOutType = printOutType;
        }

        public BatchPrintEngine.PrintOutType PrintOutType { get; private set; }
    }
}
