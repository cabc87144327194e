using System;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
	/// <summary>
	/// Command to validate peak detection and integration parameters
	/// </summary>
	[ProtoContract]
	public class ValidateParametersCommand : DataProcessingCommand
	{
		/// <summary>
		/// Base constructor, used primarily for serialization
		/// </summary>
		private ValidateParametersCommand()
		{
		}

		/// <summary>
		/// Constructor for instantiation by the client
		/// </summary>
		/// <param name="serializedDeconvParams">Serialized form of deconvolution parameters sent from client</param>
		public ValidateParametersCommand(String serializedDeconvParams)
		{
			// A null argument leaves the property unset instead of assigning null explicitly,
			// which gives the same result.
			if (serializedDeconvParams != null)
			{
				SerializedDeconvolutionParameters = serializedDeconvParams;
			}
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="other"></param>
		public ValidateParametersCommand(ValidateParametersCommand other)
		{
			// Copies the result id along with the parameters, so a copied command reports under
			// the same result.
			SerializedDeconvolutionParameters = other.SerializedDeconvolutionParameters;
			ResultId = other.ResultId;
		}

		/// <summary>
		/// Carried as an opaque string; this command never parses it.
		/// </summary>
		[ProtoMember(1)] public String SerializedDeconvolutionParameters { get; set; }
	}
}
