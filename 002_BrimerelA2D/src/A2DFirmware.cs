/*
 * Groups a length, a 32-bit address, a type byte and a data array into one read-only value inside
 * the partial firmware class.
 */
using System;
using System.Windows.Forms;

namespace Brimerel.A2D
{
    internal partial class A2DFirmware
    {
        internal struct IntelHexRecord
        {
            public readonly int Length;
            public readonly UInt32 Address;
            public readonly byte Type;
            public readonly byte[] Data;

            /// <summary>
            /// Keeps the given array reference, so later changes to that array show through Data.
            /// </summary>
            public IntelHexRecord(int length, UInt32 address, byte type, byte[] data)
            {
                this.Length = length;
                this.Address = address;
                this.Type = type;
                this.Data = data;
            }
        }
    }
}
