namespace Brimerel.A2D
{
    /// <summary>
    /// The firmware images of the boxes are not part of the source. These records are left empty,
    /// so DownloadFirmware sends no data and a box without firmware stays without it.
    /// </summary>
    internal partial class A2DFirmware
    {
        internal static readonly IntelHexRecord[] FirmwareLoader = new IntelHexRecord[0];
        internal static readonly IntelHexRecord[] FirmwareV2 = new IntelHexRecord[0];
        internal static readonly IntelHexRecord[] FirmwareV3 = new IntelHexRecord[0];
        internal static readonly IntelHexRecord[] FirmwareV4 = new IntelHexRecord[0];
        internal static readonly IntelHexRecord[] FirmwareV5 = new IntelHexRecord[0];
    }
}
