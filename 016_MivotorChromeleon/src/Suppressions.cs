using System.Diagnostics.CodeAnalysis;

[assembly: SuppressMessage(
    "Microsoft.Performance",
    "CA1822:MarkMembersAsStatic"
)]
