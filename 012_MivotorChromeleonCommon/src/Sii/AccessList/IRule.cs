namespace Mivotor.Chromeleon.Common.Sii.AccessList
{
    /// <summary>
    /// A rule of the access list: whether it applies to an input, and whether it lets a module
    /// through for that input.
    /// </summary>
    internal interface IRule<T>
    {
        bool Match(T input);

        IRuleResult AccessAllowed(T input, string moduleName);
    }

    /// <summary>
    /// The answer of one rule; DenyReason tells why access was refused.
    /// </summary>
    internal interface IRuleResult
    {
        bool Allowed { get; }

        string DenyReason { get; }
    }

    /// <summary>
    /// The answer of an access list check; DenyReasons lists every refusal.
    /// </summary>
    public interface IAccessListCheckResult
    {
        bool Allowed { get; }

        System.Collections.Generic.IEnumerable<string> DenyReasons { get; }
    }
}
