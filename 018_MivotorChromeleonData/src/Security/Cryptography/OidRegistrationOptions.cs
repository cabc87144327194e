/*
 * Flag options for OID registration: None is 0, and InstallBeforeDefaultEntries is bit 0x01.
 */
using System;
using Security.Cryptography;

namespace Security.Cryptography {
    [Flags]
    public enum OidRegistrationOptions {
        None                    = 0x00,
        InstallBeforeDefaultEntries       = 0x01,
    }
}
