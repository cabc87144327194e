// Part of RawFileUtilities: the byte comparison its file type detection calls.
namespace Mivotor.Chromeleon.Data.Common.RawFileService
{
    public static partial class RawFileUtilities
    {
        /// <summary>Whether both arrays hold the same bytes (both null counts as equal).</summary>
        public static bool ArrayEquals(byte[] first, byte[] second)
        {
            if (first == null || second == null)
                return first == second;
            if (first.Length != second.Length)
                return false;
            for (int i = 0; i < first.Length; i++)
                if (first[i] != second[i])
                    return false;
            return true;
        }
    }
}
