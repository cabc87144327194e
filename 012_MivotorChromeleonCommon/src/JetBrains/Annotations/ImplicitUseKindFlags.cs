namespace JetBrains.Annotations
{
    /// <summary>
    /// Specify could the entity with marked byt <see cref="UsedImplicitlyAttribute"/> 
    /// and <see cref="MeansImplicitUseAttribute"/> be used via reflection.
    /// </summary>
    [System.Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default behavior. Entity is directly accessed.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>
        /// Entity is directly accessed by user code.
        /// </summary>
        Access = 1,

        /// <summary>
        /// Entity is directly assigned in user code.
        /// </summary>
        Assign = 2,

        /// <summary>
        /// Entity is instantiated implicitly(e.g. marked class) with fixed constructor signature.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        /// Entity is instantiated implicitly(e.g. marked class) without fixed constructor signature.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8,
    }
}
