/*
 * Orders category strings by where their formatted discrete value appears in the sample list's
 * "Category" type definition, for sorts that take a non-generic IComparer.
 */
using System.Collections;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
	internal class CategoryComparer : IComparer
	{
		private Dictionary<string, int> m_InnerDict = new Dictionary<string, int>();

		public CategoryComparer(IProcedureSampleList sampleList)
		{
			int index = 0;
			ITypeString stringType = sampleList.Fields["Category"].TypeDefinitionCollection["Category"] as ITypeString;

			foreach(IDiscreteValue<string> discrete in stringType.DiscreteValues)
			{
				// Each formatted value gets its enumeration position as its rank; a repeated
				// formatted string makes Add throw.
				m_InnerDict.Add(stringType.Format(discrete.Value, FormatInfo.DefaultFormat), index++);
			}
		}

        #region IComparer Members

        public int Compare(object x, object y)
		{
			string xStr = x as string;
			string yStr = y as string;
			int rslt = 0;
			
			// Non-string or unlisted values compare as equal (0) to everything.
			if(xStr != null && yStr != null && m_InnerDict.ContainsKey(xStr) && m_InnerDict.ContainsKey(yStr))
			{
				if(m_InnerDict[xStr] < m_InnerDict[yStr])
				{
					rslt = -1;
				}
				else if(m_InnerDict[xStr] > m_InnerDict[yStr])
				{
					rslt = 1;
				}
				else 
				{
					rslt = 0;
				}
			}
			return rslt;
		}
        #endregion
    }
}
