using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
  /// <summary>
  /// Specifies the linking options of chromatogram elements.
  /// </summary>
  [CmDataContract(SerializeDataMember = false)]
  public class ChromatogramLinkSettings : LinkSettings
  {
    #region Construction

    /// <summary>
    /// Creates an instance of the class <see cref="ChromatogramLinkSettings"/>.
    /// </summary>
    /// <param name="supportedLinkOptions">The set of supported link options.</param>
    public ChromatogramLinkSettings(ChromatogramLinkOptions supportedLinkOptions)
    {
      // Only the supported options are fixed here; the three link flags start as false.
      m_SupportedLinkOptions = supportedLinkOptions;
    }

    /// <summary>
    /// Used only by Clone. The copy gets its flags and linked source id through Update, and so
    /// through the property setters.
    /// </summary>
    private ChromatogramLinkSettings(ChromatogramLinkSettings other)
    {
      if (other == null)
        throw new ArgumentNullException("other");

      m_SupportedLinkOptions = other.m_SupportedLinkOptions;
      Update(other);
    }
    #endregion

    #region Public properties

    /// <summary>
    /// Gets or sets a value indicating whether the zoom area is linked.
    /// </summary>
    /// <remarks>
    /// If this property is set to true, the zoom area of the chromatogram plot will be linked to another plot.
    /// </remarks>
    public const string PropertyLinkByChromatogramZoomArea = "LinkByChromatogramZoomArea";
    public bool LinkByChromatogramZoomArea
    {
      get { return m_LinkByChromatogramZoomArea; }
      set
      {
        // A notification is raised only on a real change, so assigning the current value again is
        // silent.
        if (value != m_LinkByChromatogramZoomArea)
        {
          m_LinkByChromatogramZoomArea = value;
          NotifyPropertyChanged(PropertyLinkByChromatogramZoomArea);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the multiple peak selection in the chromatogram plot is linked.
    /// </summary>
    /// <remarks>
    /// If this property is set to true, the multiple peak selection in the chromatogram plot will be linked to another plot.
    /// </remarks>
    public const string PropertyLinkByMultiplePeakSelection = "LinkByMultiplePeakSelection";
    public bool LinkByMultiplePeakSelection
    {
      get { return m_LinkByMultiplePeakSelection; }
      set
      {
        if (value != m_LinkByMultiplePeakSelection)
        {
          m_LinkByMultiplePeakSelection = value;
          NotifyPropertyChanged(PropertyLinkByMultiplePeakSelection);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the chromatogram overlays are linked.
    /// </summary>
    /// <remarks>
    /// If this property is set to true, the chromatogram overlays of the chromatogram plot will be linked to another plot.
    /// </remarks>
    public const string PropertyLinkByChromatogramOverlays = "LinkByChromatogramOverlays";
    public bool LinkByChromatogramOverlays
    {
      get { return m_LinkByChromatogramOverlays; }
      set
      {
        if (value != m_LinkByChromatogramOverlays)
        {
          m_LinkByChromatogramOverlays = value;
          NotifyPropertyChanged(PropertyLinkByChromatogramOverlays);
        }
      }
    }

    /// <summary>
    /// Gets the link source type which is LinkSourceType.Chromatogram.
    /// </summary>
    public override LinkSourceType LinkSourceType
    {
      get { return LinkSourceType.Chromatogram; }
    }

    /// <summary>
    /// Gets the supported link options.
    /// </summary>
    public ChromatogramLinkOptions SupportedLinkOptions
    {
      get { return m_SupportedLinkOptions; }
    }

    /// <summary>
    /// Determines whether the specified option is supported.
    /// </summary>
    /// <param name="linkOption">The link option to test.</param>
    /// <returns>True, in case the specified option is supported. False otherwise.</returns>
    public bool IsLinkOptionSupported(ChromatogramLinkOptions linkOption)
    {
      // This is true only when every bit of linkOption is in the supported set. For example, with
      // ChromatogramZoomArea | ChromatogramOverlays supported, asking for ChromatogramZoomArea |
      // MultiplePeakSelection gives false. A value with no bits set always gives true.
      if ((SupportedLinkOptions & linkOption) == linkOption)
        return true;

      return false;
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Writes the object settings to the target in a human-readable format.
    /// </summary>
    /// <param name="target"><see cref="ICmFormattedSerializationTarget"/> where the settings are serialized.</param>
    /// <param name="env">The <see cref="IDataPresentationEnvironment"/> provides the context to resolve device-specific serialization.</param>
    public override void WriteTo(ICmFormattedSerializationTarget target, IDataPresentationEnvironment env)
    {
      if (target == null)
        throw new ArgumentNullException("target");

      if (env == null)
        throw new ArgumentNullException("env");

      // The base entries are written first, so they come before the three yes/no rows in the
      // readable summary.
      base.WriteTo(target, env);

      target.WriteYesNo(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.Formatted_LinkSettings_LinkByZoomArea, LinkByChromatogramZoomArea);
      target.WriteYesNo(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.Formatted_LinkSettings_LinkByMultiplePeakSelection, LinkByMultiplePeakSelection);
      target.WriteYesNo(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.Formatted_LinkSettings_LinkByChromatogramOverlays, LinkByChromatogramOverlays);
    }

    /// <summary>
    /// This override method is called from the serialization and 
    /// populates the object with a serialized representation.
    /// </summary>
    /// <param name="source">
    /// <see cref="ICmSerializationSource"/> object containing the serialized representation 
    /// from which the object will be initialized.
    /// </param>
    public override void ReadFrom(ICmSerializationSource source)
    {
      // The fields are read directly rather than through the setters, so loading raises no change
      // notifications.
      base.ReadFrom(source);

      // The keys are the Property* constants shared with WriteTo. Changing a constant's text means
      // data stored under the old key is no longer matched.
      source.ReadBoolean(PropertyLinkByChromatogramZoomArea, ref m_LinkByChromatogramZoomArea, true);
      source.ReadBoolean(PropertyLinkByMultiplePeakSelection, ref m_LinkByMultiplePeakSelection, true);
      source.ReadBoolean(PropertyLinkByChromatogramOverlays, ref m_LinkByChromatogramOverlays, true);
    }

    /// <summary>
    /// This override method is called from the serialization and
    /// serializes the object to the serialization target.
    /// </summary>
    /// <param name="target">
    /// <see cref="ICmSerializationTarget"/> object to the object will be serialized.
    /// </param>
    public override void WriteTo(ICmSerializationTarget target)
    {
      // Keep these keys and fields in step with ReadFrom, or a stored setting will not come back
      // on load.
      base.WriteTo(target);

      target.WriteBoolean(PropertyLinkByChromatogramZoomArea, m_LinkByChromatogramZoomArea);
      target.WriteBoolean(PropertyLinkByMultiplePeakSelection, m_LinkByMultiplePeakSelection);
      target.WriteBoolean(PropertyLinkByChromatogramOverlays, m_LinkByChromatogramOverlays);
    }

    /// <summary>
    /// Returns a cloned instance of the object.
    /// </summary>
    /// <returns>The cloned instance.</returns>
    public override object Clone()
    {
      return new ChromatogramLinkSettings(this);
    }

    /// <summary>
    /// Copies the settings from the specified <see cref="ILinkSettings"/> to this instance.
    /// </summary>
    /// <param name="other">
    /// The <see cref="ILinkSettings"/> object from which the data is copied.
    /// If <c>other</c> is the same instance as <c>this</c>, this method does nothing.
    /// </param>
    /// <exception cref="System.ArgumentException">
    /// Thrown when <c>other</c> isn't a <see cref="ChromatogramLinkSettings"/> object.
    /// </exception>
    public override void Update(ILinkSettings other)
    {
      if (other == null)
        throw new ArgumentNullException("other");

      // Only a ChromatogramLinkSettings is accepted; any other ILinkSettings throws. When other is
      // this instance, each flag setter sees an unchanged value and stays silent.
      var otherSettings = other as ChromatogramLinkSettings;
      if (otherSettings == null)
        throw new ArgumentException("Invalid type: ChromatogramLinkSettings was expected");

      // Assigning through the setters raises one notification per flag that actually changes.
      LinkByChromatogramZoomArea = otherSettings.LinkByChromatogramZoomArea;
      LinkByMultiplePeakSelection = otherSettings.LinkByMultiplePeakSelection;
      LinkByChromatogramOverlays = otherSettings.LinkByChromatogramOverlays;
      LinkedSourceId = other.LinkedSourceId;
    }

    /// <summary>
    /// Compares two <see cref="ChromatogramLinkSettings"/> objects.
    /// </summary>
    /// <param name="linkSettingsA">The first link settings object.</param>
    /// <param name="linkSettingsB">The second link settings object.</param>
    /// <returns>True, if both objects are equal. False otherwise.</returns>
    public static bool IsEqual(ChromatogramLinkSettings linkSettingsA, ChromatogramLinkSettings linkSettingsB)
    {
      if (linkSettingsA == null)
        throw new ArgumentNullException("linkSettingsA");

      if (linkSettingsB == null)
        throw new ArgumentNullException("linkSettingsB");

      // Equality covers the activation state, the three flags and the linked source id.
      // SupportedLinkOptions is not part of the comparison.
      if ((linkSettingsA.IsLinkingActivated == linkSettingsB.IsLinkingActivated) &&
          (linkSettingsA.LinkByChromatogramZoomArea == linkSettingsB.LinkByChromatogramZoomArea) &&
          (linkSettingsA.LinkByMultiplePeakSelection == linkSettingsB.LinkByMultiplePeakSelection) &&
          (linkSettingsA.LinkByChromatogramOverlays == linkSettingsB.LinkByChromatogramOverlays) &&
          (linkSettingsA.LinkedSourceId == linkSettingsB.LinkedSourceId))
      {
        return true;
      }

      return false;
    }
    #endregion

    #region Private fields

    /// <summary>
    /// This is set only by the constructors and has no setter afterwards.
    /// </summary>
    private ChromatogramLinkOptions m_SupportedLinkOptions;
    private bool m_LinkByChromatogramZoomArea;
    private bool m_LinkByMultiplePeakSelection;
    private bool m_LinkByChromatogramOverlays;
    #endregion
  }
}
