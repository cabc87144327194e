using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Transactions;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Helper;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Instruments.Client;
using ISignal = Mivotor.Chromeleon.Data.ISignal;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.Properties;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
  ///<summary>
  /// Provides some helper functions for the Contained Objects User Interface
  ///</summary>
  public static class ContainedObjectsHelper
  {
    #region Public Methods

    /// <summary>
    /// Determines authorization and displays the comment dialog if necessary if the audit trail for the
    /// specified data item is enabled and the user has the specified privilege.
    /// </summary>
    /// <param name="dataItem">Data Item</param>
    /// <param name="privilegeId">Privilege ID</param>
    /// <param name="owner">Any object that implements <see cref="IWin32Window"/> that represents the top-level window that will own the modal dialog box.</param>
    /// <returns>
    /// true if the user has the specified privilege and the logon and comment pass the
    /// user specified validation rules; otherwise false.
    /// </returns>
    public static PrivilegedActionResult AuthorizeAndComment(this IDataItem dataItem, string privilegeId,
      IWin32Window owner = null)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      var dataList = new[] { dataItem };
      return AuthorizeAndComment(dataList, new List<string> { privilegeId }, owner);
    }

    /// <summary>
    /// Determines authorization and displays the comment dialog if necessary if the audit trail for the
    /// specified data item is enabled and the user has the specified privilege.
    /// </summary>
    /// <param name="dataItem">Data Item</param>
    /// <param name="privilegeIds">Privilege IDs</param>
    /// <param name="owner">Any object that implements <see cref="IWin32Window"/> that represents the top-level window that will own the modal dialog box.</param>
    /// <returns>
    /// true if the user has the specified privilege and the logon and comment pass the
    /// user specified validation rules; otherwise false.
    /// </returns>
    public static PrivilegedActionResult AuthorizeAndComment(this IDataItem dataItem, IEnumerable<string> privilegeIds,
      IWin32Window owner = null)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      return AuthorizeAndComment(new[] { dataItem }, privilegeIds, owner);
    }

    /// <summary>
    /// Determines authorization and displays the comment dialog if necessary if the audit trail for the
    /// any data item is enabled and the user has the specified privileges.
    /// </summary>
    /// <param name="dataItems">Data Items</param>
    /// <param name="privilegeIds">Privilege IDs</param>
    /// <param name="owner">Any object that implements <see cref="IWin32Window"/> that represents the top-level window that will own the modal dialog box.</param>
    /// <returns>
    /// true if the user has the specified privilege and the logon and comment pass the
    /// user specified validation rules; otherwise false.
    /// </returns>
    public static PrivilegedActionResult AuthorizeAndComment(this IEnumerable<IDataItem> dataItems,
      IEnumerable<string> privilegeIds, IWin32Window owner = null)
    {
      if (dataItems == null)
      {
        throw new ArgumentNullException("dataItems");
      }

      var privilegedActions = dataItems.GetPrivilegedActionsByPrivilegeId(privilegeIds);

      return AuthorizeAndComment(privilegedActions, owner);
    }

    /// <summary>
    /// Determines authorization and displays the comment dialog if necessary if the audit trail for the
    /// specified privileged action is enabled and the user has the specified privileged action.
    /// </summary>
    /// <param name="dataItem">Data Item</param>
    /// <param name="privilegedActionIds">Privileged Action IDs</param>
    /// <param name="owner">Any object that implements <see cref="IWin32Window"/> that represents the top-level window that will own the modal dialog box.</param>
    /// <returns>
    /// true if the user has the specified privileged action and the logon and comment pass the
    /// user specified validation rules; otherwise false.
    /// </returns>
    public static PrivilegedActionResult AuthorizeAndCommentByActionId(this IDataItem dataItem, IEnumerable<string> privilegedActionIds,
      IWin32Window owner = null)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      List<IDataItem> dataItems = new List<IDataItem>() { dataItem };
      var privilegedActions = dataItems.GetPrivilegedActionsById(privilegedActionIds);

      return AuthorizeAndComment(privilegedActions, owner);
    }

    /// <summary>
    /// Determines authorization and displays the comment dialog if necessary if the audit trail for the
    /// specified privileged action is enabled and the user has the specified privileged action.
    /// </summary>
    /// <param name="privilegedActionId">Privileged Action IDs</param>
    /// <param name="owner">Any object that implements <see cref="IWin32Window"/> that represents the top-level window that will own the modal dialog box.</param>
    /// <returns>
    /// true if the user has the specified privileged action and the logon and comment pass the
    /// user specified validation rules; otherwise false.
    /// </returns>
    public static PrivilegedActionResult AuthorizeAndCommentById(string privilegedActionId,
      IWin32Window owner = null)
    {
      return AuthorizeAndCommentById(new[] { privilegedActionId }, owner);
    }

    /// <summary>
    /// Determines authorization and displays the comment dialog if necessary if the audit trail for the
    /// specified privileged action is enabled and the user has the specified privileged action.
    /// </summary>
    /// <param name="privilegedActionIds">Privileged Action IDs</param>
    /// <param name="owner">Any object that implements <see cref="IWin32Window"/> that represents the top-level window that will own the modal dialog box.</param>
    /// <returns>
    /// true if the user has the specified privileged action and the logon and comment pass the
    /// user specified validation rules; otherwise false.
    /// </returns>
    public static PrivilegedActionResult AuthorizeAndCommentById(IEnumerable<string> privilegedActionIds,
    IWin32Window owner = null)
    {
      var privilegedActions = PrivilegedActions.GetById(privilegedActionIds);

      return AuthorizeAndComment(privilegedActions, owner);
    }

    /// <summary>
    /// Shows the authorization and comment dialog for the specified privileged actions.
    /// </summary>
    /// <param name="privilegedActions">Privileged actions.</param>
    /// <param name="owner">Any object that implements <see cref="IWin32Window"/> that represents the top-level window that will own the modal dialog box.</param>
    /// <returns>The result of the dialog, or a successful result if there are no privileged actions.</returns>
    private static PrivilegedActionResult AuthorizeAndComment(IEnumerable<IPrivilegedAction> privilegedActions,
      IWin32Window owner = null)
    {
      // A null or empty set of actions needs no authorization, so success is returned with an
      // empty comment and a new token without showing a dialog.
      if (privilegedActions == null || !privilegedActions.Any())
      {
        return new PrivilegedActionResult(true, string.Empty, new LogonUserToken());
      }

      using (var dialog = new AuthorizationCommentDialog())
      {
        // TopMost keeps the dialog in front of other windows even when the owner is null.
        dialog.TopMost = true;
        dialog.PrivilegedActions = privilegedActions;
        dialog.ShowDialog(owner);
        // The result is read before the dialog is disposed.
        return dialog.PrivilegedActionResult;
      }
    }

    /// <summary>
    /// Determines whether the logon user can access the specified data item.
    /// </summary>
    /// <param name="dataItem">Data Item.</param>
    /// <returns>
    /// true if the user has access to the item or may modify the global security settings
    /// of its organizational unit; otherwise false.
    /// </returns>
    public static bool CanAccessData(this IDataItem dataItem)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      // Any failure while checking access, such as reading the data source, is treated as no
      // access.
      try
      {
        string orgUnit = dataItem.DataSource == null ? null : dataItem.DataSource.OrgUnit;
        // A user holding ModifyGlobalSecuritySettings for the item's organizational unit is
        // granted access even without direct access rights. A null org unit is passed through as
        // it is.
        return dataItem.HasAccess() || LogonData.HasPrivilegeForOrgUnit("ModifyGlobalSecuritySettings", orgUnit);
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Check whether the logon user has privilege to perform the requested operation.
    /// </summary>
    /// <param name="dataItem">target data item</param>
    /// <param name="privilegeId">requested privilege</param>
    /// <returns>true if no privilege should be checked or the user has the requested privilege; otherwise, false</returns>
    public static bool HasItemPrivilege(this IDataItem dataItem, string privilegeId)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      // A null or empty privilege means nothing needs checking, so the operation is allowed.
      if (string.IsNullOrEmpty(privilegeId))
      {
        return true;
      }

      // When user mode is off, no privilege is checked and the operation is always allowed.
      if (LogonData.IsUserModeEnabled)
      {
        try
        {
          AccessCheck.CheckPrivilege(dataItem, privilegeId);
        }
        catch (MissingPrivilegeException ex)
        {
          // The missing privilege is reported here, so callers only see false.
          MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Check whether the logon user has privilege to perform the requested operation.
    /// </summary>
    /// <param name="privilegeId">requested privilege</param>
    /// <returns>true if no privilege should be checked or the user has the requested privilege; otherwise, false</returns>
    public static bool HasUserPrivilege(string privilegeId)
    {
      if (LogonData.IsUserModeEnabled)
      {
        try
        {
          LogonData.CheckPrivilege(privilegeId);
        }
        catch (MissingPrivilegeException ex)
        {
          MissingPrivilegeExceptionHandler.ReportMissingPrivilege(ex);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Determines if <paramref name="dataItem"/> can be renamed.
    /// </summary>
    /// <returns><see langword="True"/> if <paramref name="dataItem"/> can be renamed; otherwise, <see langword="false"/>.</returns>
    public static bool CanRename(IDataItem dataItem)
    {
      bool canRename = !IsReadOnly(dataItem);
      if (canRename && LogonData.IsUserModeEnabled)
      {
        // Is the data item's "rename" privileged action really authorized?
        var privilegedActionId =
          AccessCheck.GetPrivilegeId(dataItem, AccessCheck.PrivilegedOperation.Rename);

        // An item type with no rename privilege can be renamed whenever it is not read-only.
        canRename = string.IsNullOrEmpty(privilegedActionId) ||
                    AccessCheck.HasPrivilege(dataItem, privilegedActionId);
      }

      return canRename;
    }

    /// <summary>
    /// Creates a thumbnail image for the specified injection.
    /// </summary>
    ///
    /// <remarks>
    /// <para>
    /// The thumbnail is the chromatogram for the specified channel.  If the specified channel is null, the
    /// thumbnail is the first chromatogram that has data.
    /// </para>
    /// </remarks>
    ///
    /// <param name="injection">
    /// Injection item.
    /// </param>
    ///
    /// <returns>
    /// The thumbnail image of the injection.
    /// </returns>
    ///
    /// <exception cref="System.ArgumentNullException">
    /// <para>
    /// <paramref name="injection"/> is null.
    /// </para>
    /// </exception>
    public static Image CreateChromatogramThumbnail(IInjection injection)
    {
      if (injection == null)
      {
        throw new ArgumentNullException("injection");
      }

      Image thumbnail = null;
      string errorMessage;

      ISequence injSequence = injection.Parent as ISequence;
      // A thumbnail is produced only when the parent sequence names a preferred channel. Otherwise
      // the result is null, with no fallback to another channel.
      if (injSequence != null && !string.IsNullOrEmpty(injSequence.PreferredChannel))
      {
        IList<IChromatogram> chromatograms = new List<IChromatogram>();
        foreach (var signal in injection.Signals)
        {
          chromatograms.Add(signal.Chromatogram);
        }

        string channelName = string.Empty;
        string preferredChannelName = injection.GetResolvedPreferredChannel();
        foreach (IChromatogram chrom in chromatograms)
        {
          // Channel names are compared ignoring case, and the chromatogram's own spelling is kept
          // for the lookup.
          if (string.Equals(preferredChannelName, chrom.Name, StringComparison.CurrentCultureIgnoreCase))
          {
            channelName = chrom.Name;
            break;
          }
        }

        if (!string.IsNullOrEmpty(channelName))
        {
          thumbnail = CreateChromatogramThumbnail(injection, channelName, null, out errorMessage);
        }
      }

      return thumbnail;
    }

    /// <summary>
    /// Creates a thumbnail image of a chromatogram.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The thumbnail shows the chromatogram for the specified channel.
    /// </para>
    /// </remarks>
    /// <param name="injection">
    /// Injection item containing the chromatogram.
    /// </param>
    /// <param name="channelName">
    /// Name of the channel for which a thumbnail is created.
    /// </param>
    /// <param name="styles">
    /// Plot control style data.
    /// </param>
    /// <param name="errorMessage">
    /// A message describing the error if an error occurred or <c>null</c> if no error occurred.
    /// </param>
    /// <returns>
    /// The thumbnail image of the chromatogram.
    /// </returns>
    public static Image CreateChromatogramThumbnail(IInjection injection, string channelName, IDictionary<string, object> styles, out string errorMessage)
    {
      Image thumbnail = null;
      errorMessage = null;

      if (injection != null &&
          (int)injection.Status != (int)InjectionStatus.Idle &&
          !string.IsNullOrEmpty(channelName))
      {
        try
        {
          IChannel channel = injection.TryGetChannel(channelName);
          if (channel != null)
          {
            ISignal signal = injection.TryGetSignal(channel);
            if (signal != null && signal.Chromatogram != null)
            {
              thumbnail = CreateChromatogramThumbnail(signal, styles);
            }
          }

          // If no chromatogram was drawn and the injection has only time-continuous spectral data,
          // an explanatory message is returned instead of staying silent.
          if (thumbnail == null && HasSpectralFieldsOnly(injection))
          {
            errorMessage = Resources.ChromatogramPlot3DErrorText;
          }
        }
        catch (Exception e)
        {
          thumbnail = null;
          errorMessage = e.Message;
        }
      }

      return thumbnail;
    }

    /// <summary>
    /// Creates a thumbnail image of a chromatogram.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The thumbnail shows the chromatogram for the specified channel.
    /// </para>
    /// </remarks>
    /// <param name="injection">
    /// Injection item containing the chromatogram.
    /// </param>
    /// <param name="channel">
    /// Channel for which a thumbnail is created.
    /// </param>
    /// <param name="styles">
    /// Plot control style data.
    /// </param>
    /// <param name="errorMessage">
    /// A message describing the error if an error occurred or <c>null</c> if no error occurred.
    /// </param>
    /// <returns>
    /// The thumbnail image of the chromatogram.
    /// </returns>
    public static Image CreateChromatogramThumbnail(IInjection injection, IChannel channel, IDictionary<string, object> styles, out string errorMessage)
    {
      Image thumbnail = null;
      errorMessage = null;

      if (injection != null &&
          (int)injection.Status != (int)InjectionStatus.Idle &&
          channel != null &&
          !string.IsNullOrEmpty(channel.ChannelName))
      {
        try
        {
          ISignal signal = injection.TryGetSignal(channel);
          if (signal != null && signal.Chromatogram != null)
          {
            thumbnail = CreateChromatogramThumbnail(signal, styles);
          }

          if (thumbnail == null && HasSpectralFieldsOnly(injection))
          {
            errorMessage = Resources.ChromatogramPlot3DErrorText;
          }
        }
        catch (Exception e)
        {
          thumbnail = null;
          errorMessage = e.Message;
        }
      }

      return thumbnail;
    }

    /// <summary>
    /// Creates a thumbnail image of a chromatogram.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The thumbnail shows the chromatogram for the specified channel.
    /// </para>
    /// </remarks>
    /// <param name="signal">
    /// The signal containing the chromatogram.
    /// </param>
    /// <param name="styles">
    /// Plot control style data.
    /// </param>
    /// <returns>
    /// The thumbnail image of the chromatogram.
    /// </returns>
    public static Image CreateChromatogramThumbnail(ISignal signal, IDictionary<string, object> styles)
    {
      if (signal == null)
      {
        return null;
      }

      var thumbnail = ThumbnailPlotFactory.CreatePlot<IDataItem>(ThumbnailType.Chromatogram);
      thumbnail.DataItem = signal;

      return thumbnail.CreateMetafile(s_DefaultThumbnailSize.Width,
        s_DefaultThumbnailSize.Height,
        styles);
    }

    /// <summary>
    /// Creates a thumbnail image for the specified spectrum.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The thumbnail is the spectrum for the specified channel.  If the specified channel is null, the
    /// thumbnail is the first spectrum that has data.
    /// </para>
    /// </remarks>
    /// <param name="spectrum">
    /// Spectrum item.
    /// </param>
    /// <returns>
    /// The thumbnail image of the spectrum.
    /// </returns>
    /// <exception cref="System.ArgumentNullException">
    /// <para>
    /// <paramref name="spectrum"/> is null.
    /// </para>
    /// </exception>
    public static Image CreateSpectrumThumbnail(ISelfContainedSpectrum spectrum)
    {
      if (spectrum == null)
      {
        throw new ArgumentNullException("spectrum");
      }

      Image thumbnail = null;
      try
      {
        IThumbnailPlot<ISpectrum> spectrumPlot = ThumbnailPlotFactory.CreatePlot<ISpectrum>(ThumbnailType.Spectrum);
        spectrumPlot.DataItem = spectrum;
        thumbnail = spectrumPlot.CreateMetafile(s_DefaultThumbnailSize.Width, s_DefaultThumbnailSize.Height);
      }
      catch
      {
        thumbnail = null;
      }

      return thumbnail;
    }

    /// <summary>
    /// Creates the transaction scope.
    /// </summary>
    /// <param name="dataItem">a data item in the scope of the transaction</param>
    /// <returns>a CacheTransactionScope object ora null if a transaction already exsits</returns>
    internal static CacheTransactionScope CreateTransactionScope(IDataItem dataItem)
    {
      CacheTransactionScope scope = null;
      // A new serializable scope is opened only when no transaction context already covers this
      // item. A null return tells the caller to reuse the enclosing transaction. The timeout is
      // TimeSpan.MaxValue.
      if (ItemCache.TransactionContext == null ||
          !ItemCache.TransactionContext.HasTransactionContext(dataItem))
      {
        scope = new CacheTransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue,
          CacheTransactionScopeLockingOption.Immediate);
      }

      return scope;
    }

    /// <summary>
    /// Gets a named property value from the specified instance.
    /// </summary>
    /// <param name="instance">
    /// The object with the property.
    /// </param>
    /// <param name="propertyName">
    /// The name of the property.
    /// </param>
    /// <returns>
    /// If the value was successfully fetched, the value of the property.
    /// If no value was available, the value if null.
    /// </returns>
    internal static object GetPropertyValue(object instance, string propertyName)
    {
      object value;
      TryGetPropertyValue(instance, propertyName, out value);
      return value;
    }

    /// <summary>
    /// Tries to get the comment for the specified data item.
    /// </summary>
    /// <param name="dataItem">
    /// A data item.
    /// </param>
    /// <returns>
    /// Return the comment for the specified data item.
    /// </returns>
    internal static string GetComment(IDataItem dataItem)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      object value;
      // If the Comment property is missing or null, Title is used instead. If both are missing,
      // the result is an empty string.
      if (!TryGetPropertyValue(dataItem, "Comment", out value))
      {
        value = GetPropertyValue(dataItem, "Title");
      }

      if (value == null)
      {
        return string.Empty;
      }

      return value.ToString();
    }

    internal static string GetCreatedBy(IDataItem dataItem)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      if (dataItem.CreationLogEntry == null)
      {
        return string.Empty;
      }

      return dataItem.CreationLogEntry.User.Name;
    }

    internal static Common.DataTypes.DateTimeOffsetValue GetDateCreated(IDataItem dataItem)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      if (dataItem.CreationLogEntry != null)
      {
        return new Common.DataTypes.DateTimeOffsetValue()
        {
          Value = dataItem.CreationLogEntry.StartTime,
          UnknownTimeZone = IsLegacy(dataItem)
        };
      }

      return null;
    }

    internal static Common.DataTypes.DateTimeOffsetValue GetDateModified(IDataItem dataItem)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      DateTimeOffset dateModified = DateTimeOffset.MinValue;
      IAssociatedFile associatedFile = dataItem as IAssociatedFile;
      if (associatedFile != null)
      {
        // For an attached file, the file's last write time is used in place of the audit log
        // entry.
        dateModified = associatedFile.GetLastFileWriteTime();
      }
      else if (dataItem.LastUpdateLogEntry != null)
      {
        dateModified = dataItem.LastUpdateLogEntry.StartTime;
      }

      // MinValue stands for "no date known", and null is returned in that case.
      if (dateModified != DateTimeOffset.MinValue)
      {
        return new Common.DataTypes.DateTimeOffsetValue()
        {
          Value = dateModified,
          UnknownTimeZone = IsLegacy(dataItem)
        };
      }

      return null;
    }

    internal static string GetInstrument(IDataItem dataItem)
    {
      var sequence = dataItem as ISequence;
      if (sequence != null)
      {
        return sequence.Instrument;
      }

      var instrumentMethod = dataItem as IInstrumentMethod;
      if (instrumentMethod != null)
      {
        return instrumentMethod.Instrument;
      }

      return string.Empty;
    }

    internal static string GetModifiedBy(IDataItem dataItem)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      if (dataItem.LastUpdateLogEntry == null)
      {
        return string.Empty;
      }

      return dataItem.LastUpdateLogEntry.User.Name;
    }

    internal static bool IsLegacy(this IDataItem dataItem)
    {
      if (dataItem == null || dataItem.DataSource == null)
      {
        return false;
      }

      return dataItem.DataSource.Type == DataSourceType.Chromeleon6Legacy;
    }

    internal static bool IsLocked(this IDataItem dataItem)
    {
      bool locked = false;
      try
      {
        // An item the user cannot access is reported as locked.
        if (CanAccessData(dataItem))
        {
          locked = dataItem.Locked;
        }
        else
        {
          // If the user doesn't have read privileges, this item must be locked.
          locked = true;
        }
      }
      catch
      {
        // If an error occured, treat this item as not locked.
        locked = false;
      }

      return locked;
    }

    internal static bool IsReadOnly(IDataItem dataItem)
    {
      if (dataItem == null || !dataItem.HasAccess())
      {
        return true;
      }

      // An item with no data source, a legacy read source, a lock, a deleted flag or a signature
      // is read-only.
      return dataItem.DataSource == null ||
        dataItem.DataSource.Type == DataSourceType.Chromeleon6Legacy ||
        dataItem.Locked ||
        dataItem.Deleted ||
        dataItem.IsSigned();
    }

    /// <summary>
    /// Trims the control chars from the given item name.
    /// </summary>
    /// <param name="itemName">Name of the item.</param>
    /// <returns>The item name without any control chars at the beginning or the end</returns>
    public static string TrimItemName(string itemName)
    {
      if (itemName == null)
      {
        throw new ArgumentNullException("itemName");
      }

      return itemName.Trim(m_ControlChars);
    }

    /// <summary>
    /// Creates the duplicate name for the specified <paramref name="dataItem"/>.
    /// </summary>
    /// <param name="dataItem">The data item.</param>
    /// <returns>The name of the <paramref name="dataItem"/>'s duplicate.</returns>
    public static string CreateDuplicateName(this IDataItem dataItem)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      return CreateDuplicateName(dataItem, dataItem.Parent);
    }

    /// <summary>
    /// Creates the duplicate name for the specified <paramref name="dataItem"/> that will reside
    /// within the specified parent.
    /// </summary>
    /// <param name="dataItem">The data item.</param>
    /// <param name="parent">The parent.</param>
    /// <returns>The name of the <paramref name="dataItem"/>'s duplicate.</returns>
    public static string CreateDuplicateName(this IDataItem dataItem, IParentItem parent)
    {
      if (dataItem == null)
      {
        throw new ArgumentNullException("dataItem");
      }

      var name = dataItem.Name;

      var duplicateNumber = 0;
      if (parent != null)
      {
        string duplicatePattern;

        var dataItemType = dataItem.GetType();
        // The pattern matches only what is left once the original name is removed: " - <suffix>"
        // or " - <suffix> (n)". The suffix is taken from resources for the current culture, so
        // copies made under another UI language are not recognized. The suffix goes into the
        // pattern without escaping, so a suffix containing regex metacharacters would change what
        // matches.
        duplicatePattern = string.Format(CultureInfo.CurrentCulture, @"\A\s\-\s(?:{0}\s\((\d+)\)|{0})\z", Resources.DuplicateNameSuffix);
        var duplicateNameRegex = new Regex(duplicatePattern);
        // Only siblings of the exact same runtime type count. The name must start with the
        // original name (a case-sensitive, culture-sensitive prefix) and must not be equal to it
        // ignoring case.
        var duplicateItems = parent.Children.Where(childItem => childItem.GetType() == dataItemType &&
                                                                childItem.Name.StartsWith(name) &&
                                                                !string.Equals(childItem.Name, name, StringComparison.CurrentCultureIgnoreCase));

        foreach (var duplicate in duplicateItems)
        {
          // Removing the original name and then the extension leaves, for example, " - Copy (3)"
          // from "Run - Copy (3).txt". Replace removes every occurrence of the name, not just the
          // prefix.
          var number = Path.GetFileNameWithoutExtension(duplicate.Name.Replace(name, string.Empty));
          var match = duplicateNameRegex.Match(number);
          if (match.Success)
          {
            int duplicateIndex;
            // A numbered match raises the highest number found so far. An unnumbered match (group
            // 1 is empty) counts as number 1, so the next name becomes "(2)".
            if (int.TryParse(match.Groups[1].Value, out duplicateIndex) && duplicateIndex > duplicateNumber)
            {
              duplicateNumber = duplicateIndex;
            }
            else if (duplicateNumber == 0)
            {
              duplicateNumber = 1;
            }
          }
        }
      }

      if (duplicateNumber <= 0)
      {
        return string.Format(CultureInfo.CurrentCulture, "{0} - {1}", name, Resources.DuplicateNameSuffix);
      }

      // This returns the highest number found plus one. For example, if siblings "A - Copy" and "A
      // - Copy (3)" exist, the new name is "A - Copy (4)". If no duplicate exists, the plain
      // suffix form is returned.
      return string.Format(CultureInfo.CurrentCulture, "{0} - {1} ({2})", name, Resources.DuplicateNameSuffix, duplicateNumber + 1);
    }

    public static Uri GetDataVaultUri(Uri dataItemUri)
    {
      if (dataItemUri == null)
      {
        throw new ArgumentNullException("dataItemUri");
      }

      UriBuilder uriBuilder = new UriBuilder(dataItemUri.Scheme, dataItemUri.Host);
      if (dataItemUri.Segments.Length > 1)
      {
        uriBuilder.Path += dataItemUri.Segments[1].Trim(Path.AltDirectorySeparatorChar);
      }

      return uriBuilder.Uri;
    }

    /// <summary>
    /// Binds the specified <paramref name="instrument"/> to <paramref name="sequence"/> and optionally updates the injection volume type.
    /// </summary>
    /// <param name="instrument">The instrument to bind.  Null if we are unbinding.</param>
    /// <param name="sequence">A sequence instance.</param>
    public static void AssignInstrument(IInstrument instrument, ISequence sequence)
    {
      if (object.Equals(sequence, null))
      {
        throw new ArgumentNullException("sequence");
      }

      if (object.Equals(instrument, null))
      {
        // A null instrument unbinds the sequence, and the inject volume type is left as it is.
        sequence.Instrument = null;
      }
      else
      {
        sequence.InstrumentUri = instrument.ApplicationUri;
        UpdateInjectVolumeType(instrument, sequence);
      }

      // A refresh is requested for both binding and unbinding.
      IConsoleProxy proxy = ServiceLocator.GetService<IConsoleProxy>();
      proxy.BeginRefresh(sequence.Url, true);
    }

    /// <summary>
    /// Updates the injection volume type for the injections of the specified <paramref name="sequence"/>.  Widens the
    /// limits of the injection volume type on <paramref name="sequence"/>, but does not shrink it.
    /// </summary>
    /// <param name="instrument">The instrument associated with <paramref name="sequence"/>.</param>
    /// <param name="sequence">A sequence instance.</param>
    public static void UpdateInjectVolumeType(IInstrument instrument, ISequence sequence)
    {
      if (instrument == null)
      {
        throw new ArgumentNullException("instrument");
      }

      if (sequence == null)
      {
        throw new ArgumentNullException("sequence");
      }

      // A sequence without an InjectVolume field has nothing to update.
      if (!sequence.Injections.Fields.Contains("InjectVolume"))
      {
        return;
      }

      ISymbolTable symbolTable = instrument.SymbolTable;
      // If online values are not ready, the injectors' limits cannot be read yet, so nothing is
      // changed.
      if (symbolTable == null || !symbolTable.OnlineValuesReady)
      {
        return;
      }

      IField field = sequence.Injections.Fields["InjectVolume"];
      IType type = null;
      if (field.TypeDefinitionCollection.TryGetValue("InjectVolume", out type))
      {
        TypeNumeric typeNumeric = type as TypeNumeric;
        if (typeNumeric != null)
        {
          // The range is cloned before the refresh because Range can be changed in place, and the
          // refresh below may overwrite it. The clone keeps the pre-refresh limits available for
          // comparison.
          IRange<double> originalRange = (typeNumeric.Range as ICloneable)?.Clone() as IRange<double>;
          UpdateInjectVolumeType(symbolTable, field);

          // This is only needed because TypeNumeric.Range is a mutable property and
          // TypeNumeric.Update(IType) in 4.6 and older will not update a field's type
          // definition if the new range is smaller or equal to the old one.  Because
          // we have to go through this path to refresh the type from the source symbols,
          // make sure UpdateInjectVolumeType doesn't shrink the range, but it may expand it
          // if it found some new inject devices with wider ranges .
          if (typeNumeric.Range != null &&
              (originalRange == null ||
               typeNumeric.Range.Minimum > originalRange.Minimum ||
               typeNumeric.Range.Maximum < originalRange.Maximum))
          {
            double minimum;
            double maximum;
            if (originalRange == null)
            {
              minimum = typeNumeric.Range.Minimum;
              maximum = typeNumeric.Range.Maximum;
            }
            else
            {
              minimum = Math.Min(typeNumeric.Range.Minimum, originalRange.Minimum);
              maximum = Math.Max(typeNumeric.Range.Maximum, originalRange.Maximum);
            }

            // Every attribute except the range is carried over from the current type, so only the
            // limits change.
            TypeNumeric newTypeNumeric = new TypeNumeric(new Range<double>(minimum, maximum),
              typeNumeric.Default,
              typeNumeric.Digits,
              typeNumeric.DefaultUnit,
              typeNumeric.DiscreteValues,
              typeNumeric.AllowNullValue,
              typeNumeric.IsValueReadOnly);

            typeNumeric.Update(newTypeNumeric);
          }
        }
      }
    }

    /// <summary>
    /// Updates the type of the inject volume.
    /// </summary>
    /// <param name="symbolTable">The symbol table.</param>
    /// <param name="injectVolumeField">The inject volume field.</param>
    /// <remarks>
    /// This updates the type of the <paramref name="injectVolumeField"/> based on the injection devices of the <see cref="ISymbolTable"/> instance.
    /// </remarks>
    public static void UpdateInjectVolumeType(ISymbolTable symbolTable, IField injectVolumeField)
    {
      if (injectVolumeField == null)
      {
        throw new ArgumentNullException("injectVolumeField");
      }

      TypeNumeric originalTypeNumeric = null;

      IType type;
      if (injectVolumeField.TypeDefinitionCollection.TryGetValue("InjectVolume", out type))
      {
        originalTypeNumeric = type as TypeNumeric;
      }


      if (originalTypeNumeric != null && symbolTable != null)
      {
        // Get the InjectVolume type object from the injector (or multiple injectors).
        var injVolumeType = GetInjectVolumeType(symbolTable.GetInjectDevices());
        // The field type is replaced only when the injectors' combined type differs from the
        // current one. A null result, meaning no injector exposes a numeric inject volume, leaves
        // the field unchanged.
        if (injVolumeType != null && !TypeSystemUtilities.CompareTypeNumeric(injVolumeType, originalTypeNumeric, true))
        {
          // Orgin and return type are not the same.
          originalTypeNumeric.Update(injVolumeType);
        }
      }
    }

    /// <summary>
    /// Gets a type representation of the inject volume.
    /// </summary>
    /// <param name="injectDevices">A list of inject devices.</param>
    /// <returns>The unified type object of the inject volume.  This may result in a range larger than each injector's individual inject volume.</returns>
    public static ITypeNumeric GetInjectVolumeType(IEnumerable<IDevice> injectDevices)
    {
      if (injectDevices == null)
      {
        throw new ArgumentNullException("injectDevices");
      }

      TypeNumeric injVolumeTotal = null;

      //Cycle the available devices and get the 'Types' from them.
      //Create a type object based on the min and max of the available.
      //Also need to save the units and number of decimal places.
      foreach (IDevice injectDevice in injectDevices)
      {
        IProperty injVolPropType = GenericSampler.GetInjectVolumeProperty(injectDevice);
        if (injVolPropType != null)
        {
          var injVolType = injVolPropType.ValueType as ITypeNumeric;
          if (injVolType != null)
          {
            if (injVolumeTotal == null)
            {
              // The first injector with a numeric inject volume type seeds the result. Each later
              // injector widens it.
              injVolumeTotal = new TypeNumeric(injVolType);
            }
            else
            {
              IRange<double> range = injVolumeTotal.Range;
              if (injVolType.Range != null)
              {
                if (range == null)
                {
                  range = injVolType.Range;
                }
                else
                {
                  // The combined range is the union of the limits. For example, injectors rated
                  // 0.1..50 and 1..100 give 0.1..100, which can include volumes that no single
                  // injector accepts.
                  double minimum = Math.Min(range.Minimum, injVolType.Range.Minimum);
                  double maximum = Math.Max(range.Maximum, injVolType.Range.Maximum);
                  range = new Range<double>(minimum, maximum);
                }
              }

              // The result keeps the largest number of decimal places among the injectors.
              int digits = Math.Max(injVolumeTotal.Digits, injVolType.Digits);

              // A new TypeNumeric is built only when the range, the digits or the discrete values
              // change. The Default and DefaultUnit of the first injector are always kept.
              if (!RangesEqual(injVolumeTotal.Range, range) ||
                  injVolumeTotal.Digits != digits ||
                  !CompareDiscreteValues(injVolumeTotal.DiscreteValues, injVolType.DiscreteValues))
              {
                DiscreteValueCollection<double> discreteValues = null;
                if (injVolumeTotal.DiscreteValues != null && injVolType.DiscreteValues != null)
                {
                  discreteValues = MergeDiscreteValues(injVolumeTotal.DiscreteValues, injVolType.DiscreteValues);
                }
                else
                {
                  // When only one side has discrete values, that side's set is used as it is,
                  // without merging.
                  discreteValues = injVolumeTotal.DiscreteValues ?? injVolType.DiscreteValues;
                }

                injVolumeTotal = new TypeNumeric(range, injVolumeTotal.Default, digits, injVolumeTotal.DefaultUnit, discreteValues);
              }
            }
          }
        }
      }

      return injVolumeTotal;
    }

    /// <summary>
    /// Gets the <see cref="IPrivilegedAction"/> for the user tries to perform <paramref name="privilegedOperation"/> to the <paramref name="dataItem"/>.
    /// </summary>
    /// <param name="dataItem">The data item.</param>
    /// <param name="privilegedOperation">The privileged operation.</param>
    public static IPrivilegedAction GetPrivilegedAction(IDataItem dataItem, AccessCheck.PrivilegedOperation privilegedOperation)
    {
      var privilegedActionId = AccessCheck.GetPrivilegeId(dataItem, privilegedOperation);
      IPrivilegedAction privilegedAction =
        string.IsNullOrEmpty(privilegedActionId)
        ? null
        : dataItem.GetPrivilegedActionByPrivilegeId(privilegedActionId);

      // If no action was found through the privilege id, the per-item-type mapping below is tried,
      // which currently covers only attached files.
      if (privilegedAction == null)
      {
        var privilegedActionIdFromContainedObject = GetPrivilegedActionId(dataItem, privilegedOperation);
        if (!string.IsNullOrEmpty(privilegedActionIdFromContainedObject))
        {
          privilegedAction =
            new[] { dataItem }.GetPrivilegedActionsById(new[] { privilegedActionIdFromContainedObject })
                              .FirstOrDefault();
        }
      }
      return privilegedAction;
    }

    /// <summary>
    /// Gets the privileged action id for the item type of the specified data item.
    /// </summary>
    /// <param name="dataItem">The data item.</param>
    /// <param name="privilegedOperation">The privileged operation.</param>
    /// <returns>The privileged action id, or an empty string if the item type has none.</returns>
    public static string GetPrivilegedActionId(IDataItem dataItem, AccessCheck.PrivilegedOperation privilegedOperation)
    {
      // The indexer requires the runtime type to be registered among the known item types.
      ItemTypeId dataItemType = ItemTypeCollection.KnownTypes[dataItem.GetType()].ItemTypeId;

      switch (dataItemType)
      {
        case ItemTypeId.AssociatedFile:
          {
            return GetAssociatedFilePrivilegedActionId(privilegedOperation);
          }
        default:
          return string.Empty;
      }
    }

    private static string GetAssociatedFilePrivilegedActionId(AccessCheck.PrivilegedOperation privilegedOperation)
    {
      switch (privilegedOperation)
      {
        case AccessCheck.PrivilegedOperation.Delete:
          return PrivilegedActions.Attachment.Delete;
        case AccessCheck.PrivilegedOperation.Create:
          return PrivilegedActions.Attachment.Add;
        case AccessCheck.PrivilegedOperation.Rename:
          return PrivilegedActions.Attachment.Rename;
        case AccessCheck.PrivilegedOperation.Copy:
          return PrivilegedActions.Attachment.Copy;
        case AccessCheck.PrivilegedOperation.Move:
          return PrivilegedActions.Attachment.Move;
      }

      return string.Empty;
    }

    /// <summary>
    /// Compares discrete values.
    /// </summary>
    /// <param name="firstCollection">The first collection.</param>
    /// <param name="secondCollection">The second collection.</param>
    /// <returns><c>true</c> if both collections are null, or both collections are not null and the collections have the same number of items that can be found in the opposite collection (matching on name and double value, leveraging <see cref="s_Epsilon"/>); otherwise <c>false</c>.</returns>
    private static bool CompareDiscreteValues(DiscreteValueCollection<double> firstCollection, DiscreteValueCollection<double> secondCollection)
    {
      if (firstCollection == null && secondCollection == null)
      {
        return true;
      }

      if (firstCollection != null && secondCollection != null)
      {
        if (firstCollection.Count != secondCollection.Count)
        {
          return false;
        }

        foreach (IDiscreteValue<double> discreteValue in firstCollection)
        {
          IDiscreteValue<double> item = null;
          // An entry without a name is matched by value, and an entry with a name is matched by
          // name. The matched pair must then agree on read-only state, value (within s_Epsilon)
          // and exact name.
          item = string.IsNullOrEmpty(discreteValue.Name) ? secondCollection.Find(discreteValue.Value) : secondCollection.FindByName(discreteValue.Name);

          if (item != null)
          {
            if (!(EpsilonEquals(discreteValue.Value, item.Value)
                  && string.Equals(discreteValue.Name, item.Name)))
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }

        // If we haven't found any differences yet, that means that they are equals.
        return true;
      }

      return false;
    }

    private static DiscreteValueCollection<double> MergeDiscreteValues(DiscreteValueCollection<double> firstCollection, DiscreteValueCollection<double> secondCollection)
    {
      var updatedDiscreteValuesCollection = new DiscreteValueCollection<double>();
      DiscreteValue<double> newDiscreteValue;
      foreach (var discreteValue in firstCollection.Union(secondCollection))
      {
        // Entries that share a name and whose values fall within s_Epsilon of each other are
        // merged into one. Each kept entry is a clone, so the merged collection does not share
        // instances with either source.
        if (!updatedDiscreteValuesCollection.Any(item =>
          { return string.Equals(item.Name, discreteValue.Name) && EpsilonEquals(item.Value, discreteValue.Value); }))
        {
          newDiscreteValue = new DiscreteValue<double>(discreteValue.Value, discreteValue.Name);
          updatedDiscreteValuesCollection.Add(newDiscreteValue);
        }
      }

      return updatedDiscreteValuesCollection;
    }

    /// <summary>
    /// Compares the absolute value of the difference of two doubles using  <see cref="s_Epsilon"/>.
    /// </summary>
    /// <param name="a">The first double.</param>
    /// <param name="b">The second double.</param>
    /// <returns><c>true</c> if the absolute value of the difference of the two doubles is less than <see cref="s_Epsilon"/>; otherwise <c>false</c>.</returns>
    private static bool EpsilonEquals(double a, double b)
    {
      // With s_Epsilon = 1e-12, for example, 0.1 + 0.2 and 0.3 compare as equal.
      return Math.Abs(a - b) < s_Epsilon;
    }

    /// <summary>
    /// Determines whether the specified doubles are equal using reference equals and <see cref="EpsilonEquals"/>.
    /// </summary>
    /// <param name="left">The left side.</param>
    /// <param name="right">The right side.</param>
    /// <returns><c>true</c> if the specificed doubles are reference equivalent or <see cref="EpsilonEquals"/> are true; otherwise <c>false</c>.</returns>
    private static bool RangesEqual(IRange<double> left, IRange<double> right)
    {
      if (ReferenceEquals(left, right))
      {
        return true;
      }

      // A null range equals only another null range, which is caught by the reference check above.
      return left != null &&
        right != null &&
        EpsilonEquals(left.Minimum, right.Minimum) &&
        EpsilonEquals(left.Maximum, right.Maximum);
    }

    /// <summary>
    /// Attempts to get a value from the a property by its name.
    /// </summary>
    /// <param name="instance">The instance to get a property value from.</param>
    /// <param name="propertyName">The name of the property to get a value from.</param>
    /// <param name="value">The value of the property.</param>
    /// <returns><c>true</c> if the value was successfully fetched; otherwise <c>false</c> and value will be null.</returns>
    private static bool TryGetPropertyValue(object instance, string propertyName, out object value)
    {
      if (instance == null)
      {
        throw new ArgumentNullException("instance");
      }

      if (string.IsNullOrEmpty(propertyName))
      {
        throw new ArgumentNullException("propertyName");
      }

      Type type = instance.GetType();
      string cacheKey = type.FullName + "_" + propertyName;

      DynamicMethodDelegate methodDelegate = null;

      // Try to get the method delegate from the cache.
      bool lockTaken = false;
      try
      {
        // The cache is a plain Dictionary shared by all threads, so each read and insert must
        // happen under this lock.
        Monitor.Enter(m_PropertyGetterCache, ref lockTaken);
        // The cache is keyed by the type's full name plus the property name, so every instance of
        // a type shares one compiled getter. A type without the property, or a getter that cannot
        // be compiled, is never cached, and the reflection lookup runs again on each call.
        if (m_PropertyGetterCache.ContainsKey(cacheKey))
        {
          methodDelegate = m_PropertyGetterCache[cacheKey];
        }
        else
        {
          PropertyInfo propertyInfo = type.GetProperty(propertyName);
          if (propertyInfo != null)
          {
            if (DynamicMethodDelegateFactory.TryCreate(propertyInfo.GetGetMethod(), out methodDelegate))
            {
              m_PropertyGetterCache.Add(cacheKey, methodDelegate);
            }
          }
        }
      }
      finally
      {
        if (lockTaken)
        {
          Monitor.Exit(m_PropertyGetterCache);
        }
      }

      // The getter is invoked outside the lock, so only the cache lookup and insert are
      // serialized; a property whose value is null is reported as a failure, the same as a missing
      // property.
      value = methodDelegate != null ? methodDelegate.Invoke(instance, new object[] { }) : null;
      return (value != null);
    }

    private static bool HasSpectralFieldsOnly(IInjection injection)
    {
      try
      {
        return injection.Signals.Count == 0 &&
               injection.SpectralFields.Count > 0 &&
               injection.SpectralFields.OfType<ISpectralField>().Any(item =>
                 item.SpectralFieldReader != null && item.SpectralFieldReader.IsTimeContinuous);
      }
      catch
      {
        // ignored
      }

      return false;
    }

    #endregion


    #region Private Fields

    private static readonly double s_Epsilon = 0.000000000001;

    private static Dictionary<string, DynamicMethodDelegate> m_PropertyGetterCache = new Dictionary<string, DynamicMethodDelegate>();
    /// <summary>
    /// These are the characters 0x00 through 0x20: every ASCII control character plus the space, 33
    /// characters in all.
    /// </summary>
    private static readonly char[] m_ControlChars = Enumerable.Range(0, 0x21).Select(num => Convert.ToChar(num)).ToArray();

    /// <summary>
    /// The default thumbnail size.
    /// </summary>
    private static readonly Size s_DefaultThumbnailSize = new Size(100, 200);

    #endregion
  }
}
