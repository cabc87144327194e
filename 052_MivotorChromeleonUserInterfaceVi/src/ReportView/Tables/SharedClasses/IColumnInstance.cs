/*
 * T is covariant (out), so IColumnInstance<Derived> can be used as IColumnInstance<Base>.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
	internal interface IColumnInstance<out T>
	{
		Guid DescriptionId { get; }
		T AsEllipsis();
	}
}
