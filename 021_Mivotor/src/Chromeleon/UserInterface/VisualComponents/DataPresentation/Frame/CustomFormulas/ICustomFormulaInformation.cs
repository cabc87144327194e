using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas
{
    /// <summary>
    /// Information about one custom formula and the sources that use it.
    /// </summary>
    public interface ICustomFormulaInformation
    {
        /// <summary>
        /// Name of the custom formula
        /// </summary>
        string Name { get; }

        /// <summary>
        /// True, if the custom formula contains elements of different types. The typing is checked within 
        /// one source and in all sources containing the given custom formula.
        /// </summary>
        bool IsAmbiguous { get; set; }

        /// <summary>
        /// Gets the alias of the source containing the current object.
        /// </summary>
        /// <remarks>
        /// Most probably this will be type definitions or object alias.
        /// </remarks>
        ICollection<string> Sources { get; }

    }
}
