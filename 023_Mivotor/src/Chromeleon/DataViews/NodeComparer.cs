/*
 * Sorts tree view data-item nodes by kind, in the order data sources, folders, sequences,
 * injection queries, then the recycle bin and any other item. Nodes of the same kind are ordered
 * by their text with a natural string comparison, except data sources, which use the data vault
 * sort comparer.
 */
using System.Collections;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.DataViews
{
  internal class NodeComparer : IComparer
  {
    // Disambiguation enum, will be used to determine the order of TreeView nodes
    private enum ItemType
    {
      /// <summary>
      /// Declaration order is the sort order, because Compare subtracts these values.
      /// </summary>
      DataSource,
      Folder,
      Sequence,
      InjectionQuery,
      Last,
    }
    
    private StringNaturalComparer m_NameComparer = new StringNaturalComparer();
    private DataVaultSortComparer m_DataVaultComparer = new DataVaultSortComparer();
    
    public NodeComparer()
    {
    }
    
    #region IComparer implementation
    
    public int Compare(object x, object y)
    {
      DataItemNode nodeX = x as DataItemNode;
      DataItemNode nodeY = y as DataItemNode;

      if (nodeX != null && nodeY != null)
      {
        return Compare(nodeX, nodeY);
      }
      else
      {
        // Any argument that is not a DataItemNode compares equal to everything.
        return 0;
      }      
    }

    #endregion
    
    private int Compare(DataItemNode nodeX, DataItemNode nodeY)
    {
      IDataItem nodeDataX = nodeX.DataItem;
      IDataItem nodeDataY = nodeY.DataItem;
      
      ItemType typeX = GetItemType(nodeDataX);
      ItemType typeY = GetItemType(nodeDataY);
      if (typeX == ItemType.DataSource && typeY == ItemType.DataSource)
      {
        // Two data sources are ordered by the data vault comparer alone, and their node text is
        // not consulted.
        return m_DataVaultComparer.Compare(nodeDataX as IDataSource, nodeDataY as IDataSource);
      }
      
      // For example, Folder (1) minus Sequence (2) gives -1, so the folder sorts first.
      int result = typeX - typeY;
      if (result == 0)
      {
        result = m_NameComparer.Compare(nodeX.Text, nodeY.Text);
      }
      
      return result;
    }

    private static ItemType GetItemType(IDataItem nodeData)
    {
      // The recycle bin is checked before the type tests, so it goes to Last whatever it
      // implements.
      if (RecycleBin.IsRecycleBin(nodeData))
      {
        return ItemType.Last;
      }
      
      if (nodeData is IDataSource)
      {
        return ItemType.DataSource;
      }
      
      if (nodeData is IFolder)
      {
        return ItemType.Folder;
      }

      if (nodeData is ISequence)
      {
        return ItemType.Sequence;
      }

      if (nodeData is IInjectionQueryDataItem)
      {
        return ItemType.InjectionQuery;
      }

      // Unrecognised items share Last with the recycle bin and are ordered among it by text.
      return ItemType.Last;
    }

  }
}
