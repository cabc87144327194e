/*
 * Checks catalogue signature verification and the DER reader with keys made at run time. A
 * self-issued issuer certificate is built once, and each catalogue wraps fixed content with a
 * fresh signer certificate issued under a chosen key. VerifySignature throws on failure while
 * TryVerifySignature returns false, and the tests use both.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace Mivotor.Chromeleon.UpdaterInstaller.Tests
{
    public class CatalogueTests
    {
        /// <summary>
        /// One 2048-bit key acts as the issuer for every test, and the issuer certificate is signed
        /// with that same key.
        /// </summary>
        private static readonly RSA s_IssuerKey = new RSACryptoServiceProvider(2048);
        private static readonly X509Certificate2 s_Issuer = new X509Certificate2(TestDer.Certificate("Issuer", s_IssuerKey, "Issuer", s_IssuerKey));
        /// <summary>
        /// The content is a SEQUENCE (0x30) holding one OCTET STRING (0x04) of eight bytes; the
        /// tamper test searches for these exact bytes in the catalogue.
        /// </summary>
        private static readonly byte[] s_Content = TestDer.Der(0x30, TestDer.Der(0x04, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }));

        private static byte[] MakeCatalogue(RSA issuerKey)
        {
            // Each catalogue gets a new signer key; only the key passed as issuerKey decides
            // whether the signer chains to s_Issuer.
            var signerKey = new RSACryptoServiceProvider(2048);
            return TestDer.Catalogue(s_Content, TestDer.Certificate("Catalogue signer", signerKey, "Issuer", issuerKey), signerKey, "Issuer");
        }

        private static string Write(byte[] bytes)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            return path;
        }

        [Fact]
        public void CatalogueSignedUnderExpectedIssuerVerifies()
        {
            string path = Write(MakeCatalogue(s_IssuerKey));

            CatFile.VerifySignature(path, s_Issuer);
            Assert.True(CatFile.TryVerifySignature(path, s_Issuer));
        }

        [Fact]
        public void CatalogueFromAnotherIssuerIsRefused()
        {
            // The issuer name still reads Issuer but the key differs, so matching the name alone
            // must not pass.
            string path = Write(MakeCatalogue(new RSACryptoServiceProvider(2048)));

            var ex = Assert.Throws<InvalidOperationException>(() => CatFile.VerifySignature(path, s_Issuer));
            // The cause of the refusal is kept as the inner exception.
            Assert.IsType<ArgumentException>(ex.InnerException);
        }

        [Fact]
        public void TamperedOrMalformedCatalogueIsRefused()
        {
            byte[] bytes = MakeCatalogue(s_IssuerKey);
            // Flip a bit in the last byte of the signed content.
            int at = 0;
            while (!s_Content.Select((b, i) => bytes[at + i] == b).All(x => x)) at++;
            // The search leaves at at the first offset where the content bytes appear; XOR with
            // 0x10 changes their last data byte, not a length, so only the signed data differs.
            bytes[at + s_Content.Length - 1] ^= 0x10;

            Assert.False(CatFile.TryVerifySignature(Write(bytes), s_Issuer));
            // Four bytes announcing a three-byte SEQUENCE but holding only two are refused with
            // false rather than an exception.
            Assert.False(CatFile.TryVerifySignature(Write(new byte[] { 0x30, 0x03, 0x02, 0x01 }), s_Issuer));
        }

        [Fact]
        public void DerReaderSplitsCertificateIntoItsThreeParts()
        {
            var root = new Asn1Der(s_Issuer.RawData);
            var entries = ((Asn1Der.BodySequence)root.Body).Entries;

            Assert.Equal(s_Issuer.RawData.Length, root.AllBytes.Length);
            Assert.Equal(3, entries.Count);
            Assert.Equal(Asn1Der.TypeTag.Sequence30, entries[0].Type);
            // A 2048-bit RSA key yields a 256-byte signature.
            Assert.Equal(256, ((Asn1Der.BodyBitString)entries[2].Body).SignatureBytes.Length);
            // A BIT STRING with unused bits cannot hold a signature.
            Assert.Throws<InvalidOperationException>(() => new Asn1Der(new byte[] { 0x03, 0x02, 0x01, 0xFF }));
        }
    }
}
