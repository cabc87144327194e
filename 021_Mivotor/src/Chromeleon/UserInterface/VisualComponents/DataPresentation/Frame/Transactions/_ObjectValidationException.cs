/*
 * Exception for object validation failures, with an optional inner cause that
 * ReportValidationError appends to the shown message.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions {
	public class ObjectValidationException : Exception {
		public ObjectValidationException(string message) : base(message) { }
		public ObjectValidationException(string message, Exception inner) : base(message, inner) { }
	}
}
