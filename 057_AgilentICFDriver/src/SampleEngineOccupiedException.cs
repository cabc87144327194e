/*
 * Exception carrying only a message, passed unchanged to the base Exception.
 */
using System;
using Agilent.ICF;

namespace Agilent.ICF.Driver
	{
	public class SampleEngineOccupiedException : System.Exception
		{
		public SampleEngineOccupiedException( string message ) : base( message )
			{
			}
		}
	}
