/*
 * Lets the user choose which injections of a sequence get a processing method, then turns that
 * choice into a list of injections. The dialog offers three radio buttons and reports the checked
 * one as an AssignProcessingMethodToInjectionOption. That option, together with the selected
 * injection and the sequence, goes into AssignProcessingMethodToInjectionParams, whose list can be
 * passed to AssignProcessingMethod to write the method into each injection. The extension methods
 * also tell whether any injection of a sequence already has a method.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment
{
    /// <summary>Which injections of a sequence a processing method is assigned to.</summary>
    public enum AssignProcessingMethodToInjectionOption
    {
        /// <summary>The selected injection only.</summary>
        SelectedInjection,

        /// <summary>The injections that have no processing method yet.</summary>
        InjectionsWithoutProcessingMethod,

        /// <summary>All injections of the sequence.</summary>
        AllInjections,
    }

    /// <summary>The injections of a sequence an assignment option names.</summary>
    public class AssignProcessingMethodToInjectionParams
    {
        /// <summary>
        /// These values are fixed at construction, but the injection list is built on each call, so
        /// it reflects the sequence's injections at call time rather than when the params were
        /// made.
        /// </summary>
        private readonly AssignProcessingMethodToInjectionOption m_Option;
        private readonly IInjection m_SelectedInjection;
        private readonly ISequence m_Sequence;

        public AssignProcessingMethodToInjectionParams(AssignProcessingMethodToInjectionOption option, IInjection selectedInjection, ISequence sequence)
        {
            m_Option = option;
            m_SelectedInjection = selectedInjection;
            m_Sequence = sequence;
        }

        /// <summary>The injections to assign the method to.</summary>
        public IList<IInjection> GetInjectionListForAssignmentsOptionsParams()
        {
            // With a null selected injection, the SelectedInjection case gives an empty list
            // instead of a list holding null, so an assignment to it changes nothing.
            // AllInjections, and any enum value outside the three named ones, fall to the default
            // branch; that branch and the no-method branch both dereference the sequence.
            switch (m_Option)
            {
                case AssignProcessingMethodToInjectionOption.SelectedInjection:
                    return m_SelectedInjection != null ? new List<IInjection> { m_SelectedInjection } : new List<IInjection>();
                case AssignProcessingMethodToInjectionOption.InjectionsWithoutProcessingMethod:
                    return m_Sequence.GetAllInjectionsThatHaveNoProcessingMethodAssignments();
                default:
                    // Cast throws InvalidCastException if an element of Injections is not an
                    // IInjection; ToList returns a new list, so adding to or removing from it
                    // leaves the sequence's own collection alone.
                    return m_Sequence.Injections.Cast<IInjection>().ToList();
            }
        }
    }

    /// <summary>Asks which injections a processing method is assigned to.</summary>
    public class AssignProcessingMethodToInjectionDialog : Form
    {
        private readonly RadioButton m_Selected;
        private readonly RadioButton m_WithoutMethod;
        private readonly RadioButton m_All;

        public AssignProcessingMethodToInjectionDialog(IProcessingMethod processingMethod, IInjection selectedInjection)
        {
            Text = string.Format("Assign {0}", processingMethod != null ? processingMethod.Name : string.Empty);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10), Dock = DockStyle.Fill };
            m_Selected = new RadioButton
            {
                Text = selectedInjection != null ? string.Format("To the selected injection ({0})", selectedInjection.Name) : "To the selected injection",
                AutoSize = true,
                Enabled = selectedInjection != null,
            };
            // This option starts checked when there is no selected injection, because the
            // selected-injection option is then disabled; otherwise the selected-injection option
            // starts checked.
            m_WithoutMethod = new RadioButton { Text = "To all injections without a processing method", AutoSize = true };
            m_All = new RadioButton { Text = "To all injections", AutoSize = true };
            (selectedInjection != null ? m_Selected : m_WithoutMethod).Checked = true;

            // The right-to-left flow puts Cancel, added first, at the right edge and OK to its
            // left. Each button's DialogResult closes the modal dialog with that result, and
            // AcceptButton and CancelButton bind Enter and Escape to them.
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Anchor = AnchorStyles.Right };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;

            // The top-down flow shows the controls in the order they are added, with the buttons
            // last; the form grows or shrinks to fit the panel.
            layout.Controls.Add(m_Selected);
            layout.Controls.Add(m_WithoutMethod);
            layout.Controls.Add(m_All);
            layout.Controls.Add(buttons);
            Controls.Add(layout);
        }

        /// <summary>The injections chosen.</summary>
        public AssignProcessingMethodToInjectionOption SelectedOption
        {
            get
            {
                // The radio buttons share one container, so at most one is checked; the checks
                // follow display order, and AllInjections is returned when neither of the first
                // two is checked.
                if (m_Selected.Checked)
                    return AssignProcessingMethodToInjectionOption.SelectedInjection;
                if (m_WithoutMethod.Checked)
                    return AssignProcessingMethodToInjectionOption.InjectionsWithoutProcessingMethod;
                return AssignProcessingMethodToInjectionOption.AllInjections;
            }
        }
    }

    /// <summary>The processing methods of a sequence's injections.</summary>
    public static class ProcessingMethodAssignmentExtensions
    {
        /// <summary>Whether no injection of the sequence has a processing method.</summary>
        public static bool HasNoInjectionsWithProcessingMethodAssignments(this ISequence sequence)
        {
            // Returns true for a sequence with no injections, because All holds on an empty set.
            return sequence.Injections.Cast<IInjection>().All(injection => injection.ProcessingMethod == null);
        }

        public static IList<IInjection> GetAllInjectionsThatHaveNoProcessingMethodAssignments(this ISequence sequence)
        {
            // Uses the same null test as HasNoInjectionsWithProcessingMethodAssignments, so that
            // method is true exactly when this list holds every injection of the sequence.
            return sequence.Injections.Cast<IInjection>().Where(injection => injection.ProcessingMethod == null).ToList();
        }

        /// <summary>Gives each injection the processing method.</summary>
        public static void AssignProcessingMethod(this IEnumerable<IInjection> injections, IProcessingMethod processingMethod)
        {
            // A null processing method is written as well, after which the injection counts as
            // having no method for the two methods above.
            foreach (IInjection injection in injections)
                injection.ProcessingMethod = processingMethod;
        }
    }
}
