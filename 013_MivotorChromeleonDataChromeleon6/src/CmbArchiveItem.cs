/*
 * Holds the descriptive values of one archive entry as properties whose setters are internal, so
 * only code in this assembly can fill them; it has no behaviour of its own.
 */
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    public class CmbArchiveItem
    {
        public string Name { get; internal set; }
        public string Title  { get; internal set; }
        public string Path  { get; internal set; }
        public int OriginalSize  { get; internal set; }
        public ItemTypeId Type  { get; internal set; }
        public SampleType InjectionType { get; internal set; }
        public int Id  { get; internal set; }
        public Chromeleon6Moniker Moniker { get; internal set; }
    }
}
