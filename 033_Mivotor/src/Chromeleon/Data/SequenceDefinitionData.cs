using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;
using System.ComponentModel; 

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Holds information specific to the sequence definition data
	/// </summary>
	[CmDataContract(KnownTypes="GetKnownTypes")]
	public class SequenceDefinitionData : ItemData, IHashable, ICmExtensibleDataObject
	{
		public const string PropertyAssociatedInstruments = "AssociatedInstruments";
		public const string PropertyDescription = "Description";
		public const string PropertySequenceLocation = "SequenceLocation";
		public const string PropertySequenceName = "SequenceName";
		public const string PropertyPreferredChannel = "PreferredChannel";
		public const string PropertyPreferredReportDefinition = "PreferredReportDefinition";
		public const string PropertyPreferredDataPresentationLayout = "PreferredDataPresentationLayout";
		public const string PropertyDesignatedSignatureStates = "DesignatedSignatureStates";

		public const string FieldCollectionName = "SequenceDefinition.CustomFields";

		/// <summary>
		/// Types the serializer must know about to read and write the interface-typed and
		/// collection members below; GetKnownTypes is found by name through the KnownTypes argument
		/// of the contract attribute.
		/// </summary>
		private static readonly List<Type> s_KnownTypeList = new List<Type>()
		{
			(typeof(AssociatedInstrumentList)),
			(typeof(CustomFieldValueCollection)),
			(typeof(CustomFieldCollection)),
			(typeof(SequenceDefinitionExtensibleData))
		};

		private static IEnumerable<Type> GetKnownTypes()
		{
			return s_KnownTypeList;
		}

		/// <summary>
		/// The member names are the stored keys; renaming one breaks reading data that is already
		/// saved.
		/// </summary>
		[CmDataMember(MemberName = "Description")]
		private string m_Description = string.Empty;

		[CmDataMember(MemberName = "SequenceName")]
		private string m_SequenceName = string.Empty;

		[CmDataMember(MemberName = "SequenceLocation")]
		private string m_SequenceLocation = string.Empty;

		[CmDataMember(MemberName = "PreferredChannel")]
		private string m_PreferredChannel = string.Empty;

		[CmDataMember(MemberName = "PreferredReportDefinition")]
		private string m_PreferredReportDefinition = string.Empty;

		[CmDataMember(MemberName = "PreferredDataPresentationLayout")]
		private string m_PreferredDataPresentationLayout = string.Empty;

		/// <summary>
		/// 	Versions before version 7 only support signatures in the states Approved and Not Approved.
		/// </summary>
		[CmDataMember(MemberName = "DesignatedSignatureStates")]
		private readonly EnumSerializationAdapter<SignatureStatus> m_DesignatedSignatureStatesAdapter =
			new EnumSerializationAdapter<SignatureStatus>(SignatureStatus.None);

		[CmDataMember(MemberName = "AssociatedInstruments")]
		private IAssociatedInstrumentList m_AssociatedInstruments;

		[CmDataMember(MemberName = "CustomFieldValues")]
		private CustomFieldValueCollection m_CustomFieldValues;

		[CmDataMember(MemberName = "CustomFields")]
		private CustomFieldCollection m_CustomFields;

		/// <summary>
		/// The shortcut lists carry no data member attribute, so this class does not serialize
		/// them, yet they are still part of the hash.
		/// </summary>
		private INotifyingList<Uri> m_ShortcutInstrumentMethods;

		private INotifyingList<Uri> m_ShortcutProcessingMethods;

		private INotifyingList<Uri> m_ShortcutReportDefinitions;

		private INotifyingList<Uri> m_ShortcutDataPresentationLayouts;

		private INotifyingList<Uri> m_ShortcutSpectralLibraries;

		/// <summary>
		/// Initializes a new instance of SequenceDefinitionData
		/// </summary>
		public SequenceDefinitionData(DataItem item)
			: base(item)
		{
			// Every collection is created empty here, so the getters never return null for a new
			// instance.
			ExtensibleData = new SequenceDefinitionExtensibleData();
			m_ShortcutInstrumentMethods = new NotifyingList<Uri>();
			m_ShortcutProcessingMethods = new NotifyingList<Uri>();
			m_ShortcutReportDefinitions = new NotifyingList<Uri>();
			m_ShortcutDataPresentationLayouts = new NotifyingList<Uri>();
			m_ShortcutSpectralLibraries = new NotifyingList<Uri>();
			m_AssociatedInstruments = new AssociatedInstrumentList();
			m_CustomFields = new CustomFieldCollection();
			m_CustomFieldValues = new CustomFieldValueCollection();
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		internal SequenceDefinitionData(SequenceDefinitionData other, DataItem item)
			: base(other, item)
		{
			m_Description = other.Description;
			m_SequenceName = other.SequenceName;
			m_SequenceLocation = other.SequenceLocation;
			m_PreferredChannel = other.PreferredChannel;
			m_PreferredReportDefinition = other.PreferredReportDefinition;
			m_PreferredDataPresentationLayout = other.PreferredDataPresentationLayout;
			// The adapter is cloned, not shared, so changing the signature states on the copy
			// leaves the source unchanged.
			m_DesignatedSignatureStatesAdapter = (EnumSerializationAdapter<SignatureStatus>)other.m_DesignatedSignatureStatesAdapter.Clone();

			m_ShortcutInstrumentMethods = CloneNotifyingUriList(other.ShortcutInstrumentMethods);
			m_ShortcutProcessingMethods = CloneNotifyingUriList(other.m_ShortcutProcessingMethods);
			m_ShortcutReportDefinitions = CloneNotifyingUriList(other.ShortcutReportDefinitions);
			m_ShortcutDataPresentationLayouts = CloneNotifyingUriList(other.ShortcutDataPresentationLayouts);
			m_ShortcutSpectralLibraries = CloneNotifyingUriList(other.ShortcutSpectralLibraries);

			// The 'as' casts give null rather than throwing if Clone returns another type. The
			// loop below would then fail on m_CustomFields.
			m_CustomFields = other.CustomFields.Clone() as CustomFieldCollection;
			m_CustomFieldValues = new CustomFieldValueCollection();
			// Values are rebuilt by walking the cloned field definitions, so a value in the source
			// whose mapping name has no field is dropped, and each kept value is repointed at the
			// cloned field rather than the source's.
			foreach (ICustomField customField in m_CustomFields)
			{
				// A field with no matching value in the source would need GetByMappingName to
				// return something that can be cast to ICloneable; the copy assumes every field
				// has a value.
				var customFieldvalueOther = other.CustomFieldValues.GetByMappingName(customField.MappingName);
				var customFieldValueNew = customFieldvalueOther.Clone() as ICustomFieldValue;
				((CustomFieldValue)customFieldValueNew).CustomField = customField;

				// The typed value keeps its own ChromeleonType, which is reset to the cloned
				// field's type definition so the copy does not share it with the source field.
				// Value types other than these four keep whatever the clone gave them.
				if (customFieldValueNew.Value is NumericValue)
				{
					var val = (NumericValue)customFieldValueNew.Value;
					val.ChromeleonType = customField.TypeDefinition;
				}
				else if(customFieldValueNew.Value is StringValue)
				{
					var val = (StringValue)customFieldValueNew.Value;
					val.ChromeleonType = customField.TypeDefinition;
				}
				else if (customFieldValueNew.Value is NumericRange)
				{
					var val = (NumericRange)customFieldValueNew.Value;
					val.ChromeleonType = customField.TypeDefinition;
				}
				else if (customFieldValueNew.Value is DateTimeValue)
				{
					var val = (DateTimeValue)customFieldValueNew.Value;
					val.ChromeleonType = customField.TypeDefinition;
				}
				m_CustomFieldValues.Add(customFieldValueNew);
			}

			m_AssociatedInstruments = ((ICloneable)other.AssociatedInstruments).Clone() as IAssociatedInstrumentList;
			// Built from the source's Extensions, so the save-link flags come across to the copy.
			ExtensibleData = new SequenceDefinitionExtensibleData(other.Extensions);
		}

		#region Serialization

		public CmExtensionDataObject ExtensionData { get; set; }

		/// <summary>
		/// Adds sequence definition data properties to the calculation of the hash value
		/// </summary>
		public void AddToHash(IHashWriter writer)
		{
			writer.WriteString(Description);
			writer.WriteString(SequenceLocation);
			writer.WriteString(SequenceName);
			writer.WriteString(PreferredChannel);
			writer.WriteString(PreferredReportDefinition);
			writer.WriteString(PreferredDataPresentationLayout);
			writer.WriteEnum(DesignatedSignatureStates);
			writer.WriteObject(AssociatedInstruments);

			// Each shortcut list adds only its Uris, with no count or separator, so moving a Uri
			// from the end of one list to the start of the next gives the same byte stream.
			foreach (Uri uri in ShortcutInstrumentMethods)
			{
				writer.WriteUri(uri);
			}
			foreach (Uri uri in ShortcutProcessingMethods)
			{
			  	writer.WriteUri(uri);
			}
			foreach (Uri uri in ShortcutReportDefinitions)
			{
			  	writer.WriteUri(uri);
			}
			foreach (Uri uri in ShortcutDataPresentationLayouts)
			{
			  	writer.WriteUri(uri);
			}
			foreach (Uri uri in ShortcutSpectralLibraries)
			{
				writer.WriteUri(uri);
			}
			writer.WriteObject(CustomFields);
			writer.WriteObject(CustomFieldValues);

			// When verifying, the two save-link flags are hashed only if the stored hash used
			// MD5Chromeleon2010 or later, so hashes written by older methods, which never included
			// these flags, still verify.
			if (writer.IsVerifying)
			{
				if (writer.Method >= ItemHashMethod.Method_7_1_0_774)
				{
					writer.WriteObject(SaveLinkToPreferredReportDefinition);
				  	writer.WriteObject(SaveLinkToPreferredDataPresentationLayout);
				}
			}
			else
			{
				writer.WriteObject(SaveLinkToPreferredReportDefinition);
				writer.WriteObject(SaveLinkToPreferredDataPresentationLayout);
				writer.NeedAtLeast(ItemHashMethod.Method_7_1_0_774);
			}
		}
		#endregion Serialization

		#region Properties

		internal string Description
		{
			get { return m_Description; }
			set { m_Description = value; }
		}

		internal string SequenceLocation
		{
			get { return m_SequenceLocation; }
			set { m_SequenceLocation = value; }
		}

		internal string SequenceName
		{
			get { return m_SequenceName; }
			set { m_SequenceName = value; }
		}

		/// <summary>
		/// Stores the complete name and path information of a chromatogram in a Chromeleon database.
		/// The format of the string is typically "\\server\database\vial\sample\chromatogram"
		/// </summary>
		internal string PreferredChannel
		{
			get { return m_PreferredChannel; }
			set { m_PreferredChannel = value; }
		}

		internal string PreferredReportDefinition
		{
			get { return m_PreferredReportDefinition; }
			set { m_PreferredReportDefinition = value; }
		}

		internal string PreferredDataPresentationLayout
		{
			get { return m_PreferredDataPresentationLayout; }
			set { m_PreferredDataPresentationLayout = value; }
		}

		internal bool SaveLinkToPreferredReportDefinition
		{
			get { return Extensions.SaveLinkToPreferredReportDefinition; }
			set { Extensions.SaveLinkToPreferredReportDefinition = value; }
		}

		internal bool SaveLinkToPreferredDataPresentationLayout
		{
			get { return Extensions.SaveLinkToPreferredDataPresentationLayout; }
			set { Extensions.SaveLinkToPreferredDataPresentationLayout = value; }
		}

		/// <summary>
		/// A sequence can designate for each samples whether they should need to be signed by the 
		/// first or second signer upon finish of the sequence sample set. By default samples only need to be signed
		/// by the first signer. The sample signing dialog will open automatically upon finish of the sequence
		/// if the user has the required privileges.
		/// </summary>
		internal SignatureStatus DesignatedSignatureStates
		{
			get { return m_DesignatedSignatureStatesAdapter.Value; }
			set { m_DesignatedSignatureStatesAdapter.Value = value; }
		}

		/// <summary>
		/// List of Uri to all shortcuts of instrument methods in the sequence
		/// </summary>
		internal INotifyingList<Uri> ShortcutInstrumentMethods
		{
			get { return m_ShortcutInstrumentMethods; }
		}

		/// <summary>
		/// List of Uri to all shortcuts of processing methods in the sequence
		/// </summary>
		internal INotifyingList<Uri> ShortcutProcessingMethods
		{
			get { return m_ShortcutProcessingMethods; }
		}

		/// <summary>
		/// List of Uri to all shortcuts of report definitions in the sequence
		/// </summary>
		internal INotifyingList<Uri> ShortcutReportDefinitions
		{
			get { return m_ShortcutReportDefinitions; }
		}

		/// <summary>
		/// List of Uri to all shortcuts of DPLs in the sequence
		/// </summary>
		internal INotifyingList<Uri> ShortcutDataPresentationLayouts
		{
			get { return m_ShortcutDataPresentationLayouts; }
		}

		/// <summary>
		/// List of Uri to all shortcuts of spectral libraries in the sequence
		/// </summary>
		internal INotifyingList<Uri> ShortcutSpectralLibraries
		{
			get { return m_ShortcutSpectralLibraries; }
		}

		/// <summary>
		/// The list of instruments that can run the sequence
		/// </summary>
		/// <remarks>This list is only relevant for offline mode instrument control
		/// When user maintains the list, the following logic should be applied:
		/// - When a sequence receives the first method (instrument method, pp method or report definition), all shortcuts to instruments methods 
		/// are added to this list (if not already listed) 
		/// - No instrument methods are ever removed from this list - even if the user removes them from the sequence.
		///  The only way to remove instrument methods from this list is manual maintenance (remove and re-add).</remarks>
		internal IAssociatedInstrumentList AssociatedInstruments
		{
			get { return m_AssociatedInstruments; }
		}

		internal ICustomFieldCollection CustomFields
		{
			get { return m_CustomFields; }
		}

		internal ICustomFieldValueCollection CustomFieldValues
		{
			get { return m_CustomFieldValues; }
		}

		internal SequenceDefinitionExtensibleData Extensions
		{
			// If ExtensibleData is missing or of another type, it is replaced by a new, empty
			// instance, so both save-link flags read as their default from then on and any earlier
			// extension content is dropped.
			get
			{
				var extensible = ExtensibleData as SequenceDefinitionExtensibleData;
				if (extensible == null)
				{
					extensible = new SequenceDefinitionExtensibleData();
					ExtensibleData = extensible;
				}
				return extensible;
			}
		}
		#endregion Properties
		
		/// <summary>
		/// Used to give a new DataItem a deep copy of this data, through the copy constructor.
		/// </summary>
		internal override ItemData Copy(DataItem newItem)
		{
			return new SequenceDefinitionData(this, newItem);
		}

		/// <summary>
		/// Creates a new notifying Uri list from another list.
		/// </summary>
		/// <param name="other">List of Uris</param>
		/// <returns>Clone of the input list with clone of each Uri element</returns>
		private static INotifyingList<Uri> CloneNotifyingUriList(INotifyingList<Uri> other)
		{
			var notifyingList = new NotifyingList<Uri>();

			foreach (Uri uri in other)
			{
				// Each Uri is rebuilt from its AbsoluteUri, so the copy holds new Uri instances
				// and raises its own change notifications. A relative Uri would throw here,
				// because AbsoluteUri is only valid for absolute Uris.
				notifyingList.Add(new Uri(uri.AbsoluteUri));
			}
			return notifyingList;
		}
	}
}
