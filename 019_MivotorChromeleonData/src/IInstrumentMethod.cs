using Mivotor.Chromeleon.InstrumentMethod.Interfaces;
using System;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The <see cref="IInstrumentMethod"/> represents the current state of the legacy instrument (method) and contains
    /// all necessary settings for a successful acquisition.
    /// An <see cref="IInstrumentMethod"/> typically consists of an eWF method and several legacy CM methods.
    /// </summary>
    public interface IInstrumentMethod : IDataItem
    {
        /// <summary>
        /// Gets or sets the instrument method title (which is a more or less arbitrary text that can be different
        /// for every individual instrument method).
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the instrument (name) where the method will be applied (sent) to.
        /// </summary>
        string Instrument { get; set; }

        /// <summary>
        /// Gets or sets the name of the server where the instrument is located.
        /// </summary>
        string Server { get; set; }

        /// <summary>
        /// Gets or sets the (more detailed) instrument URI reference.
        /// </summary>
        Uri InstrumentUri { get; set; }

        /// <summary>
        /// Gets the method object.
        /// </summary>
        IMethod Method { get; }

        /// <summary>
        /// Gets a value indicating whether the method object is loaded.
        /// </summary>
        bool IsMethodLoaded { get; }

        /// <summary>
        /// Returns true, if this object holds a Chromeleon 6.80 method.
        /// </summary>
        bool IsCm6Method { get; }

        /// <summary>
        /// Returns true, if this object holds a Chromeleon 6.80 method in case it has no convertible eWF counter piece.
        /// </summary>
        bool IsInconvertibleCm6Method { get; }
    }
}
