/*
 * Checks whether a file is listed in a Windows catalog (.cat) file, and whether the catalog's
 * signer certificate was signed with a given issuer's RSA key. An instance owns a catalog handle
 * that the constructor opens through Wintrust and that Dispose or the finalizer closes once.
 * ContainsFile hashes the target file through the Wintrust admin API, walks the catalog members
 * comparing each stored digest, and on a match reads that member's FilePath attribute. The static
 * VerifySignature works on the raw catalog bytes instead. It checks the PKCS#7 signature, then
 * parses the signer certificate with Asn1Der and verifies its tbsCertificate against the issuer
 * key.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Mivotor.Chromeleon.UpdaterInstaller
{
    // https://learn.microsoft.com/en-us/windows/win32/seccrypto/using-cat-files-with-trust-providers
    // https://www.pinvoke.net/default.aspx/wintrust/CryptCATAdminCalcHashFromFileHandle.html
    public class CatFile : IDisposable
    {
        // ReSharper disable once InconsistentNaming
        public const int INVALID_HANDLE_VALUE = -1;

        // ReSharper disable once InconsistentNaming
        public const int CRYPTCAT_OPEN_EXISTING = 0x00000004;

        // ReSharper disable once InconsistentNaming
        public const int CRYPTCAT_OPEN_VERIFYSIGHASH = 0x10000000;

        // ReSharper disable once InconsistentNaming
        public const int CRYPTCAT_OPEN_SORTED = 0x40000000;

        // ReSharper disable once InconsistentNaming
        public const int CRYPTCAT_VERSION_1 = 0x00000100;

        // ReSharper disable once InconsistentNaming
        public const int CRYPTCAT_VERSION_2 = 0x00000200;

        // ReSharper disable twice InconsistentNaming
        [DllImport("Wintrust.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr CryptCATOpen(
            string pwszFileName,
            int fdwOpenFlags,
            IntPtr hProv,
            int dwPublicVersion,
            int dwEncodingType);

        // ReSharper disable once InconsistentNaming
        [DllImport("Wintrust.dll", SetLastError = true)]
        public static extern bool CryptCATClose(IntPtr hCatalog);

        // ReSharper disable once InconsistentNaming
        [DllImport("Wintrust.dll", SetLastError = true)]
        public static extern bool CryptCATPersistStore(IntPtr hCatalog);

        // ReSharper disable once InconsistentNaming
        [DllImport("Wintrust.dll", SetLastError = true)]
        public static extern IntPtr CryptCATEnumerateMember(IntPtr hCatalog, IntPtr pPrevMember);

        // ReSharper disable once InconsistentNaming
        [DllImport("Wintrust.dll", SetLastError = true)]
        public static extern IntPtr CryptCATEnumerateAttr(IntPtr hCatalog, IntPtr pCatMember, IntPtr pPrevAttr);

        // ReSharper disable once InconsistentNaming
        [DllImport("Wintrust.dll", SetLastError = true)]
        public static extern IntPtr CryptCATPutMemberInfo(
            IntPtr hCatalog,
            string pwszFileName,
            string pwszReferenceTag,
            ref Guid pgSubjectType,
            int dwCertVersion,
            int cbSIPIndirectData,
            IntPtr pbSIPIndirectData);

        /// <summary>
        /// CalculateUnmanagedHashForFile calls this twice: once to learn the hash size written to
        /// pcbHash, then with a buffer of that size.
        /// </summary>
        [DllImport("Wintrust.dll", SetLastError = true)]
        public static extern bool CryptCATAdminCalcHashFromFileHandle(
            IntPtr hFile,
            IntPtr pcbHash,
            IntPtr pbHash,
            int dwFlags);

        /// <summary>
        /// Opens an existing catalog and requests signature hash verification. On failure the Win32
        /// error becomes the inner exception. On success this instance owns the handle until
        /// Dispose.
        /// </summary>
        public CatFile(string filePath)
        {
            // https://www.pinvoke.net/default.aspx/wintrust/CryptCATOpen.html
            IntPtr hCatalog = CryptCATOpen(
                filePath,
                CRYPTCAT_OPEN_EXISTING | CRYPTCAT_OPEN_VERIFYSIGHASH,
                IntPtr.Zero, 
                CRYPTCAT_VERSION_2, 
                0);

            if (hCatalog != (IntPtr)INVALID_HANDLE_VALUE)
            {
                _hCatalog = hCatalog;
            }
            else
            {
                Win32Exception w32 = new Win32Exception(Marshal.GetLastWin32Error());
                throw new InvalidOperationException($"Could not open file \"{filePath}\"", w32);
            }
        }

        /// <summary>
        /// Closes the catalog handle if Dispose was never called.
        /// </summary>
        ~CatFile()
        {
            Dispose(false);
        }

        /// <summary>
        /// Copies the native hash into a managed array and frees the native buffer, whose ownership
        /// CalculateUnmanagedHashForFile hands to the caller.
        /// </summary>
        public static byte[] CalculateHashForFile(string filePath)
        {
            int hashBytesCount = CalculateUnmanagedHashForFile(filePath, out IntPtr hashBytes);

            // Copying bytes allocated from unmanaged code (hashBytes) into managed byte array.
            byte[] hashByteArray = new byte[hashBytesCount];
            Marshal.Copy(hashBytes, hashByteArray, 0, hashBytesCount);
            Marshal.FreeHGlobal(hashBytes);

            return hashByteArray;
        }

        /// <summary>
        /// Compares a managed hash with one held in native memory, such as a catalog member's
        /// digest. Lengths must match before any bytes are copied, and the first differing byte
        /// ends the loop with false.
        /// </summary>
        public static bool HashesEqual(byte[] hash1ByteArray, IntPtr hash2Bytes, int hash2BytesCount)
        {
            bool result = false;

            if (hash1ByteArray.Length == hash2BytesCount)
            {
                result = true;

                // Copying bytes allocated from unmanaged code (hashBytes) into managed byte array.
                byte[] hash2ByteArray = new byte[hash2BytesCount];
                Marshal.Copy(hash2Bytes, hash2ByteArray, 0, hash2BytesCount);

                // Iterate and compare hash bytes
                for (int i = 0; i < hash2BytesCount; i++)
                {
                    byte b1 = hash1ByteArray[i];
                    byte b2 = hash2ByteArray[i];

                    if (b1 != b2)
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Managed-only counterpart of the overload above; arrays of different lengths are unequal
        /// without their content being read.
        /// </summary>
        public static bool HashesEqual(byte[] hash1ByteArray, byte[] hash2ByteArray)
        {
            bool result = false;

            if (hash1ByteArray.Length == hash2ByteArray.Length)
            {
                result = true;

                // Iterate and compare hash bytes
                for (int i = 0; i < hash1ByteArray.Length; i++)
                {
                    byte b1 = hash1ByteArray[i];
                    byte b2 = hash2ByteArray[i];

                    if (b1 != b2)
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Turns any failure from VerifySignature, including a missing file or a bad signature,
        /// into false.
        /// </summary>
        public static bool TryVerifySignature(string catFilePath, X509Certificate2 issuerCertificate)
        {
            bool result = false;

            try
            {
                VerifySignature(catFilePath, issuerCertificate);
                result = true;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Every failure, including the explicit checks below, surfaces as an
        /// InvalidOperationException wrapping the cause.
        /// </summary>
        public static void VerifySignature(string catFilePath, X509Certificate2 issuerCertificate)
        {
            try
            {
                // Decode the catalog as PKCS#7 signed data and check that its signature matches the signer certificate
                SignedCms signedCms = new SignedCms();
                signedCms.Decode(File.ReadAllBytes(catFilePath));
                // With true, SignedCms checks only the signature against the embedded signer
                // certificate and does not validate a certificate chain. Trust in that certificate
                // comes from the issuer-key check further down.
                signedCms.CheckSignature(true);

                // Only the first signer is considered.
                X509Certificate signerCertificate = signedCms.SignerInfos.Count > 0
                                                        ? signedCms.SignerInfos[0].Certificate
                                                        : null;

                if (signerCertificate == null)
                {
                    throw new InvalidOperationException("Could not get signature certificate from file");
                }

                // An X.509 certificate is a DER SEQUENCE of tbsCertificate, signatureAlgorithm and
                // signatureValue; parsing it yields those three as entries.
                Asn1Der dataRoot = new Asn1Der(signerCertificate.GetRawCertData());
                var bodySequence = dataRoot.Body as Asn1Der.BodySequence;

                if (bodySequence == null)
                {
                    throw new InvalidOperationException("Certificate was not valid ASN.1 data");
                }

                var seqEntries = bodySequence.Entries;

                if (seqEntries.Count < 3)
                {
                    throw new InvalidOperationException("Certificate was an unknown format, should contain tbsCertificate, signatureAlgorithm and signatureValue");
                }

                var tbsCertEntry = seqEntries[0];
                // Index 2 is signatureValue, a bit string whose payload is the issuer's signature
                // over tbsCertificate.
                var signVerEntry = seqEntries[2];
                var signVerBitString = signVerEntry.Body as Asn1Der.BodyBitString;

                if (signVerBitString == null)
                {
                    throw new InvalidOperationException("Certificate does not contain signatureValue entry");
                }

                // Verification uses SHA-256 with PKCS#1 v1.5 padding, so only certificates signed
                // that way with the issuer's RSA key pass.
                using (RSA rsa = issuerCertificate.GetRSAPublicKey())
                {
                    // AllBytes rather than DataBytes is verified because the signature covers the
                    // full DER encoding of tbsCertificate, including its tag and length.
                    bool success = rsa.VerifyData(tbsCertEntry.AllBytes,
                                                  signVerBitString.SignatureBytes,
                                                  HashAlgorithmName.SHA256,
                                                  RSASignaturePadding.Pkcs1);
                    if (!success)
                    {
                        throw new ArgumentException("File signature does not have expected public key");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Checking digital signature failed", ex);
            }
        }

        /// <summary>
        /// Needs the open catalog handle. It returns true on the first member whose digest equals
        /// the file's hash. catEntryFilePath is then that member's FilePath attribute, or stays
        /// null when the member has none. When nothing matches, the result is false and the path
        /// stays null.
        /// </summary>
        public bool ContainsFile(string filePath, out string catEntryFilePath)
        {
            catEntryFilePath = null;
            bool result = false;

            byte[] fileHash = CalculateHashForFile(filePath);

            if (fileHash == null || fileHash.Length == 0)
                throw new InvalidOperationException("Hash obtained from file is empty");

            // enumerate all hashes stored in .cat file..
            IntPtr memberInfoPointer = IntPtr.Zero;
            // Each call returns the member after the one passed in, starting from IntPtr.Zero;
            // getting IntPtr.Zero back means the list is exhausted. The returned pointers are only
            // read here, never freed.
            while ((memberInfoPointer = CryptCATEnumerateMember(_hCatalog, memberInfoPointer)) != IntPtr.Zero)
            {
                // Get CRYPTCATMEMBER structure
                CRYPTCATMEMBER catMember = (CRYPTCATMEMBER)Marshal.PtrToStructure(memberInfoPointer,
                                                                                  typeof(CRYPTCATMEMBER));

                // Get SIP_INDIRECT_DATA for current member.
                SIP_INDIRECT_DATA sipIndData = (SIP_INDIRECT_DATA)Marshal.PtrToStructure(catMember.pIndirectData, 
                                                                                         typeof(SIP_INDIRECT_DATA));

                // Get file hash.
                IntPtr hashBytes = sipIndData.Digest.pbData;
                int bytesCount = sipIndData.Digest.cbData;

                if (HashesEqual(fileHash, hashBytes, bytesCount))
                {
                    result = true;

                    IntPtr attrPointer = IntPtr.Zero;
                    // Walks the matching member's attributes the same way as the members, passing
                    // the previous attribute pointer each time.
                    while ((attrPointer = CryptCATEnumerateAttr(_hCatalog, memberInfoPointer, attrPointer)) !=
                           IntPtr.Zero)
                    {
                        // Get CRYPTCATATTRIBUTE structure
                        CRYPTCATATTRIBUTE catAttribute = (CRYPTCATATTRIBUTE)Marshal.PtrToStructure(
                                                             attrPointer,
                                                             typeof(CRYPTCATATTRIBUTE));
                        // A missing reference tag reads as an empty string, so the comparison
                        // below never sees null.
                        string refTag = Marshal.PtrToStringUni(catAttribute.pwszReferenceTag) ?? string.Empty;

                        // The tag name is matched case-insensitively, and the attribute value is
                        // read as a null-terminated UTF-16 string.
                        if (string.Compare(refTag, "FilePath", true) == 0)
                        {
                            catEntryFilePath = Marshal.PtrToStringUni(catAttribute.pbValue);
                            break;
                        }
                    }

                    // Stops after the first matching member even if it had no FilePath attribute.
                    break;
                }
            }

            return result;
        }

#pragma warning disable IDE1006 // Naming Styles

        /// <summary>
        /// These layouts follow the native Wintrust and CryptoAPI structures field by field,
        /// because Marshal.PtrToStructure copies memory by position. Reordering or retyping a field
        /// would misread every field after it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CRYPTCATATTRIBUTE
        {
            public Int32 cbStruct;
            public IntPtr pwszReferenceTag;
            public Int32 dwAttrTypeAndAction;
            public Int32 cbValue;
            public IntPtr pbValue;
            public Int32 dwReserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CRYPTCATMEMBER
        {
            public Int32 cbStruct;
            public IntPtr pwszReferenceTag;
            public IntPtr pwszFileName;
            // A GUID that represents the subject type.
            public Guid gSubjectType;
            public Int32 fdwMemberFlags;
            /// <summary>
            /// Points to the SIP_INDIRECT_DATA from which ContainsFile reads the member's digest.
            /// </summary>
            public IntPtr pIndirectData;
            public Int32 dwCertVersion;
            public Int32 dwReserved;
            public IntPtr hReserved;
            // CRYPT_ATTR_BLOB  If fdwMemberFlags is CRYPTCAT_MEMBER_RESERVED (0x01000), then this member is a WIN_TRUST_SUBJECT, which points to the subject in memory.
            //                  If fdwMemberFlags is SPC_INDIRECT_DATA_CONTENTS_OBJID (0x00010), then this member is an encoded SIP_INDIRECT_DATA blob in memory.
            public CRYPT_ATTR_BLOB sEncodedIndirectData;
            public CRYPT_ATTR_BLOB sEncodedMemberInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CRYPT_ALGORITHM_IDENTIFIER
        {
            public IntPtr pszObjId;
            public CRYPT_OBJID_BLOB Parameters;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CRYPT_ATTRIBUTE_TYPE_VALUE
        {
            public IntPtr pszObjId;
            public CRYPT_OBJID_BLOB Value;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CRYPT_ATTR_BLOB
        {
            public Int32 cbData;
            public IntPtr pbData;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CRYPT_HASH_BLOB
        {
            public Int32 cbData;
            public IntPtr pbData;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CRYPT_OBJID_BLOB
        {
            public Int32 cbData;
            public IntPtr pbData;
        }

        // https://tools.ietf.org/html/rfc2315#section-6.1
        [StructLayout(LayoutKind.Sequential)]
        public struct SIP_INDIRECT_DATA
        {
            // CRYPT_ATTRIBUTE_TYPE_VALUE  Content that depends on the subject type. 
            public CRYPT_ATTRIBUTE_TYPE_VALUE Data;
            // CRYPT_ALGORITHM_IDENTIFIER   Algorithm specifier.
            public CRYPT_ALGORITHM_IDENTIFIER DigestAlgorithm;
            // CRYPT_HASH_BLOB  Digest of the contents.
            public CRYPT_HASH_BLOB Digest;
        }

#pragma warning restore IDE1006 // Naming Styles

        /// <summary>
        /// Closes the catalog and skips finalization, since the handle is already released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the hash length and hands back a native buffer that the caller must free with
        /// Marshal.FreeHGlobal. pcbHash is a native int that the first call fills with the required
        /// size; e.g. if it writes 20, a 20-byte buffer is allocated and the second call fills it.
        /// </summary>
        private static int CalculateUnmanagedHashForFile(string filePath, out IntPtr unmanagedHashBytes)
        {
            int hashBytesCount = 0;
            unmanagedHashBytes = IntPtr.Zero;

            using (var fileStream = File.Open(filePath,
                                              FileMode.Open,
                                              FileAccess.Read,
                                              FileShare.Read))
            {
                // The raw handle stays valid only while fileStream is open, so both native calls
                // run inside the using block.
                IntPtr hFile = fileStream.SafeFileHandle.DangerousGetHandle();
                IntPtr hashBytes = IntPtr.Zero;
                IntPtr pcbHash = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)));
                int flags = 0;

                try
                {
                    if (CryptCATAdminCalcHashFromFileHandle(hFile, pcbHash, hashBytes, flags))
                    {
                        // Optionaly pass NULL as hashBytes the first time if we don't know the hash size in advance.
                        int hashSize = Marshal.ReadInt32(pcbHash);

                        // Next, initialize the buffer you need to receive the hash value.
                        hashBytes = Marshal.AllocHGlobal(hashSize * Marshal.SizeOf(typeof(byte)));

                        // Finally, call again to get the actual hash value. Make sure to use the bufSizePointer value that was 
                        // set the first time, not current value.	
                        if (CryptCATAdminCalcHashFromFileHandle(hFile, pcbHash, hashBytes, flags))
                        {
                            hashBytesCount = hashSize;
                            unmanagedHashBytes = hashBytes;
                        }
                        else
                        {
                            // The error code is captured first, and the buffer is then freed
                            // because no caller will ever receive it.
                            int error = Marshal.GetLastWin32Error();
                            Marshal.FreeHGlobal(hashBytes);
                            throw new Win32Exception(error);
                        }
                    }
                    else
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }
                }
                finally
                {
                    // pcbHash is freed on success and on every throw. The hash buffer is not freed
                    // here, since on success it is returned to the caller.
                    Marshal.FreeHGlobal(pcbHash);
                }
            }

            return hashBytesCount;
        }

        /// <summary>
        /// Formats each byte of a native hash with the X format specifier, in order, and
        /// concatenates the results.
        /// </summary>
        private static string UnmanagedHashToString(IntPtr unmanagedHashBytes, int hashBytesCount)
        {
            var sb = new StringBuilder();

            for (int i = 0; i < hashBytesCount; i++)
            {
                byte offsetByte = Marshal.ReadByte(unmanagedHashBytes, i);
                sb.Append($"{offsetByte:X}");
            }

            return sb.ToString();
        }

        #region IDisposable Support

        private bool _disposedValue;

        /// <summary>
        /// Catalog handle from CryptCATOpen, assigned only when opening succeeded.
        /// </summary>
        private IntPtr _hCatalog;

        /// <summary>
        /// Closes the handle at most once; Dispose and the finalizer both run this same path, and
        /// _disposedValue guards against a second close.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                CryptCATClose(_hCatalog);

                _disposedValue = true;
            }
        }

        #endregion IDisposable Support
    }
}
