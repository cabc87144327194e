using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
	/// <summary>
	/// Schnittstelle, die den Reportkontext IReportObject einer Reportfamilie um
	/// die Eigenschaft erweitert, dass der Reportkontext 
	/// die vom Nutzer angelegte Custom-Variablen bereitstellt.
	/// </summary>
	public interface IProvideCustomVariables
	{
		/// <summary>
		/// Liefert zu dem definierten Targettype alle definierten Custom-Variablen
		/// </summary>
		IEnumerable<CustomVariable> GetCustomVariables(Type type);
	}
}
