/*
 * Holds statement text that cannot be null, together with its ordered parameters, whose positions
 * match the "{n}" placeholders in the text. Constructors copy the given parameters into a new
 * list, so later changes to the source sequence do not affect the command. The list itself can
 * still be edited.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server
{
	#region Using directives.

	#endregion

	internal class DatabaseCommand
	{
		private string m_CommandText;

		/// <summary>
		/// Starts with empty text and no parameters.
		/// </summary>
		public DatabaseCommand()
		{
			CommandText = "";
			Parameters = new List<CommandParameter>();
		}

		public DatabaseCommand(string commandText)
		 : this(commandText, Array.Empty<CommandParameter>())
		{
		}

		public DatabaseCommand(string commandText, IEnumerable<CommandParameter> parameters)
		{
			if (commandText == null)
			{
				throw new ArgumentNullException(nameof(commandText));
			}
			if (parameters == null)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			CommandText = commandText;
			Parameters = new List<CommandParameter>(parameters);
		}

		public string CommandText
		{
			get
			{
				return m_CommandText;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(value));
				}

				m_CommandText = value;
			}
		}

		public IList<CommandParameter> Parameters { get; private set; }
	}
}
