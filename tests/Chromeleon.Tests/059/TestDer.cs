/*
 * Encodes X.509 certificates and a PKCS#7 signed-data catalogue as nested DER tag-length-value
 * elements. Every structure goes through Der. The private helpers wrap it for integers, object
 * identifiers, algorithm identifiers, one-attribute names and UTC times. Certificate and Catalogue
 * then assemble these pieces and sign the relevant bytes with the supplied RSA keys.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Mivotor.Chromeleon.UpdaterInstaller.Tests
{
    // Test-side DER writer: builds certificates and a PKCS#7 catalogue by hand, since mono can
    // neither create certificates (CertificateRequest) nor sign CMS messages.
    internal static class TestDer
    {
        /// <summary>
        /// The parts are concatenated into the body, which is prefixed with the tag and a definite
        /// length. A length below 128 takes one byte, a length below 256 takes 0x81 plus one byte,
        /// and anything else takes 0x82 plus two bytes. For example, a 300-byte body gets the
        /// length bytes 82 01 2C.
        /// </summary>
        internal static byte[] Der(int tag, params byte[][] parts)
        {
            byte[] body = parts.SelectMany(p => p).ToArray();
            int n = body.Length;
            byte[] len = n < 0x80 ? new[] { (byte)n } : n < 0x100 ? new byte[] { 0x81, (byte)n } : new byte[] { 0x82, (byte)(n >> 8), (byte)n };
            return new[] { (byte)tag }.Concat(len).Concat(body).ToArray();
        }

        /// <summary>
        /// DER integers are signed, so a value whose first byte is 0x80 or more gets a leading zero
        /// byte to stay positive. For example, 9A becomes 00 9A.
        /// </summary>
        private static byte[] Int(byte[] v) => Der(0x02, v[0] >= 0x80 ? new byte[] { 0 }.Concat(v).ToArray() : v);
        /// <summary>
        /// EncodeOID returns a complete tagged element. Skipping its two header bytes leaves only
        /// the content, which Der wraps again. This assumes the encoded identifier is short enough
        /// for a one-byte length.
        /// </summary>
        private static byte[] Oid(string oid) => Der(0x06, CryptoConfig.EncodeOID(oid).Skip(2).ToArray());
        private static byte[] AlgId(string oid) => Der(0x30, Oid(oid), Der(0x05));
        /// <summary>
        /// A name with a single relative distinguished name that holds one attribute, with the
        /// value as a UTF8String.
        /// </summary>
        private static byte[] Name(string cn) => Der(0x30, Der(0x31, Der(0x30, Oid("2.5.4.3"), Der(0x0C, Encoding.UTF8.GetBytes(cn)))));
        private static byte[] Time(string t) => Der(0x17, Encoding.ASCII.GetBytes(t));

        /// <summary>An X.509 certificate for key, signed (SHA-256 with RSA) by issuerKey.</summary>
        internal static byte[] Certificate(string subject, RSA key, string issuer, RSA issuerKey)
        {
            var p = key.ExportParameters(false);
            byte[] alg = AlgId("1.2.840.113549.1.1.11");
            // The public key is the modulus and exponent in a SEQUENCE inside a BIT STRING. The
            // leading zero byte of the BIT STRING states that there are no unused bits.
            byte[] spki = Der(0x30, AlgId("1.2.840.113549.1.1.1"), Der(0x03, new byte[] { 0 }, Der(0x30, Int(p.Modulus), Int(p.Exponent))));
            // Explicit [0] version, serial number 5, the signature algorithm, the issuer name, a
            // fixed UTCTime validity window, the subject name and the key.
            byte[] tbs = Der(0x30, Der(0xA0, Int(new byte[] { 2 })), Int(new byte[] { 5 }), alg, Name(issuer),
                             Der(0x30, Time("200101000000Z"), Time("491231000000Z")), Name(subject), spki);
            // The issuer key signs the encoded to-be-signed part. The same algorithm identifier
            // appears both inside that part and after it.
            return Der(0x30, tbs, alg, Der(0x03, new byte[] { 0 }, issuerKey.SignData(tbs, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)));
        }

        /// <summary>PKCS#7 signed data of content type "certificate trust list", as a .cat file is.</summary>
        internal static byte[] Catalogue(byte[] content, byte[] signerCertificate, RSA signerKey, string issuer)
        {
            byte[] sha256 = AlgId("2.16.840.1.101.3.4.2.1");
            // The signer is identified by issuer name and serial number 5, the same serial
            // Certificate writes. This lets the signer info match a certificate built here with
            // that issuer.
            byte[] signerInfo = Der(0x30, Int(new byte[] { 1 }), Der(0x30, Name(issuer), Int(new byte[] { 5 })), sha256,
                                    AlgId("1.2.840.113549.1.1.1"), Der(0x04, signerKey.SignData(content, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)));
            // With no signed attributes, the signature in the signer info covers the raw content
            // bytes directly. The content sits in an OCTET STRING under an explicit [0] tag.
            byte[] signedData = Der(0x30, Int(new byte[] { 1 }), Der(0x31, sha256),
                                    Der(0x30, Oid("1.3.6.1.4.1.311.10.1"), Der(0xA0, Der(0x04, content))),
                                    Der(0xA0, signerCertificate), Der(0x31, signerInfo));
            return Der(0x30, Oid("1.2.840.113549.1.7.2"), Der(0xA0, signedData));
        }
    }
}
