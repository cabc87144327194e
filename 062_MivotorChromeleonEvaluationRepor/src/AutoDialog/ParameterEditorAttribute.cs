/*
 * Marks a property with the editor type to use for it and an indent value; the attribute only
 * stores these two values, may appear once per property and is not inherited.
 */
using System;

using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog
{
    /// <summary>
    /// Used to associate parameters with a custom parameter editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    sealed class ParameterEditorAttribute : Attribute
    {
        #region Construction

        public ParameterEditorAttribute(Type editorType)
        {
            EditorType = editorType;
        }

        #endregion

        #region Properties

        public Type EditorType { get; set; }

        public int Indent { get; set; }

        #endregion
    }
}
