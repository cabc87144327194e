namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
	using System;
	using Mivotor.Common.Serialization;

	/// <summary>
	/// The result item of the diagnostic test readycheck
	/// </summary>
	[CmDataContract(ContractName="DiagnosticReadyCheckResultItem")]
	public class DiagnosticReadyCheckResultItem : ICmExtensibleDataObject, ICmSerializable, ICloneable
	{
		#region Members

		/// <summary>
		/// The constructors with arguments reject a null message; the parameterless one and the
		/// setter do not.
		/// </summary>
		[CmDataMember(MemberName = "Message",
			IsRequired = false)]
		private string m_Message;

		/// <summary>
		/// Stored as a plain int; its meaning is left to the instance's owner.
		/// </summary>
		[CmDataMember(MemberName = "Level",
			IsRequired = false)]
		private int m_Level;

		[CmDataMember(MemberName = "SourceUrl",
			IsRequired = false)]
		private Uri m_SourceUrl;

		[CmDataMember(MemberName = "SourcePositionId",
			IsRequired = false)]
		private string m_SourcePositionId;

		[CmDataMember(MemberName = "DeviceName",
			IsRequired = false)]
		private string m_DeviceName;

		#endregion

		#region Constructor

        /// <summary>
        /// DiagnosticReadyCheckResultItem constructor
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="level">Level</param>
        /// <param name="sourceUrl">Source Url</param>
		public DiagnosticReadyCheckResultItem(string message, int level, Uri sourceUrl)
			:this(message, level, sourceUrl , null)
		{	
		}

        /// <summary>
        /// DiagnosticReadyCheckResultItem constructor
        /// </summary>
		public DiagnosticReadyCheckResultItem()
		{
		}

        /// <summary>
        /// DiagnosticReadyCheckResultItem constructor
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="level">Level</param>
        /// <param name="sourceUrl">Source Url</param>
        /// <param name="deviceName">Device Name</param>
		public DiagnosticReadyCheckResultItem(string message, int level, Uri sourceUrl, string deviceName)
		{
			// Only message is checked; sourceUrl and deviceName may be null.
			if(message == null)
			{
				throw new ArgumentNullException("message");
			}

			m_Message = message;
			m_Level = level;
			m_SourceUrl = sourceUrl;
			m_DeviceName = deviceName;
		}
		#endregion

        /// <summary>
        /// Message which describes about the readycheck error.
        /// </summary>
		public string Message
		{
			get { return m_Message; }
			set { m_Message = value; }
		}

        /// <summary>
        /// Error level like Information, warning or Error, as per the owner of the instance defined.
        /// </summary>
		public int Level
		{
			get { return m_Level; }
			set { m_Level = value; }
		}

        /// <summary>
        /// Url where the message came from.
        /// </summary>
		public Uri SourceUrl
		{
			get { return m_SourceUrl; }
			set { m_SourceUrl = value; }
		}

        /// <summary>
        /// Source positionid used to scroll the widget if its resolvable.
        /// </summary>
		public string SourcePositionId
		{
			get { return m_SourcePositionId; }
			set { m_SourcePositionId = value; }
		}

		/// <summary>
		/// devicename of the Component from where the error originated.
		/// </summary>
		public string DeviceName
		{
			get { return m_DeviceName; }
			set { m_DeviceName = value; }
		}

		#region ICmExtensibelDataObject members
		/// <summary>
		/// ICmExtensibleDataObject
		/// </summary>
		public CmExtensionDataObject ExtensionData
		{
			get;
			set;
		}
		#endregion

		#region ICmSerialization members
		/// <summary>
		/// ICmSerializable
		/// </summary>
		public void WriteTo(ICmSerializationTarget target)
		{
		}

		/// <summary>
		/// ICmSerializable
		/// </summary>
		public void ReadFrom(ICmSerializationSource source)
		{
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Implement deep copy instead of shallow copy.
		/// </summary>
		/// <returns>Cloned object</returns>
		public object Clone()
		{
			// Message and device name are strings and the Uri is immutable, so sharing them keeps
			// the copy independent.
			DiagnosticReadyCheckResultItem clone = new DiagnosticReadyCheckResultItem { Message = this.Message, Level = this.Level, SourceUrl = this.SourceUrl, DeviceName = this.DeviceName };
			// Not a constructor argument, so it is copied separately.
			clone.SourcePositionId = this.SourcePositionId;
			return clone;
		}

		#endregion
	}
}
