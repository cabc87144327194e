using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
	/// <summary>
	/// This class serves to execute external programs/scripts in the resect
	/// to a change of the signature state of an electronic sequence.
	/// </summary>
	internal static class ElectronicSignaturePrograms
	{
		#region static helper methods

		/// <summary>
		/// Uses the program-specific message only when a program name exists, then always appends
		/// the raw exception text on a new line.
		/// </summary>
		private static string MakeProgramErrorMessage(string program, Exception ex)
		{
			string result;
			if (IsNoProgram(program))
				result = Resources.ERR_SignatureProgramFailed;
			else
				result = String.Format(CultureInfo.CurrentCulture, Resources.ERR_SignatureProgramFailed1, program);
			result += "\n" + ex.Message;   // Add just plain original error message

			return result;
		}

		/// Helper to check if the passed program string is actually empty, i.e.,
		/// no program has been defined.
		private static bool IsNoProgram(string program)
		{
			if (string.IsNullOrEmpty(program))
				return true;

			// A name of only spaces counts as no program, so " " does not reach Process.Start.
			return (String.IsNullOrEmpty(program.Trim()));
		}

		private static string EvaluateParameterVariables (string parameter, ISequence sequence)
		{
			if (string.IsNullOrEmpty(parameter))
				return String.Empty;

			// The same evaluation context is used to evaluate the sequence related
			// portion of a formula. It serves to provide all sequence name and 
			// sequence path formula variables:

			SequenceReportContext context = new SequenceReportContext(sequence);
			return FormatFormulaInterpreter.InterpretFormula(parameter, context);
		}

		/// <summary>
		/// Read on every access, so each execution sees the current logon policies.
		/// </summary>
		private static UserDatabasePolicies Policies
		{
			get { return LogonData.Policies; }
		}

		private static string GetProgramFor(SignatureStates state)
		{
			switch (state)
			{
				case SignatureStates.Submitted:
					return Policies.SignatureProgramSubmit;

				case SignatureStates.Reviewed:
					return Policies.SignatureProgramReview;

				case SignatureStates.Approved:
					return Policies.SignatureProgramApprove;

				case SignatureStates.None:
					return Policies.SignatureProgramRemoveSignature;

				default:
					return null;
			}
		}
 
		private static string GetParameterFor(SignatureStates state)
		{
			switch (state)
			{
				case SignatureStates.Submitted:
					return Policies.SignatureProgramSubmitParameter;

				case SignatureStates.Reviewed:
					return Policies.SignatureProgramReviewParameter;

				case SignatureStates.Approved:
					return Policies.SignatureProgramApproveParameter;

				case SignatureStates.None:
					return Policies.SignatureProgramRemoveSignatureParameter;

				default:
					return null;
			}
		}

		#endregion

		/// <summary>
		/// Execute signature change program for state transition indicated by newState. 
		/// Which program is executed is define in the user management system data
		/// table SignatureProgram.
		/// </summary>
		/// <param name="sequence">ISequence object having new signature state</param>
		public static void ExecuteExternalProgram(SignatureStates state, ISequence sequence)
		{
			// Only the four states with a configured program pair are accepted; any other state is
			// a caller error and throws rather than silently doing nothing.
			if (state != SignatureStates.Approved && 
				state != SignatureStates.Reviewed && state != SignatureStates.Submitted && 
				state != SignatureStates.None)
			{
				string message = "Signature program execution: Unsupported signature state.";
				throw new ArgumentException(message);
			}

			if (sequence == null)
			{
				string message = "Signature program execution: No sequence parameter passed.";
				throw new ArgumentNullException("sequence", message);
			}

			// Kept outside the try so the catch blocks can name the program in the error message,
			// or use the generic text if it was never read.
			string program = null;
			string commandline = null;

			try
			{
				program = GetProgramFor(state);
				// An unset or whitespace-only program means the admin configured nothing for this
				// state, so no process is started and nothing is reported.
				if (IsNoProgram((program))) return;
				// The parameter is read only after a program exists; a null or empty parameter
				// evaluates to an empty command line.
				commandline = GetParameterFor(state);

				// This evaluates any formula variables defined in the program 
				// parameter string prior to handing it to the new process:
				commandline = EvaluateParameterVariables(commandline, sequence);

				// The program is not awaited, so its exit code and output never reach the caller.
				Process.Start(program, commandline);
			}

			catch (Win32Exception win32Exception)
			{
				// raised by the Process call if the file fails to run:
				ChromeleonExceptionHandler.ReportError(win32Exception, ErrorReportMode.SuppressAndContinue,
					MakeProgramErrorMessage(program, win32Exception));
			}

			catch (FileNotFoundException fnfException)
			{
				// raised by the Process call if the file name is not determining a file:
				ChromeleonExceptionHandler.ReportError(fnfException, ErrorReportMode.SuppressAndContinue,
					MakeProgramErrorMessage(program, fnfException));
			}
			catch (Exception ex)
			{
			   // To avoid unexpected leftovers:
					ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.Default,
						MakeProgramErrorMessage(program, ex));
			}
		}
	}
}
