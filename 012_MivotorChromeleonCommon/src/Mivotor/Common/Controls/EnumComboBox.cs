using System;
using System.ComponentModel;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A combo box listing the values of an enumeration.
    /// </summary>
    public class EnumComboBox : ComboBox
    {
        private Type m_EnumType;

        /// <summary>The enumeration whose values are listed; setting it fills the list.</summary>
        public Type EnumType
        {
            get { return m_EnumType; }
            set
            {
                m_EnumType = value;
                EnumComboBoxItems.Fill(Items, value);
            }
        }

        /// <summary>The selected value, or null.</summary>
        public Enum SelectedEnumValue
        {
            get { return SelectedItem as Enum; }
            set { SelectedItem = value; }
        }

        /// <summary>
        /// With formatting enabled a value reads as its type's converter gives it (its description); Mono formats it
        /// by its name.
        /// </summary>
        protected override void OnFormat(ListControlConvertEventArgs e)
        {
            base.OnFormat(e);
            if (e.Value is Enum)
                e.Value = TypeDescriptor.GetConverter(e.Value).ConvertToString(e.Value);
        }
    }

    /// <summary>
    /// A themed combo box listing the values of an enumeration.
    /// </summary>
    public class EnumComboBoxAdv : ComboBoxAdv
    {
        private Type m_EnumType;

        /// <summary>The enumeration whose values are listed; setting it fills the list.</summary>
        public Type EnumType
        {
            get { return m_EnumType; }
            set
            {
                m_EnumType = value;
                EnumComboBoxItems.Fill(Items, value);
            }
        }

        /// <summary>The selected value, or null.</summary>
        public Enum SelectedEnumValue
        {
            get { return SelectedItem as Enum; }
            set { SelectedItem = value; }
        }
    }

    internal static class EnumComboBoxItems
    {
        internal static void Fill(ComboBox.ObjectCollection items, Type enumType)
        {
            items.Clear();
            if (enumType == null)
            {
                return;
            }
            foreach (var value in Enum.GetValues(enumType))
            {
                items.Add(value);
            }
        }
    }
}
