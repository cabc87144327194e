/*
 * Presents a link source under the name of the sheet object that holds it. Id and LinkSourceType
 * come unchanged from the wrapped source.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
   /// <summary>
   /// Wraps ILinkSource in ISheetObjects.
   /// </summary>
   internal class LinkSourceWrapper : ILinkSource
   {
      private readonly ILinkSource m_LinkSource;
      private readonly ISheetObject m_SheetObject;

      public LinkSourceWrapper(
         ILinkSource linkSource,
         ISheetObject sheetObject
      )
      {
         m_LinkSource = linkSource;
         m_SheetObject = sheetObject;
      }

      #region Implementation of ILinkSource
      public string Id
      {
         get
         {
            return m_LinkSource.Id;
         }
      }

      public string Name
      {
         get
         {
            // The plain name is used when the object has no parent or sits on the current sheet,
            // and otherwise the sheet name is appended, as in "Chart 1 (Sheet2)". When Parent is
            // set, Parent.Parent must be set as well.
            return m_SheetObject.Parent != null ? (m_SheetObject.Parent == m_SheetObject.Parent.Parent.CurrentSheet ? m_SheetObject.Name : (m_SheetObject.Name + " (" + m_SheetObject.Parent.Name + ")")) : m_SheetObject.Name;
         }
      }

      public LinkSourceType LinkSourceType
      {
         get
         {
            return m_LinkSource.LinkSourceType;
         }
      }
      #endregion
   }
}
