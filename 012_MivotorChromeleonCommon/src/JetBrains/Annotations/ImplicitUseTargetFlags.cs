namespace JetBrains.Annotations
{
    /// <summary>
    /// Specify what the object marked with <see cref="UsedImplicitlyAttribute"/> 
    /// or <see cref="MeansImplicitUseAttribute"/> is used implicitly by.
    /// </summary>
    [System.Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default behavior. Member is used from itself.
        /// </summary>
        Default = Itself,

        /// <summary>
        /// Object is used from it.
        /// </summary>
        Itself = 1,

        /// <summary>
        /// Members of the entity are used from outside.
        /// </summary>
        Members = 2,

        /// <summary>
        /// The entity and its members are used from outside.
        /// </summary>
        WithMembers = Itself | Members
    }
}
