/*
 * Builds ConnectionStringEncryption objects wired with RsaAesStringEncryption instances for the
 * 1024-bit and 2048-bit algorithms. CreateInstance also passes private key material, but only
 * after a challenge-response. It sends a fresh GUID to the caller's authorization function and
 * expects back the SHA-256 of that challenge followed by this assembly's public key token. It also
 * requires the calling method's assembly to carry the same token. CreateInstanceForEncryption
 * passes null in place of the private keys and asks for no authorization. The static constructor
 * loads the private keys once into read-only SecureStrings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;

namespace Mivotor.Chromeleon.Data.Common {
    /// <summary>
    /// Creates the RSA-AES connection string encryption instance.
    /// </summary>
    /// <exception cref="ArgumentNullException"><paramref  name="authorization"/> is <see langword="null" />.</exception>
    /// <exception cref="ArgumentException">Access to this method is restricted.</exception>
    internal static class ConnectionStringEncryptionFactory {
        /// <remarks>
        /// Extremely insecure, because the private key and private data reside in the same assembly.!!!
        /// </remarks>
        private const string PublicRsaKey1024 = "BgIAAACkAABSU0ExAAQAAAEAAQBPH6lbZx+mW40g3/Mq1L49Ga24mX6lWSNdCZ1D0p2iqpHm7UzY2hFLtuxXuWpROjO7DaofzRIXC1LUGWUY2kglNpZaPXfsxQZUBWk0pA1HO+SzNCxSd8HDU2HJ9EcbnnVm3S0AsxLbPet+/5P66KMv0tpRcv6KZfx93WhLMcW91g==";
        /// <remarks>
        ///<para/> Extremely insecure, because the private key and private data reside in the same assembly.!!!
        /// </remarks>
        private const string PublicRsaKey2048 = "BgIAAACkAABSU0ExAAgAAAEAAQA7I9pli26i1v7X8MlWu73OsjKzUO7vMYnJjjStwjto8jIao/P7sCqX1BWfRjX00c+HDXBrRfLDmWbqmFE9IyD9AJGbuCF8hgJZVZKHU2Cs9j+DQbtIR7qr2XrgASTepbteM2WEyahVC5vZ+uuK+sTwlwnHplwATuxgztbZyciTZnbKzmsFlFdvG7GzHfKnVVsAAdLzOXSKMk+e9LkMPgTMKL+cQB9GaNmMC+22YDAJJykbvUfHSjQxTPUHs90Ce+Qpj+oNfQKgi0Xw4nDxRvsblzrfmNAXhgrpvLffM2F8bbH6hzHdHIGv+pizyWfYcrwmXvzn8NIImK0DALjkFYyq";

        private const string PrivateEncryptedRsaKey1024 = "B9WelBT4nXsAtVjro5n4vMlO3G0tUC6ASorM4x93Z/95YbXK3SXwhRNe7E0hBWq+OeSUhykTGSyq4EjV4+lLdrQDVNpTHJ8ZL0v3Q+n/Nk3IhY/wsMe5qcYzcE16mZVrGvi7pBBd9KyCHDZ6VE5/pDp/g9W4zyKPOYtnQOd27EoR310jXFtyH8Baz8WYgyphmT715b/UBLgURdWvy5mX4Sk6hBbs0nk8C3AiGFKaSMshzq3RramW88yLQ0zLbgEjSI2K6XHVLFq1V5u2+rzq1xnspZ4xHRJxQhlMTVSFFeSg7zh532ah9K5JBUbWu1oaL5kp4IzD0yXnvvvL5B/VpIAuK6EPbhqCbc0cJjz0YLbdxU0rRr7bAiMgej7JA8LJZdhSHUJ+4IrQ/fjQSqG9DgJGH8agcgqKOo7TpH8j9YYvsMfGLBH1ox4ZO8AP/VsfrhK52aynWNe5joPodRcJfXmd/PiQ8H6yTvfPldwlOh4yDV91ghZfJLhHEjA+eMitxjCnuINC5SGBqdO2fh6VCwkQ5CNkL3N6xrf3JaC/bhuTuL4nFL2K+bKgz8M/gUXAO15/e+nvXak+I3Sv66u+H+4yGTkHbL5FeUYGiPVP5gsTLkYYQf0iijUcyifdOphpvJQhrksp/KQHvlhr0ORfeCx0J90mRG4q/bj6LM1m4ZFOixay91d1Mxu4HROWhgT2WTOEA4ESsVirfS9bBGMW4aBHbVCJLhfrRDfE7GR1kFtPx5NtPmVTZZPbS0K69KZflnQkW9QhLVMryXA68HeSl8N8wBvdC8KzCA48g//CRks=";
        private const string PrivateEncryptedRsaKey2048 = "bK8XhMYWm5DVN7Q4aZk54UU8Ehtnhx6auMU7ihxOTe3ND6kO33GGtpcHVRH7DqgaR7nPQHc4sogbm+HpDUz/hO9fHHs8oBIrHQqvUqjHzplhAHTi1XyGwCMbn9Tmonl9d/ae7T9zI1MsbxdTKkrddhE+ddZPbJiaStw8Nhu09lGUg2lN/pDpDlebErVx/nEthZQaVnCsId4kKYp/WC9vKHfLVqAz2vzOUh9AZZMewBgKjva9z11ygzKcilciaP0pG6xPSzfF8uLWmFQRi6RpmuBAq455WDDX1GUWOvpg3OJbnvX0L2RxOpxvx/sphYMx77DdQJmVthh818CB4WUTpjd2Xb6H5CDUcAbyUw9AzimZtA/TkuuaMa3TW5Gli84saHphVg/kPJ3JELllg+oBdnIM63l9Q7c1tRmkMzi8+d7S1++rBAv1LhS60bkJgm9CvPSS0vDdOczgoBVEfVw6CIu3io6ux7DS48yWEjwULjJle5jUprJ4Zl+gofoo7z1hMp1Knm7hH6psrxZ+7eZWtjgw4ALhwnPWdTViJdkoc7LT392jhzsDJTAg+WE/19wnLJEcaoEvXwTtGJr3d9asmu6DdZngvt1L25NHgM4FusdLLjMvdMup7bAxfSVuHe9K7DcGRjlqQCDmTNVA0QiI7CAgPTCnFjm85bIcQ9Dsl+7EdN8Ntt5roLPLKnCoOeRgIk/1ClR3j13Jqjb7Wr4h0h1JHgao1V7lSGfl0XUHZ8cYTZ9FPoBtKBuL7aVZNMYWdgFO2lNFGjlWvNq3G/CH+CmbwG+SAsRBqFPuETsWkwkIITEU/y3oP11t6NalG12NNjRFkdbqQcWvmLhLKILBw5g3gmIDwsJVRGewCZuiaTeNAGhJu1VPcIpxX9G4vmqBd6aPVOVb4EvuuZeyXaKWAk9Kj/mx3y9zoBW1I1VZHZRwshtE8dm84Xam/6CjFRzLt4FDjIrP6cRwpnmppySLhpMHLYQJQC1ab26JB8jj8iExyslhpfZdoq2VqQEfM4siLBziuKzR47e8FFezbiQGQbJ3VhGXoPMIPvfF33BFNv75jsGx1dfDf7hM2kJiTL+1G1g6ZYyOw3USAsy1CXC2/tvXtN6UDzGIiULxqSXMONT580u+UzQ39gFpjjo7G1N1C57WU6MxxI2+QL3M0iOvFqcbkk1s8a96Wd388vnIL23dg6p6QsQxSoREuAoYdHr/cg/BrVMqCfnTkygKlBPeInrDknn3FLDqLNJQT7u5Rd3Zn0JvYY4qWtxw8gzjugtBhCIczoZ9oif7g5dMJAxvQoC0K+LV8l/1OpeniPvTsRrzAH/FmNww37pp51e5n6k1aNwS4bFmU7Reh/res9bV+0ucIwv3chxn2uDyXBeRboU6AWofREkPV89Dmj74+YhRj0a3B6ePg/2T+lh4sLV6S5Lphdx/AQG4rp2+Zt0ehussTMeU+113UMvJ1sR84NFsR0NreZAP5hN2vY8p/3ud9dCpNHo+HWuOJy/3RCLmXppj5qWmAgnG+yX+AY00ZP/J/5A+WtjrzYZ4t/8vhrdSPvgoCIvt0CIaaTL0frJpZ9M=";

        /// <summary>
        /// Set once in the static constructor and shared by every instance that CreateInstance
        /// returns.
        /// </summary>
        private static readonly SecureString s_PrivateRsaKey1024;
        private static readonly SecureString s_PrivateRsaKey2048;

        /// <summary>
        /// The runtime runs this before the class is first used, so both SecureStrings exist before
        /// any CreateInstance call reads them.
        /// </summary>
        static ConnectionStringEncryptionFactory() {
            s_PrivateRsaKey1024 = ToSecureString("AwIAAACkAABSU1AyAAQAAAEAAQBPH6lbZx+mW40g3/Mq1L49Ga24mX6lWSNdCZ1D0p2iqpHm7UzY2hFLtuxXuWpROjO7DaofzRIXC1LUGWUY2kglNpZaPXfsxQZUBWk0pA1HO+SzNCxSd8HDU2HJ9EcbnnVm3S0AsxLbPet+/5P66KMv0tpRcv6KZfx93WhLMcW91kaYrlandqpx5BawzeEAjhsfmxVXSNKE5ED0IGwBf5wBzBLL9Ib6w+YRkLn9e6TSBpoD2lC2mNeYpbjco8d0RmkeJojLz5zl5KlBzdWwqubi0UpldRUNJrcXwDRHNcvZ3yByaxBbopxv/ejhYyh95zw8CEhb4y0N7z35iyipsWKHCACFjD1+e53I2i5juNkn2BgdkFwxKblP+EhL5EA/KY3W16BWMMYutcfq8tdcO189n9PCXQNd7uWR0RnQV8+QAbfHLWs1Mjaxljmi3v2stasIgdGqsFD01JCpLGIPt/hzKekvrs9W4j62Ju+Xq3I2lXVcWE3GpXJfJ/ZRrkpMSQUTES06SjK5fyxx/2aNU+NjRnVX6Jet+OtkokvJ");
            s_PrivateRsaKey2048 = ToSecureString("AwIAAACkAABSU1AyAAgAAAEAAQA7I9pli26i1v7X8MlWu73OsjKzUO7vMYnJjjStwjto8jIao/P7sCqX1BWfRjX00c+HDXBrRfLDmWbqmFE9IyD9AJGbuCF8hgJZVZKHU2Cs9j+DQbtIR7qr2XrgASTepbteM2WEyahVC5vZ+uuK+sTwlwnHplwATuxgztbZyciTZnbKzmsFlFdvG7GzHfKnVVsAAdLzOXSKMk+e9LkMPgTMKL+cQB9GaNmMC+22YDAJJykbvUfHSjQxTPUHs90Ce+Qpj+oNfQKgi0Xw4nDxRvsblzrfmNAXhgrpvLffM2F8bbH6hzHdHIGv+pizyWfYcrwmXvzn8NIImK0DALjkFYyqmCkN94mxT2+mibhLxw9kaAzY0Sk3vBkaTI8XIc/bDYPdJ7H+jSM/HEiIezyV1rJcg2/47NPgjuYg9/ic7KgmKpRsed3Ier10VXSyfANB5FWsB8J/5s5p3oTXvoptymImKRI+TubfJJzHIpSLg6cns89Nh1Other5K2c/RY3Ce5W4uKUKXO9plBorLtiewSYbSL3+mcrI3S2j+IOoRBhVIuZ+cYInR4QV/YlY9QV5r8uY0FbQdAbTyweH+mH6BRGHIFFCjcH+yJk0/ZvLCK93k/m4Pr9h48kGw+gWfq0NwRFXWGawTvm6eMc0ZON2eJLTCw+AXhE4Lr5yNC7OGhKYKEynhCAesH9tQunt7HB6YgPYuSoGoF2ahd+d1vsdPEMtTIX2pJKmh7azml2tYEAaPYB90DBcoC9hHVSdEE8aG74P4Tuw4ALlmKUw7gwj2j3U4LWqn/URJgRpQ35FyVU9vz37uIrOBJH8DNwG+8J//xNovAMF1HJPwu4mXpEgSUJawYocjLG95r8EHTkl8ro9y+qBxhWj+Z25GvK0rny5LPdnzNDlCQ9EW3134r55We3ehW8lkovA9WDgxRat9aJirQfHPv4k0C7pJwl1r4oSPj5pK8cFw0BmpmqF/YhQGnZ7njyh+Y69/sbws3iGtfKfgT4qzzgPDHX7Ty9sH4fzM4UhhKiFeqmp8MOi4PGwKiL5minfMKlumiuUy1m/DAWZG2uCuSPV4ksHCqmNqJqsBF34LEBsMX3zTWHLAPfmTu9pVMVm2Nv7vsPCOdXDyNVrUetyUSxA4br2NcIwCrbmMdWyRMJtp/EfzJ");
        }

        /// <summary>
        /// Throws ArgumentNullException for a null authorization and an ArgumentException with no
        /// message when the answer or the caller's token does not match; no encryption object is
        /// built in either case.
        /// </summary>
        public static IConnectionStringEncryption CreateInstance(Func<byte[], byte[]> authorization) {
            if (authorization == null) {
                throw new ArgumentNullException("authorization");
            }
            //
            // Once the challenge has been sent, we generate the final key by hashing the challenge and a public token from a
            // given assembly
            // 
            //  
            var challenge = Guid.NewGuid().ToByteArray();
            // The challenge is the 16 bytes of a new GUID, so the expected answer changes on every
            // call and has to be computed from the challenge that was actually passed.
            var value = authorization(challenge);
            //
            // Not 100% correct to hardwire the public token of some assembly...But it still makes an attempt at authentication.
            // 
            //  
            var publicToken = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
            // The expected answer is SHA-256 over the 16 challenge bytes followed by the token
            // bytes; the authorization result must equal these 32 bytes element by element, in the
            // same order.
            var key = SHA256.Create().ComputeHash(challenge.Concat(publicToken).ToArray());

            // Frame 1 is the method that called CreateInstance, so the token check below applies
            // to the caller's assembly rather than to this one.
            var declaringType = new StackFrame(1).GetMethod().DeclaringType;
            var t = declaringType.Assembly.GetName().GetPublicKeyToken();
            // Both checks must pass: a correct hash from a caller in an assembly with a different
            // public key token is still rejected.
            if (!value.SequenceEqual(key) || !t.SequenceEqual(publicToken)) {
                throw new ArgumentException();
            }

            // Each algorithm gets its own public/private pair, and the 1024-bit enum value maps to
            // the 1024-bit keys below.
            IStringEncryption rsaAesEncryption1024 = new RsaAesStringEncryption(PublicRsaKey1024, s_PrivateRsaKey1024);
            IStringEncryption rsaAesEncryption2048 = new RsaAesStringEncryption(PublicRsaKey2048, s_PrivateRsaKey2048);
            return new ConnectionStringEncryption(new Dictionary<StringEncryptionAlgorithm, IStringEncryption> {
                    {StringEncryptionAlgorithm.Rsa1024pkcs1PaddingAesEcbPkcs7Padding, rsaAesEncryption1024},
                    {StringEncryptionAlgorithm.Rsa2048pkcs1PaddingAesEcbPkcs7Padding, rsaAesEncryption2048},
                });
        }

        /// <summary>
        /// For callers that only need Encrypt: the private key argument is null and no challenge is
        /// sent.
        /// </summary>
        public static IConnectionStringEncryption CreateInstanceForEncryption() {
            IStringEncryption rsaAesEncryption1024 = new RsaAesStringEncryption(PublicRsaKey1024, null);
            IStringEncryption rsaAesEncryption2048 = new RsaAesStringEncryption(PublicRsaKey2048, null);
            return new ConnectionStringEncryption(new Dictionary<StringEncryptionAlgorithm, IStringEncryption> {
                    {StringEncryptionAlgorithm.Rsa1024pkcs1PaddingAesEcbPkcs7Padding, rsaAesEncryption1024},
                    {StringEncryptionAlgorithm.Rsa2048pkcs1PaddingAesEcbPkcs7Padding, rsaAesEncryption2048},
                });
        }

        /// <summary>
        /// Copies the text one character at a time; MakeReadOnly then makes any later change to the
        /// SecureString throw InvalidOperationException.
        /// </summary>
        private static SecureString ToSecureString(string str) {
            var str2 = new SecureString();
            foreach (var ch in str) {
                str2.AppendChar(ch);
            }
            str2.MakeReadOnly();

            return str2;
        }
    }
}
