/*
 * Public outcome of sequence creation: a success flag plus the logged info items.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public interface ISequenceCreationResult
    {
        bool Successful { get; }

        IEnumerable<ICreationInfoItem> CreationInfo { get; }
    }
}
