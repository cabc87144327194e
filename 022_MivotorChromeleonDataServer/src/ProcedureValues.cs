/*
 * Holds a procedure's id, name, state, type and tags, all set only in the constructor.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data.Server
{
	internal class ProcedureValues
	{
		public ProcedureValues(Guid id, string name, ProcedureState state, string type, IList<string> tags)
		{
			Guid = id;
			Name = name;
			State = state;
			Type = type;
			// Tags is a new list owned by this object and filled from the given tags through
			// AddMany.
			Tags = new List<string> ();
			Tags.AddMany ( tags );
		}

		public string Name { get; private set; }

		public ProcedureState State { get; private set; }

		public string Type { get; private set; }

		public Guid Guid { get; private set; }

		public IList<string> Tags { get; private set; }
	}
}
