using System.Xml;

namespace Mivotor.Common.Serialization.Cm6Legacy
{
    /// <summary>
    /// An object that can read itself from the XML its version 6 (Chromeleon 6) counterpart was saved as.
    /// </summary>
    public interface ICM6Deserializable
    {
        void ReadXml(XmlNode node);
    }
}
