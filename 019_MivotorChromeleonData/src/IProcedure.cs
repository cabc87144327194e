/*
 * Parent item for a procedure, holding description text, type, state, tags and a sequence
 * definition, and optionally a smart-startup base method.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Summary description for Procedure.
    /// </summary>
    public interface IProcedure : IParentItem
    {
        string Description { get; set; }
        bool ShowDescriptionAtLaunch { get; set; }
        IList<string> Tags { get; }
        IStringValue Type { get; set; }
        ProcedureState State { get; set; }
        ISequenceDefinition SequenceDefinition { get; }
        /// <summary>
        /// Tells whether GetSmartStartupBaseMethod has a base method to return.
        /// </summary>
        bool SmartStartupBaseMethodAvailable { get; }
        Uri GetSmartStartupBaseMethod ();
        /// <summary>
        /// Tags are read through Tags and changed through AddTag, RemoveTag and ClearTags.
        /// </summary>
        void AddTag( string tag );
        void RemoveTag( string tag );
        void ClearTags();
    }
}
