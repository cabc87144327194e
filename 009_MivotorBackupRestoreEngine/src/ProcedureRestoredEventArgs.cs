using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Procedure restored event arguments.
    /// </summary>
    public class ProcedureRestoredEventArgs : EventArgs
    {
        /// <summary>
        /// Reads the URL and link state once, at construction; a null procedure throws here.
        /// </summary>
        public ProcedureRestoredEventArgs(IProcedure proc)
        {
            ProcedureLocation = proc.Url;
            ContainsLinks = proc.HasLinkedItems();
        }
        
        /// <summary>
        /// The target Url of the restored procedure
        /// </summary>
        public Uri ProcedureLocation { get;private set;}

        /// <summary>
        /// A flag to indicates if the restored procedure contains links
        /// </summary>
        public bool ContainsLinks { get; private set; }
    }
}
