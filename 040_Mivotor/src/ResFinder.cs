/// <summary>
/// Declares an internal class with no members except an empty, parameterless constructor.
/// </summary>
internal class ResFinder
{
    public ResFinder()
    {
    }
}
