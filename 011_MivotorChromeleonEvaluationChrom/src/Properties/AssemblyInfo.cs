using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Chromeleon.Tests")]
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.Evaluation.ReportCategories")]
