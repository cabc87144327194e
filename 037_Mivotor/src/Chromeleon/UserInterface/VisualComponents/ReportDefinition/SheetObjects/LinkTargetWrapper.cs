/*
 * Presents a link target under the name of the sheet object that holds it. Environment, link
 * settings and every change-command call are forwarded to the wrapped target. Status changes
 * raised by the target are raised again from this wrapper's StatusChanged event with the sender
 * passed on unchanged.
 */
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
   /// <summary>
   /// Wraps ILinkTarget in ISheetObjects.
   /// </summary>
   internal class LinkTargetWrapper : ILinkTarget, IChangeCommandTarget
   {
      private readonly ILinkTarget m_LinkTarget;
      private readonly ISheetObject m_SheetObject;

      public LinkTargetWrapper(
         ILinkTarget linkTarget,
         ISheetObject sheetObject
      )
      {
         m_LinkTarget = linkTarget;
         // Through this handler, the wrapped target keeps a reference to this wrapper.
         m_LinkTarget.StatusChanged += OnLinkTargetStatusChanged;
         m_SheetObject = sheetObject;
      }

      #region Implementation of ILinkTarget
      public string Name
      {
         get
         {
            // The plain name is used when the object has no parent or sits on the current sheet,
            // and otherwise the sheet name is appended in parentheses. When Parent is set,
            // Parent.Parent must be set as well.
            return m_SheetObject.Parent != null ? (m_SheetObject.Parent == m_SheetObject.Parent.Parent.CurrentSheet ? m_SheetObject.Name : (m_SheetObject.Name + " (" + m_SheetObject.Parent.Name + ")")) : m_SheetObject.Name;
         }
      }

      public IDataPresentationEnvironment Environment
      {
         get
         {
            return m_LinkTarget.Environment;
         }
      }

      public LinkSettingsCollection LinkSettingsCollection
      {
         get
         {
            return m_LinkTarget.LinkSettingsCollection;
         }
      }
      #endregion

      #region Overridden implementation of IChangeCommandTarget
      public void Execute(IChangeCommand command)
      {
         // No checks of its own; the wrapped target decides what happens.
         m_LinkTarget.Execute(command);
      }

      public MayExecuteResult MayExecute(IChangeCommand command)
      {
         return m_LinkTarget.MayExecute(command);
      }

      public object QueryStatus(string statusId, object parameter)
      {
         return m_LinkTarget.QueryStatus(statusId, parameter);
      }

      /// <seealso cref="IChangeCommandTarget.StatusChanged"/>
      public event System.EventHandler<StatusChangedEventArgs> StatusChanged;

      void OnLinkTargetStatusChanged(object sender, StatusChangedEventArgs e)
      {
         // Nothing is raised when there are no subscribers. The sender is passed on as the target
         // gave it, not replaced with this wrapper.
         if (StatusChanged != null)
         {
            StatusChanged(sender, e);
         }
      }
      #endregion
   }
}
