/*
 * A serializable exception type named for an invalid layout template, offering the standard
 * constructors, including one that wraps an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping {
    [Serializable]
    public class InvalidLayoutTemplateException : Exception {
        public InvalidLayoutTemplateException () { }

        public InvalidLayoutTemplateException ( string message ) : base ( message ) { }

        public InvalidLayoutTemplateException ( string message, Exception ex ) : base ( message, ex ) { }

        /// <summary>
        /// Rebuilds the exception from serialized data; the base Exception supports this, and the
        /// Serializable attribute needs it.
        /// </summary>
        protected InvalidLayoutTemplateException ( SerializationInfo info, StreamingContext context ) : base ( info, context ) { }
    }
}
