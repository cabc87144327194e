/*
 * Report object that resolves formula variables for a signature report. GetValue compares the
 * identifier case-insensitively: "seq" with a sequence present returns a SequenceReportObject
 * built from the sequence's Sequence, its electronic signature and the custom formula source. A
 * null sequence or any other identifier returns the text "n.a.". The arguments parameter is not
 * used.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Sequence;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
    internal class SignatureVariableReportContext : IReportObject
    {
        private ISequence m_Sequence;
        private ICustomFormulaSource m_CustomFormulaSource;

        public SignatureVariableReportContext(ISequence sequence, ICustomFormulaSource source)
        {
            m_Sequence = sequence;
            m_CustomFormulaSource = source;
        }

        public IReportObjectDescription Description
        {
            get { throw new NotImplementedException(); }
        }

        public ReportValue GetDefaultValue()
        {
            throw new NotImplementedException();
        }

        public ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Lower-casing with the invariant culture makes "SEQ", "Seq" and "seq" match the same
            // case.
            switch (identifier.ToLowerInvariant())
            {
                case "seq":
                    if (m_Sequence == null)
                    {
                        return new ReportValue("n.a.");
                    }
                    else
                    {
                        // The sequence's electronic signature is wrapped in
                        // ElectronicSignatureData so that signature values can be reported through
                        // the sequence object.
                        return new ReportValue(new SequenceReportObject(
                            m_Sequence.Sequence,
                            new ElectronicSignatureData(m_Sequence.ElectronicSignature),
                            null,
                            m_CustomFormulaSource)
                            );
                    }
                default:
                    return new ReportValue("n.a.");
            }
        }

    }
}
