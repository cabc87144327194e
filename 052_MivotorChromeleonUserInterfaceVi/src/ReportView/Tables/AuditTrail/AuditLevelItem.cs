/*
 * Pairs each audit level with a display name taken from one localized resource string split on
 * "|", for filter lists and command names. AuditLevelItems builds the list offered for filtering,
 * and ToLocalizedString maps a level to its text by fixed segment positions 0 to 7. Both read the
 * segments by position, so they depend on the resource keeping that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using ReportViewResources = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.AuditTrail
{
  internal class AuditLevelItem
  {
    public AuditLevel AuditLevel
    {
      get
      {
        return m_AuditLevel;
      }
    }

    public string DisplayName
    {
      get
      {
        return m_DisplayName;
      }
    }

    public AuditLevelItem( AuditLevel auditLevel, string displayName )
    {
      m_AuditLevel = auditLevel;
      m_DisplayName = displayName;
    }

    /// <summary>
    /// Returns the display name, so a list or combo box bound to these items shows the localized
    /// text.
    /// </summary>
    public override string ToString()
    {
      return m_DisplayName;
    }

    /// <summary>
    /// Builds Error, Warning, Information and All from segments 0 to 3, and in service mode appends
    /// ServiceInformation from segment 6 last. The resource must split into at least four segments,
    /// or seven when serviceMode is true, or the indexing throws.
    /// </summary>
    public static IList<AuditLevelItem> AuditLevelItems( bool serviceMode )
    {
      var auditLevels = ReportViewResources.AUDIT_TRAIL_FILTER_LEVELS;
      var levels = auditLevels.Split( new [] { "|" }, StringSplitOptions.None );
      var returnValues = new List<AuditLevelItem>();
      returnValues.Add( new AuditLevelItem( AuditLevel.Error, levels[0] ) );
      returnValues.Add( new AuditLevelItem( AuditLevel.Warning, levels[1] ) );
      returnValues.Add( new AuditLevelItem( AuditLevel.Information, levels[2] ) );
      returnValues.Add( new AuditLevelItem( AuditLevel.All, levels[3] ) );
      if ( serviceMode )
      {
        returnValues.Add( new AuditLevelItem( AuditLevel.ServiceInformation, levels[6] ) );
      }

      return returnValues;
    }

    public static string ToLocalizedString( AuditLevel auditLevel )
    {
      var auditLevels = ReportViewResources.AUDIT_TRAIL_FILTER_LEVELS;
      var levels = auditLevels.Split( new [] { "|" }, StringSplitOptions.None );
      switch ( auditLevel )
      {
        case AuditLevel.Error:
          return levels[0];
        case AuditLevel.Warning:
          return levels[1];
        case AuditLevel.Information:
          return levels[2];
        case AuditLevel.All:
          return levels[3];
        case AuditLevel.ErrorPlus:
          return levels[4];
        case AuditLevel.WarningPlus:
          return levels[5];
        case AuditLevel.ServiceInformation:
          return levels[6];
        case AuditLevel.Debug:
          return levels[7];
      }

      // A level without a case falls back to its enum member name, so any level still yields some
      // text.
      return auditLevel.ToString();
    }

    #region Private methods and properties

    private AuditLevel m_AuditLevel;
    private string m_DisplayName;

    #endregion
  }
}
