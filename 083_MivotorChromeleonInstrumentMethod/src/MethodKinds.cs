namespace Mivotor.Chromeleon.InstrumentMethod.Interfaces
{
    /// <summary>What a method is for.</summary>
    public enum MethodType
    {
        UserTask,
        ImportedUserTask,
        SystemTask,
        StatusCheck,
        InitializationMethod
    }

    /// <summary>How far a method is checked before (or instead of) it runs.</summary>
    public enum PreflightType
    {
        /// <summary>The checks of a method being edited (its syntax and symbols).</summary>
        Semantic,
        /// <summary>The ready check of a method run directly on the instrument.</summary>
        Dynamic,
        /// <summary>The ready check, then the start of the method.</summary>
        DynamicAndStart,
        /// <summary>The ready check of a queued sequence.</summary>
        Sequence,
        /// <summary>A method copied to another instrument.</summary>
        MethodCopy
    }
}
