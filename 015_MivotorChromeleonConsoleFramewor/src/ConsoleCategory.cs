namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>
    /// Defines the categories that can be selected in the Console.
    /// </summary>
    public enum ConsoleCategory
    {
        /// <summary>
        /// Default value
        /// </summary>
        UnknownEnumValue = 0,

        /// <summary>
        /// Instrument category.
        /// </summary>
        Instrument,

        /// <summary>
        /// Data category.
        /// </summary>
        Data,

        /// <summary>
        /// Software eWorkflow category.
        /// </summary>
        eWorkflow,

        /// <summary>
        /// Dashboard Category.
        /// </summary>
        Dashboard,
    }
}
