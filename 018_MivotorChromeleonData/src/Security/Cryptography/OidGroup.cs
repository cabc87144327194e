namespace Security.Cryptography {
    /// <devdoc>
    /// <para>Specifies the known object identifier (OID) groups.</para>
    /// </devdoc>
    public enum OidGroup {
        /// <devdoc>
        /// <para>
        /// Specifies that all OID groups will be searched to find a matching objects.
        /// </para>
        /// </devdoc>
        AllGroups                               = 0,

        /// <devdoc>
        /// <para>
        /// Specifies the OID group that can be used for searching hash algorithms.
        /// </para>
        /// </devdoc>
        HashAlgorithm                           = 1,

        /// <devdoc>
        /// <para>
        /// Specifies the OID group that can be used for searching encryption algorithms.
        /// </para>
        /// </devdoc>
        EncryptionAlgorithm                     = 2,

        /// <devdoc>
        /// <para>
        /// Specifies the OID group that can be used for searching public key algorithms.
        /// </para>
        /// </devdoc>
        PublicKeyAlgorithm                      = 3,

        /// <devdoc>
        /// <para>
        /// Specifies the OID group that can be used for searching signature algorithms.
        /// </para>
        /// </devdoc>
        SignatureAlgorithm                      = 4,

        /// <devdoc>
        /// <para>
        /// Specifies the OID group that can be used for searching attributes.
        /// </para>
        /// </devdoc>
        Attribute                               = 5,

        /// <devdoc>
        /// <para>
        /// Specifies the OID group that can be used for searching extensions or attributes.
        /// </para>
        /// </devdoc>
        ExtensionOrAttribute                    = 6,

        /// <devdoc>
        /// <para>
        /// Specifies the OID group that can be used for searching enhanced key usages or extended properties.
        /// Typically OIDs in this group describes the usages or properties of a leaf certficate.
        /// </para>
        /// </devdoc>
        EnhancedKeyUsage                        = 7,

        /// <devdoc>
        /// <para>
        /// Specifies the OID group that can be used for searching policies.
        /// </para>
        /// </devdoc>
        Policy                                  = 8,

        /// <devdoc>
        /// <para>
        /// Specifies the OID group that can be used for searching templates.
        /// </para>
        /// </devdoc>
        Template                                = 9,

        /// <devdoc>
        /// <para>
        /// Specifies the OID group that can be used for searching key derivation functions.
        /// </para>
        /// </devdoc>
        KeyDerivationFunction                   = 10,
    }
}
