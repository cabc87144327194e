// Written from the callers in 038 (MethodsWizardInvokeHelper), 034 (MethodConfiguration) and 005
// (WizardInvokeHelper): what the instrument method wizard does itself when it finishes.
using System;

namespace Mivotor.Chromeleon.InstrumentMethodEditor
{
    [Flags]
    public enum InstrumentMethodWizardFinishOptions
    {
        /// <summary>The wizard only creates the method; its caller does the rest.</summary>
        None = 0,

        /// <summary>
        /// The wizard prints the new method when the user asks for it on the finish page (no part of this
        /// build prints an instrument method: the finish page offers no print choice).
        /// </summary>
        HandlePrintOnFinish = 1,

        /// <summary>The wizard opens the new method when the user asks for it on the finish page.</summary>
        HandleOpenOnFinish = 2,

        Both = HandlePrintOnFinish | HandleOpenOnFinish,
    }
}
