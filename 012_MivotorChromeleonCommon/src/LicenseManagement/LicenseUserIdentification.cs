namespace Mivotor.Chromeleon.Common.LicenseManagement
{
  using System;
  using System.Globalization;

  using Mivotor.Chromeleon.Common.LicenseManagement.Utilities;
  using Mivotor.Chromeleon.Common.UserManagement;
  using Mivotor.Chromeleon.Common.UserManagement.Data;
  using Mivotor.Chromeleon.Common.UserManagement.Logon;
  using Mivotor.Common.Serialization;

  /// <remarks>
  /// Documentation see online help:
  /// "Access Chromeleon Programmatically/Chromeleon Task SDK/License Management/API.../License Interfaces ..."
  /// </remarks>
  [CmDataContract]
  public class LicenseUserIdentification : ICmExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged, IConfigurationRelevant
  {
    /// <summary>
    /// Instantiates a new LicenseUserIdentification object.
    /// </summary>
    /// <param name="type"> The type of license user identification. </param>
    /// <param name="id"> The ID of the license user identification. </param>
    /// <param name="name"> The name of the license user identification. </param>
    public LicenseUserIdentification(LicenseUserIdentificationType type, Guid id, string name)
    {
      // The adapter is assigned before the switch because the switch reads it through the Type
      // property.
      m_Type = new EnumSerializationAdapter<LicenseUserIdentificationType>(type);
      switch (Type)
      {
        case LicenseUserIdentificationType.ChromeleonUser:
          // A ChromeleonUser is identified by its Guid alone; the name is kept for display and may
          // be null.
          if (id == Guid.Empty)
            throw new ArgumentException("Parameter id must not be empty");

          m_Id = id;
          m_Name = name;
          break;

        case LicenseUserIdentificationType.WindowsUser:
        case LicenseUserIdentificationType.ChromeleonInstrumentController:
        case LicenseUserIdentificationType.ChromeleonClientStation:
          if (name == null)
            throw new ArgumentNullException("name");

          if (String.IsNullOrEmpty(name))
            throw new ArgumentException("Parameter name must not be empty.");

          // Name-based types always store Guid.Empty and drop the given id, so equality and
          // hashing depend on the name only.
          m_Id = Guid.Empty;
          m_Name = name;
          break;

        // None keeps Guid.Empty and a null name, unlike the parameterless constructor, which sets
        // the name to String.Empty.
        case LicenseUserIdentificationType.None:
          break;

        // Other type values throw only when the name is null or empty.
        default:
          if (String.IsNullOrEmpty(name))
            throw new ArgumentException("Parameter type: LicenseUserIdentificationType." + type.ToString() + " not supported.");
          break;
      }
    }

    /// <summary>
    /// Instantiates a new LicenseUserIdentification object.
    /// </summary>
    public LicenseUserIdentification()
    {
      m_Type = new EnumSerializationAdapter<LicenseUserIdentificationType>(LicenseUserIdentificationType.None);
      m_Id = Guid.Empty;
      m_Name = String.Empty;
    }

    /// <summary>
    /// Instantiates a new LicenseUserIdentification object from the given parameter.
    /// </summary>
    /// <param name="other"> The LicenseUserIdentification copied from. </param>
    public LicenseUserIdentification(LicenseUserIdentification other)
    {

      // other must not be null. Its values are copied without the checks of the main constructor.
      m_Type = new EnumSerializationAdapter<LicenseUserIdentificationType>(other.Type);
      m_Name = other.Name;
      m_Id = other.Id;
    }

    [CmDataMember(MemberName = "LicenseUserIdentificationType")]
    private readonly EnumSerializationAdapter<LicenseUserIdentificationType> m_Type;

    /// <summary>
    /// Describes the type of this LicenseUserIdentification.
    /// </summary>
    public LicenseUserIdentificationType Type
    {
      get
      {
        // A missing adapter reads as None.
        return (m_Type == null) ? LicenseUserIdentificationType.None : m_Type.Value;
      }
    }

    [CmDataMember(MemberName = "ConsumerIdentification")]
    private Guid m_Id;

    [CmDataMember(MemberName = "ConsumerName")]
    private readonly string m_Name;

    /// <summary>
    /// Gets the name of the LicenseUserIdentification.
    /// </summary>
    public string Name
    {
      get { return m_Name; }
    }

    /// <summary>
    /// Gets the ID of the LicenseUserIdentification.
    /// </summary>
    public Guid Id
    {
      get { return m_Id; }
    }

    /// <summary>
    /// Represents the event of a LicenseUserIdentification being changed.
    /// </summary>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Represents the event of a LicenseUserIdentification needing to be saved. Raises the SaveRequested event
    /// </summary>
    public event EventHandler SaveRequested;

    private void OnPropertyChanged ([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    private void OnSaveRequested()
    {
      if (SaveRequested != null)
        SaveRequested(this, EventArgs.Empty);
    }

    /// <summary>
    /// Serves as a hash function for a Chromeleon Server Type 2 license user identification object.
    /// </summary>
    /// <returns> A hash code for the license user identification object. </returns>
    public override int GetHashCode()
    {
      // Must agree with Equals. Name-based types hash the upper-cased invariant name, so "Admin"
      // and "ADMIN", which Equals treats as equal, share a hash code. This matters because
      // identities are dictionary keys in LicenseUserFilter.
      switch (Type)
      {
        case LicenseUserIdentificationType.None:
          return 0;
        case LicenseUserIdentificationType.ChromeleonUser:
          return m_Id.GetHashCode();
        case LicenseUserIdentificationType.WindowsUser:
        case LicenseUserIdentificationType.ChromeleonInstrumentController:
        case LicenseUserIdentificationType.ChromeleonClientStation:
          return m_Name.ToUpperInvariant().GetHashCode();
        // Other types fall back to reference identity, matching the base.Equals branch in Equals.
        default:
          return base.GetHashCode();
      }
    }

    /// <summary>
    /// Determines whether the specified object is equal to the LicenseUserIdentification.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns>
    /// <b>true</b> if the specified <b>object</b> is equal to the <b>LicenseUserIdentification</b>; <b>false</b> otherwise.
    /// </returns>
    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      LicenseUserIdentification other = obj as LicenseUserIdentification;
      if (other == null)
        return false;

      // Identities of different types never match, even when they have the same name.
      if (Type != other.Type)
        return false;

      switch (Type)
      {
        case LicenseUserIdentificationType.None:
          // All None identities are equal to each other.
          return true;

        case LicenseUserIdentificationType.ChromeleonUser:
          // The name is ignored, so two ChromeleonUser identities with the same Id and different
          // names are equal.
          return m_Id == other.m_Id;

        case LicenseUserIdentificationType.WindowsUser:
        case LicenseUserIdentificationType.ChromeleonInstrumentController:
        case LicenseUserIdentificationType.ChromeleonClientStation:
          return string.Compare(m_Name, other.m_Name, true, CultureInfo.InvariantCulture) == 0;
        default:
          return base.Equals(obj);
      }
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>
    /// A string that represents the current object.
    /// </returns>
    public override string ToString()
    {
      switch (Type)
      {
        case LicenseUserIdentificationType.None:
          return Properties.Resources.LicenseUser_None;

        case LicenseUserIdentificationType.ChromeleonUser:
          string userString;

          // Any failure in the user lookup falls back to the stored name instead of propagating.
          try
          {
            UserData userData = LogonData.FindUser(m_Id);
            if (userData == null)
              userString = m_Name;
            else
              userString = userData.ToCombinedString ();
          }
          catch
          {
            userString = m_Name;
          }

          return string.Format(CultureInfo.CurrentCulture, Mivotor.Chromeleon.Common.Properties.Resources.LicenseUser_ChromeleonUser, userString);

        case LicenseUserIdentificationType.WindowsUser:
          return string.Format(CultureInfo.CurrentCulture, Mivotor.Chromeleon.Common.Properties.Resources.LicenseUser_WindowsUser, m_Name);

        case LicenseUserIdentificationType.ChromeleonClientStation:
          return string.Format(CultureInfo.CurrentCulture, Mivotor.Chromeleon.Common.Properties.Resources.LicenseUser_ClientStation, m_Name);

        case LicenseUserIdentificationType.ChromeleonInstrumentController:
          return string.Format(CultureInfo.CurrentCulture, Mivotor.Chromeleon.Common.Properties.Resources.LicenseUser_InstrumentController, m_Name);

        default:
          // Other types show the enum value name.
          return m_Type.ValueName;
      }
    }

    ///<summary>
    /// This field contains the serialization extension data for this object.
    ///</summary>
    /// <c>ExtensibleDataObject</c>
    public CmExtensionDataObject ExtensionData { get; set; }

  }
}
