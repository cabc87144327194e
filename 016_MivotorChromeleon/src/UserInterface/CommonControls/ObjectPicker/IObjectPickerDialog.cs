using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker
{
    /// <summary>
    /// The dialog in which the user picks data items or a location and name for one
    /// (<see cref="ObjectPickerDialog"/>), as its users set it up and read it.
    /// </summary>
    public interface IObjectPickerDialog : IDisposable
    {
        string Title { get; set; }

        string PickButtonText { get; set; }

        Uri InitialUrl { get; set; }

        string InitialName { get; set; }

        ObjectPickerView DefaultView { get; set; }

        PickMode PickMode { get; set; }

        bool MultiSelect { get; set; }

        bool CheckObjectExists { get; set; }

        bool OverwritePrompt { get; set; }

        bool HideLockedObjects { get; set; }

        bool HideReadOnlyDataVaults { get; set; }

        Uri InstrumentUri { get; set; }

        bool ShowEWorkflows { get; set; }

        string PickCheckOptionText { get; set; }

        bool PickCheckOption { get; set; }

        bool PickCheckOptionReadOnly { get; set; }

        IList<Uri> SelectedUrls { get; }

        Uri SelectedParentUrl { get; }

        void AddFilter(ItemTypeId typeId);

        void AddExcludeFilter(params ItemTypeId[] typeIds);

        DialogResult ShowDialog();

        DialogResult ShowDialog(IWin32Window owner);
    }
}
