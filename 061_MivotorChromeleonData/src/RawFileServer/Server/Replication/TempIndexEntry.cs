/*
 * Holds a position and a length, both zero when built without arguments, and renders them as text
 * labelled Position and FileLength.
 */
namespace Mivotor.Chromeleon.Data.RawFileServer.Server.Replication
{
    internal class TempIndexEntry
    {
        public TempIndexEntry(long position, int length)
        {
            Position = position;
            Length = length;
        }

        public TempIndexEntry()
        {
            Position = 0;
            Length = 0;
        }

        public long Position { get; set; }
        public int Length { get; set; }

        public override string ToString()
        {
            return string.Format("Position: {0}, FileLength: {1}", Position, Length);
        }
    }
}
