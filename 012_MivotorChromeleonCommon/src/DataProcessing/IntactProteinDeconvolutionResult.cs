/*
 * Two serializable result types. IntactProteinDeconvolutionProcessingResults wraps a list of
 * IntactProteinDeconvolutionResult. Each of those holds integer progress values keyed by string,
 * error messages, a serialized components table and two string-to-bytes pairs. The collections are
 * readonly fields created inline and serialized directly, so callers add to them through the
 * getters rather than replacing them. Size gives a rough byte estimate of one result's payload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
    [ProtoContract]
    public class IntactProteinDeconvolutionProcessingResults : DataProcessingResult
    {
        [ProtoMember(1)]
        private readonly List<IntactProteinDeconvolutionResult> m_Results = new List<IntactProteinDeconvolutionResult>();

        public List<IntactProteinDeconvolutionResult> Results
        {
            get { return m_Results; }
        }
    }

    [ProtoContract]
    public class IntactProteinDeconvolutionResult : DataProcessingResult
    {
        #region SerializationProperties

        [ProtoMember(1)]
        private readonly Dictionary<string, int> m_Progress = new Dictionary<string, int>();
        [ProtoMember(2)]
        private readonly List<string> m_Errors = new List<string>();

        public List<string> Errors
        {
            get { return m_Errors; }
        }

        public Dictionary<string, int> Progress
        {
            get { return m_Progress; }
        }

        [ProtoMember(3)]
        public byte[] SerializedComponentsTable { get; set; }
        /// <summary>
        /// KeyValuePair is a struct, so an unset pair has a null key and value; Size treats such a
        /// pair as empty.
        /// </summary>
        [ProtoMember(4)]
        public KeyValuePair<string, byte[]> SerializedDeconvolutedSpectrum { get; set; }
        [ProtoMember(5)]
        public KeyValuePair<string, byte[]> SerializedXics { get; set; }

        public int Size
        {
            get
            {
                // Counts each error and progress key as UTF-16 bytes, plus 4 bytes per progress
                // value. A pair counts only when its key is non-blank and its bytes are non-null;
                // for example, key "ab" with 10 bytes adds 14.
                var size = m_Errors.Sum(error => Encoding.Unicode.GetByteCount(error));
                size += m_Progress.Sum(pair => Encoding.Unicode.GetByteCount(pair.Key) + sizeof(int));

                if (SerializedComponentsTable != null)
                {
                    size += SerializedComponentsTable.Length;
                }

                if (false == string.IsNullOrWhiteSpace(SerializedDeconvolutedSpectrum.Key) &&
                    SerializedDeconvolutedSpectrum.Value != null)
                {
                    size += Encoding.Unicode.GetByteCount(SerializedDeconvolutedSpectrum.Key) +
                            SerializedDeconvolutedSpectrum.Value.Length;
                }

                if (false == string.IsNullOrWhiteSpace(SerializedXics.Key) &&
                    SerializedXics.Value != null)
                {
                    size += Encoding.Unicode.GetByteCount(SerializedXics.Key) +
                            SerializedXics.Value.Length;
                }

                return size;
            }
        }

        #endregion
    }
}
