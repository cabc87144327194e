/*
 * Shows an ObjectValidationException to the user in a message box through
 * ChromeleonExceptionHandler, adding the inner exception's message on a new line when there is
 * one.
 */
using System;

using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions {
	public static class ObjectValidationExceptionExtensions {
		public static void ReportValidationError(this ObjectValidationException ex) {
			// As an extension method it can be called on a null reference, so this check is
			// explicit.
			if (ex == null) throw new ArgumentNullException();
			string customMessage = ex.Message;
			if (ex.InnerException != null) {
				customMessage += "\r\n";
				customMessage += ex.InnerException.Message;
			}
			ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.MessageBox, customMessage);
		}
	}
}
