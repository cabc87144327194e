using System;
using System.Collections.Generic;
using System.Xml;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.AccessControl
{
  public static class AccessControlHelper
  {
    /// <summary>
    /// One shared instance is returned for every empty result, so callers must not add to it.
    /// </summary>
    private static readonly List<IAccessControlEntry> s_EmptyAcl = new List<IAccessControlEntry>(0);

    // The string that represents an empty ACL.
    // This is a wrapped XML document and does <b>not</b> contain any access control entries.
    private static readonly string s_EmptyAclXml = "<CmData><ACL null=\"Y\" /></CmData>";

    /// <summary>
    /// A null input throws; malformed XML throws XmlException from LoadXml.
    /// </summary>
    public static IList<IAccessControlEntry> StringToAcl(string serializedAcl)
    {
      if (serializedAcl == null)
        throw new ArgumentNullException("serializedAcl");

      // Some performance optimizations.
      // These two checks do not really speed up the conversion, but will reduce
      // the amount of exceptions that are thrown when converting a string that
      // does not provide one or more ACEs.
      //  * An empty string is NOT a well-formed XML document.
      //  * A serialized empty ACL (CmData format) does not provide ACEs.
      if (serializedAcl.Length <= 33 || string.Equals(serializedAcl, s_EmptyAclXml, StringComparison.OrdinalIgnoreCase))
        return s_EmptyAcl;

      var doc = new XmlDocument();
      doc.LoadXml(serializedAcl);

      // The known entry types have to be passed explicitly, otherwise
      // the deserialization can't find them.
      var dataRead = new CmDataReader(doc, new[] { typeof(AccessControlEntry) });

      // Covers an empty ACL written with other casing or whitespace that the text comparison
      // missed.
      if (dataRead.Source.IsNull("ACL", false))
        return s_EmptyAcl;

      var entryList = new List<IAccessControlEntry>();
      return dataRead.Source.ReadObject("ACL", entryList, false);
    }

    public static string AclToString(IEnumerable<IAccessControlEntry> acl)
    {
      var dataWrite = new CmDataWriter();

      if (acl == null)
      {
        // A null list is written as a null element; StringToAcl reads it back as empty, not null.
        dataWrite.Target.WriteNull("ACL");
      }
      else
      {
        var entryList = new List<AccessControlEntry>();

        foreach (var entry in acl)
        {
          // Every entry is copied into AccessControlEntry so that any IAccessControlEntry
          // implementation is written in the same format.
          entryList.Add(new AccessControlEntry(entry));
        }

        dataWrite.Target.WriteObject("ACL", entryList);
      }

      return dataWrite.XmlDocument.OuterXml;
    }
  }
}
