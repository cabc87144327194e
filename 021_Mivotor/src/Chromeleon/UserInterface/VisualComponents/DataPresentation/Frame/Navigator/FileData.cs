/*
 * Wraps one data item and a locked flag and derives from them the values a navigator shows for it:
 * display text, image, type id and whether it can be renamed. Every property is virtual and the
 * item has a protected setter, so subclasses can supply or replace both.
 */
using System;
using System.Drawing;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
  /// <summary>
  /// Used to store and manage the data relating to a particular file (DataItem)
  /// </summary>
  public class FileData
  {
    #region Variables

    private IDataItem m_DataItem;
    private bool m_IsLocked;

    #endregion

    #region Constructors

    public FileData(IDataItem dataItem)
      : this(dataItem, false) { }

    public FileData(IDataItem dataItem, bool isLocked)
    {
      m_DataItem = dataItem;
      m_IsLocked = isLocked;
    }

    /// <summary>
    /// Leaves the item null, so a subclass must set DataItem before Name, Text or Image are read.
    /// </summary>
    protected FileData() { }

    #endregion

    #region Properties

    public virtual bool IsLocked
    {
      get { return m_IsLocked; }
    }

    public virtual bool CanRename
    {
      get { return ContainedObjectsHelper.CanRename(DataItem); }
    }

    public virtual IDataItem DataItem
    {
      get { return m_DataItem; }
      protected set { m_DataItem = value; }
    }

    public virtual ItemTypeId DataItemType
    {
      // Reads the field, not the virtual DataItem property, so the lookup keys on the stored
      // item's runtime type even if DataItem is overridden.
      get { return ItemTypeCollection.KnownTypes[m_DataItem.GetType()].ItemTypeId; }
    }

    public virtual String Text
    {
      get
      {
        // Locked items instead add the version number through the resource format string.
        if (!IsLocked)
          return Name;
        return String.Format(Resources.NAME_WITH_VERSION_NUMBER_2, Name, DataItem.VersionNumber);
      }
    }

    public virtual string ToolTip
    {
      get { return String.Empty; }
    }

    public virtual string Name
    {
      get { return DataItem.Name; }
    }

    public virtual Image Image
    {
      get { return NavigationImages.GetDataItemImage(DataItem, IsLocked); }
    }

    #endregion
  }
}
