/*
 * Holds the two selections of the MS detection settings table, which source is shown and which
 * trace is shown, as strings that start at general settings and all traces. Each setter stores a
 * value and raises Changed only when the new text differs from the stored text, ignoring case. The
 * fields are written by the attribute-driven serializer under their property names. WriteTo also
 * emits both values as labelled formatted properties.
 */
#region using -----------------------------------------------------------------
using System;
using System.ComponentModel;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using System.Xml;
#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
      .MsDetectionSettings
{
   [CmDataContract]
   public class MsDetSettingsProperties : ICmFormattedSerializable, ICmExtensibleDataObject, ICM6Deserializable
   {
      public const string GeneralSettingsId = "GeneralSettings";
      public const string AllSettingsId = "AllSettings";
      public const string AllTracesId = "AllTraces";
      public const string QuanTraceId = "Quan";
      public const string CurrentComponentSettingsId = "Current Component";

      [CmDataMember(MemberName = nameof(ShownSource))]
      private String m_ShownSource;

      [CmDataMember(MemberName = nameof(ShownTrace))]
      private String m_ShownTrace;

      /// <summary>
      /// Defaults apply to a freshly built object, before any value is assigned or restored.
      /// </summary>
      public MsDetSettingsProperties()
      {
         m_ShownSource = GeneralSettingsId;
         m_ShownTrace = AllTracesId;
      }

      public String ShownSource
      {
         get { return m_ShownSource; }
         set
         {
            // An equal string that differs only in case is ignored, so setting "quan" while "Quan"
            // is stored keeps "Quan" and raises no Changed.
            if (!String.Equals(value, m_ShownSource, StringComparison.InvariantCultureIgnoreCase))
            {
               m_ShownSource = value;
               OnChanged();
            }
         }
      }

      public String ShownTrace
      {
         get { return m_ShownTrace; }
         set
         {
            if (!String.Equals(value, m_ShownTrace, StringComparison.InvariantCultureIgnoreCase))
            {
               m_ShownTrace = value;
               OnChanged();
            }
         }
      }

      public EventHandler Changed;

      protected void OnChanged()
      {
         // A null check is needed because Changed is null when nothing is attached.
         if (Changed != null)
            Changed(this, EventArgs.Empty);
      }

      public CmExtensionDataObject ExtensionData { get; set; }

      public void ReadXml(XmlNode node)
      {
         // no need to read here
      }

      /// <summary>
      /// Writes the source first and then the trace, each labelled with its resource text.
      /// </summary>
      public void WriteTo(ICmFormattedSerializationTarget target)
      {
         target.WriteProperty(Resources.FORMATTED_SHOWN_MS_DETECTION_SETTINGS, m_ShownSource);
         target.WriteProperty(Resources.FORMATTED_SHOWN_MS_DETECTION_SETTINGS_TRACE, m_ShownTrace);
      }
   }
}
