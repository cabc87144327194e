/*
 * Holds an updater's progress, package list, server host name, status and host type, and converts
 * it to and from CmData XML. ToXml writes the object under the name "UpdaterInfo" and FromXml
 * reads it back under that same name. The enum properties are stored in adapter fields, and those
 * fields are the serialized members. GetKnownTypes supplies the package types that the serializer
 * needs for the Packages list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Updater
{
  [CmDataContract(KnownTypes = nameof(GetKnownTypes))]
  public class UpdaterInfo
  {
    public UpdaterInfo()
    { }

    [CmDataMember(MemberName = "Progress")]
    public double Progress { get; set; }

    [CmDataMember(MemberName = "Packages")]
    public List<PackageInfo> Packages { get; set; }

    [CmDataMember(MemberName = "ServerHostName")]
    public string ServerHostName { get; set; }

    /// <summary>
    /// The adapter field, not the Status property, is the serialized member; the property only
    /// reads and writes its Value.
    /// </summary>
    [CmDataMember(MemberName = nameof(Status))]
    private EnumSerializationAdapter<UpdaterStatus> m_Status = new EnumSerializationAdapter<UpdaterStatus>();

    public UpdaterStatus Status
    {
      get
      {
        return m_Status.Value;
      }

      set
      {
        m_Status.Value = value;
      }
    }

    [CmDataMember(MemberName = nameof(HostType))]
    private EnumSerializationAdapter<HostType> m_HostType = new EnumSerializationAdapter<HostType>();

    public HostType HostType
    {
      get
      {
        return m_HostType.Value;
      }

      set
      {
        m_HostType.Value = value;
      }
    }

    public static XElement ToXml(UpdaterInfo updaterInfo)
    {
      if (updaterInfo == null)
        throw new ArgumentNullException(nameof(updaterInfo));

      try
      {
        var dataWriter = new CmDataWriter();
        // The name written here must match the name passed to ReadObject in FromXml.
        dataWriter.Target.WriteObject(typeof(UpdaterInfo).Name, updaterInfo);

        using (var sw = new System.IO.StringWriter())
        {
          dataWriter.XmlDocument.Save(sw);
          // Saves to a string and parses it again, which turns the XmlDocument into an XElement.
          return XElement.Parse(sw.ToString());
        }
      }
      catch (XmlException)
      {
        // Malformed XML yields null, while other exceptions propagate to the caller.
        return null;
      }
    }

    public static UpdaterInfo FromXml(XElement xElement)
    {
      if (xElement == null)
        throw new ArgumentNullException(nameof(xElement));

      try
      {
        var xmlDoc = new XmlDocument();

        // Accepts either the CmData element itself or a parent element that contains it.
        if (xElement.Name != "CmData")
          xElement = xElement.Element("CmData");

        xmlDoc.LoadXml(xElement.ToString());
        var dataRead = new CmDataReader(xmlDoc);
        return dataRead.Source.ReadObject<UpdaterInfo>(typeof(UpdaterInfo).Name, new UpdaterInfo(), true);
      }
      catch (XmlException)
      {
        return null;
      }
    }

    private static List<Type> s_KnownTypeList;

    /// <summary>
    /// Built on first use and then reused; it is referenced by name from the CmDataContract
    /// attribute.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      if (s_KnownTypeList == null)
      {
        s_KnownTypeList = new List<Type>();

        s_KnownTypeList.Add(typeof(PackageInfo));
        s_KnownTypeList.Add(typeof(PackageOption));
      }

      return s_KnownTypeList;
    }
  }
}
