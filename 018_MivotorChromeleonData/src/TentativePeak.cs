/*
 * Holds a tentative peak as a retention time and a name, compares and hashes peaks by both values,
 * and writes both values to a hash writer.
 */
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract]
    public class TentativePeak : IHashable
    {
        public TentativePeak()
        {
        }

        /// <summary>
        /// Copies both values from other; a null other throws.
        /// </summary>
        public TentativePeak( TentativePeak other )
        {
            RetTime = other.RetTime;
            Name = other.Name;
        }

        public TentativePeak( double time, string name )
        {
            RetTime = time;
            Name = name;
        }


        /// <summary>
        /// Times compare with ==, so two peaks with NaN times are never equal; names compare
        /// ordinally, and two null names count as equal.
        /// </summary>
        public override bool Equals( object obj )
        {
            var peak = obj as TentativePeak;
            return null != peak && peak.RetTime == RetTime && string.Equals( peak.Name, Name );
        }


        public override int GetHashCode()
        {
            // A null name adds 0, so only the time's hash counts.
            return RetTime.GetHashCode() ^ ( Name != null ? Name.GetHashCode() : 0 );
        }


        [CmDataMember]
        public double RetTime { get; set; }

        [CmDataMember]
        public string Name { get; set; }


        public void AddToHash( IHashWriter writer )
        {
            writer.WriteDouble( RetTime );
            writer.WriteString( Name );
        }
    }
}
