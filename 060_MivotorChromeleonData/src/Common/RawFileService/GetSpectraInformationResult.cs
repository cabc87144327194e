/*
 * Carries spectra information whose retention times and spectrum sizes travel as Base64 strings
 * rather than arrays, because only the private fields marked with CmDataMember are named for
 * serialization. The public array properties convert between the two forms. Setters encode the
 * array into its Base64 field at once. Getters decode that field into a cached array only when the
 * cache is still empty, which is the case when only the string field has been filled. The index
 * range, count and file identity are stored as plain fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    [CmDataContract]
    public class GetSpectraInformationResult
    {
        public GetSpectraInformationResult()
        {
        }

        [CmDataMember(MemberName="WhichFile")]
        private FileIdentification m_WhichFile;

        [CmDataMember(MemberName="SpectrumIndexFrom")]
        private int m_SpectrumIndexFrom;

        [CmDataMember(MemberName="SpectrumIndexTo")]
        private int m_SpectrumIndexTo;

        /// <summary>
        /// Holds 8 bytes per double in BitConverter byte order, then Base64-encoded; three doubles
        /// give 24 bytes and a 32-character string.
        /// </summary>
        [CmDataMember(MemberName="RetentionTimes")]
        private string m_RetentionTimeArrayAsBase64;

        [CmDataMember(MemberName="SpectraCount")]
        private int m_SpectraCount;

        [CmDataMember(MemberName="SpectraSizes")]
        private string m_SpectraSizesAsBase64;

        private double[] m_RetentionTimesData;

        private int[] m_SpectraSizesData;

		public FileIdentification WhichFile
		{
			get { return m_WhichFile; }
			set { m_WhichFile = value; }
		}

		public double[] RetentionTimes
		{
			get 

			{
				if(m_RetentionTimesData == null &&
					!string.IsNullOrEmpty(m_RetentionTimeArrayAsBase64))
				{
					byte[] byteArray = Convert.FromBase64String(m_RetentionTimeArrayAsBase64);
					// Any trailing bytes beyond a multiple of 8 are ignored. A null or empty
					// string leaves the cache null, so the getter returns null.
					int count = (byteArray.Length / 8);
					m_RetentionTimesData = new double[count];
					int i = 0;
					for (int j = 0; j < count; j++)
					{
						m_RetentionTimesData[j] = BitConverter.ToDouble(byteArray, i);
						i += 8;
					}
				}

				return m_RetentionTimesData;
			}
			set 
			{
				m_RetentionTimesData = value;
				// Setting null clears the Base64 field as well, so both forms stay in step.
				if(m_RetentionTimesData == null)
				{
					m_RetentionTimeArrayAsBase64 = null;
				}
				else
				{
					int count = m_RetentionTimesData.Length;
					byte[] result = new byte[count * 8];
					int i = 0;
					for (int j = 0; j < count; j++)
					{
						byte[] tempArray = BitConverter.GetBytes(m_RetentionTimesData[j]);
						tempArray.CopyTo(result, i);
						i += 8;
					}
					m_RetentionTimeArrayAsBase64 = Convert.ToBase64String(result);
				}
			}
		}

		public int[] SpectraSizes
		{
			get
			{
				if(m_SpectraSizesData == null &&
					!string.IsNullOrEmpty(m_SpectraSizesAsBase64))
				{
					byte[] byteArray = Convert.FromBase64String(m_SpectraSizesAsBase64);
					// Four bytes per int, so a 12-byte payload yields three sizes.
					int count = byteArray.Length / 4;
					m_SpectraSizesData = new int[count];
					int i = 0;
					for (int j = 0; j < count; j++)
					{
						m_SpectraSizesData[j] = BitConverter.ToInt32(byteArray, i);
						i += 4;
					}
				}

				return m_SpectraSizesData;
			}
			set
			{
				m_SpectraSizesData = value;
				if(m_SpectraSizesData == null)
				{
					m_SpectraSizesAsBase64 = null;
				}
				else
				{
					int count = m_SpectraSizesData.Length;
					byte[] result = new byte[count * 4];
					int i = 0;
					for (int j = 0; j < count; j++)
					{
						byte[] tempArray = BitConverter.GetBytes(m_SpectraSizesData[j]);
						tempArray.CopyTo(result, i);
						i += 4;
					}
					m_SpectraSizesAsBase64 = Convert.ToBase64String(result);
				}
			}
		}

		public int SpectrumIndexFrom
		{
			get { return m_SpectrumIndexFrom; }
			set { m_SpectrumIndexFrom = value; }
		}

		public int SpectrumIndexTo
		{
			get { return m_SpectrumIndexTo; }
			set { m_SpectrumIndexTo = value; }
		}

		public int SpectraCount
		{
			get { return m_SpectraCount; }
			set { m_SpectraCount = value; }
		}
    }
}
