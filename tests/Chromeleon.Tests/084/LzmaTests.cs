/*
 * Packs repetitive ASCII text with LzmaCompressor and checks that LzmaDecompressor restores it
 * byte for byte when the packed bytes are pulled through a PullingStream 1000 at a time rather
 * than handed over whole. It also checks that a non-ASCII string survives the string compress and
 * uncompress pair.
 */
using System.IO;
using System.Linq;
using System.Text;
using Mivotor.Common.CmLzma;
using Xunit;

namespace Mivotor.Common.CmLzma.Tests
{
    public class LzmaTests
    {
        [Fact]
        public void DataSentInChunksUncompressesToTheOriginal()
        {
            // The text cycles through i % 97, so it repeats every 97 entries, which is what lets
            // the packed size fall below a quarter of the input.
            byte[] data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Range(0, 20000).Select(i => "point " + i % 97 + ";")));
            var packed = new MemoryStream();
            new LzmaCompressor { CompressionLevel = 3, DictionarySize = 1 << 16 }.Compress(new MemoryStream(data), packed);
            Assert.True(packed.Length < data.Length / 4);

            // The receiver pulls the packed bytes chunk by chunk, as the raw file client does.
            byte[] bytes = packed.ToArray();
            int sent = 0;
            // Each call returns the next slice of up to 1000 packed bytes and advances sent, so
            // successive calls walk through the array; once sent reaches the end, Take yields an
            // empty array.
            var pulled = new PullingStream(bytes.Length, () =>
            {
                var chunk = bytes.Skip(sent).Take(1000).ToArray();
                sent += chunk.Length;
                return chunk;
            });
            var output = new MemoryStream();
            new LzmaDecompressor().Uncompress(pulled, output);

            Assert.Equal(data, output.ToArray());
            Assert.Equal("Grüße", LzmaDecompressor.UncompressString(LzmaCompressor.Compress("Grüße")));
        }
    }
}
