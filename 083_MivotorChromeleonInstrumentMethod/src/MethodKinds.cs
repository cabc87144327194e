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
        /// <summary>No check.</summary>
        None,
        /// <summary>The compilation of a method being edited (its syntax and symbols).</summary>
        Compile,
        /// <summary>The ready check of a method run directly on the instrument.</summary>
        Dynamic,
        /// <summary>The ready check, then the start of the method.</summary>
        DynamicAndStart,
        /// <summary>The ready check of the queue before it starts.</summary>
        ReadyCheckBeforeStart,
        /// <summary>The ready check of a sequence before it starts in a running queue.</summary>
        ReadyCheckBeforeSequenceStart,
        /// <summary>A method the queue starts itself (its smart start-up, shut-down or emergency method).</summary>
        QueueMethodStart,
        /// <summary>A method copied to another instrument.</summary>
        MethodCopy
    }
}
