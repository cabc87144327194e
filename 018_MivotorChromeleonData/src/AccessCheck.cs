using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;

#pragma warning disable 1591

namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Provides information about user privileges and access rights
  /// </summary>
  public static class AccessCheck
  {
    /// <summary>
    /// Convenience enum to specify the kind of operation a privilege is needed for. 
    /// </summary>
    /// <remarks>
    /// The AccessChecks provide the convenience methods to determine if the current user has the privilege to perform a certain operation.
    /// These methods accept a PrivilegedOperation to specify the operation in question.
    /// </remarks>
    public enum PrivilegedOperation
    {
      Create,
      Copy,
      Move,
      Delete,
      Rename,
      Lock,
      Unlock,
      Modify,
      Backup,   // for the "Backup Server/Client Configuration" operation
      Restore,  // for the "Restore Server/Client Configuration" operation
      Read      // reading an item: no item type has a privilege of its own for it
    }

    /// <summary>
    /// Returns the list of acl entries that is used to secure the given item. 
    /// This is item's ACL or, if the item Does not <see cref="ISecurableObject.AccessControlList">define an ACL</see>, 
    /// then the nearest Acl in the item's containment hierarchy hat does contain a defined acl.
    /// </summary>
    /// <param name="item">The item to find the assigned ACL for.</param>
    /// <returns>The found list of ACL entries. <c>null</c> or empty of no matching item is found.</returns>
    public static IList<IAccessControlEntry> GetEffectiveAccessControlList( IDataItem item )
    {
      // A null item has no ACL, and callers read null as no restriction.
      if( item == null )
        return null;

      var acl = GetAclFrom( item );
      // Walks up the parents until one defines a non-empty ACL. The closest one wins, and ACLs
      // higher up are never merged in.
      while( acl == null )
      {
        item = item.Parent;
        // The root was passed without finding an ACL, so acl is still null here.
        if( item == null )
          return acl;

        acl = GetAclFrom( item );
      }
      return acl;
    }

    /// <summary>
    /// Tries to get the ACL from the given item. Returns the acl if it is defined, otherwise <c>null</c>.
    /// </summary>
    private static IList<IAccessControlEntry> GetAclFrom( IDataItem item )
    {
      ISecurableObject securableObject =
        (item as ISecurableObject);
      if( securableObject == null )
        return null;

      // An empty list is treated the same as no list, so the search goes on up to the parent.
      if( (securableObject.AccessControlList == null)
          ||
          (securableObject.AccessControlList.Count < 1))
        return null;
      return securableObject.AccessControlList;
    }

    /// <summary>
    /// Filters the effective access control list and returns all entries
    /// which are relevant for the current user, i.e. where the identity is
    /// the user itself or is a member of the identity.
    /// </summary>
    /// <param name="aec">The full effective access control list.</param>
    /// <returns>
    /// Returns a list of <see cref="IAccessControlEntry"/>, containing all
    /// entries of <paramref name="aec"/>, which are relevant to the current
    /// user.
    /// </returns>
    private static List<IAccessControlEntry> FilterAclForCurrentUser( IList<IAccessControlEntry> aec )
    {
      // If the aec parameter is null, we return null ...
      if( aec == null )
        return null;

      // ... otherwise we iterate over all entries and only add those entries
      // that are relevant for the current user, i.e. either the identity of
      // the entry is the current user or the current user is a member of
      // the entry's identity.
      List<IAccessControlEntry> resultAec = new List<IAccessControlEntry>();
      foreach( IAccessControlEntry entry in aec )
      {
        // Keeps entries whose identity is the current user or a group the user belongs to;
        // entry.Identity must not be null.
        if( LogonData.IsAccessGroupMemberOrSelf( entry.Identity.Id ) )
          resultAec.Add( entry );
      }
      return resultAec;
    }

    private static string GetViewSettingPrivilegeId( PrivilegedOperation operation )
    {
      switch (operation)
      {
        case PrivilegedOperation.Create:
          return PrivilegeIDs.CreateViewSettings;

        case PrivilegedOperation.Copy:
          return PrivilegeIDs.CopyViewSettings;

        case PrivilegedOperation.Move:
          return PrivilegeIDs.MoveViewSettings;

        case PrivilegedOperation.Delete:
          return PrivilegeIDs.DeleteViewSettings;

        case PrivilegedOperation.Rename:
          return PrivilegeIDs.RenameViewSettings;

        case PrivilegedOperation.Modify:
          return PrivilegeIDs.ModifyViewSettings;
      }
      // Operations with no mapping return an empty string; every other per-type mapper below does
      // the same.
      return string.Empty;
    }

    private static string GetSpectralLibraryPrivilegeId(PrivilegedOperation operation)
    {
      switch (operation)
      {
        case PrivilegedOperation.Create:
          return PrivilegeIDs.CreateSpectralLibrary;

        case PrivilegedOperation.Copy:
          return PrivilegeIDs.CopySpectralLibrary;

        case PrivilegedOperation.Move:
          return PrivilegeIDs.MoveSpectralLibrary;

        case PrivilegedOperation.Delete:
          return PrivilegeIDs.DeleteSpectralLibrary;

        case PrivilegedOperation.Rename:
          return PrivilegeIDs.RenameSpectralLibrary;

        case PrivilegedOperation.Modify:
          return PrivilegeIDs.ModifySpectralLibrary;
      }
      return string.Empty;
    }

    private static string GetLibrarySpectrumPrivilegeId(PrivilegedOperation operation)
    {
      switch (operation)
      {
        case PrivilegedOperation.Create:
          return PrivilegeIDs.AddSpectrum;

        case PrivilegedOperation.Delete:
          return PrivilegeIDs.DeleteSpectrum;

        //non-existent privilege for the time being
        case PrivilegedOperation.Modify:
          // Modify on a single library spectrum is checked against the spectral library's modify
          // privilege.
          return PrivilegeIDs.ModifySpectralLibrary;
      }
      return string.Empty;
    }	

    private static string GetProcessingMethodPrivilegeId( PrivilegedOperation operation )
    {
      switch( operation )
      {
        case PrivilegedOperation.Create:
          return PrivilegeIDs.CreateProcessingMethod;

        case PrivilegedOperation.Copy:
          return PrivilegeIDs.CopyProcessingMethod;

        case PrivilegedOperation.Move:
          return PrivilegeIDs.MoveProcessingMethod;

        case PrivilegedOperation.Delete:
          return PrivilegeIDs.DeleteProcessingMethod;

        case PrivilegedOperation.Rename:
          return PrivilegeIDs.RenameProcessingMethod;

        case PrivilegedOperation.Modify:
          return PrivilegeIDs.ModifyProcessingMethod;
      }
      return string.Empty;
    }

    private static string GetInjectionQueryPrivilegeId( PrivilegedOperation operation )
    {
      switch( operation )
      {
        case PrivilegedOperation.Create:
          return PrivilegeIDs.CreateQuery;

        case PrivilegedOperation.Copy:
          return PrivilegeIDs.CopyQuery;

        case PrivilegedOperation.Move:
          return PrivilegeIDs.MoveQuery;

        case PrivilegedOperation.Delete:
          return PrivilegeIDs.DeleteQuery;

        case PrivilegedOperation.Rename:
          return PrivilegeIDs.RenameQuery;

        case PrivilegedOperation.Modify:
          return PrivilegeIDs.ModifyQuery;
      }
      return string.Empty;
    }

    private static string GetFolderPrivilegeId( PrivilegedOperation operation )
    {
      switch( operation )
      {
        case PrivilegedOperation.Create:
          return PrivilegeIDs.CreateFolder;

        case PrivilegedOperation.Copy:
          return PrivilegeIDs.CopyFolder;

        case PrivilegedOperation.Move:
          return PrivilegeIDs.MoveFolder;

        case PrivilegedOperation.Delete:
          return PrivilegeIDs.DeleteFolder;

        case PrivilegedOperation.Rename:
          return PrivilegeIDs.RenameFolder;

        case PrivilegedOperation.Lock:
          return PrivilegeIDs.LockFolder;

        case PrivilegedOperation.Unlock:
          return PrivilegeIDs.UnlockFolder;
      }
      return string.Empty;
    }

    private static string GetInstrumentAuditTrailPrivilegeId( PrivilegedOperation operation )
    {
      switch( operation )
      {
        case PrivilegedOperation.Copy:
          return PrivilegeIDs.CopyInstrumentAuditTrail;

        case PrivilegedOperation.Move:
          return PrivilegeIDs.MoveInstrumentAuditTrail;

        case PrivilegedOperation.Delete:
          return PrivilegeIDs.DeleteInstrumentAuditTrail;

        case PrivilegedOperation.Rename:
          return PrivilegeIDs.RenameInstrumentAuditTrail;
      }
      return string.Empty;
    }

    private static string GetInstrumentMethodPrivilegeId(PrivilegedOperation operation)
    {
      switch (operation)
      {
        case PrivilegedOperation.Create:
          return PrivilegeIDs.CreateInstrumentMethod;

        case PrivilegedOperation.Copy:
          return PrivilegeIDs.CopyInstrumentMethod;

        case PrivilegedOperation.Move:
          return PrivilegeIDs.MoveInstrumentMethod;

        case PrivilegedOperation.Delete:
          return PrivilegeIDs.DeleteInstrumentMethod;

        case PrivilegedOperation.Rename:
          return PrivilegeIDs.RenameInstrumentMethod;

        case PrivilegedOperation.Modify:
          return PrivilegeIDs.ModifyInstrumentMethod;
      }
      return string.Empty;
    }

    private static string GetSequencePrivilegeId( ISequence sequence, PrivilegedOperation operation )
    {
      switch( operation )
      {
        case PrivilegedOperation.Create:
          return PrivilegeIDs.CreateSequence;

        case PrivilegedOperation.Copy:
          return PrivilegeIDs.CopySequence;

        case PrivilegedOperation.Move:
          return PrivilegeIDs.MoveSequence;

        case PrivilegedOperation.Delete:
          // A sequence that is self-locked needs the separate delete-locked privilege.
          return sequence.SelfLocked
                   ? PrivilegeIDs.DeleteLockedSequence
                   : PrivilegeIDs.DeleteSequence;

        case PrivilegedOperation.Rename:
          // Renaming is restricted more when any injection already has raw data; this scans every
          // injection of the sequence.
          return HasRawData( sequence )
                   ? PrivilegeIDs.RenameSequenceWithRawData
                   : PrivilegeIDs.RenameSequence;

        case PrivilegedOperation.Lock:
          return PrivilegeIDs.LockSequence;

        case PrivilegedOperation.Unlock:
          return PrivilegeIDs.UnlockSequence;

        case PrivilegedOperation.Modify:
          return PrivilegeIDs.ModifySequence;
      }
      return string.Empty;
    }

    private static string GetInjectionPrivilegeId( IInjection injection, PrivilegedOperation operation )
    {
      switch( operation )
      {
        case PrivilegedOperation.Create:
          return GetCreateInjectionPrivilegeId( injection );

        case PrivilegedOperation.Copy:
          return PrivilegeIDs.CopyInjection;

        case PrivilegedOperation.Delete:
          // Only Completed or Error injections need a privilege here; for any other status the
          // empty ID is returned, so the decision is left to the caller. Status.Value.Value is
          // read without a null check, so the status must be set.
          return ((injection.Status.Value.Value == (double)InjectionStatus.Completed) || 
                  (injection.Status.Value.Value == (double)InjectionStatus.Error))
                   ? PrivilegeIDs.DeleteFinishedInjection
                   : string.Empty;

        case PrivilegedOperation.Modify:
          return ((injection.Status.Value.Value == (double)InjectionStatus.Completed) || 
                  (injection.Status.Value.Value == (double)InjectionStatus.Error))
                   ? PrivilegeIDs.ModifyFinishedInjection
                   : string.Empty;
      }
      return string.Empty;
    }

    private static string GetEWorkFlowPrivilegeId( PrivilegedOperation operation )
    {
      switch( operation )
      {
        case PrivilegedOperation.Create:
          return PrivilegeIDs.CreateEWorkflow;

        case PrivilegedOperation.Delete:
          return PrivilegeIDs.DeleteEWorkflow;

        case PrivilegedOperation.Rename:
          return PrivilegeIDs.RenameEWorkflow;

        case PrivilegedOperation.Modify:
          return PrivilegeIDs.ModifyEWorkflow;

        case PrivilegedOperation.Backup:
          return PrivilegeIDs.SendEWorkflowToFile;

        case PrivilegedOperation.Restore:
          return PrivilegeIDs.ImportEWorkflowFromFile;
      }
      return string.Empty;
    }

    public static string GetCreateInjectionPrivilegeId( IInjection inj )
    {
      // Only an injection whose parent is a sequence can be classified as added or inserted; any
      // other parent gets an empty privilege ID.
      ISequence sequence = inj.Parent as ISequence;
      if( sequence == null )
        return string.Empty;

      // last added injection is definitely an 'new' injection and not an inserted one
      if( sequence.Injections.LastOrDefault<IInjection>() == inj )
        return PrivilegeIDs.AddNewInjection;

      // If the injection is not in the sequence, IndexOf returns -1, so every injection in the
      // sequence is compared as lying after it.
      int indexOfInjection = sequence.Injections.IndexOf( inj );
#pragma warning disable RefCop // Readability
      // Looks for any injection after this one whose status is not Waiting. With statuses
      // [Completed, Waiting, Completed] and the new injection at index 1, index 2 matches, so the
      // insert needs the stronger privilege. With [Completed, Waiting, Waiting] nothing after
      // index 1 matches, and it counts as a plain add.
      IInjection completedAfterPosition = 
        sequence.Injections.FirstOrDefault<IInjection>( i=>
          (sequence.Injections.IndexOf( i ) > indexOfInjection) && 
          (i.Status.Value.Value != (double)InjectionStatus.Waiting) );
#pragma warning restore RefCop // Readability

      if( completedAfterPosition == null )
        return PrivilegeIDs.AddNewInjection;
      
      return PrivilegeIDs.InsertInjectionBetweenFinished;
    }

    private static string GetChromatogramPrivilegeId( IChromatogram chromatogram, PrivilegedOperation operation )
    {
      switch( operation )
      {
        case PrivilegedOperation.Modify:
          // A chromatogram marked as manipulated is checked against ManipulatePeaks; otherwise
          // Modify is checked against DeletePeakManipulations.
          return (chromatogram.Manipulated) ? PrivilegeIDs.ManipulatePeaks : PrivilegeIDs.DeletePeakManipulations;
      }
      return string.Empty;
    }

    private static string GetReportTemplatePrivilegeId( PrivilegedOperation operation )
    {
        switch( operation )
        {
          case PrivilegedOperation.Create:
            return PrivilegeIDs.CreateReportTemplate;

          case PrivilegedOperation.Copy:
            return PrivilegeIDs.CopyReportTemplate;
            
          case PrivilegedOperation.Move:
            return PrivilegeIDs.MoveReportTemplate;

          case PrivilegedOperation.Delete:
            return PrivilegeIDs.DeleteReportTemplate;

          case PrivilegedOperation.Rename:
            return PrivilegeIDs.RenameReportTemplate;

          case PrivilegedOperation.Modify:
            return PrivilegeIDs.ModifyReportTemplate;
        }
        return string.Empty;
    }

    private static string GetDataVaultPrivilegeId( PrivilegedOperation operation )
    {
      switch( operation )
      {
        // Locking a data vault uses the folder lock and unlock privileges.
        case PrivilegedOperation.Lock:
          return PrivilegeIDs.LockFolder;

        case PrivilegedOperation.Unlock:
          return PrivilegeIDs.UnlockFolder;
      }

      return string.Empty;
    }

    private static string GetElectronicReportPrivilegeId( PrivilegedOperation operation )
    {
        switch( operation )
        {
          // Modify and Create share the create privilege for electronic reports.
          case PrivilegedOperation.Modify:
          case PrivilegedOperation.Create:
            return PrivilegeIDs.CreateElectronicReport;
          
          case PrivilegedOperation.Copy:
            return PrivilegeIDs.CopyElectronicReport;
          
          case PrivilegedOperation.Move:
            return PrivilegeIDs.MoveElectronicReport;
          
          case PrivilegedOperation.Delete:
            return PrivilegeIDs.DeleteElectronicReport;
        }
      return string.Empty;
    }

    private static bool HasRawData( ISequence sequence )
    {
      return sequence.Injections.Any<IInjection>( injection => injection.HasRawData() );
    }

    #region Extension Methods around instances of IDataItem

    /// <summary>
    /// Returns true if the current logged on user has the given privilege with respect to this data item.
    /// </summary>
    /// <param name="item">The item to check the current users privilege for.</param>
    /// <param name="privilegeId">The ID of the privilege to check.</param>
    /// <returns>True if the current user has the privilege, false otherwise.</returns>
    public static bool HasPrivilege( this IDataItem item, string privilegeId )
    {
      // Check user rights:
      if( LogonData.IsLoggedOn)
      {
        // the following users always have full rights for all items

        // check whether user is IS
        if(LogonData.LoggedOnUser.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER)
          return true;

        // check whether user is SCHEDULER
        if(LogonData.LoggedOnUser.Id == UserManagerConst.USER_ID_SCHEDULER)
          return true;

        // check whether user is QU
        if(LogonData.LoggedOnUser.Id == UserManagerConst.USER_ID_QUALIFICATION)
          return true;
      }

      // privilege not allowed by user role => no right at all => return false
      if( !LogonData.HasPrivilege( privilegeId ) )
        return false;

      // From here, the user has the privilege where is logged on defined in its current component role.
      // But maybe there are a ACL entries that specify if his is allowed relative to this securable item.

      // Get the list of ACL entries that defines if the user has privilege
      // to perform the operation on the item:
      IList<IAccessControlEntry> effectiveAccessControlList =
        GetEffectiveAccessControlList( item );

      // No ACL is defined for the item: return true;
      if( (effectiveAccessControlList == null) || 
          (effectiveAccessControlList.Count < 1)) 
        return true;

      // >>>>> We will here not optimize, for example by   >>>>>
      // >>>>> buffering a list of relevant AC entries!     >>>>>

      // ACL is defined for item, then: 
      // only ACL entries which are relevant to the current user have to be considered!
      effectiveAccessControlList = 
        FilterAclForCurrentUser( effectiveAccessControlList );

      // Both flags start false, so when no entry relevant to the user carries the privilege, the
      // result is false even though the user's own role grants it. For example, an ACL holding
      // only an entry for another group filters down to an empty list and denies.
      bool isAllow = false;
      bool isDeny = false;

      // A deny entry stops the loop at once, so a later allow can never outweigh it; an allow
      // alone does not stop it, because a later deny may still follow.
      foreach( IAccessControlEntry acl in effectiveAccessControlList )
      {
        // find the role of the ACL entry
        Role foundRole = LogonData.FindRole( acl.Role.Id );

        // The role named by the entry is not among the roles LogonData can resolve. Such an entry
        // cannot grant anything, but any type other than Allow still counts as a deny, whatever
        // privilege is being checked.
        if( foundRole == null )
        {
          if( acl.EntryType != AccessControlEntryType.Allow )
          {
            // Deny privilege for this unknown role                 
            isDeny = true;
          }
        }
        else
        {
          // if the component role of the acl contains the privilege
          // for the operation:
          if( foundRole.HasPrivilege( privilegeId ) )
          {
            // An entry only counts when its role contains the requested privilege; entries whose
            // role lacks it are ignored rather than treated as a deny.
            if( acl.EntryType == AccessControlEntryType.Allow )
            {
              isAllow = true;
            }
            else
            {
              // Type'Deny' takes precedence over'Allow':
              isDeny = true;
            }
          }
        }
        if( isDeny )
          break;
      }

      if( isDeny )
        return false;

      return isAllow;
    }

    /// <summary>
    /// Throws a <c>MissingPrivilegeException</c> is the current user has no privilege to perform the specified operation on the specified data item.
    /// </summary>
    /// <param name="item">The item to cehck privilege for.</param>
    /// <param name="privilegeId">The privilege ID to check.</param>
    public static void CheckPrivilege( this IDataItem item, string privilegeId )
    {
      // The exception carries the privilege ID that was checked, so the caller can report which
      // right is missing.
      if( !item.HasPrivilege(privilegeId) )
        throw new MissingPrivilegeException( privilegeId );
    }

    /// <summary>
    /// Determines if the current user is allowed ACL to the given data item.
    /// </summary>
    /// <param name="item">The item to check the user's acces rights for.</param>
    /// <returns>True if the current user can access the item, false if not.</returns>
    /// <remarks>
    /// This function uses <see cref="GetEffectiveAccessControlList"/> to get the effective total list of access control entries for the item. 
    /// If no ACL is defined (see remarks of <see cref="ISecurableObject.AccessControlList"/>) or if none defines ACL entries, then the function returns true. 
    /// Otherwise, it returns true if any entry's <see cref="IIdentity">Identity</see> is either the current user or a user group the current user is a member of.
    /// </remarks>
    public static bool HasAccess( this IDataItem item )
    {
      // Check user rights:
      if( LogonData.IsLoggedOn)
      {
        // the following users always have full rights for all items

        // check whether user is IS
        if(LogonData.LoggedOnUser.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER)
          return true;

        // check whether user is SCHEDULER
        if(LogonData.LoggedOnUser.Id == UserManagerConst.USER_ID_SCHEDULER)
          return true;

        // check whether user is QU
        if(LogonData.LoggedOnUser.Id == UserManagerConst.USER_ID_QUALIFICATION)
          return true;
      }

      // Get the list of ACL entries that defines if the user has access
      // to the item:
      var effectiveAccessControlList =
        GetEffectiveAccessControlList( item );

      // No ACL is defined for the item: return true;
      if( (effectiveAccessControlList == null) || 
          (effectiveAccessControlList.Count == 0)) 
        return true;

      // >>>>> We will here not optimize, for example by   >>>>>
      // >>>>> buffering a list of relevant AC entries!     >>>>>

      // ACL is defined for item, then: 
      // only ACL entries which are relevant to the current user have to be considered!
      effectiveAccessControlList = 
        FilterAclForCurrentUser( effectiveAccessControlList );

      // only check if any ACE is found, this is important if the user has only read access
      // and the DataVault is checking HasAccess
      return (effectiveAccessControlList.Count > 0);
    }

    /// <summary>
    /// Checks if the current user is allowed access to the given data item and if not throws a <c>NotInAnyAccessGroupException</c>
    /// </summary>
    /// <param name="item">The item to check the user's acces rights for.</param>
    public static void CheckAccess( this IDataItem item )
    {
      // Only membership in an ACL entry is checked here, not any privilege, so an item with no
      // effective ACL never throws.
      if( !item.HasAccess() )
        throw new NotInAnyAccessGroupException();
    }
    #endregion Extension Methods around instances of IDataItem

    /// <summary>
    /// Thrown with the current culture's message format; the item's ToString is inserted into the
    /// message.
    /// </summary>
    internal static void AssureNotLocked( this IDataItem item )
    {
      if (item.Locked)
        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.ItemIsLocked, item));
    }

    public static string GetPrivilegeId( this IDataItem dataItem, PrivilegedOperation operation )
    {
        var privilegeId = string.Empty;

        // The indexer throws when the runtime type is not registered in KnownTypes. A registered
        // type whose ItemTypeId has no case here keeps the empty privilege ID.
        ItemType itemType = ItemTypeCollection.KnownTypes[dataItem.GetType()];
      
        switch( itemType.ItemTypeId )
        {
            case ItemTypeId.InstrumentMethod:
              privilegeId = GetInstrumentMethodPrivilegeId(operation);
              break;
            
            case ItemTypeId.InstrumentAuditTrail:
              privilegeId = GetInstrumentAuditTrailPrivilegeId( operation );
              break;
            
            case ItemTypeId.Folder:
              privilegeId = GetFolderPrivilegeId( operation );
              break;
            
            case ItemTypeId.InjectionQuery:
              privilegeId = GetInjectionQueryPrivilegeId( operation );
              break;
            
            case ItemTypeId.ProcessingInstruction:
              privilegeId = GetProcessingMethodPrivilegeId( operation );
              break;

            case ItemTypeId.SpectralLibrary:
              privilegeId = GetSpectralLibraryPrivilegeId( operation );
              break;
            
            case ItemTypeId.LibrarySpectrum:
              privilegeId = GetLibrarySpectrumPrivilegeId( operation );
              break;

            case ItemTypeId.ViewSetting:
              privilegeId = GetViewSettingPrivilegeId( operation );
              break;
            
            case ItemTypeId.Sequence:
              // The as-casts are passed straight on, and the sequence, injection and chromatogram
              // mappers dereference them for some operations, so the item must really implement
              // that interface.
              privilegeId = GetSequencePrivilegeId( dataItem as ISequence, operation );
              break;

            case ItemTypeId.Injection:
              privilegeId = GetInjectionPrivilegeId( dataItem as IInjection, operation );
              break;

            case ItemTypeId.EWorkflow:
              privilegeId = GetEWorkFlowPrivilegeId( operation );
              break;

            case ItemTypeId.Chromatogram:
              privilegeId = GetChromatogramPrivilegeId( dataItem as IChromatogram, operation );
              break;

            case ItemTypeId.ReportTemplate:
              privilegeId = GetReportTemplatePrivilegeId( operation );
              break;

            case ItemTypeId.DataVault:
              privilegeId = GetDataVaultPrivilegeId( operation );
              break;


            case ItemTypeId.ElectronicReport:
              privilegeId = GetElectronicReportPrivilegeId( operation );
              break;
      }
        return privilegeId;
    }
  }
}
