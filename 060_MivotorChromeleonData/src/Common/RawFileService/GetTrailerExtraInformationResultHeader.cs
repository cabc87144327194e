using System.Runtime.Serialization;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    /// <summary>
    /// Header returned by <see cref="GetTrailerExtraInformationCommand"/>
    /// </summary>
    [DataContract(Namespace = Constants.TargetNamespace)]
    public class GetTrailerExtraInformationResultHeader : ResultHeaderBase
    {
        /// <summary>
        /// Initializes the <see cref="GetTrailerExtraInformationResultHeader"/> type.
        /// </summary>
        public GetTrailerExtraInformationResultHeader()
        {
        }
    }
}
