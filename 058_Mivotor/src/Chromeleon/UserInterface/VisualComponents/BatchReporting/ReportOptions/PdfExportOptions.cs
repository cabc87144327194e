namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportOptions
{
    /// <summary>
    /// Defines properties that are shared between PDF file options.
    /// </summary>
    internal abstract class PdfExportOptions
    {
        /// <summary>
        /// A value indicating whether to concatenate all files (true) or create a separate file for each injection (false). 
        /// </summary>
        public bool Concatenate { get; private set; }

        /// <summary>
        /// A value indicating whether embed fonts in PDF (true) or not (false).
        /// </summary>
        public bool FontEmbedding { get; private set; }

        /// <summary>
        /// A value indicating whether use compression in PDF (true) or not (false).
        /// </summary>
        public bool UseCompression { get; private set; }

        /// <summary>
        /// All three flags are set once here and have private setters, so each subclass fixes its
        /// PDF settings when it is built.
        /// </summary>
        protected PdfExportOptions(bool concatenate, bool fontEmbedding, bool useCompression)
        {
            this.Concatenate = concatenate;
            this.FontEmbedding = fontEmbedding;
            this.UseCompression = useCompression;
        }
    }
}
