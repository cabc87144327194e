using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Holds injection related parameters for a particular sample, standard sample and control samples item
	/// in the Procedure Description pane in the Chromeleon Contol panel. This class also implements ICloneable 
	/// interface. 
	///
	/// Extension Data enables code written for a newer version of the serialized object to pass
	/// through older code paths.  For more details see:
	/// http://msdn.microsoft.com/en-us/library/ms731083.aspx
	///
	/// Versioning methods enable attributes of the object to be added or removed without breaking the
	/// object's serialization. For more details see:
	/// http://msdn.microsoft.com/en-us/library/ms229752.aspx
	/// </summary>
	/// <seealso cref="ProcedureData"/> 
	/// <seealso cref="ChromatographyMethodData"/> 
	/// <seealso cref="MethodReference"/> 
	/// <seealso cref="DataProcessingMethodData"/> 
	/// <seealso cref="DataProcessingMethodReference"/> 
	/// <seealso cref="AuditTrailSettingsData"/> 
	/// <seealso cref="StandardBracketingSettingsData"/> 
	/// <seealso cref="WellPlateInjectionOrderData"/> 
	/// <seealso cref="ChromatographyMethodDataPrivate.ParameterData"/> 
	/// <seealso cref="MethodReference"/> 
	public class SingleInjection : ICmSerializable, ICloneable, ICmExtensibleDataObject, ISingleInjection, INotifyPropertyChanged
	{
		/// <summary>
		/// The property name for Append To Existing Sequence setting.
		/// </summary>	
		public const string PropertyAppendToExistingSequence = "AppendToExistingSequence";

		/// <summary>
		/// The property name for IncludeHeaderBlock setting.
		/// </summary>	
		public const string PropertyIncludeHeaderBlock = "IncludeHeaderBlock";

		/// <summary>
		/// The property name for IncludeBracketBlock setting.
		/// </summary>	
		public const string PropertyIncludeBracketBlock = "IncludeBracketBlock";

		/// <summary>
		/// The property name for IncludeFooterBlock setting.
		/// </summary>	
		public const string PropertyIncludeFooterBlock = "IncludeFooterBlock";

		/// <summary>
		/// All four flags start false, so a default-constructed instance has every option off.
		/// </summary>
		private bool m_AppendToExistingSequence;

		private bool m_IncludeHeaderBlock;

		private bool m_IncludeBracketBlock;

		private bool m_IncludeFooterBlock;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the SingleInjection class.
		/// </summary>	
		public SingleInjection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the SingleInjection class from another instance
		/// </summary>
		/// <param name="other">Other instance</param>
		public SingleInjection(ISingleInjection other)
		{
			// Only the four flags are copied; ExtensionData and PropertyChanged subscribers start
			// empty on the new instance. Fields are set directly, so no change notifications are
			// raised. A null other throws NullReferenceException.
			m_AppendToExistingSequence = other.AppendToExistingSequence;
			m_IncludeBracketBlock = other.IncludeBracketBlock;
			m_IncludeFooterBlock = other.IncludeFooterBlock;
			m_IncludeHeaderBlock = other.IncludeHeaderBlock;
		}
		#endregion

		#region ICloneable Interface
		/// <summary>
		/// Creates a shallow copy of the SingleInjection. 
		/// </summary>
		/// <returns>The created clone of the SingleInjection instance</returns>
		public object Clone()
		{
			// All copied state is bool, so the clone shares nothing mutable with this instance.
			return new SingleInjection(this);
		}
		#endregion

		#region INotifyPropertyChanged Interface
		public event PropertyChangedEventHandler PropertyChanged;

		void NotifyPropertyChanged(string info)
		{
			// The event is null while nothing is subscribed, and invoking it then would throw.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(info));
		}
		#endregion
			
		#region ICmSerializable Interface
		/// <summary>
		/// Reads the properties of SingleInjection object from the specified serialization source.
		/// </summary>
		/// <param name="source">Serialization source</param>
		public void ReadFrom(ICmSerializationSource source)
		{
			// Fields are filled directly, so reading raises no PropertyChanged. The keys are the
			// same constants used as DataMember names, so renaming a constant changes the stored
			// key in both formats.
			source.ReadBoolean(PropertyAppendToExistingSequence, ref m_AppendToExistingSequence, true);
			source.ReadBoolean(PropertyIncludeHeaderBlock, ref m_IncludeHeaderBlock, true);
			source.ReadBoolean(PropertyIncludeBracketBlock, ref m_IncludeBracketBlock, true);
			source.ReadBoolean(PropertyIncludeFooterBlock, ref m_IncludeFooterBlock, true);
		}

		/// <summary>
		/// Writes the properties of the SingleInjection object to the specified serialization target.
		/// </summary>
		/// <param name="target">Serialization target</param>
		public void WriteTo(ICmSerializationTarget target)
		{
			// Keep this list in step with ReadFrom when adding or removing a property, using the
			// same key constant for both.
			target.WriteBoolean(PropertyAppendToExistingSequence, m_AppendToExistingSequence);
			target.WriteBoolean(PropertyIncludeHeaderBlock, m_IncludeHeaderBlock);
			target.WriteBoolean(PropertyIncludeBracketBlock, m_IncludeBracketBlock);
			target.WriteBoolean(PropertyIncludeFooterBlock, m_IncludeFooterBlock);
		}
		#endregion
		
#region ICmExtensibleDataObject Members
		/// <summary>
		/// Gets or sets the extension data.
		/// </summary>
		[IgnoreDataMember()]
        public CmExtensionDataObject ExtensionData { get; set; }
#endregion

		/// <summary>
		///  Gets or sets the value whether the data is appended to the end of current sequence.
		/// </summary>
		[DataMember(Name = PropertyAppendToExistingSequence, IsRequired= true)]
		public bool AppendToExistingSequence
		{
			get { return m_AppendToExistingSequence; }
			set
			{
				// Assigning the current value is a no-op and raises no notification.
				if (value != m_AppendToExistingSequence)
				{
					// The field is updated before notifying so handlers that read the property see
					// the new value.
					m_AppendToExistingSequence = value ;
					NotifyPropertyChanged(PropertyAppendToExistingSequence);
				}
			}
		}

		/// <summary>
		///  Gets or sets the value whether to include header block of an Add Single Injection operation.
		/// </summary>
		[DataMember(Name = PropertyIncludeHeaderBlock, IsRequired= true)]
		public bool IncludeHeaderBlock
		{
			get { return m_IncludeHeaderBlock; }
			set
			{
				if (value != m_IncludeHeaderBlock)
				{
					m_IncludeHeaderBlock = value ;
					NotifyPropertyChanged(PropertyIncludeHeaderBlock);
				}
			}
		}

		/// <summary>
		///  Gets or sets the value whether to include bracket block of an Add Single Injection operation.
		/// </summary>
		[DataMember(Name = PropertyIncludeBracketBlock, IsRequired= true)]
		public bool IncludeBracketBlock
		{
			get { return m_IncludeBracketBlock; }
			set
			{
				if (value != m_IncludeBracketBlock)
				{
					m_IncludeBracketBlock = value ;
					NotifyPropertyChanged(PropertyIncludeBracketBlock);
				}
			}
		}

		/// <summary>
		///  Gets or sets the value whether to include footer block of an Add Single Injection operation.
		/// </summary>
		[DataMember(Name = PropertyIncludeFooterBlock, IsRequired= true)]
		public bool IncludeFooterBlock
		{
			get { return m_IncludeFooterBlock; }
			set
			{
				if (value != m_IncludeFooterBlock)
				{
					m_IncludeFooterBlock = value ;
					NotifyPropertyChanged(PropertyIncludeFooterBlock);
				}
			}
		}
	}
}
