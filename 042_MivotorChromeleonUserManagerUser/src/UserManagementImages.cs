/*
 * Hands out the user management UI's icons and images, loading each from the Resources class on
 * its first request and keeping it in a static field so later requests return the same object.
 * Twelve of the 16x16 images are also put into one shared ImageList, built once by
 * EnsureImageListInitialized, and the ImageIndex properties return their positions in that list.
 * Every ImageIndex property and the ImageList property build the list before reading, so callers
 * need no setup call. The ToIcon extension turns a Bitmap into an Icon.
 */
using Mivotor.Chromeleon.UserManager.UserInterface.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserManager.UserInterface
{
  /// <summary>
  /// Static, so all state lives once per process and is shared by every caller; being static also
  /// lets ToIcon be declared as an extension method on Image.
  /// </summary>
  public static class UserManagementImages
  {
    /// <summary>
    /// Cache for the application icon; null until CmUserApplicationIcon is first read.
    /// </summary>
    private static Icon m_CmUserApplicationIcon;
    /// <summary>
    /// The image caches below follow the same rule: each stays null until its property is read, and
    /// stays null afterwards if the resource itself comes back null.
    /// </summary>
    private static Image m_UserDBImage;
    private static Image m_UserImage;
    private static Image m_LockedUserImage;
    private static Image m_RetiredUserImage;
    private static Image m_UsersImage;
    private static Image m_AccessGroupImage;
    private static Image m_AccessGroupsImage;
    private static Image m_RoleImage;
    private static Image m_RolesImage;
    private static Image m_DeleteImage;
    private static Image m_AuditTrailImage;
    private static Image m_LogonImage;
    private static Image m_LogoffImage;
    private static Image m_EmptyImage;
    private static Image m_ErrorImage;
    private static Image m_LicenseImage;
    private static Image m_OrgUnitImage;
    private static Image m_GlobalPoliciesImage16;
    private static Image m_GlobalPoliciesImage32;
    private static Image m_GlobalPoliciesLockedImage16;
    private static Image m_GlobalPoliciesLockedImage32;
    private static Image m_GlobalPoliciesUnlockedImage16;
    private static Image m_GlobalPoliciesUnlockedImage32;
    private static Image m_GlobalPoliciesChangedImage16;
    private static Image m_GlobalPoliciesChangedImage32;
    private static Image m_GlobalPoliciesUserModeImage16;
    private static Image m_GlobalPoliciesUserModeImage32;
    private static Image m_EWorkflowTagsImage;
    /// <summary>
    /// The shared list; its being null is the only signal that EnsureImageListInitialized has not
    /// run yet.
    /// </summary>
    private static ImageList m_ImageList;
    /// <summary>
    /// Each index starts at -1 and is replaced with the position returned by Images.Add when the
    /// list is built; the properties below build the list before reading, so they report that
    /// position rather than -1.
    /// </summary>
    private static int m_ImageIndexUserDb = -1;
    private static int m_ImageIndexUser = -1;
    private static int m_ImageIndexLockedUser = -1;
    private static int m_ImageIndexAccessGroup = -1;
    private static int m_ImageIndexRole = -1;
    private static int m_ImageIndexUsers = -1;
    private static int m_ImageIndexAccessGroups = -1;
    private static int m_ImageIndexRoles = -1;
    private static int m_ImageIndexDelete = -1;
    private static int m_ImageIndexAuditTrail = -1;
    private static int m_ImageIndexGlobalPolicies = -1;
    private static int m_ImageIndexOrgUnit = -1;

    /// <summary>
    /// Builds the shared ImageList once; every later call returns at the first check. The images
    /// are read through the lazy properties, so building the list also fills those caches.
    /// </summary>
    private static void EnsureImageListInitialized()
    {
      // This null test keeps a second call from adding the images again, so the stored indices
      // stay valid for the one list.
      if (UserManagementImages.m_ImageList != null)
        return;
      UserManagementImages.m_ImageList = new ImageList();
      // 32-bit depth keeps the full color and alpha channel of each image when it is stored in the
      // list.
      UserManagementImages.m_ImageList.ColorDepth = ColorDepth.Depth32Bit;
      // Images.Add with a color makes pixels of that color, magenta here, transparent and returns
      // the new entry's position; on a fresh list the adds below yield UserDb 0, Users 1, User 2,
      // LockedUser 3, AccessGroups 4, AccessGroup 5, Roles 6, Role 7, Delete 8, AuditTrail 9,
      // GlobalPolicies 10 and OrgUnit 11. Reordering these lines changes the numbers the
      // properties return.
      UserManagementImages.m_ImageIndexUserDb = UserManagementImages.m_ImageList.Images.Add(UserManagementImages.UserDBImage_16x16, Color.Magenta);
      UserManagementImages.m_ImageIndexUsers = UserManagementImages.m_ImageList.Images.Add(UserManagementImages.UsersImage_16x16, Color.Magenta);
      UserManagementImages.m_ImageIndexUser = UserManagementImages.m_ImageList.Images.Add(UserManagementImages.UserImage_16x16, Color.Magenta);
      UserManagementImages.m_ImageIndexLockedUser = UserManagementImages.m_ImageList.Images.Add(UserManagementImages.LockedUserImage_16x16, Color.Magenta);
      UserManagementImages.m_ImageIndexAccessGroups = UserManagementImages.m_ImageList.Images.Add(UserManagementImages.AccessGroupsImage_16x16, Color.Magenta);
      UserManagementImages.m_ImageIndexAccessGroup = UserManagementImages.m_ImageList.Images.Add(UserManagementImages.AccessGroupImage_16x16, Color.Magenta);
      UserManagementImages.m_ImageIndexRoles = UserManagementImages.m_ImageList.Images.Add(UserManagementImages.RolesImage_16x16, Color.Magenta);
      UserManagementImages.m_ImageIndexRole = UserManagementImages.m_ImageList.Images.Add(UserManagementImages.RoleImage_16x16, Color.Magenta);
      UserManagementImages.m_ImageIndexDelete = UserManagementImages.m_ImageList.Images.Add(UserManagementImages.DeleteImage_16x16, Color.Magenta);
      UserManagementImages.m_ImageIndexAuditTrail = UserManagementImages.m_ImageList.Images.Add(UserManagementImages.AuditTrailImage_16x16, Color.Magenta);
      UserManagementImages.m_ImageIndexGlobalPolicies = UserManagementImages.m_ImageList.Images.Add(UserManagementImages.GlobalPoliciesImage_16x16, Color.Magenta);
      // Only these twelve images go into the list; the retired user, empty, error, license, logon,
      // logoff, workflow and all 32x32 images are reached only through their own properties.
      UserManagementImages.m_ImageIndexOrgUnit = UserManagementImages.m_ImageList.Images.Add(UserManagementImages.OrgUnitImage_16x16, Color.Magenta);
    }

    /// <summary>
    /// Lazily loaded application icon, cached after the first non-null read of Resources.CmUser.
    /// </summary>
    public static Icon CmUserApplicationIcon
    {
      get
      {
        // The null check gives load on first use: the Resources read happens once and every later
        // call returns the cached object.
        if (UserManagementImages.m_CmUserApplicationIcon == null)
          UserManagementImages.m_CmUserApplicationIcon = Resources.CmUser;
        return UserManagementImages.m_CmUserApplicationIcon;
      }
    }

    /// <summary>
    /// Same caching pattern as the icon; this image is also the first entry of the shared
    /// ImageList.
    /// </summary>
    public static Image UserDBImage_16x16
    {
      get
      {
        if (UserManagementImages.m_UserDBImage == null)
          UserManagementImages.m_UserDBImage = Resources.CmUser_UserDB_16x16;
        return UserManagementImages.m_UserDBImage;
      }
    }

    public static Image UserImage_16x16
    {
      get
      {
        if (UserManagementImages.m_UserImage == null)
          UserManagementImages.m_UserImage = Resources.CmUser_User_16x16;
        return UserManagementImages.m_UserImage;
      }
    }

    public static Image LockedUserImage_16x16
    {
      get
      {
        if (UserManagementImages.m_LockedUserImage == null)
          UserManagementImages.m_LockedUserImage = Resources.CmUser_LockedUser_16x16;
        return UserManagementImages.m_LockedUserImage;
      }
    }

    /// <summary>
    /// Cached like the others, but not added to the ImageList, so it has no index property.
    /// </summary>
    public static Image RetiredUserImage_16x16
    {
      get
      {
        if (UserManagementImages.m_RetiredUserImage == null)
          UserManagementImages.m_RetiredUserImage = Resources.CmUser_RetiredUser_16x16;
        return UserManagementImages.m_RetiredUserImage;
      }
    }

    public static Image UsersImage_16x16
    {
      get
      {
        if (UserManagementImages.m_UsersImage == null)
          UserManagementImages.m_UsersImage = Resources.CmUser_Users_16x16;
        return UserManagementImages.m_UsersImage;
      }
    }

    public static Image AccessGroupImage_16x16
    {
      get
      {
        if (UserManagementImages.m_AccessGroupImage == null)
          UserManagementImages.m_AccessGroupImage = Resources.CmUser_AccessGroup_16x16;
        return UserManagementImages.m_AccessGroupImage;
      }
    }

    public static Image AccessGroupsImage_16x16
    {
      get
      {
        if (UserManagementImages.m_AccessGroupsImage == null)
          UserManagementImages.m_AccessGroupsImage = Resources.CmUser_AccessGroups_16x16;
        return UserManagementImages.m_AccessGroupsImage;
      }
    }

    public static Image RoleImage_16x16
    {
      get
      {
        if (UserManagementImages.m_RoleImage == null)
          UserManagementImages.m_RoleImage = Resources.CmUser_Role_16x16;
        return UserManagementImages.m_RoleImage;
      }
    }

    public static Image RolesImage_16x16
    {
      get
      {
        if (UserManagementImages.m_RolesImage == null)
          UserManagementImages.m_RolesImage = Resources.CmUser_Roles_16x16;
        return UserManagementImages.m_RolesImage;
      }
    }

    public static Image DeleteImage_16x16
    {
      get
      {
        if (UserManagementImages.m_DeleteImage == null)
          UserManagementImages.m_DeleteImage = Resources.Delete_16x16;
        return UserManagementImages.m_DeleteImage;
      }
    }

    public static Image EmptyImage_16x16
    {
      get
      {
        if (UserManagementImages.m_EmptyImage == null)
          UserManagementImages.m_EmptyImage = Resources.EmptyImage_16x16;
        return UserManagementImages.m_EmptyImage;
      }
    }

    public static Image ErrorImage_16x16
    {
      get
      {
        if (UserManagementImages.m_ErrorImage == null)
          UserManagementImages.m_ErrorImage = Resources.Error_16x16;
        return UserManagementImages.m_ErrorImage;
      }
    }

    public static Image LicenseImage_16x16
    {
      get
      {
        if (UserManagementImages.m_LicenseImage == null)
          UserManagementImages.m_LicenseImage = Resources.License_16x16;
        return UserManagementImages.m_LicenseImage;
      }
    }

    public static Image AuditTrailImage_16x16
    {
      get
      {
        if (UserManagementImages.m_AuditTrailImage == null)
          UserManagementImages.m_AuditTrailImage = Resources.AuditTrail_16x16;
        return UserManagementImages.m_AuditTrailImage;
      }
    }

    public static Image LogonImage_16x16
    {
      get
      {
        if (UserManagementImages.m_LogonImage == null)
          UserManagementImages.m_LogonImage = Resources.CmUser_Logon_16x16;
        return UserManagementImages.m_LogonImage;
      }
    }

    public static Image LogoffImage_16x16
    {
      get
      {
        if (UserManagementImages.m_LogoffImage == null)
          UserManagementImages.m_LogoffImage = Resources.CmUser_Logoff_16x16;
        return UserManagementImages.m_LogoffImage;
      }
    }

    /// <summary>
    /// The 16x16 global policies image is the one global policies variant added to the ImageList,
    /// at position 10 on a fresh build.
    /// </summary>
    public static Image GlobalPoliciesImage_16x16
    {
      get
      {
        if (UserManagementImages.m_GlobalPoliciesImage16 == null)
          UserManagementImages.m_GlobalPoliciesImage16 = Resources.Global_Policies_16x16;
        return UserManagementImages.m_GlobalPoliciesImage16;
      }
    }

    /// <summary>
    /// The 32x32 variants below are never put into the ImageList, whose entries keep the default
    /// 16x16 size.
    /// </summary>
    public static Image GlobalPoliciesImage_32x32
    {
      get
      {
        if (UserManagementImages.m_GlobalPoliciesImage32 == null)
          UserManagementImages.m_GlobalPoliciesImage32 = Resources.Global_Policies_32x32;
        return UserManagementImages.m_GlobalPoliciesImage32;
      }
    }

    /// <summary>
    /// Locked, unlocked, changed and user mode states each come in 16x16 and 32x32, each with its
    /// own cache field, so loading one size does not load the other.
    /// </summary>
    public static Image GlobalPoliciesLockedImage_16x16
    {
      get
      {
        if (UserManagementImages.m_GlobalPoliciesLockedImage16 == null)
          UserManagementImages.m_GlobalPoliciesLockedImage16 = Resources.Global_Policies_Locked_16x16;
        return UserManagementImages.m_GlobalPoliciesLockedImage16;
      }
    }

    public static Image GlobalPoliciesLockedImage_32x32
    {
      get
      {
        if (UserManagementImages.m_GlobalPoliciesLockedImage32 == null)
          UserManagementImages.m_GlobalPoliciesLockedImage32 = Resources.Global_Policies_Locked_32x32;
        return UserManagementImages.m_GlobalPoliciesLockedImage32;
      }
    }

    public static Image GlobalPoliciesUnlockedImage_16x16
    {
      get
      {
        if (UserManagementImages.m_GlobalPoliciesUnlockedImage16 == null)
          UserManagementImages.m_GlobalPoliciesUnlockedImage16 = Resources.Global_Policies_Unlocked_16x16;
        return UserManagementImages.m_GlobalPoliciesUnlockedImage16;
      }
    }

    public static Image GlobalPoliciesUnlockedImage_32x32
    {
      get
      {
        if (UserManagementImages.m_GlobalPoliciesUnlockedImage32 == null)
          UserManagementImages.m_GlobalPoliciesUnlockedImage32 = Resources.Global_Policies_Unlocked_32x32;
        return UserManagementImages.m_GlobalPoliciesUnlockedImage32;
      }
    }

    public static Image GlobalPoliciesChangedImage_16x16
    {
      get
      {
        if (UserManagementImages.m_GlobalPoliciesChangedImage16 == null)
          UserManagementImages.m_GlobalPoliciesChangedImage16 = Resources.Global_Policies_Changed_16x16;
        return UserManagementImages.m_GlobalPoliciesChangedImage16;
      }
    }

    public static Image GlobalPoliciesChangedImage_32x32
    {
      get
      {
        if (UserManagementImages.m_GlobalPoliciesChangedImage32 == null)
          UserManagementImages.m_GlobalPoliciesChangedImage32 = Resources.Global_Policies_Changed_32x32;
        return UserManagementImages.m_GlobalPoliciesChangedImage32;
      }
    }

    public static Image GlobalPoliciesUserModeImage_16x16
    {
      get
      {
        if (UserManagementImages.m_GlobalPoliciesUserModeImage16 == null)
          UserManagementImages.m_GlobalPoliciesUserModeImage16 = Resources.Global_Policies_UserMode_16x16;
        return UserManagementImages.m_GlobalPoliciesUserModeImage16;
      }
    }

    public static Image GlobalPoliciesUserModeImage_32x32
    {
      get
      {
        if (UserManagementImages.m_GlobalPoliciesUserModeImage32 == null)
          UserManagementImages.m_GlobalPoliciesUserModeImage32 = Resources.Global_Policies_UserMode_32x32;
        return UserManagementImages.m_GlobalPoliciesUserModeImage32;
      }
    }

    /// <summary>
    /// Written with the full System.Drawing.Image name, which is the same type the other properties
    /// return through the using directive.
    /// </summary>
    public static System.Drawing.Image OrgUnitImage_16x16
    {
      get
      {
        if (UserManagementImages.m_OrgUnitImage == null)
          UserManagementImages.m_OrgUnitImage = Resources.Organizational_Unit_16x16;
        return UserManagementImages.m_OrgUnitImage;
      }
    }

    /// <summary>
    /// Returns the Procedure_16x16 resource; the property and field names differ from the resource
    /// name, but the same cache pattern applies.
    /// </summary>
    public static System.Drawing.Image EWorkflowTagsImage_16x16
    {
      get
      {
        if (UserManagementImages.m_EWorkflowTagsImage == null)
          UserManagementImages.m_EWorkflowTagsImage = Resources.Procedure_16x16;
        return UserManagementImages.m_EWorkflowTagsImage;
      }
    }

    /// <summary>
    /// Reading any index property builds the whole list first, so the value is a valid position in
    /// the list returned by ImageList; this one is 0 on a fresh build.
    /// </summary>
    public static int ImageIndexUserDb
    {
      get
      {
        UserManagementImages.EnsureImageListInitialized();
        return UserManagementImages.m_ImageIndexUserDb;
      }
    }

    public static int ImageIndexUser
    {
      get
      {
        // Must come before the read below: without it the field would still hold -1 on first
        // access.
        UserManagementImages.EnsureImageListInitialized();
        return UserManagementImages.m_ImageIndexUser;
      }
    }

    public static int ImageIndexLockedUser
    {
      get
      {
        UserManagementImages.EnsureImageListInitialized();
        return UserManagementImages.m_ImageIndexLockedUser;
      }
    }

    public static int ImageIndexUsers
    {
      get
      {
        UserManagementImages.EnsureImageListInitialized();
        return UserManagementImages.m_ImageIndexUsers;
      }
    }

    public static int ImageIndexAccessGroup
    {
      get
      {
        UserManagementImages.EnsureImageListInitialized();
        return UserManagementImages.m_ImageIndexAccessGroup;
      }
    }

    public static int ImageIndexAccessGroups
    {
      get
      {
        UserManagementImages.EnsureImageListInitialized();
        return UserManagementImages.m_ImageIndexAccessGroups;
      }
    }

    /// <summary>
    /// Returns 7 on a fresh build, after UserDb, Users, User, LockedUser, AccessGroups, AccessGroup
    /// and Roles.
    /// </summary>
    public static int ImageIndexRole
    {
      get
      {
        UserManagementImages.EnsureImageListInitialized();
        return UserManagementImages.m_ImageIndexRole;
      }
    }

    public static int ImageIndexRoles
    {
      get
      {
        UserManagementImages.EnsureImageListInitialized();
        return UserManagementImages.m_ImageIndexRoles;
      }
    }

    public static int ImageIndexDelete
    {
      get
      {
        UserManagementImages.EnsureImageListInitialized();
        return UserManagementImages.m_ImageIndexDelete;
      }
    }

    /// <summary>
    /// Returns 10 on a fresh build; the audit trail image sits at 9 without a property of its own.
    /// </summary>
    public static int ImageIndexGlobalPolicies
    {
      get
      {
        UserManagementImages.EnsureImageListInitialized();
        return UserManagementImages.m_ImageIndexGlobalPolicies;
      }
    }

    /// <summary>
    /// Returns 11 on a fresh build, the last entry added.
    /// </summary>
    public static int ImageIndexOrgUnit
    {
      get
      {
        UserManagementImages.EnsureImageListInitialized();
        return UserManagementImages.m_ImageIndexOrgUnit;
      }
    }

    /// <summary>
    /// Returns the one shared list, building it on first access; every caller gets the same
    /// instance, so the index properties refer into it.
    /// </summary>
    public static ImageList ImageList
    {
      get
      {
        UserManagementImages.EnsureImageListInitialized();
        return UserManagementImages.m_ImageList;
      }
    }

    /// <summary>
    /// Extension method, so callers write image.ToIcon(); a null image or one that is not a Bitmap
    /// yields null instead of an exception, because the as cast gives null in both cases.
    /// </summary>
    public static Icon ToIcon(this Image img)
    {
      Bitmap bitmap = img as Bitmap;
      if (bitmap == null)
        return null;
      // GetHicon creates a native icon handle from the bitmap, and Icon.FromHandle wraps that
      // handle in a managed Icon.
      IntPtr hicon = bitmap.GetHicon();
      return Icon.FromHandle(hicon);
    }
  }
}
