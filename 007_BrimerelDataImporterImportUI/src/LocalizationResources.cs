/*
 * Holds string constants whose values each match their own identifiers, so every one works as a
 * key spelled the same in code and in any data keyed by it. Being const, they are compiled into
 * each caller and may be used as attribute arguments.
 */
namespace Brimerel.DataImporter.ImportUI
{
  internal static class LocalizationResources
  {
    /// <summary>
    /// The lone key of its group; editing a value changes the key that every user of the constant
    /// looks up.
    /// </summary>
    public const string CategoryImport = "CategoryImport";

    /// <summary>
    /// Display-name keys; each has a description key of matching suffix below, such as
    /// DisplayNameSource with DescriptionSource.
    /// </summary>
    public const string DisplayNameDestination = "DisplayNameDestination";
    public const string DisplayNameSequenceName = "DisplayNameSequenceName";
    public const string DisplayNameItemName = "DisplayNameItemName";
    public const string DisplayNameSource = "DisplayNameSource";
    public const string DisplayNameType = "DisplayNameType";
    public const string DisplayNameSearchSubfolders = "DisplayNameSearchSubfolders";
    public const string DisplayNameMethodFolder = "DisplayNameMethodFolder";
    public const string DisplayNameEWorkflowType = "DisplayNameEWorkflowType";
    public const string DisplayNameEWorkflowTags = "DisplayNameEWorkflowTags";

    /// <summary>
    /// Description keys; DescriptionTypeFolder and DescriptionMethodFolderForFile are the two with
    /// no display-name twin.
    /// </summary>
    public const string DescriptionDestination = "DescriptionDestination";
    public const string DescriptionSequenceName = "DescriptionSequenceName";
    public const string DescriptionItemName = "DescriptionItemName";
    public const string DescriptionSource = "DescriptionSource";
    public const string DescriptionType = "DescriptionType";
    public const string DescriptionTypeFolder = "DescriptionTypeFolder";
    public const string DescriptionSearchSubfolders = "DescriptionSearchSubfolders";
    public const string DescriptionMethodFolder = "DescriptionMethodFolder";
    public const string DescriptionMethodFolderForFile = "DescriptionMethodFolderForFile";
    public const string DescriptionEWorkflowType = "DescriptionEWorkflowType";
    public const string DescriptionEWorkflowTags = "DescriptionEWorkflowTags";
  }
}
