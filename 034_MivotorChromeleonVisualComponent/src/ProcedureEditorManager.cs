// Written from its callers in 034 (the eWorkflow navigator, console view, helper and editor).
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// Keeps the open eWorkflow editors: opens a new one, brings an open one of the same eWorkflow
    /// to the front, and closes them all when the eWorkflow pane closes.
    /// </summary>
    internal sealed class ProcedureEditorManager
    {
        private static readonly ProcedureEditorManager s_Instance = new ProcedureEditorManager();
        private readonly List<ProcedureEditor> m_Editors = new List<ProcedureEditor>();

        private ProcedureEditorManager()
        {
        }

        public static ProcedureEditorManager Instance
        {
            get { return s_Instance; }
        }

        /// <summary>The open editors, in the order they were opened.</summary>
        public IList<ProcedureEditor> EditorList
        {
            get { return m_Editors.AsReadOnly(); }
        }

        /// <summary>Opens an editor on a new eWorkflow.</summary>
        public void ShowEditor()
        {
            Show(new ProcedureEditor());
        }

        /// <summary>
        /// Opens an editor on the eWorkflow; where one is open on the same eWorkflow already, that
        /// one is brought to the front instead.
        /// </summary>
        public void ShowEditor(IProcedure procedure)
        {
            var open = m_Editors.FirstOrDefault(editor => editor.Procedure != null &&
                (editor.Procedure == procedure || (procedure.Url != null && procedure.Url.Equals(editor.Procedure.Url))));
            if (open != null)
            {
                if (open.WindowState == System.Windows.Forms.FormWindowState.Minimized)
                {
                    open.WindowState = System.Windows.Forms.FormWindowState.Normal;
                }
                open.Activate();
                return;
            }
            Show(new ProcedureEditor(procedure));
        }

        /// <summary>
        /// Closes every open editor (each asks to save its changes); false when one of them stays
        /// open.
        /// </summary>
        public bool CloseOpenEditors()
        {
            foreach (var editor in m_Editors.ToList())
            {
                editor.Close();
            }
            return m_Editors.Count == 0;
        }

        private void Show(ProcedureEditor editor)
        {
            m_Editors.Add(editor);
            editor.FormClosed += (sender, e) => m_Editors.Remove(editor);
            editor.Show();
        }
    }
}
