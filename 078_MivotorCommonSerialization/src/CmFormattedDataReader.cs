using System.IO;
using System.Xml;
using Mivotor.Common.Serialization.Implementation;

namespace Mivotor.Common.Serialization
{
	/// <summary>Reads the XML of a formatted writer (<see cref="ICmFormattedDataWriter.GetXmlDocument"/>) for printing.</summary>
	public class CmFormattedDataReader
	{
		private CmFormattedDataReader(XmlDocument document)
		{
			Source = new CmFormattedSerializationPrintTarget(document.DocumentElement, new CmSerializationConditions());
		}

		/// <summary>The root object of the data.</summary>
		public ICmFormattedSerializationSource Source { get; private set; }

		/// <param name="closeInput">Whether <paramref name="input"/> is closed once read.</param>
		public static CmFormattedDataReader CreateReaderFromStream(TextReader input, bool closeInput)
		{
			var document = new XmlDocument { XmlResolver = null };
			try
			{
				document.Load(input);
			}
			finally
			{
				if (closeInput)
					input.Close();
			}
			return new CmFormattedDataReader(document);
		}
	}
}
