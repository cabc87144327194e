using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail
{
	/// <summary>
	/// Collection result for one injection and channel. The lists are held as passed in and may be
	/// null.
	/// </summary>
	public class FractionCollectionInformation
	{
		public IInjection Injection { get; private set; }

		public string ChannelName { get; private set; }

		/// <summary>
		/// Returns the FraCtion collection mode of the injection (e.g. position or volume based)
		/// </summary>
		public FractionCollectionMode FractionCollectionMode { get; private set; }

		/// <summary>
		/// Contains information related to the new inserted tube with its start and end times,
		/// also triggers of tube creation and extra information provided.
		/// Contains all tubes created during the FCiollection, even canceled ones.
		/// </summary>
		public IList<FractionTubeInformation> TubeInformations { get; private set; }

		/// <summary>
		/// Contains information related to the started and ended fractions with start and end times.
		/// For volume based it contains a volume information as well.
		/// </summary>
		public IList<FractionInformation> FractionInformations { get; private set; }

        public bool HasAnyTubes
        {
            // A null list counts as having no tubes, so callers need not check for null first.
            get { return TubeInformations != null && TubeInformations.Any(); }
        }

        public bool HasAnyFractions
        {
            get  {  return FractionInformations != null && FractionInformations.Any();  }
        }

        public FractionInformation GetFraction(FractionTubeInformation tube)
        {
            if (!HasAnyFractions)
                return null;

            // A fraction matches only when the tube's time range lies entirely inside it. Both
            // tubes and fractions must have start and end times here, since the nullable values
            // are read directly. The first match in list order wins.
            return FractionInformations.FirstOrDefault(item => tube.FractionStartTime.Value >= item.FractionStartTime.Value && 
                                                               tube.FractionEndTime.Value <= item.FractionEndTime.Value &&
                                                               ReferenceEquals(tube.Injection, this.Injection));
        }

		public FractionCollectionInformation(IInjection injection, string channelName, FractionCollectionMode fractionCollectionMode, IList<FractionTubeInformation> tubeInformations, IList<FractionInformation> fractionInformations)
		{
			Injection = injection;
			ChannelName = channelName;
			FractionCollectionMode = fractionCollectionMode;
			TubeInformations = tubeInformations;
			FractionInformations = fractionInformations;
		}
	}
}
