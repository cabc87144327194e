/*
 * StandardComment holds one comment text normalised by TrimComment, which trims it and turns an
 * empty result into null. It raises PropertyChanged through its PropertyChangeManager only when
 * the normalised value actually changes. StandardCommentBindingList holds these for data binding.
 * SetData loads a sorted copy with blank strings removed, Add(string) refuses blank text, and
 * GetData returns, in list order, the texts of the items that still have data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Mivotor.Common.Utilities;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.PrivilegedActions
{
    /// <summary>
    /// Standard comment per appropriate org unit
    /// </summary>
    internal class StandardComment : INotifyPropertyChanged
    {
        private string m_Comment;
        private readonly PropertyChangeManager m_PropertyChangeManager = new PropertyChangeManager();

        public StandardComment(string comment)
        {
            // The constructor goes through the setter, so the stored text is already normalised.
            Comment = comment;
        }

        public string Comment
        {
            get
            {
                return m_Comment;
            }
            set
            {
                // For example, "  note " becomes "note" and "   " becomes null, so a
                // whitespace-only edit clears the comment. Because the comparison uses the
                // normalised value, setting "note " over "note" raises no event.
                string newValue = TrimComment(value);
                if (m_Comment != newValue)
                {
                    m_Comment = newValue;
                    m_PropertyChangeManager.RaiseEvent(PropertyName.Comment, this);
                }
            }
        }

        public static string TrimComment(string value)
        {
            string newValue = value;
            if (newValue != null)
            {
                newValue = newValue.Trim();
                if (newValue == string.Empty)
                    newValue = null;
            }
            return newValue;
        }

        // Returns true if object has any data
        public bool HasData()
        {
            // After TrimComment the comment is either null or non-blank, so this is true exactly
            // when Comment is not null.
            bool hasData = !string.IsNullOrWhiteSpace(Comment);
            return hasData;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                m_PropertyChangeManager.Add(value);
            }
            remove
            {
                m_PropertyChangeManager.Remove(value);
            }
        }

        public static class PropertyName
        {
            public static readonly string Comment = nameof(Comment);

            /// <summary>
            /// Returns the localized resource for Comment; any other name comes back unchanged.
            /// </summary>
            public static string GetLocalized(string propertyName)
            {
                string localizedName;
                if (propertyName == Comment)
                    localizedName = PrivilegedActionsResources.Comment;
                else
                    localizedName = propertyName;
                return localizedName;
            }
        }

        #endregion
    }

    /// <summary>
    /// Bindable list of standard comments per org. unit
    /// </summary>
    internal class StandardCommentBindingList : SafeBindingList<StandardComment>
    {
        public StandardCommentBindingList()
        {
            RaiseListChangedForNewSubscribers = false; // Don't need to fire first Reset event
        }

        /// <summary>
        /// Returns false and adds nothing for null or blank text, for example "  ". Otherwise it
        /// adds the normalised comment and returns true.
        /// </summary>
        public bool Add(string comment)
        {
            StandardComment newComment = new StandardComment(comment);

            if(!newComment.HasData())
                return false;

            Add(newComment);
            return true;
        }

        public void SetData(IEnumerable<string> comments)
        {
            // Set
            Clear();

            if (comments == null)
                return;

            // Sorted with the default string comparer, so the grid starts in alphabetical order.
            comments = comments.OrderBy(item => item);
            foreach (string comment in comments)
            {
                if (string.IsNullOrWhiteSpace(comment))
                    continue;

                Add(new StandardComment(comment));
            }
        }

        public IList<string> GetData()
        {
            // Items that were edited down to blank are left out. The result is a new list, so
            // changing it does not touch the binding list.
            List<string> comments = this.Where(item => item.HasData()).Select(item => item.Comment).ToList();
            return comments;
        }
    }
}
