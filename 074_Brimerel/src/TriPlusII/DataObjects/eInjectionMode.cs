namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Injection modes of a liquid method. TriPlusIIMethodData.InjectionMode holds the member's
    /// name as text, so callers compare it with ToString().
    /// </summary>
    public enum eInjectionMode
    {
        InjectionMode_Enrichment,
        InjectionMode_Enrichment_Needle_Solvent_Wash,
        InjectionMode_Internal_Standard_Double,
        InjectionMode_Internal_Standard_Post,
        InjectionMode_Needle_Solvent_Wash,
        InjectionMode_Solvent_Flush_Double,
        InjectionMode_Solvent_Flush_Post,
    }
}
