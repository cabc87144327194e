namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Property names of the peak ratio.
    /// </summary>
    public static class PeakRatioPropertyNames
    {
        /// <summary>
        /// Enabled
        /// </summary>
        public static string Enabled = @"Enabled";

        /// <summary>
        /// Target
        /// </summary>
        public static string Target = @"Target";

        /// <summary>
        /// Ion coelution
        /// </summary>
        public static string IonCoelution = @"IonCoelution";

        /// <summary>
        /// Window type
        /// </summary>
        public static string WindowType = @"WindowType";

        /// <summary>
        /// Window width
        /// </summary>
        public static string WindowWidth = @"WindowWidth";
    }
}
