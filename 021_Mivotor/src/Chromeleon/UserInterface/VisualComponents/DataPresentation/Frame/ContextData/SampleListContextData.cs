/*
 * Wraps a list of injections for the data presentation context and keeps the reference it was
 * given rather than a copy, so later changes to that list show through Samples. The parameterless
 * constructor leaves the list null, which ToString reports as the text null. The nested EventArgs
 * carries an instance in a context event and exposes it read-only.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
    /// <summary>
    /// Base class for other context classes, for use with injection list objects.
    /// </summary>
    public class SampleListContextData : ContextDataBase
    {
        private readonly IList<IInjection> m_Samples;

        /// <summary>
        /// Return the list of injection objects.
        /// </summary>
        public IList<IInjection> Samples
        {
            get
            {
                return m_Samples;
            }
        }

        /// <summary>
        /// The readonly field stays null here, so Samples returns null.
        /// </summary>
        public SampleListContextData()
        {
        }

        public SampleListContextData(IList<IInjection> injections)
        {
            this.m_Samples = injections;
        }

        public override string ToString()
        {
            if (this.Samples == null)
            {
                return "null";
            }

            // For a non-null list this returns the list object's own ToString, which for List<T>
            // is its type name rather than its elements.
            return this.Samples.ToString();
        }

        /// <summary>
        /// SampleList context event.
        /// </summary>
        public new class EventArgs : ContextDataBase.ContextEventArgs
        {
            // Fields -------------------------------------------------------------
            private readonly SampleListContextData m_SampleListData;

            public SampleListContextData SampleListData
            {
                get { return m_SampleListData; }
            }

            // Constructors -------------------------------------------------------

            public EventArgs(SampleListContextData data)
            {
                m_SampleListData = data;
            }
        }
    }
}
