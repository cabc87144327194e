/*
 * Shows Item objects as rows of a details-mode list view with checkboxes, keeping each Item in its
 * row's Tag. Assigning CheckItems rebuilds all rows from the Items. Reading CheckItems copies each
 * row's check state back onto its Item, and the dictionary helpers filter on that state. The
 * control is its own comparer: header clicks store a sort column and direction that Compare reads,
 * but only while a ListViewItemSorter is assigned.
 */
namespace Mivotor.AdminConsole.UserManager.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Globalization;
    using System.Windows.Forms;

    internal class ItemCheckList : ListView, IComparer
    {
        private IContainer components = null;

        /// <summary>
        /// OnColumnClick writes this sort state and Compare reads it; the defaults mean column 0,
        /// ascending.
        /// </summary>
        private bool m_SortAscending = true;
        private int m_SortColumn = 0; // Sort on this column

        /// <summary>
        /// Details view is needed for the subitems to appear as columns, and checkboxes give each
        /// row the state that the Items mirror.
        /// </summary>
        public ItemCheckList()
        {
            this.InitializeComponent();

            this.View = View.Details;
            this.CheckBoxes = true;
            this.FullRowSelect = true;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IEnumerable<Item> CheckItems
        {
            // Writes each row's current check box into its Item before returning it, so the
            // caller's Item objects change as a side effect; it expects every row's Tag to be an
            // Item, as the setter stores.
            get
            {
                List<Item> list = new List<Item>();
                foreach (ListViewItem li in this.Items)
                {
                    if (li != null)
                    {
                        Item item = li.Tag as Item;
                        item.Checked = li.Checked;
                        list.Add(item);
                    }
                }
                return list;
            }
            // Replaces every row. Subitems follow column order 0 Name, 1 Info, 2 Info2, which is
            // the order GetCompareValueFrom uses; Info2 is added only when more than two columns
            // exist, so with two columns it is not shown.
            set
            {
                var cols = Columns.Count;
                this.Items.Clear();
                foreach (Item item in value)
                {
                    ListViewItem li = new ListViewItem(item.Name);
                    li.SubItems.Add(new ListViewItem.ListViewSubItem(li, item.Info));

                    if (cols > 2)
                        li.SubItems.Add(new ListViewItem.ListViewSubItem(li, item.Info2));

                    li.Checked = item.Checked;
                    li.Tag = item;
                    this.Items.Add(li);
                }
            }
        }

        /// <summary>
        /// Reads the row check boxes directly and, unlike CheckItems, leaves the Items' Checked
        /// values untouched.
        /// </summary>
        public IEnumerable<Guid> CheckedIds
        {
            get
            {
                List<Guid> list = new List<Guid>();
                foreach (ListViewItem li in Items)
                {
                    if (li.Checked)
                        list.Add((li.Tag as Item).Id);
                }
                return list;
            }
        }

        /// <summary>
        /// Both flags false gives an empty dictionary without scanning rows. Otherwise Items are
        /// read through CheckItems, so their Checked values are refreshed; two rows with the same
        /// Id keep the later one.
        /// </summary>
        public IDictionary<Guid, Item> GetItemDictionary(bool includeCheckedItems, bool includeUncheckedItems)
        {
            Dictionary<Guid, Item> idDictionary = new Dictionary<Guid, Item>();
            if (!includeCheckedItems && !includeUncheckedItems)
                return idDictionary;
            foreach (Item checkItem in CheckItems)
            {
                if (checkItem.Checked && includeCheckedItems || !checkItem.Checked && includeUncheckedItems)
                    idDictionary[checkItem.Id] = checkItem;
            }
            return idDictionary;
        }

        /// <summary>
        /// Uses the same filter as GetItemDictionary, but the values are the Items' Tags cast to T,
        /// and null where a Tag is not a T.
        /// </summary>
        public IDictionary<Guid, T> GetItemTagDictionary<T>(bool includeCheckedItems, bool includeUncheckedItems) where T : class
        {
            Dictionary<Guid, T> idDictionary = new Dictionary<Guid, T>();
            if (!includeCheckedItems && !includeUncheckedItems)
                return idDictionary;
            foreach (Item checkItem in CheckItems)
            {
                if (checkItem.Checked && includeCheckedItems || !checkItem.Checked && includeUncheckedItems)
                    idDictionary[checkItem.Id] = checkItem.Tag as T;
            }
            return idDictionary;
        }

      /// <summary>
      /// Maps columns 0, 1 and 2 to Name, Info and Info2. A null item, any other column or a null
      /// field gives an empty string, so such rows sort with blank values.
      /// </summary>
      private static string GetCompareValueFrom(Item item, int column)
      {
         if (item == null)
            return string.Empty;

         string compareValue = null;
         switch (column)
         {
            case 0:
               compareValue = item.Name;
               break;
            case 1:
               compareValue = item.Info;
               break;
            case 2:
               compareValue = item.Info2;
               break;
         }
         return (compareValue ?? string.Empty);
      }

        /// <summary>
        /// Compares the sort column's text case-insensitively under the current culture and negates
        /// the result when descending; for example "abc" against "Abd" is negative ascending and
        /// positive descending.
        /// </summary>
        public int Compare(object x, object y)
        {
         var item1 = GetCheckListItemFromSortObject(x);
         var item2 = GetCheckListItemFromSortObject(y);

         var compareValue1 = GetCompareValueFrom(item1, this.m_SortColumn);
         var compareValue2 = GetCompareValueFrom(item2, this.m_SortColumn);

         int nResult = string.Compare(compareValue1, compareValue2, true, CultureInfo.CurrentCulture);

          if (!m_SortAscending)
          {
              return -nResult;
          }

          return nResult;
        }

        /// <summary>
        /// Returns null for anything that is not a ListViewItem, or whose Tag is not an Item, which
        /// Compare then treats as empty text.
        /// </summary>
        private static Item GetCheckListItemFromSortObject(object o)
        {
            if (o == null)
                return null;
            ListViewItem lim = o as ListViewItem;
            if (lim == null)
                return null;
            return lim.Tag as Item;
        }

        /// <summary>
        /// Clicking a new column starts it ascending, and clicking the same column flips the
        /// direction. Because the defaults are column 0 ascending, a first click on column 0 sorts
        /// it descending.
        /// </summary>
        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);

            if (this.ListViewItemSorter == null) 
                return;    // No sorting engine, get outta here.

            // Keeps the column within the three that GetCompareValueFrom maps.
            if (e.Column < 0 || e.Column > 2)
                return;

            if (this.m_SortColumn != e.Column)
            {
                this.m_SortColumn = e.Column;
                this.m_SortAscending = true;
            }
            else
            {
                this.m_SortAscending = !this.m_SortAscending;
            }

            // Sort data
            this.Sort();
        }

        /// <summary>
        /// Disposes the designer container only on explicit disposal, then lets the list view
        /// release its own resources.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ItemCheckList
            // 
            this.ResumeLayout(false);

        }
        #endregion


        /// <summary>
        /// Holds one row's data. Constructors that omit fields leave the defaults of Guid.Empty,
        /// empty strings, false and null.
        /// </summary>
        public class Item
        {
            private Guid m_Id = Guid.Empty;
            private string m_Name = string.Empty;
            private string m_Info = string.Empty;
            private string m_Info2 = string.Empty;
            private bool m_Checked = false;
            private object m_Tag = null;


            public Item() { }

            public Item(Guid id, string name, string info, string info2, bool isChecked, object tag)
            {
                m_Id = id;
                m_Name = name;
                m_Info = info;
                m_Info2 = info2;
                m_Checked = isChecked;
                m_Tag = tag;
            }

            public Item(Guid id, string name, string info, bool isChecked, object tag)
            {
                m_Id = id;
                m_Name = name;
                m_Info = info;
                m_Checked = isChecked;
                m_Tag = tag;
            }

            public Item(Guid id, string name, string info, string info2, bool isChecked)
            {
                m_Id = id;
                m_Name = name;
                m_Info = info;
                m_Info2 = info2;
                m_Checked = isChecked;
            }

            public Item(Guid id, string name, string info, bool isChecked)
            {
                m_Id = id;
                m_Name = name;
                m_Info = info;
                m_Checked = isChecked;
            }

            public Item(Guid id, string name, string info)
            {
                m_Id = id;
                m_Name = name;
                m_Info = info;
            }

            public Item(Guid id, string name)
            {
                m_Id = id;
                m_Name = name;
            }

            public virtual Guid Id
            {
                get { return m_Id; }
                set { m_Id = value; }
            }

            public virtual string Name
            {
                get { return m_Name; }
                set { m_Name = value; }
            }

            public virtual string Info
            {
                get { return m_Info; }
                set { m_Info = value; }
            }

            public string Info2
            {
                get { return m_Info2; }
                set { m_Info2 = value; }
            }

            public virtual bool Checked
            {
                get { return m_Checked; }
                set { m_Checked = value; }
            }

            public object Tag
            {
                get { return m_Tag; }
                set { m_Tag = value; }
            }

            /// <summary>
            /// Returns the name alone, so wherever an Item is shown as text it reads as its Name.
            /// </summary>
            public override string ToString()
            {
                return m_Name;
            }
        }//Item
    }//Itemchecklist
}//ns
