namespace Mivotor.Chromeleon.Data
{
    using System;
}
namespace Mivotor.Chromeleon.Common.DataTypes { public interface ITypeNumericRange : IType {} }
namespace Mivotor.Common.ReportFormula { public class ReportFormula {} }
