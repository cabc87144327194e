namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    /// <summary>
    /// A variable a rule offers for selection: its key, the name shown for it, and whether the
    /// rule can resolve it (a rule's current variable that is no longer valid is still listed).
    /// </summary>
    public class DisplayVariable
    {
        public DisplayVariable(string variable, string displayName, bool isValid)
        {
            Variable = variable;
            DisplayName = displayName;
            IsValid = isValid;
        }

        public string Variable { get; private set; }

        public string DisplayName { get; private set; }

        public bool IsValid { get; private set; }
    }
}
