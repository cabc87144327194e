/*
 * Internal event data holding one ISample, set once in the constructor and read through Sample.
 */
using System;

namespace Agilent.ICF.Driver
	{
	internal class SampleEngineEventArgs : EventArgs
		{
		private readonly ISample m_sample;

		public SampleEngineEventArgs(ISample sample)
			{
			m_sample = sample;
			}

		public ISample Sample
			{
			get
			 	{
				return m_sample;
				}
			}
		}
	}
