/*
 * Carries the menu text and help text for three print commands: print, quick print and print
 * preview. Values are set only in the constructor, and the private setters keep them read-only for
 * other classes.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame {

    public class PrintMenuCommandInfo {

        public string PrintCommandText {
            get; private set;
        }

        public string PrintCommandHelpText {
            get; private set;
        }

        public string QuickPrintCommandText {
            get; private set;
        }

        public string QuickPrintCommandHelpText {
            get; private set;
        }

        public string PrintPreviewCommandText {
            get; private set;
        }

        public string PrintPreviewCommandHelpText {
            get; private set;
        }

        /// <summary>
        /// Arguments come in pairs of command text followed by its help text. They are stored as
        /// given, with no null or empty checks, so callers must pass them in this order.
        /// </summary>
        public PrintMenuCommandInfo(
            string printCommandText, 
            string printCommandHelpText,
            string quickPrintCommandText, 
            string quickPrintCommandHelpText,
            string printPreviewCommandText, 
            string printPreviewCommandHelpText) {

            this.PrintCommandText = printCommandText;
            this.PrintCommandHelpText = printCommandHelpText;
            this.QuickPrintCommandText = quickPrintCommandText;
            this.QuickPrintCommandHelpText = quickPrintCommandHelpText;
            this.PrintPreviewCommandText = printPreviewCommandText;
            this.PrintPreviewCommandHelpText = printPreviewCommandHelpText;
        }
    }
}
