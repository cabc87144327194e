/*
 * Kinds of user or station that a license is held for. The enum carries CmDataContract from the
 * project's serialization library. None is value 0 and is documented for UnsubscribeCommand only.
 */
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.LicenseManagement
{
    [CmDataContract]
    public enum LicenseUserIdentificationType
    {
        /// <summary>
        /// Gets used only in <see cref="Commands.UnsubscribeCommand"/>
        /// </summary>
        None,
        ChromeleonUser,
        WindowsUser,
        ChromeleonInstrumentController,
        ChromeleonClientStation,
        UnknownEnumValue,
    }
}
