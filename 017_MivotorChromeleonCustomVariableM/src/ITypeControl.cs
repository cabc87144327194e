#region References
using System;

using Mivotor.Chromeleon.Common.DataTypes;

#endregion References

namespace Mivotor.Chromeleon.CustomVariableManager
{
    /// <summary>
    /// Edits one custom variable type. Callers reach the type only through GetCustomType and
    /// UpdateControls. When AllowEditing is false, the controls stay visible but read-only, because
    /// the values come from the instrument method.
    /// </summary>
    public interface ITypeControl
    {
        /// <summary>
        /// Returns an instance of IType that is the implementation of a type.
        /// This returns an instance of the implementation for the custom type manipulated by the control so
        /// that we don't handle types directly.
        /// </summary>
        IType GetCustomType();

        /// <summary>
        /// Verifies the inputs.
        /// Returns true if there are no errors.
        /// Returns false if there are errors.
        /// </summary>
        bool ValidateInputs();

        /// <summary>
        /// Force an update to the visible controls from the data associated with the type.
        /// </summary>
        void UpdateControls(IType type);

        /// <summary>
        /// Event used when the control is modified.
        /// </summary>
        event EventHandler ControlModified;

        /// <summary>
        /// Event used when the type inside the control is changed.
        /// </summary>
        event EventHandler TypeChanged;

        /// <summary>
        /// Allow set and Get of AllowEditing flag which allows for making controls read only if false
        /// This allows for controls when populated with variables from the instrument method, to be
        /// visible, but not editable, and the values are supplied by the instrument method.
        /// </summary>
        bool AllowEditing { get; set; }
    }
}
