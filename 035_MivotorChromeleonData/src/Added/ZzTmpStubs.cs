namespace Mivotor.Chromeleon.Data
{
    using System;
}
namespace Mivotor.Common.ReportFormula { public class ReportFormula {} }
