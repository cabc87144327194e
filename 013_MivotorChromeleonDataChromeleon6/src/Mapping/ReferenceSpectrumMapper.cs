/*
 * Maps reference spectrum items for the CM6 connection. Loading only sets the item's creation and
 * update times through InitializeCreationAndUpdateTime, and the cast throws if the item is not a
 * ReferenceSpectrum.
 */
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Logging;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Interfaces;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    internal class ReferenceSpectrumMapper : BaseChromeleon6Mapper
    {
        public ReferenceSpectrumMapper(Chromeleon6ConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof (IReferenceSpectrum))
        {
        }

        public override void LoadData(IDataItem item)
        {
            InitializeCreationAndUpdateTime(((ReferenceSpectrum)item).Data);
        }
    }
}
