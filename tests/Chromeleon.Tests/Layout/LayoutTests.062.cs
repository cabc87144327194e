/*
 * Opens the 062 report formula parameter editors inside a report definition built for a sequence
 * with one injection. It first scans the categories assembly for report categories and maps each
 * editor control type to the first variable that names it. An editor with such a variable is
 * opened in a wrapper dialog with that variable's defaults, and any other editor is created
 * directly and hosted. Exceptions from opening an editor are recorded in m_Faults under its name,
 * and at the end m_Faults must be empty and every listed name seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Common.ReportFormula.Categories;
using Xunit;

namespace Chromeleon.Tests.Layout
{
    public partial class LayoutTests
    {
        /// <summary>062's report formula parameter editors and the controls they hold that read their layout through ApplyResources.</summary>
        private static readonly string[] ReportCategories062 =
        {
            "AuditTrailParametersControl", "AutoParameterEditorControl", "EnumComboBoxControl", "EnumRadioButtonsControl",
            "FluorescenceFilterControl", "PeakNameControl", "RetentionTimeControl", "SpectrumFilterControl",
            "CalculatedMassParameterEditorControl", "MassDetectedParameterEditorControl", "SelectPeakByRetentionTimeControl",
            "SelectPeakParameterEditorControl", "SignalStatisticParameterEditorControl", "AmountParameterEditorControl",
            "ConcentrationLevelParameterEditorControl", "IndvMsDetParamsParameterControl", "MsDetectionParameterParameterControl",
            "MsDetectionParameterRetTimeParameterControl", "EvaluateParameterEditorControl",
            "PeakSelectionControl", "TubeListSettingsControl", "TubePeakSelectionControl", "ChannelSelectionControl",
            "TimeParameterEditorControl", "SelectChromatogramParameterEditorControl", "AdductControl", "AdductParameterEditor",
            "MassDetectionParameterEditor", "OutputFormatParameterEditor", "OutputOptionControl", "ConfirmationChannelControl",
            "ConvertToPercentageCheckBoxControl", "NormalizationFormulaControl", "PeakConfRatioParametersControl",
            "PeakConfResultParametersControl", "RetentionIndexParameterEditorControl", "SignalToNoiseRatioParameterEditorControl",
            "WidthParameterEditorControl", "CalibrationLevelNameParameterEditorControl", "SelectComponentParameterEditorControl",
            "SelectSpectraLibraryParameterEditorControl", "SelectUIPeakGroupParameterEditorControl",
            "ByNameOrNumberParameterEditorControl", "CustomVariableParameterEditorControl", "CustomVariablesListBox",
        };

        [Fact]
        public void EveryVisibleControlOf062HasASizeLiesInsideItsParentAndOverlapsNoSibling()
        {
            // the variables of 062's categories (their instances), each editor with the first variable that names it; the
            // categories whose resources are missing (procedure, data audit trail, ...) are left out
            Assembly categories = typeof(Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog.AutoParameterEditorControl).Assembly;
            Type[] types = categories.GetTypes();
            var variables = new Dictionary<Type, IReportVariableDescription>();
            // Report categories are the public static properties of type IReportObjectDescription
            // on types that implement it. Each property getter is invoked to get its instance.
            foreach (PropertyInfo instance in types.Where(t => typeof(IReportObjectDescription).IsAssignableFrom(t))
                .SelectMany(t => t.GetProperties(BindingFlags.Static | BindingFlags.Public)).Where(p => p.PropertyType == typeof(IReportObjectDescription)))
            {
                IReportObjectDescription category;
                try
                {
                    category = (IReportObjectDescription)instance.GetValue(null, null);
                }
                catch (TargetInvocationException e) when (e.GetBaseException() is System.Resources.MissingManifestResourceException)
                {
                    continue;
                }
                foreach (IReportVariableDescription variable in category.Variables)
                {
                    Type editor = ParameterEditorWrapperDialog.GetEditorControlType(variable);
                    // The ContainsKey check keeps the first variable found for each editor type.
                    // Later variables naming the same editor are ignored.
                    if (editor != null && !variables.ContainsKey(editor))
                        variables.Add(editor, variable);
                }
            }

            // the context of a cell of a report template of a sequence (of one injection), as the printer layout gives it
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            using (vault.OpenCache())
            using (new Mivotor.Common.Controls.SpreadsheetControl.FormulaOneSideBySideActivationContextScope())
            using (var spreadsheet = new Mivotor.Common.Controls.FormulaOneSpreadsheet())
            {
                Mivotor.Chromeleon.Data.ReportDefinition item;
                using (var scope = new Mivotor.Chromeleon.Data.CacheTransactionScope())
                {
                    var sequence = new Mivotor.Chromeleon.Data.Sequence("Run 1", Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.IDataSource>(vault.Url));
                    new Mivotor.Chromeleon.Data.Injection("Sample", sequence);
                    // The report definition starts from an empty XmlDocument and belongs to the
                    // sequence created in the same transaction.
                    item = new Mivotor.Chromeleon.Data.ReportDefinition("Report", new System.Xml.XmlDocument(), sequence);
                    scope.Complete();
                }
                var environment = new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.DataPresentationEnvironment(
                    new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow.DataPresentationControl());
                // The report definition is built on the spreadsheet's workbook. Its
                // CurrentReportContext gives every editor call below its context.
                using (var report = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities.ReportDefinitionFactory.CreateReportDefinition(item, environment, null, spreadsheet.Workbook))
                    foreach (string name in ReportCategories062)
                    {
                        // Single runs outside the try, so a listed name with no matching type, or
                        // with more than one, ends the test instead of being recorded as a fault.
                        Type type = types.Single(t => t.Name == name);
                        try
                        {
                            IReportVariableDescription variable;
                            // a fraction's editors read their channels from the fraction's tube, which a template's cell is not: alone
                            if (variables.TryGetValue(type, out variable) && !type.Namespace.EndsWith(".Fraction.ParameterControls"))
                            {
                                // as the cell and column property pages open an editor: the dialog with the variable's defaults
                                var call = new VariableCall(report.CurrentReportContext, null, variable, variable.Id);
                                // The defaults from the variable's parameter description are
                                // passed both to Create and, after SetContext, to
                                // EditedParameters.
                                IParameterContainer parameters = variable.ParameterDescription.GetDefaults(call);
                                ParameterEditorWrapperDialog dialog = ParameterEditorWrapperDialog.Create(call, parameters);
                                dialog.SetContext(call, null);
                                dialog.EditedParameters = parameters;
                                // The variable's Id is added to the name given to Open.
                                Open(name + " (" + variable.Id + ")", dialog);
                            }
                            else
                            {
                                // The control is built through a constructor that may be
                                // non-public.
                                var control = (Control)Activator.CreateInstance(type, true);
                                // the mass detected editor, which no variable names, with the parameters a dialog hands it
                                if (name == "MassDetectedParameterEditorControl")
                                    ((Mivotor.Common.ReportFormula.Editor.BaseParameterEditorControl)control).Parameters =
                                        (IParameterContainer)Activator.CreateInstance(type.Assembly.GetType(type.Namespace + ".MassDetectedParameters"), true);
                                Open(name, Host(control));
                            }
                        }
                        catch (Exception e)
                        {
                            // The fault records the innermost exception's type name and message,
                            // so reflection wrappers do not hide the cause.
                            m_Faults.Add(name + ": " + e.GetBaseException().GetType().Name + " " + e.GetBaseException().Message);
                        }
                    }
            }

            // Faults are checked before unseen names here, so a failing editor is reported by its
            // exception rather than only as not shown.
            Assert.True(m_Faults.Count == 0, m_Faults.Count + " faults:\n" + string.Join("\n", m_Faults));
            string[] unseen = ReportCategories062.Where(c => !m_Seen.Contains(c)).ToArray();
            Assert.True(unseen.Length == 0, "not shown: " + string.Join(", ", unseen));
        }
    }
}
