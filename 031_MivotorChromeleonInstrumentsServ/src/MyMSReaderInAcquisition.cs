namespace Mivotor.Chromeleon.Instruments.Server
{
    using System.Diagnostics;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Utilities;

    internal class MyMSReaderInAcquisition : MSReaderInAcquisition
    {
        private Stopwatch m_stopWatch = new Stopwatch();

        /// <summary>
        /// Creates a new instance of the <see cref="MyMSReaderInAcquisition"/> class.
        /// </summary>
        /// <param name="rawItem">A MS raw data item</param>
        internal MyMSReaderInAcquisition(IMSRawItem rawItem) : base(rawItem)
        {
            // Timing starts after the base constructor has run, so the base construction time is
            // not counted.
            this.m_stopWatch.Start();
        }

        internal System.TimeSpan Elapsed
        {
            get
            {
                return this.m_stopWatch.Elapsed;
            }
        }
    }
}
