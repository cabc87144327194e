/*
 * Carries the request that starts non-targeted MS processing: a target injection URI, a reference
 * injection URI, XML parameters and a start option. The URIs are held as strings, which is the
 * form protobuf serializes. The public Uri properties rebuild a new Uri from that string on every
 * read and return null when no string is set.
 */
using System;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.DataProcessing
{
	/// <summary>
	/// Object which encapsulates the data flow to initiate Non Targeted MS processing
	/// </summary>
	[ProtoContract]
	public class NonTargetedMSProcessingCommand : DataProcessingCommand
	{
		/// <summary>
		/// Base constructor, used primarily for serialization
		/// </summary>
		private NonTargetedMSProcessingCommand()
		{
		}

		/// <summary>
		/// All three inputs are checked before any field is set; whitespace-only XML is rejected
		/// with ArgumentNullException as well as null.
		/// </summary>
		public NonTargetedMSProcessingCommand(Uri targetInjectionUri, Uri referenceInjectionUri, string serializedParametersXml, StartOption startOption)
		{
			if (targetInjectionUri == null)
			{
				throw new ArgumentNullException("targetInjectionUri");
			}
			if (referenceInjectionUri == null)
			{
				throw new ArgumentNullException("referenceInjectionUri");
			}
			if (string.IsNullOrWhiteSpace(serializedParametersXml))
			{
				throw new ArgumentNullException("serializedParametersXml");
			}

			// The Uri is stored as its ToString text, and the getter parses it back with new Uri.
			SerializedTargetInjectionUri = targetInjectionUri.ToString();
			SerializedReferenceInjectionUri = referenceInjectionUri.ToString();
			SerializedParametersXml = serializedParametersXml;
			StartOption = startOption;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="other"></param>
		public NonTargetedMSProcessingCommand(NonTargetedMSProcessingCommand other)
		{
			SerializedTargetInjectionUri = other.SerializedTargetInjectionUri;
			SerializedReferenceInjectionUri = other.SerializedReferenceInjectionUri;
			SerializedParametersXml = other.SerializedParametersXml;
			StartOption = other.StartOption;
			// ResultId comes from the base command and is copied along with this class's own
			// fields.
			ResultId = other.ResultId;
		}

		/// <summary>
		/// Private, but still serialized because of its ProtoMember tag.
		/// </summary>
		[ProtoMember(1)]
		private string SerializedTargetInjectionUri { get; set; }

		public Uri TargetInjectionUri 
		{ 
			get
			{
				// Null when the field was never set, for example after the private constructor is
				// used and no value for this tag is read.
				if (SerializedTargetInjectionUri == null)
				{
					return null;
				}
				else
				{
					return new Uri(SerializedTargetInjectionUri);
				}
			}
		}

		[ProtoMember(2)]
		private string SerializedReferenceInjectionUri { get; set; }

		public Uri ReferenceInjectionUri
		{
			get
			{
				if (SerializedReferenceInjectionUri == null)
				{
					return null;
				}
				else
				{
					return new Uri(SerializedReferenceInjectionUri);
				}
			}
		}

		[ProtoMember(3)] public string SerializedParametersXml { get; set; }

		[ProtoMember(4)] public StartOption StartOption { get; set; }
	}
}
