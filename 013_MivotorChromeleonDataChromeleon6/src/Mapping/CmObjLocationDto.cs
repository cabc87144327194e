using System;
using System.Collections.Generic;
using CM6SDKLib;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
	/// <summary>
	/// Simple DTO class to hold the necessary info to create an CmObjLocation from another process.
	/// Since we cannot pass ICmObj references (which are per-process COM apartments) between
	/// processes, we pack this info into a serialized format. The only reliable way to pass ICmObj
	/// references to another process is through serialized object monikers.
	/// </summary>
	internal class CmObjLocationDto
	{
		/// <summary>
		/// The fields are read in this fixed order per record: name, Int32 type, channel, moniker.
		/// The order must match the child binary format.
		/// </summary>
		private CmObjLocationDto(BinaryDataReader reader)
		{
			Name = reader.ReadString();
			Type = (CmDirType)reader.ReadInt32();
			Channel = reader.ReadString();
			Moniker = reader.ReadString();
		}

		public string Name { get; private set; }
		public CmDirType Type { get; private set; }
		public string Channel { get; private set; }
		public string Moniker { get; private set; }

	    public CmObjLocation ToCmObjLocation()
		{
			// Only the moniker is used. Name, type and channel are informational.
			return ((ICmInt)SharedCmInt.Instance).CreateObjLocationFromMoniker(Moniker);
	    }

	    public static List<CmObjLocationDto> GetChildrenOf(CmObjLocation objLocation)
        {
		    if (objLocation == null)
		        throw new ArgumentNullException("objLocation");

            byte[] bytes;
            try
            {
                bytes = objLocation.GetChildrenInBinaryFormat();
                // A null byte array is treated as no children.
                if (bytes == null)
                {
                    bytes = new byte[]{};
                }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // There are situations when an exception COMException:
                // Exception from HRESULT: 0x8002000B 'DISP_E_BADINDEX' is thrown.
                // For example, a binary Legacy.cmr data source has a batch above the DataAccess/UDC folder.
                bytes = new byte[] { };
            }

            // Each record consumes four fields, and reading continues until the data is exhausted.
            // Empty input therefore yields an empty list.
            BinaryDataReader reader = new BinaryDataReader(bytes);

            List<CmObjLocationDto> result = new List<CmObjLocationDto>();
            while (!reader.IsEndOfData)
            {
                result.Add(new CmObjLocationDto(reader));
            }

            return result;
		}
	}
}
