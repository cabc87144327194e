// Stands in for the GC vendor library's instrument model (Brimerel.GCMS.GC): where inlets and modules sit on the GC.
namespace Brimerel.GCMS.GC
{
    /// <summary>The inlet a column task works on.</summary>
    public enum InletLocation
    {
        Front,
        Back
    }

    /// <summary>The position of a module, as the driver's Location value gives it.</summary>
    public enum Location
    {
        Front,
        Rear
    }
}
