using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.InstrumentServerInterfaces;
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail
{
    /// <summary>
    /// It contains one peak fraction with its times (start and end) with triggers
    /// It may contain several fraction tubes that were contributing to this particular fraction
    /// </summary>
    public class FractionInformation
    {
        #region Private fields

        /// <summary>
        /// The list is created once and exposed without a setter, so callers add tubes to it in
        /// place.
        /// </summary>
        private List<FractionTubeInformation> m_TubeInformations = new List<FractionTubeInformation>();

        #endregion

        #region Public fields

        public int? FractionID { get; set; }

        public double? FractionStartTime { get; set; }

        public double? FractionEndTime { get; set; }

        /// <summary>
        /// Fraction tubes that were contributing to this particular fraction (we expect a one to many relationship - one fraction to several tubes)
        /// </summary>
        public List<FractionTubeInformation> TubeInformations
        {
            get { return m_TubeInformations; }
        }
        #endregion

        /// <summary>
        /// If this particular fraction is consited of this fractionTube it returns '*true*'
        /// </summary>
        /// <param name="fractionTube">FractionTubeInformation</param>
        /// <returns></returns>
        public bool ContainsFractionTube(FractionTubeInformation fractionTube)
        {
            if (fractionTube == null)
                throw new ArgumentNullException("fractionTube");

            // Tubes are matched by position text only, not by reference or ID, so two tubes at the
            // same position count as the same tube.
            var addedTube = TubeInformations.FirstOrDefault(tube => tube.FractionPosition == fractionTube.FractionPosition);
            return addedTube != null;
        }
    }

    /// <summary>
    /// It contains one inserted tube with its times (start and end) with triggers for tube creation and extra information provided
    /// </summary>
    public class FractionTubeInformation
	{
        #region Properties

        public Mivotor.Chromeleon.Data.IInjection Injection { get; set; }

		public int? FractionID { get; set; }

        public string FractionPosition { get; set; }

		public double? FractionVolume { get; set; }

        public double? MaximumVolume { get; set; }

		public double? FractionStartTime { get; set; }

		public double? FractionEndTime { get; set; }

		public FractionTriggerReason FractionStartReason { get; set; }

		public FractionTriggerReason FractionEndReason { get; set; }

        public PeakDetectorFractionInfo[] PeakDetectorInfos { get; set; }

		/// <summary>
		/// Associated GUID from AuditTrailMessages when fraction tube was inserted
		/// </summary>
		public Guid Guid { get; set; }

		#endregion

        #region Constructor(s)

        public FractionTubeInformation(Mivotor.Chromeleon.Data.IInjection injection, AuditTrailMessage auditTrailMessage)
        {
			Injection = injection;

            // With a null message, only the injection is set; the times stay null and the reasons
            // keep their default values.
            if (auditTrailMessage != null)
            {
                FractionID = auditTrailMessage.FractionID;
                FractionPosition = auditTrailMessage.FractionPosition;
                FractionVolume = auditTrailMessage.FractionVolume;
                MaximumVolume = auditTrailMessage.MaximumVolume;
                FractionStartTime = auditTrailMessage.FractionStartTime;
                FractionEndTime = auditTrailMessage.FractionEndTime;
                FractionStartReason = auditTrailMessage.FractionStartReason;
                FractionEndReason = auditTrailMessage.FractionEndReason;
                PeakDetectorInfos = auditTrailMessage.PeakDetectorInfos;
            }
        }

        #endregion

        /// <summary>
        /// Adjust all valid time in this fraction with the delay time
        /// </summary>
        /// <param name="delayTimeInMinutes"></param>
        internal void ShiftFractionStartEndTimeBy(double delayTimeInMinutes)
        {
            // Subtracting the delay moves both times earlier; times that are null stay null.
            if (FractionStartTime != null)
                FractionStartTime = FractionStartTime - delayTimeInMinutes;
            if (FractionEndTime != null)
                FractionEndTime = FractionEndTime - delayTimeInMinutes;
        }

        public bool TimeRangeContains(double timeInMinutes)
        {
            // Both ends are inclusive, and a tube with either time missing contains no time.
            if (FractionStartTime != null && FractionEndTime != null &&
                FractionStartTime <= timeInMinutes && timeInMinutes <= FractionEndTime)
                return true;

            return false;
        }
    }
}
