using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
    /// <summary>
    /// Base class for other context classes, for use with injection objects.
    /// </summary>
    public class SampleContextData : ContextDataBase
    {
        /// <summary>
        /// The parameterless constructor leaves this null, so Sample can be null and ToString then
        /// omits the URL.
        /// </summary>
        private readonly IInjection m_Sample;

        /// <summary>
        /// The injection object.
        /// </summary>
        public IInjection Sample
        {
            get
            {
                return m_Sample;
            }
        }

        // Constructors -------------------------------------------------------

        public SampleContextData()
        {
        }

        public SampleContextData(IInjection sample)
        {
            this.m_Sample = sample;
        }

        // Methods ------------------------------------------------------------

        public override string ToString()
        {
            string result = base.ToString();

            if (this.Sample != null)
            {
                // Appends the injection URL to the base text, giving for example "<base> - <url>".
                result += " - " + this.Sample.Url;
            }

            return result;
        }

        // Subclasses ---------------------------------------------------------

        /// <summary>
        /// Sample context event.
        /// </summary>
        public new class EventArgs : ContextDataBase.ContextEventArgs
        {
            /// <summary>
            /// The SampleContextData within this event.
            /// </summary>
            public SampleContextData SampleContextData { get; set; }

            // Contructor -----------------------------------------------------

            public EventArgs(SampleContextData data)
            {
                SampleContextData = data;
            }
        }
    }
}
