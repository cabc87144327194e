/*
 * Stores a user's named settings and saves or loads them as a compressed, encrypted blob.
 * UserProfile pairs an owner UserProfileId with a UserProfileRecords container. That container is
 * a name-keyed dictionary of UserProfileRecord items, and each item's Value is the inner XML of a
 * CmData-serialized object. Writing turns the profile into CmData XML, deflates and Base64-wraps
 * it in a CompressedData document, passes that through LicenseUtilities.EncryptDocument, and
 * deflates the result once more onto the output; reading undoes the layers in reverse.
 * UserProfileRecordEntry describes one update or delete for a user, ordered by record timestamp
 * through ComparerByTime.
 */
namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
  using Mivotor.Common.Serialization;

  using Mivotor.Chromeleon.Common.LicenseManagement;

  using ProtoBuf;

  using System;
  using System.IO;
  using System.IO.Compression;
  using System.Xml;
  using System.Collections.Generic;

  /// <summary>
  /// There is no SkipConstructor here, so the Records initializer runs for every instance,
  /// including ones protobuf creates, and Records starts as an empty container.
  /// </summary>
  [ProtoContract(UseProtoMembersOnly = true)]
  [CmDataContract]
  public class UserProfile
  {
    public UserProfile()
    {
    }

    [ProtoMember(1)]
    [CmDataMember(MemberName = "Owner")]
    UserProfileId m_Owner;

    [CmDataMember(MemberName = "Records")]
    [ProtoMember(2)]
    UserProfileRecords m_Records = new UserProfileRecords();


    public UserProfileRecords Records
    {
      get
      {
        return m_Records;
      }
    }

    public UserProfileId Owner
    {
      get
      {
        return m_Owner;
      }
      set
      {
        m_Owner = value;
      }
    }


    /// <summary>
    /// Deflates the XML text of doc and returns a new document whose only element, CompressedData,
    /// holds the compressed bytes as Base64 text; Uncompress is its inverse.
    /// </summary>
    private static XmlDocument Compress(XmlDocument doc)
    {
      using (MemoryStream memorystream = new MemoryStream())
      {
        using (DeflateStream deflatestream = new DeflateStream(memorystream, CompressionMode.Compress))
        {
          doc.Save(deflatestream);
          // Closing the DeflateStream flushes its last compressed block into memorystream, and
          // reading the bytes before that would give truncated data. MemoryStream.ToArray still
          // works after the stream is closed.
          deflatestream.Close();
          memorystream.Close();
          byte[] data = memorystream.ToArray();

          XmlDocument compressedDoc = new XmlDocument();
          XmlElement xmlcontent = compressedDoc.CreateElement("CompressedData");
          compressedDoc.AppendChild(xmlcontent);
          xmlcontent.InnerText = Convert.ToBase64String(data);
          return compressedDoc;
        }
      }
    }

    /// <summary>
    /// Accepts only a document whose root is a CompressedData element as made by Compress. Text
    /// that is not valid Base64 raises FormatException from Convert, and the inflated bytes must be
    /// well-formed XML for Load to succeed.
    /// </summary>
    private static XmlDocument Uncompress(XmlDocument compressedDoc)
    {
      XmlElement xmlcontent = compressedDoc["CompressedData"];
      if (xmlcontent == null)
      {
        throw new InvalidOperationException("This is no compressed XML document.");
      }

      byte[] data = Convert.FromBase64String(xmlcontent.InnerText);

      using (MemoryStream memorystream = new MemoryStream(data))
      {
        using (DeflateStream deflatestream = new DeflateStream(memorystream, CompressionMode.Decompress))
        {
          XmlDocument doc = new XmlDocument();
          doc.Load(deflatestream);
          return doc;
        }
      }
    }

    /// <summary>
    /// Builds the layers in order: CmData XML under the name UserProfile, then Compress, then
    /// EncryptDocument, then a second deflate straight onto stream. The DeflateStream is created
    /// without leaveOpen, so disposing it also closes the caller's stream.
    /// </summary>
    public void WriteTo(Stream stream)
    {
      var datawriter = new CmDataWriter();
      datawriter.Target.WriteObject("UserProfile", this);
      XmlDocument curDoc = LicenseUtilities.EncryptDocument(Compress(datawriter.XmlDocument));

      using (DeflateStream deflatestream = new DeflateStream(stream, CompressionMode.Compress))
      {
        curDoc.Save(deflatestream);
      }
    }

    /// <summary>
    /// Replaces the file while keeping the previous copy until the new one is complete. For
    /// profile.dat, the old file becomes profile.dat.bak, the new content goes to profile.dat, and
    /// the backup is deleted on success. An empty name throws ArgumentNullException just as null
    /// does.
    /// </summary>
    public void WriteTo(string fileName)
    {
      if (string.IsNullOrEmpty(fileName))
      {
        throw new ArgumentNullException("fileName");
      }

      string backupFileName = fileName + ".bak";
      // A leftover backup from an earlier failed run is removed first, because File.Move throws
      // when the destination already exists.
      if (File.Exists(backupFileName))
      {
        File.Delete(backupFileName);
      }
      if (File.Exists(fileName))
      {
        File.Move(fileName, backupFileName);
      }

      try
      {

        using (FileStream newfile = File.Create(fileName))
        {

          this.WriteTo(newfile);

          newfile.Close();

        }
        if (File.Exists(backupFileName))
        {
          File.Delete(backupFileName);
        }
      }
      catch
      {
        // On any failure the partly written file is removed and the backup is moved back, so the
        // previous profile survives; the original exception is then rethrown.
        if (File.Exists(fileName))
        {
          File.Delete(fileName);
        }
        if (File.Exists(backupFileName))
        {
          File.Move(backupFileName, fileName);
        }

        throw;
      }
    }

    /// <summary>
    /// Returns the Base64 text of the bytes WriteTo(Stream) produces, which ReadFromString accepts.
    /// ToArray is read after WriteTo has already closed memorystream, which MemoryStream allows.
    /// </summary>
    public string WriteToString()
    {
      using (MemoryStream memorystream = new MemoryStream())
      {
        WriteTo(memorystream);
        byte[] data = memorystream.ToArray();
        return Convert.ToBase64String(data);
      }
    }

    /// <summary>
    /// Reverses WriteTo(Stream): inflates the outer layer and hands the document to
    /// LicenseUtilities.DecryptDocument. Uncompress must then find a CompressedData root, and the
    /// CmData reader reads the UserProfile object with this instance passed as the target.
    /// Disposing the DeflateStream closes the passed stream.
    /// </summary>
    public void ReadFrom(Stream stream)
    {
      using (DeflateStream deflatestream = new DeflateStream(stream, CompressionMode.Decompress))
      {
        XmlDocument doc = new XmlDocument();
        doc.Load(deflatestream);
        LicenseUtilities.DecryptDocument(doc);
        doc = Uncompress(doc);

        var datareader = new CmDataReader(doc, null);
        datareader.Source.ReadObject<UserProfile>("UserProfile", this, true);
      }
    }

    /// <summary>
    /// A missing file makes File.OpenRead throw; the .bak file that WriteTo(string) may leave
    /// behind is not tried.
    /// </summary>
    public void ReadFrom(string fileName)
    {
      using (FileStream newfile = File.OpenRead(fileName))
      {
        ReadFrom(newfile);
        newfile.Close();
      }
    }

    /// <summary>
    /// Accepts the output of WriteToString. Null throws, and text that is not valid Base64 throws
    /// FormatException before any stream is opened.
    /// </summary>
    public void ReadFromString(string base64data)
    {
      if (base64data == null)
      {
        throw new ArgumentNullException("base64data");
      }

      byte[] data = Convert.FromBase64String(base64data);

      using (MemoryStream memorystream = new MemoryStream(data))
      {
        this.ReadFrom(memorystream);
      }
    }

    public void ReadFromBinaryData(byte[] data)
    {
      if (data == null)
      {
        throw new ArgumentNullException("data");
      }

      using (MemoryStream memorystream = new MemoryStream(data))
      {
        this.ReadFrom(memorystream);
      }
    }

    /// <summary>
    /// Runs the same pipeline as WriteTo(Stream) into a MemoryStream and returns its bytes, so
    /// ReadFromBinaryData and ReadFrom(Stream) both accept the result.
    /// </summary>
    public byte[] WriteToBinaryData()
    {
      var datawriter = new CmDataWriter();
      datawriter.Target.WriteObject("UserProfile", this);
      XmlDocument curDoc = LicenseUtilities.EncryptDocument(Compress(datawriter.XmlDocument));

      using (MemoryStream memorystream = new MemoryStream())
      {
        using (DeflateStream deflatestream = new DeflateStream(memorystream, CompressionMode.Compress))
        {
          curDoc.Save(deflatestream);
          deflatestream.Close();
          memorystream.Close();
          byte[] data = memorystream.ToArray();
          return data;
        }
      }
    }
  }

  /// <summary>
  /// Identifies a profile owner either by a Guid or by a domain and user name. m_IdentifyByGuid
  /// selects which fields count, and Equals, GetHashCode, ToString and both serialization methods
  /// branch on it.
  /// </summary>
  [CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true)]
  public class UserProfileId : ICmSerializable
  {
    [ProtoMember(1)]
    private bool m_IdentifyByGuid;

    [ProtoMember(2)]
    private Guid m_UserId;

    [ProtoMember(3)]
    private string m_UserName;

    [ProtoMember(4)]
    private string m_UserDomain;

    /// <summary>
    /// Guid mode: the name and domain stay null.
    /// </summary>
    public UserProfileId(Guid userId)
    {
      m_IdentifyByGuid = true;
      m_UserId = userId;
    }

    public UserProfileId( string domain, string userName )
    {
      if (userName == null)
      {
        throw new ArgumentNullException("userName");
      }

      m_IdentifyByGuid = false;
      m_UserName = userName;
      m_UserDomain = domain;
      
      if( string.IsNullOrEmpty( domain ) )
      {
        // If our userName parameter contains a path that is not local
        // separate it in the userDomain and the userName
        // Important: currently we support both 
        // the syntax DOMAIN\USER and USER@DOMAIN
        var indexBackSlash = userName.IndexOf('\\');
        if(indexBackSlash >= 0 )
        {
          m_UserDomain = userName.Substring(0, indexBackSlash);
          m_UserName = userName.Substring(indexBackSlash + 1);
        }
        else
        {
          var indexAt = userName.IndexOf('@');
          if( indexAt >= 0 )
          {
            m_UserName = userName.Substring(0, indexAt);
            m_UserDomain = userName.Substring(indexAt + 1);
          }
        }
      }

      if( string.IsNullOrEmpty( m_UserDomain ) )
      {
        m_UserDomain = Environment.UserDomainName;
      }
    }

    /// <summary>
    /// Name mode for the account the process runs under.
    /// </summary>
    public UserProfileId()
    {
      m_IdentifyByGuid = false;
      m_UserName = Environment.UserName;
      m_UserDomain = Environment.UserDomainName;
    }

    /// <summary>
    /// Copies only the fields of the active mode; the fields of the other mode keep their defaults.
    /// </summary>
    public UserProfileId(UserProfileId other)
    {
      if (other == null)
      {
        throw new ArgumentNullException("other");
      }

      m_IdentifyByGuid = other.m_IdentifyByGuid;

      if (other.m_IdentifyByGuid)
      {
        m_UserId = other.m_UserId;
      }
      else
      {
        m_UserName = other.m_UserName;
        m_UserDomain = other.m_UserDomain;
      }
    }

    public bool IdentifyByUserId
    {
      get
      {
        return m_IdentifyByGuid;
      }
    }

    public Guid UserId
    {
      get
      {
        return m_UserId;
      }
    }

    public string UserName
    {
      get
      {
        return m_UserName;
      }
    }

    public string UserDomain
    {
      get
      {
        return m_UserDomain;
      }
    }

    public override bool Equals(object obj)
    {
      UserProfileId other = obj as UserProfileId;
      if (other == null)
      {
        return false;
      }

      if (m_IdentifyByGuid != other.m_IdentifyByGuid)
      {
        return false;
      }
      else if (m_IdentifyByGuid)
      {
        return m_UserId.Equals(other.m_UserId);
      }
      else
      {
        return
          (string.Compare(m_UserName, other.m_UserName, true, System.Globalization.CultureInfo.InvariantCulture) == 0 &&
          string.Compare(m_UserDomain, other.m_UserDomain, true, System.Globalization.CultureInfo.InvariantCulture) == 0);
      }
    }

    /// <summary>
    /// Lowercases with the invariant culture to match the case-insensitive Equals, and null or
    /// empty parts contribute 0. The XOR makes swapped values collide: name x with domain y hashes
    /// the same as name y with domain x.
    /// </summary>
    public override int GetHashCode()
    {
      if (m_IdentifyByGuid)
      {
        return m_UserId.GetHashCode();
      }

      int userNameHashCode = 0;
      int userDomainHashCode = 0;

      if (!string.IsNullOrEmpty(m_UserName))
      {
        userNameHashCode = m_UserName.ToLowerInvariant().GetHashCode();
      }

      if (!string.IsNullOrEmpty(m_UserDomain))
      {
        userDomainHashCode = m_UserDomain.ToLowerInvariant().GetHashCode();
      }

      return userNameHashCode ^ userDomainHashCode;
    }

    /// <summary>
    /// Name mode gives DOMAIN\name. Passed back as userName with an empty domain, the constructor
    /// splits it apart again, as long as the domain holds no backslash.
    /// </summary>
    public override string ToString()
    {
      if (m_IdentifyByGuid)
      {
        return m_UserId.ToString();
      }
      else
      {
        return m_UserDomain + "\\" + m_UserName;
      }
    }

    /// <summary>
    /// Reads ByUserId first and then only that mode's fields, in the same order WriteTo writes
    /// them. Fields of the other mode keep their previous values.
    /// </summary>
    public void ReadFrom(ICmSerializationSource source)
    {
      source.ReadBoolean("ByUserId", out m_IdentifyByGuid);
      if (m_IdentifyByGuid)
      {
        source.ReadGuid("UserId", ref m_UserId);
      }
      else
      {
        source.ReadString("Domain", out m_UserDomain);
        source.ReadString("Name", out m_UserName);
      }
    }

    public void WriteTo(ICmSerializationTarget target)
    {
      target.WriteBoolean("ByUserId", m_IdentifyByGuid);
      if (m_IdentifyByGuid)
      {
        target.WriteGuid("UserId", m_UserId);
      }
      else
      {
        target.WriteString("Domain", m_UserDomain);
        target.WriteString("Name", m_UserName);
      }
    }
  }

  /// <summary>
  /// Pairs a profile owner with a LastWriteTime, with no checks on either.
  /// </summary>
  [CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true)]
  public class UserProfileInfo
  {
    [CmDataMember(MemberName = "UserProfileId")]
    [ProtoMember(1)]
    UserProfileId m_UserProfileId;

    [ProtoMember(2)]
    [CmDataMember(MemberName = "LastWriteTime")]
    DateTime m_LastWriteTime;

    public UserProfileInfo()
    {
    }

    public UserProfileId UserProfileId
    {
      get
      {
        return m_UserProfileId;
      }
      set
      {
        m_UserProfileId = value;
      }
    }

    public DateTime LastWriteTime
    {
      get
      {
		return m_LastWriteTime;
      }
      set
      {
		m_LastWriteTime = value;
      }
    }
  }

  /// <summary>
  /// One named setting. m_Value holds the markup inside the Value element that a CmDataWriter
  /// produces for the stored object; GetValue turns it back into an object.
  /// </summary>
  [CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true)]
  public class UserProfileRecord : ICmSerializable
  {
    /// <summary>
    /// LastChanged defaults to the local time of creation; UpdateRecord and ComparerByTime compare
    /// these stamps.
    /// </summary>
    public UserProfileRecord()
    {
      m_LastChanged = DateTime.Now;
    }

    public UserProfileRecord(string name)
    {
      m_Name = name;
      m_LastChanged = DateTime.Now;
    }

    /// <summary>
    /// Keeps the source's LastChanged rather than the current time, so a copy does not look newer
    /// than its original.
    /// </summary>
    public UserProfileRecord(UserProfileRecord other)
    {
      if (other == null)
      {
        throw new ArgumentNullException("other");
      }

      m_Name = other.m_Name;
      m_Value = other.m_Value;
      m_LastChanged = other.m_LastChanged;
    }


    public UserProfileRecord(string name, object obj)
    {
      m_Name = name;
      SetValue(obj);
      m_LastChanged = DateTime.Now;
    }

    [CmDataMember(MemberName = "Name")]
    [ProtoMember(1)]
    string m_Name;

    /// <summary>
    /// This field has no CmDataMember attribute; its XML form goes through ReadFrom and WriteTo
    /// below.
    /// </summary>
    [ProtoMember(2)]
    string m_Value;

    [CmDataMember(MemberName = "LastChanged")]
    [ProtoMember(3)]
    DateTime m_LastChanged;


    public string Name
    {
      get
      {
        return m_Name;
      }
      set
      {
        m_Name = value;
      }
    }

    public string Value
    {
      get
      {
        return m_Value;
      }
      set
      {
        m_Value = value;
      }
    }

    public DateTime LastChanged
    {
      get
      {
        return m_LastChanged;
      }
      set
      {
        m_LastChanged = value;
      }
    }

    /// <summary>
    /// Serializes obj under the name Value and keeps only the markup inside CmData/Value, dropping
    /// the wrapper elements that GetValue rebuilds. A null obj clears the value. LastChanged is not
    /// touched here; WriteSetting sets it itself.
    /// </summary>
    public void SetValue(object obj)
    {
      if (obj == null)
      {
        m_Value = null;
        return;
      }

      var datawriter = new CmDataWriter();
      datawriter.Target.WriteObject("Value", obj);

      XmlNode cmdata = datawriter.XmlDocument["CmData"];
      XmlNode valueNode = cmdata["Value"];

      m_Value = valueNode.InnerXml;
    }

    /// <summary>
    /// Rebuilds a CmData root with a Value child holding the stored markup and reads it into the
    /// existing obj, with obj's runtime type as the only known type. A null obj throws even when
    /// nothing is stored. With no value stored, it returns false and leaves obj unchanged.
    /// </summary>
    public bool GetValue(object obj)
    {
      if (obj == null)
      {
        throw new ArgumentNullException("obj");
      }

      if (m_Value == null)
      {
        return false;
      }

      XmlDocument curDoc = new XmlDocument();
      XmlNode cmDataNode = curDoc.CreateElement("CmData");
      curDoc.AppendChild(cmDataNode);
      XmlNode valueNode = curDoc.CreateElement("Value");
      valueNode.InnerXml = m_Value;
      cmDataNode.AppendChild(valueNode);

      var knownTypes = new List<Type>();
      knownTypes.Add(obj.GetType());
      var datareader = new CmDataReader(curDoc, knownTypes);
      datareader.Source.ReadObject<object>("Value", obj, true);

      return true;
    }

    /// <summary>
    /// Combines the same three fields that Equals compares, so equal records hash alike.
    /// </summary>
    public override int GetHashCode()
    {
      var nameHashCode = m_Name == null ? 0 : m_Name.GetHashCode();
      var valueHashCode = m_Value == null ? 0 : m_Value.GetHashCode();
      var changeHashCode = m_LastChanged.GetHashCode();

      return nameHashCode ^ valueHashCode ^ changeHashCode;
    }

    /// <summary>
    /// String == is ordinal and case-sensitive here, unlike UserProfileId. Records with the same
    /// name and value but a different LastChanged are not equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      UserProfileRecord other = obj as UserProfileRecord;
      if (other == null)
      {
        return false;
      }

      if (this.m_Name != other.m_Name)
      {
        return false;
      }

      if (this.m_Value != other.m_Value)
      {
        return false;
      }

      if (this.m_LastChanged != other.m_LastChanged)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// An absent Value element leaves m_Value null, so a record whose value was empty reads back as
    /// null.
    /// </summary>
    public void ReadFrom(ICmSerializationSource source)
    {
      if (!source.ReadXmlData("Value", ref m_Value, false))
      {
        m_Value = null;
      }
    }

    /// <summary>
    /// Null and empty values are both skipped, so nothing is written for them.
    /// </summary>
    public void WriteTo(ICmSerializationTarget target)
    {
      if (!string.IsNullOrEmpty(m_Value))
      {
        target.WriteXmlData("Value", m_Value);
      }
    }
  }

  /// <summary>
  /// A change to one record of one user: either a full copy of the record or, with Delete set, a
  /// record holding only its name. SkipConstructor makes protobuf create instances without running
  /// any constructor.
  /// </summary>
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor=true)]
  [CmDataContract]
  public class UserProfileRecordEntry
  {
    private UserProfileRecordEntry()
    {
    }

    /// <summary>
    /// Always stores a new record rather than the caller's, so later edits to the original do not
    /// alter the entry. For a delete, the copy's value is null and its LastChanged is the current
    /// time, not the deleted record's timestamp.
    /// </summary>
    public UserProfileRecordEntry(UserProfileId user, UserProfileRecord record, bool delete)
    {
      if (user == null)
      {
        throw new ArgumentNullException("user");
      }

      if (record == null)
      {
        throw new ArgumentNullException("record");
      }

      m_User = user;
      m_Delete = delete;
      if (m_Delete)
      {
        m_Record = new UserProfileRecord(record.Name);
      }
      else
      {
        m_Record = new UserProfileRecord(record);
      }
    }

    public UserProfileRecordEntry(UserProfileId user, UserProfileRecord record)
      : this(user, record, false)
    {
    }

    /// <summary>
    /// Builds a delete entry; the temporary record made here only supplies the name.
    /// </summary>
    public UserProfileRecordEntry(UserProfileId user, string name)
      : this(user, new UserProfileRecord(name), true)
    {
    }

    [ProtoMember(1)]
    [CmDataMember(MemberName = "User")]
    UserProfileId m_User;

    [ProtoMember(2)]
    [CmDataMember(MemberName = "Record")]
    UserProfileRecord m_Record;

    [ProtoMember(3)]
    [CmDataMember(MemberName = "Delete")]
    bool m_Delete;

    public UserProfileId User
    {
      get
      {
        return m_User;
      }
    }

    /// <summary>
    /// In case of a delete/remove record entry, the record only carries the name.
    /// </summary>
    public UserProfileRecord Record
    {
      get
      {
        return m_Record;
      }
    }

    /// <summary>
    /// Indicates that the record with name Record.Name is to be deleted.
    /// </summary>
    public bool Delete
    {
      get
      {
        return m_Delete;
      }
    }

    /// <summary>
    /// Orders entries by their record's LastChanged, oldest first. Null entries and entries without
    /// a record sort before all others and compare equal to each other.
    /// </summary>
    public class ComparerByTime : IComparer<UserProfileRecordEntry>
    {
      static UserProfileRecord RecordOf(UserProfileRecordEntry e)
      {
        if (e == null)
        {
          return null;
        }

        return e.Record;
      }

      public int Compare(UserProfileRecordEntry x, UserProfileRecordEntry y)
      {
        var rx = RecordOf(x);
        var ry = RecordOf(y);
        if (rx == null && ry == null)
        {
          return 0;
        }
        else if (rx == null)
        {
          return -1;
        }
        else if (ry == null)
        {
          return 1;
        }

        return rx.LastChanged.CompareTo(ry.LastChanged);
      }
    }
  }

  /// <summary>
  /// Keys records by Name in a Dictionary with the default case-sensitive comparer. With
  /// SkipConstructor, protobuf-net builds instances without running the field initializer, so
  /// m_Records can be null, and most members check for that.
  /// </summary>
  [CmDataContract]
  [ProtoContract(UseProtoMembersOnly = true, SkipConstructor=true)]
  public class UserProfileRecords : ICmSerializable
  {
    public UserProfileRecords()
    {
    }

    [ProtoMember(1)]
    Dictionary<string, UserProfileRecord> m_Records = new Dictionary<string, UserProfileRecord>();

    /// <summary>
    /// Returns the live Values collection, not a copy; changing the dictionary while it is being
    /// enumerated throws.
    /// </summary>
    public IEnumerable<UserProfileRecord> Records
    {
      get
      {
        return m_Records.Values;
      }
    }

    /// <summary>
    /// Determines if this container contains a record with the specified name.
    /// </summary>
    /// <param name="settingName">A string identifying the setting.</param>
    /// <returns>True, if the container contains a record with the specified name.</returns>
    public bool ContainsSetting(string settingName)
    {
      if (settingName == null)
      {
        return false;
      }
      if (m_Records == null)
      {
        return false;
      }

      return m_Records.ContainsKey(settingName);
    }

    /// <summary>
    /// Find a record with the specified name in this container.
    /// </summary>
    /// <param name="settingName">A string identifying the setting.</param>
    /// <returns>The desired record if it could be found, null otherwise.</returns>
    public UserProfileRecord FindRecord(string settingName)
    {
      if (settingName == null)
      {
        return null;
      }
      if (m_Records == null)
      {
        return null;
      }

      UserProfileRecord record;
      if (!m_Records.TryGetValue(settingName, out record))
      {
        return null;
      }

      return record;
    }

    /// <summary>
    /// Attempts to read data from the setting with the specified name and replaces
    /// the contents of the specified CmData setting object with the retrieved data.
    /// </summary>
    /// <param name="settingName">A string identifying the setting.</param>
    /// <param name="settingObject">A setting object. This setting object must implement
    /// ICmSerializable or be marked with the CmDataContract attribute to ensure successful
    /// deserialization from XML.</param>
    /// <returns>True if the data has successfully been read from the setting object, false if the
    /// setting object has not been defined yet.</returns>
    public bool ReadSetting(string settingName, object settingObject)
    {
      if (settingName == null)
      {
        throw new ArgumentNullException("settingName");
      }
      if (settingObject == null)
      {
        throw new ArgumentNullException("settingObject");
      }

      if (m_Records == null)
      {
        return false;
      }

      if (!m_Records.ContainsKey(settingName))
      {
        return false;
      }

      // Returns false both when the name is missing and when the record exists but holds no value,
      // as reported by GetValue.
      var record = m_Records[settingName];
      return record.GetValue(settingObject);
    }

    /// <summary>
    /// Creates a new settings record with the specified name or updates the existing record
    /// with the specified name to contain the data from the specified settings object.
    /// </summary>
    /// <param name="settingName">A string identifying the setting.</param>
    /// <param name="settingObject">A setting object.</param>
    /// <returns>The new setting record.</returns>
    public UserProfileRecord WriteSetting(string settingName, object settingObject)
    {
      if (settingName == null)
      {
        throw new ArgumentNullException("settingName");
      }
      if (settingObject == null)
      {
        throw new ArgumentNullException("settingObject");
      }

      if (m_Records == null)
      {
        m_Records = new Dictionary<string, UserProfileRecord>();
      }

      // An existing record is changed in place and stamped with the current time, so references
      // handed out earlier see the new value. The record returned is the stored instance itself.
      UserProfileRecord record;
      if (m_Records.ContainsKey(settingName))
      {
        record = m_Records[settingName];
        record.SetValue(settingObject);
        record.LastChanged = DateTime.Now;
      }
      else
      {
        record = new UserProfileRecord(settingName, settingObject);
        m_Records[settingName] = record;
      }

      return record;
    }

    /// <summary>
    /// Removes the record with the specified name.
    /// </summary>
    /// <param name="settingName">A string identifying the setting.</param>
    /// <returns>The record that was deleted, null if no such record exists or no settings container
    /// has been created yet.</returns>
    public UserProfileRecord DeleteRecord(string settingName)
    {
      if (settingName == null)
      {
        throw new ArgumentNullException("settingName");
      }
      if (m_Records == null)
      {
        return null;
      }

      if (!m_Records.ContainsKey(settingName))
      {
        return null;
      }

      // Returns the removed instance itself.
      var record = m_Records[settingName];
      m_Records.Remove(settingName);
      return record;
    }

    /// <summary>
    /// Inserts or updates a record depending on its LastChanged timestamp.
    /// </summary>
    /// <param name="record">A changed record.</param>
    /// <returns>True if the record's changes are now set in the container,
    /// false if the existing record's timestamp is more recent than the 
    /// passed record's.</returns>
    public bool UpdateRecord(UserProfileRecord record)
    {
      // Merges by timestamp: the newer record wins, and a tie goes to the incoming one. An
      // existing 10:00 record is replaced by an incoming 10:00 or 10:01 record, but kept against
      // 09:59, which returns false. The passed instance itself is stored, not a copy.
      var settingName = record.Name;

      if (m_Records == null)
      {
        m_Records = new Dictionary<string, UserProfileRecord>();
      }

      if (!m_Records.ContainsKey(settingName))
      {
        m_Records.Add(settingName, record);
        return true;
      }

      UserProfileRecord existingRecord = m_Records[settingName];
      if (existingRecord.LastChanged <= record.LastChanged)
      {
        m_Records[settingName] = record;
        return true;
      }
      else
      {
        return false;
      }
    }

    public void ReadFrom(ICmSerializationSource source)
    {
      // Replaces all content with the Records list; when two records share a name, the later one
      // in the list wins.
      m_Records.Clear();

      source.RegisterKnownObject(typeof(UserProfileRecord));

      List<UserProfileRecord> list = new List<UserProfileRecord>();
      list = source.ReadObject<List<UserProfileRecord>>("Records", list, false);

      // WriteTo omits the Records element for an empty container, and this check covers a read
      // that yields no list.
      if (list != null)
      {
        foreach (var record in list)
        {
          m_Records[record.Name] = record;
        }
      }
    }

    public void WriteTo(ICmSerializationTarget target)
    {
      if (m_Records == null)
      {
        return;
      }

      // The list is a copy of the values in the dictionary's enumeration order, so the stored
      // records are written without changing the dictionary.
      List<UserProfileRecord> records = new List<UserProfileRecord>(m_Records.Values);
      if (records.Count > 0)
      {
        target.WriteObject("Records", records);
      }
    }

  }
}
