using System;
using System.ComponentModel;
using System.Globalization;

using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
  /// <summary>
  /// Settings concerning the auto repeat of a <see cref="IGroupDescriptor"/>.
  /// </summary>
  [CmDataContract]
  internal class AutoRepeatGroupSettings : IAutoRepeatGroupSettings, INotifyPropertyChanged, ICmFormattedSerializable, ICmSerializable
  {
    #region Fields

    /// <summary>
    /// A group size of 1 is the default, and the GroupSize setter never accepts less.
    /// </summary>
    private bool m_IsModified = false;
    private bool m_IsGroupingEnabled = false;
    private string m_SortFormula = string.Empty;
    private int m_GroupSize = 1;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets a flag whether the settings were modified.
    /// </summary>
    public bool IsModified
    {
      get { return m_IsModified; }
      set
      {
        // Notifications fire only on a real change, so assigning the same value again is silent.
        if (m_IsModified != value)
        {
          m_IsModified = value;
          NotifyPropertyChanged(nameof(IsModified));
        }
      }
    }

    /// <summary>
    /// Gets or sets a flag whether grouping of this <see cref="IGroupDescriptor"/> is enabled.
    /// </summary>
    public bool IsGroupingEnabled
    {
      get
      {
        return m_IsGroupingEnabled;
      }
      set
      {
        if (value != m_IsGroupingEnabled)
        {
          m_IsGroupingEnabled = value;
          // IsModified is set before this property's own notification, so listeners see the
          // modified flag already raised when they react.
          IsModified = true;
          NotifyPropertyChanged(nameof(IsGroupingEnabled));
        }
      }
    }

    /// <summary>
    /// Gets or sets the size of the groups.
    /// </summary>
    public int GroupSize
    {
      get { return m_GroupSize; }
      set
      {
        if (value != m_GroupSize)
        {
          // The check runs only for a new value, so assigning the current size again never throws.
          // Zero and negatives are rejected.
          if (value < 1)
          {
            throw new ArgumentException(
              string.Format(
                CultureInfo.CurrentCulture,
                Resources.ERR_VALUE_TOO_SMALL,
                value
              )
            );
          }

          m_GroupSize = value;
          IsModified = true;
          NotifyPropertyChanged(nameof(GroupSize));
        }
      }
    }

    /// <summary>
    /// Gets or sets the sort formula.
    /// </summary>
    public string SortFormula
    {
      get { return m_SortFormula; }
      set
      {
        if (value != m_SortFormula)
        {
          m_SortFormula = value;
          IsModified = true;
          NotifyPropertyChanged(nameof(SortFormula));
        }
      }
    }

    #endregion // Properties

    #region INotifyPropertyChanged Members

    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Sends a <see cref="PropertyChanged"/> event to all processors.
    /// </summary>
    /// <param name="propertyName">The name of the changed property.</param>
    protected void NotifyPropertyChanged(string propertyName)
    {
      // The handler is copied to a local so that an unsubscribe between the null test and the call
      // cannot make the call fail.
      PropertyChangedEventHandler lhandler = PropertyChanged;
      if (lhandler != null)
      {
        lhandler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #endregion // INotifyPropertyChanged Members

    #region ICmFormattedSerializable Members

    /// <summary>
    /// Serializes the settings.
    /// </summary>
    /// <param name="target">The target to serialize into.</param>
    public void WriteTo(ICmFormattedSerializationTarget target)
    {
      target.WriteYesNo(Resources.AutoRepeatGroupSettings_IsGroupingEnabled_DisplayName, IsGroupingEnabled);
      // The formatted output is for people, with localized labels and current-culture numbers. The
      // keys below stay fixed so that ReadFrom can find them.
      target.WriteProperty(
        Resources.AutoRepeatGroupSettings_GroupSize_DisplayName,
        Convert.ToString(GroupSize, CultureInfo.CurrentCulture));
      target.WriteProperty(Resources.AutoRepeatGroupSettings_SortFormula_DisplayName, m_SortFormula);
    }

    #endregion // ICmFormattedSerializable Members

    #region ICmSerializable Members

    /// <summary>
    /// Deserializes the settings.
    /// </summary>
    /// <param name="source">The source to deserialize from.</param>
    public void ReadFrom(ICmSerializationSource source)
    {
      // Reading assigns the fields directly, so no notification is raised and IsModified is left
      // as it was.
      source.ReadBoolean("IsGroupingEnabled", out m_IsGroupingEnabled, true);
      source.ReadInteger("GroupSize", out m_GroupSize, true);
      source.ReadString("SortFormula", out m_SortFormula, true);
      // A missing or null formula becomes empty, as in the field default.
      if (m_SortFormula == null)
        m_SortFormula = string.Empty;
    }

    /// <summary>
    /// Serializes the settings.
    /// </summary>
    /// <param name="target">The target to serialize into.</param>
    public void WriteTo(ICmSerializationTarget target)
    {
      target.WriteBoolean("IsGroupingEnabled", m_IsGroupingEnabled);
      target.WriteInteger("GroupSize", m_GroupSize);
      target.WriteString("SortFormula", m_SortFormula);
    }

    #endregion // ICmSerializable Members

    /// <summary>
    /// Updates <see cref="IGroupDescriptor"/>'s auto repeat group settings from another source.
    /// </summary>
    /// <param name="other">The source to update from.</param>
    internal void Update(IAutoRepeatGroupSettings other)
    {
      // The setters run in order. If GroupSize throws, IsGroupingEnabled has already been copied.
      IsGroupingEnabled = other.IsGroupingEnabled;
      GroupSize = other.GroupSize;
      SortFormula = other.SortFormula;
    }
  }
}
