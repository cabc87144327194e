/*
 * Names the two browse modes, Master and Container.
 */
namespace Mivotor.Chromeleon.CustomVariableManager
{
    public enum BrowseType
    {
        Master,
        Container
    }
}
