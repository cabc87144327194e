using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Service;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// Edits a comma-separated list of eWorkflow tags in a drop-down list: the tags of the user's
    /// organizational units and those already in the value, the ones in the value checked.
    /// </summary>
    internal class CheckedListBoxEditor : UITypeEditor
    {
        private const string TagCategory = "eWorkflow";

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (service == null)
            {
                return value;
            }

            var current = ((value as string) ?? string.Empty).Split(',').Where(tag => tag.Length > 0).ToList();
            using (var list = new CheckedListBox { CheckOnClick = true, BorderStyle = BorderStyle.None })
            {
                foreach (string tag in AvailableTags().Union(current))
                {
                    list.Items.Add(tag, current.Contains(tag));
                }
                list.Height = Math.Min(200, Math.Max(1, list.Items.Count) * list.ItemHeight + 4);
                service.DropDownControl(list);
                return string.Join(",", list.CheckedItems.Cast<string>());
            }
        }

        private static IEnumerable<string> AvailableTags()
        {
            try
            {
                var userAccess = AdminConsoleServices.GetService<CmUserAccess>();
                return userAccess == null ? Enumerable.Empty<string>() : userAccess.GetUserTags(TagCategory).ToList();
            }
            catch (Exception)
            {
                // Without the user management service only the tags of the value are offered.
                return Enumerable.Empty<string>();
            }
        }
    }
}
